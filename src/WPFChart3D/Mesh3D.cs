using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFChart3D
{
    // a triangle mesh: its points, and the triangles that join them by index
    class Mesh3D
    {
        public Point3D[] m_points;
        public Triangle3D[] m_triangles;

        public int GetVertexNo()
        {
            return m_points.Length;
        }

        public int GetTriangleNo()
        {
            return m_triangles.Length;
        }
    }

    // a mesh with a colour for each point
    class ColorMesh3D : Mesh3D
    {
        public Color[] m_colors;

        // the corners of each box triangle (corner c has bit 1 for max x, 2 for max y, 4 for max
        // z), two triangles a face, each turned counterclockwise when seen from outside
        private static readonly int[] m_boxTriangles =
        {
            0, 2, 1, 1, 2, 3,   4, 5, 6, 5, 7, 6,   0, 1, 4, 1, 5, 4,
            2, 6, 3, 3, 6, 7,   0, 4, 2, 2, 4, 6,   1, 3, 5, 3, 7, 5
        };

        public void SetSize(int nVertexNo, int nTriangleNo)
        {
            m_points = new Point3D[nVertexNo];
            m_colors = new Color[nVertexNo];
            m_triangles = new Triangle3D[nTriangleNo];
        }

        public void SetPoint(int n, Point3D pt)
        {
            m_points[n] = pt;
        }

        public void SetColor(int n, Color color)
        {
            m_colors[n] = color;
        }

        public void SetTriangle(int n, int n0, int n1, int n2)
        {
            m_triangles[n] = new Triangle3D(n0, n1, n2);
        }

        // a box between two corners, in one colour: 8 points from nPoint, 12 triangles from nTriangle
        public void SetBox(int nPoint, int nTriangle, Point3D min, Point3D max, Color color)
        {
            for (int c = 0; c < 8; c++)
            {
                SetPoint(nPoint + c, new Point3D((c & 1) == 0 ? min.X : max.X,
                    (c & 2) == 0 ? min.Y : max.Y, (c & 4) == 0 ? min.Z : max.Z));
                SetColor(nPoint + c, color);
            }
            for (int n = 0; n < 12; n++)
            {
                SetTriangle(nTriangle + n, nPoint + m_boxTriangles[3 * n],
                    nPoint + m_boxTriangles[3 * n + 1], nPoint + m_boxTriangles[3 * n + 2]);
            }
        }
    }
}
