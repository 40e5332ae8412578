using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace WPFChart3D
{
    // builds the WPF model of a chart: its meshes joined into one geometry, each point in its own
    // colour
    class Model3D
    {
        // WPF 3D has no colour per point, so the texture coordinate of each point picks its colour
        // in one fixed colour table: 16 levels of red, green and blue, 4096 colours in 64 x 64
        // pixels
        private const int m_nLevelNo = 16;
        private const int m_nTableSize = 64;
        private static Material m_colorTable;

        /// <summary>
        /// Puts the model of the meshes at modelIndex in viewport.Children, or appends it when
        /// modelIndex is -1, and returns the index used.
        /// </summary>
        public int UpdateModel(ArrayList meshes, Material backMaterial, int modelIndex, Viewport3D viewport)
        {
            Point3DCollection positions = new Point3DCollection();
            PointCollection textureCoordinates = new PointCollection();
            Int32Collection triangleIndices = new Int32Collection();
            foreach (ColorMesh3D mesh in meshes)
            {
                // the points of each mesh follow those of the meshes before it
                int nOffset = positions.Count;
                for (int i = 0; i < mesh.m_points.Length; i++)
                {
                    positions.Add(mesh.m_points[i]);
                    textureCoordinates.Add(GetTextureCoordinate(mesh.m_colors[i]));
                }
                foreach (Triangle3D triangle in mesh.m_triangles)
                {
                    triangleIndices.Add(nOffset + triangle.n0);
                    triangleIndices.Add(nOffset + triangle.n1);
                    triangleIndices.Add(nOffset + triangle.n2);
                }
            }
            // not frozen: HighlightSelection changes the texture coordinates later
            MeshGeometry3D geometry = new MeshGeometry3D();
            geometry.Positions = positions;
            geometry.TextureCoordinates = textureCoordinates;
            geometry.TriangleIndices = triangleIndices;

            GeometryModel3D model = new GeometryModel3D(geometry, GetColorTable());
            model.BackMaterial = backMaterial;
            // Window1.TransformChart replaces the children of this group
            model.Transform = new Transform3DGroup();
            ModelVisual3D visual = new ModelVisual3D();
            visual.Content = model;

            if (modelIndex == -1)
            {
                viewport.Children.Add(visual);
                return viewport.Children.Count - 1;
            }
            viewport.Children[modelIndex] = visual;
            return modelIndex;
        }

        public static MeshGeometry3D GetGeometry(Viewport3D viewport, int modelIndex)
        {
            if (modelIndex < 0 || modelIndex >= viewport.Children.Count) return null;
            ModelVisual3D visual = viewport.Children[modelIndex] as ModelVisual3D;
            if (visual == null) return null;
            GeometryModel3D model = visual.Content as GeometryModel3D;
            if (model == null) return null;
            return model.Geometry as MeshGeometry3D;
        }

        // the centre of the colour table's pixel nearest to the colour
        public static Point GetTextureCoordinate(Color color)
        {
            int n = (GetLevel(color.R) * m_nLevelNo + GetLevel(color.G)) * m_nLevelNo + GetLevel(color.B);
            return new Point((n % m_nTableSize + 0.5) / m_nTableSize, (n / m_nTableSize + 0.5) / m_nTableSize);
        }

        private static int GetLevel(byte value)
        {
            return (value * (m_nLevelNo - 1) + 127) / 255;
        }

        private static Material GetColorTable()
        {
            if (m_colorTable == null)
            {
                // pixel n holds red level n / 256, green level n / 16 % 16 and blue level n % 16
                byte[] pixels = new byte[m_nTableSize * m_nTableSize * 3];
                for (int n = 0; n < m_nTableSize * m_nTableSize; n++)
                {
                    pixels[3 * n] = (byte)(n % m_nLevelNo * 255 / (m_nLevelNo - 1));
                    pixels[3 * n + 1] = (byte)(n / m_nLevelNo % m_nLevelNo * 255 / (m_nLevelNo - 1));
                    pixels[3 * n + 2] = (byte)(n / (m_nLevelNo * m_nLevelNo) * 255 / (m_nLevelNo - 1));
                }
                BitmapSource table = BitmapSource.Create(m_nTableSize, m_nTableSize, 96, 96,
                    PixelFormats.Bgr24, null, pixels, m_nTableSize * 3);
                ImageBrush brush = new ImageBrush(table);
                // texture coordinates address the whole image, not the bounding box of those in use
                brush.ViewportUnits = BrushMappingMode.Absolute;
                brush.Viewport = new Rect(0, 0, 1, 1);
                // each point takes its own pixel's colour, unblended with the pixels beside it
                RenderOptions.SetBitmapScalingMode(brush, BitmapScalingMode.NearestNeighbor);
                m_colorTable = new DiffuseMaterial(brush);
                m_colorTable.Freeze();
            }
            return m_colorTable;
        }
    }
}
