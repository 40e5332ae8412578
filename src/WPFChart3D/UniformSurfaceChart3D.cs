using System;
using System.Collections;

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;

namespace WPFChart3D
{
    // this class represents a surface of Uniform Grid Layout
    class UniformSurfaceChart3D : SurfaceChart3D
    {
        int m_nGridXNo;
        int m_nGridYNo;

        /// <summary>
        /// Vertices are stored row by row as n = j * m_nGridXNo + i, so on a 4-wide grid (i=1, j=2)
        /// is index 9. SetGrid must run first to set the width.
        /// </summary>
        public void SetPoint(int i, int j, Single x, Single y, Single z)
        {
            // i and j are two indices for index of grid
            int n = j * m_nGridXNo + i;	// change it to one dimension in a general way
            m_vertices[n].x = x;
            m_vertices[n].y = y;
            m_vertices[n].z = z;
        }

        public void SetZ(int i, int j, Single z)
        {
            int n = j * m_nGridXNo + i; // change it to one dimension in a general way
            m_vertices[n].z = z;
        }

        public void SetColor(int i, int j, System.Windows.Media.Color color)
        {
            // still assume it is uniform grid
            int n = j * m_nGridXNo + i;
            m_vertices[n].color = color;
        }

        public void SetGrid(int xNo, int yNo, Single xMin, Single xMax, Single yMin, Single yMax)
        {
            // The count xNo * yNo is set before the loop below writes every index from 0 to xNo *
            // yNo - 1.
            SetDataNo(xNo * yNo);
            m_nGridXNo = xNo;
            m_nGridYNo = yNo;
            m_xMin = xMin;
            m_xMax = xMax;
            m_yMin = yMin;
            m_yMax = yMax;

            // xNo and yNo must be at least 2. With 1 the step divides by zero and becomes infinite
            // or NaN. Example: xMin 0, xMax 10, xNo 6 gives a step of 2.
            Single xStep = (m_xMax - m_xMin) / (xNo - 1);
            Single yStep = (m_yMax - m_yMin) / (yNo - 1);
            for (int i = 0; i < xNo; i++)
            {
                for (int j = 0; j < yNo; j++)
                {
                    Single x = m_xMin + (xStep * i);
                    Single y = m_yMin + (yStep * j);
                    // Each slot gets a new Vertex3D so SetPoint never writes through null. z
                    // starts at 0 until SetZ is called.
                    m_vertices[j * xNo + i] = new Vertex3D();
                    SetPoint(i, j, x, y, 0.0f);
                }
            }
        }

        public ArrayList GetMeshes()
        {
            ArrayList meshes = new ArrayList();
            {
                ColorMesh3D mesh = new ColorMesh3D();
                // Each grid cell gives two triangles. A 3x3 grid has 9 points and 2*2*2 = 8
                // triangles.
                mesh.SetSize(m_nGridXNo * m_nGridYNo, 2 * (m_nGridXNo - 1) * (m_nGridYNo - 1));
                for (int i = 0; i < m_nGridXNo; i++)
                {
                    for (int j = 0; j < m_nGridYNo; j++)
                    {
                        int nIndex = j * m_nGridXNo + i;
                        Vertex3D v = m_vertices[nIndex];
                        // remember the first index of this vertex in this mesh
                        m_vertices[nIndex].nMinI = nIndex;
                        mesh.SetPoint(nIndex, new System.Windows.Media.Media3D.Point3D(v.x, v.y, v.z));
                        mesh.SetColor(nIndex, v.color);
                    }
                }
                // Ends at 2 * (xNo - 1) * (yNo - 1), the triangle count passed to SetSize.
                int n = 0;	// for counter of triangles
                for (int i = 0; i < m_nGridXNo - 1; i++)
                {
                    for (int j = 0; j < m_nGridYNo - 1; j++)
                    {
                        // These are the four corners of cell (i, j). Both triangles share the
                        // n10-n01 diagonal and are wound the same way, so they face the same side.
                        int n00 = j * m_nGridXNo + i;
                        int n10 = j * m_nGridXNo + i + 1;
                        int n01 = (j + 1) * m_nGridXNo + i;
                        int n11 = (j + 1) * m_nGridXNo + i + 1;
                        mesh.SetTriangle(n, n00, n10, n01);	// counter increases by one
                        n++;
                        mesh.SetTriangle(n, n01, n10, n11);	// counter increases by one
                        n++;
                    }
                }
                meshes.Add(mesh);
            }
            return meshes;
        }
    }
    /// <summary>
    /// This is a class, not a struct, so writes through m_vertices[n] change the stored vertex.
    /// </summary>
    class Vertex3D
    {
        // three-dimensional point
        public Single x;
        public Single y;
        public Single z;
        public Color color;
        public int nMinI;   // from limited experiences, it is possible that one vertex play different roles in different shapes ,so it is better to preserve as many properties as possible
        public int nMaxI;
        public bool selected;
    }

}
