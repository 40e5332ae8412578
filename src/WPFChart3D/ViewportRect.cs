using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFChart3D
{
    // the rectangle of a right drag over the viewport, drawn in front of the chart as its own model
    class ViewportRect
    {
        // the corners, in pixels of the viewport, and the viewport they were taken in
        private Point m_pt1;
        private Point m_pt2;
        private Viewport3D m_viewport;

        public void SetRect(Point pt1, Point pt2)
        {
            m_pt1 = pt1;
            m_pt2 = pt2;
        }

        /// <summary>
        /// The outline as one mesh of four thin boxes, or an empty mesh while the rectangle has no
        /// size or no viewport yet.
        /// </summary>
        public ArrayList GetMeshes()
        {
            ColorMesh3D mesh = new ColorMesh3D();
            if (m_viewport == null || m_pt1 == m_pt2)
            {
                mesh.SetSize(0, 0);
            }
            else
            {
                OrthographicCamera camera = (OrthographicCamera)m_viewport.Camera;
                Rect rect = GetCameraRect(m_viewport);
                // between the camera and the chart, which the projection keeps near the origin
                double z = camera.Position.Z - 1;
                double t = camera.Width / 400;
                double[,] edges =
                {
                    { rect.Left, rect.Top, rect.Right, rect.Top },
                    { rect.Left, rect.Bottom, rect.Right, rect.Bottom },
                    { rect.Left, rect.Top, rect.Left, rect.Bottom },
                    { rect.Right, rect.Top, rect.Right, rect.Bottom }
                };
                mesh.SetSize(32, 48);
                for (int n = 0; n < 4; n++)
                {
                    mesh.SetBox(8 * n, 12 * n, new Point3D(edges[n, 0] - t, edges[n, 1] - t, z),
                        new Point3D(edges[n, 2] + t, edges[n, 3] + t, z + t), Colors.Black);
                }
            }
            ArrayList meshes = new ArrayList();
            meshes.Add(mesh);
            return meshes;
        }

        public void OnMouseDown(Point pt, Viewport3D viewport, int modelIndex)
        {
            // a new drag starts empty at the mouse point, which clears the last rectangle
            SetRect(pt, pt);
            UpdateModel(viewport, modelIndex);
        }

        public void OnMouseMove(Point pt, Viewport3D viewport, int modelIndex)
        {
            SetRect(m_pt1, pt);
            UpdateModel(viewport, modelIndex);
        }

        // the rectangle on the plane that the viewport's camera sees
        public Rect GetCameraRect(Viewport3D viewport)
        {
            return new Rect(ToCameraPlane(m_pt1, viewport), ToCameraPlane(m_pt2, viewport));
        }

        private void UpdateModel(Viewport3D viewport, int modelIndex)
        {
            m_viewport = viewport;
            new Model3D().UpdateModel(GetMeshes(), null, modelIndex, viewport);
        }

        // A pixel of the viewport in the plane of its orthographic camera, which looks down -z
        // with y up: the camera's width spans the viewport's ActualWidth, centred on the camera.
        private static Point ToCameraPlane(Point pt, Viewport3D viewport)
        {
            OrthographicCamera camera = (OrthographicCamera)viewport.Camera;
            double scale = camera.Width / viewport.ActualWidth;
            return new Point(camera.Position.X + (pt.X - viewport.ActualWidth / 2) * scale,
                camera.Position.Y + (viewport.ActualHeight / 2 - pt.Y) * scale);
        }
    }
}
