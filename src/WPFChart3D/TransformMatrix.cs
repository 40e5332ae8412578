using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace WPFChart3D
{
    // the transform of the chart: a projection that fits the data into the camera's view, followed
    // by a view that turns and zooms it
    public class TransformMatrix
    {
        public Matrix3D m_totalMatrix = Matrix3D.Identity;
        private Matrix3D m_projMatrix = Matrix3D.Identity;
        private Matrix3D m_viewMatrix = Matrix3D.Identity;

        private bool m_bDragging;
        private Point m_lastPoint;

        private const double m_cameraWidth = 2;  // the window's orthographic camera, centred on the origin
        private const double m_dragAngle = 180;  // degrees that a drag across the whole viewport turns
        private const double m_keyAngle = 5;     // degrees that Ctrl with an arrow key turns
        private const double m_zoomStep = 1.1;   // scale that Alt with Up zooms in by

        /// <summary>
        /// Takes the centre of the box to the origin and scales its largest side to k of the
        /// camera's width.
        /// </summary>
        public void CalculateProjectionMatrix(double xMin, double xMax, double yMin, double yMax, double zMin, double zMax, double k)
        {
            double size = Math.Max(xMax - xMin, Math.Max(yMax - yMin, zMax - zMin));
            double scale = k * m_cameraWidth / size;
            m_projMatrix = Matrix3D.Identity;
            m_projMatrix.Translate(new Vector3D(-(xMin + xMax) / 2, -(yMin + yMax) / 2, -(zMin + zMax) / 2));
            m_projMatrix.Scale(new Vector3D(scale, scale, scale));
            UpdateTotalMatrix();
        }

        // the default view: turned 30 degrees about z, then tipped back 60 degrees about x, so the
        // x, y and z axes all show
        public void SetCustomView()
        {
            m_viewMatrix = Matrix3D.Identity;
            m_viewMatrix.Rotate(new Quaternion(new Vector3D(0, 0, 1), -30));
            m_viewMatrix.Rotate(new Quaternion(new Vector3D(1, 0, 0), -60));
            UpdateTotalMatrix();
        }

        public void OnLBtnDown(Point pt)
        {
            m_bDragging = true;
            m_lastPoint = pt;
        }

        public void OnMouseMove(Point pt, Viewport3D viewport)
        {
            if (!m_bDragging) return;
            // across the viewport turns about the screen's y axis, down it about the x axis
            double xAngle = (pt.Y - m_lastPoint.Y) / viewport.ActualHeight * m_dragAngle;
            double yAngle = (pt.X - m_lastPoint.X) / viewport.ActualWidth * m_dragAngle;
            m_lastPoint = pt;
            Turn(xAngle, yAngle);
        }

        public void OnLBtnUp()
        {
            m_bDragging = false;
        }

        // Ctrl with an arrow key turns the view, Alt with Up or Down zooms in or out
        public void OnKeyDown(KeyEventArgs args)
        {
            // with Alt held, WPF reports Key.System and the real key in SystemKey
            Key key = args.Key == Key.System ? args.SystemKey : args.Key;
            ModifierKeys modifiers = args.KeyboardDevice.Modifiers;
            if ((modifiers & ModifierKeys.Control) != 0)
            {
                if (key == Key.Left) Turn(0, -m_keyAngle);
                else if (key == Key.Right) Turn(0, m_keyAngle);
                else if (key == Key.Up) Turn(-m_keyAngle, 0);
                else if (key == Key.Down) Turn(m_keyAngle, 0);
            }
            else if ((modifiers & ModifierKeys.Alt) != 0)
            {
                if (key == Key.Up) Zoom(m_zoomStep);
                else if (key == Key.Down) Zoom(1 / m_zoomStep);
            }
        }

        // turns the view about the screen's x axis, then its y axis
        private void Turn(double xAngle, double yAngle)
        {
            m_viewMatrix.Rotate(new Quaternion(new Vector3D(1, 0, 0), xAngle));
            m_viewMatrix.Rotate(new Quaternion(new Vector3D(0, 1, 0), yAngle));
            UpdateTotalMatrix();
        }

        private void Zoom(double scale)
        {
            m_viewMatrix.Scale(new Vector3D(scale, scale, scale));
            UpdateTotalMatrix();
        }

        private void UpdateTotalMatrix()
        {
            m_totalMatrix = m_projMatrix * m_viewMatrix;
        }
    }
}
