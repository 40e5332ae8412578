using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFChart3D
{
    // a chart whose points arrive one by one: it holds the newest m_vertices.Length of them, the
    // oldest first
    class DynamicChart3D : Chart3D
    {
        protected int m_nVertexNo;
        // the axes: three lines through m_axesOrigin, as long as m_axesLength on x, y and z
        protected Point3D m_axesOrigin;
        protected Vector3D m_axesLength;

        public void SetData(int bufferSize)
        {
            SetDataNo(bufferSize);
            m_nVertexNo = 0;
        }

        public void GetDataRange()
        {
            // with no point held the range stays as it was
            if (m_nVertexNo == 0) return;
            Vertex3D[] held = m_vertices.Take(m_nVertexNo).ToArray();
            m_xMin = held.Min(v => v.x);
            m_xMax = held.Max(v => v.x);
            m_yMin = held.Min(v => v.y);
            m_yMax = held.Max(v => v.y);
            m_zMin = held.Min(v => v.z);
            m_zMax = held.Max(v => v.z);
        }

        public void SetAxes(Single x0, Single y0, Single z0, Single xLength, Single yLength, Single zLength)
        {
            m_axesOrigin = new Point3D(x0, y0, z0);
            m_axesLength = new Vector3D(xLength, yLength, zLength);
        }

        /// <summary>
        /// Selects the points that the transform puts inside the rectangle as the viewport's
        /// camera sees it, and clears the others.
        /// </summary>
        public void Select(ViewportRect rect, TransformMatrix matrix, Viewport3D viewport)
        {
            Rect area = rect.GetCameraRect(viewport);
            for (int i = 0; i < m_nVertexNo; i++)
            {
                Vertex3D v = m_vertices[i];
                Point3D seen = matrix.m_totalMatrix.Transform(new Point3D(v.x, v.y, v.z));
                v.selected = area.Contains(seen.X, seen.Y);
            }
        }

        // paints the points of the selected vertices, nMinI to nMaxI of the geometry, in the colour
        public void HighlightSelection(MeshGeometry3D geometry, Color color)
        {
            Point textureCoordinate = Model3D.GetTextureCoordinate(color);
            PointCollection coordinates = geometry.TextureCoordinates.Clone();
            for (int i = 0; i < m_nVertexNo; i++)
            {
                Vertex3D v = m_vertices[i];
                if (!v.selected) continue;
                for (int n = v.nMinI; n <= v.nMaxI && n < coordinates.Count; n++)
                {
                    coordinates[n] = textureCoordinate;
                }
            }
            geometry.TextureCoordinates = coordinates;
        }

        // the three axes as thin boxes: x red, y green, z blue
        protected ColorMesh3D GetAxesMesh()
        {
            ColorMesh3D mesh = new ColorMesh3D();
            mesh.SetSize(24, 36);
            double t = Math.Max(m_axesLength.X, Math.Max(m_axesLength.Y, m_axesLength.Z)) / 400;
            Vector3D[] halfSizes =
            {
                new Vector3D(m_axesLength.X / 2, t, t),
                new Vector3D(t, m_axesLength.Y / 2, t),
                new Vector3D(t, t, m_axesLength.Z / 2)
            };
            Color[] colors = { Colors.Red, Colors.Green, Colors.Blue };
            for (int n = 0; n < 3; n++)
            {
                mesh.SetBox(8 * n, 12 * n, m_axesOrigin - halfSizes[n], m_axesOrigin + halfSizes[n], colors[n]);
            }
            return mesh;
        }
    }

    // a point of the scatter chart: drawn as a pyramid w wide and h high whose base has shape
    // sides
    class ScatterPlotItem : Vertex3D
    {
        public Single w;
        public Single h;
        public int shape;
    }

    class DynamicScatterChart3D : DynamicChart3D
    {
        public void AddVertex(ScatterPlotItem item)
        {
            if (m_nVertexNo == m_vertices.Length)
            {
                // full: the oldest point makes room
                Array.Copy(m_vertices, 1, m_vertices, 0, m_nVertexNo - 1);
                m_nVertexNo--;
            }
            m_vertices[m_nVertexNo] = item;
            m_nVertexNo++;
        }

        /// <summary>
        /// The points in one mesh, each vertex keeping the first and last index of its points
        /// there (nMinI, nMaxI), then the axes in a second mesh.
        /// </summary>
        public ArrayList GetMeshes()
        {
            int nPointNo = 0;
            int nTriangleNo = 0;
            for (int i = 0; i < m_nVertexNo; i++)
            {
                int nSides = ((ScatterPlotItem)m_vertices[i]).shape;
                nPointNo += nSides + 1;
                nTriangleNo += 2 * nSides - 2;
            }
            ColorMesh3D mesh = new ColorMesh3D();
            mesh.SetSize(nPointNo, nTriangleNo);
            int nPoint = 0;
            int nTriangle = 0;
            for (int i = 0; i < m_nVertexNo; i++)
            {
                ScatterPlotItem item = (ScatterPlotItem)m_vertices[i];
                item.nMinI = nPoint;
                // the base, around (x, y) below the centre, counterclockwise seen from +z
                for (int n = 0; n < item.shape; n++)
                {
                    double angle = 2 * Math.PI * n / item.shape;
                    mesh.SetPoint(nPoint + n, new Point3D(item.x + item.w / 2 * Math.Cos(angle),
                        item.y + item.w / 2 * Math.Sin(angle), item.z - item.h / 2));
                    mesh.SetColor(nPoint + n, item.color);
                }
                int nApex = nPoint + item.shape;
                mesh.SetPoint(nApex, new Point3D(item.x, item.y, item.z + item.h / 2));
                mesh.SetColor(nApex, item.color);
                for (int n = 0; n < item.shape; n++)
                {
                    // the sides face outwards, the base faces down
                    mesh.SetTriangle(nTriangle++, nPoint + n, nPoint + (n + 1) % item.shape, nApex);
                    if (n >= 2) mesh.SetTriangle(nTriangle++, nPoint, nPoint + n, nPoint + n - 1);
                }
                nPoint = nApex + 1;
                item.nMaxI = nApex;
            }
            ArrayList meshes = new ArrayList();
            meshes.Add(mesh);
            meshes.Add(GetAxesMesh());
            return meshes;
        }
    }
}
