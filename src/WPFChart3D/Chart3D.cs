using System;

namespace WPFChart3D
{
    // base of the 3D charts: their vertices and the range of the data they hold
    class Chart3D
    {
        protected Vertex3D[] m_vertices;
        protected Single m_xMin;
        protected Single m_xMax;
        protected Single m_yMin;
        protected Single m_yMax;
        protected Single m_zMin;
        protected Single m_zMax;

        public void SetDataNo(int nSize)
        {
            m_vertices = new Vertex3D[nSize];
        }
    }

    // base of the surface charts: every vertex of the grid is held in m_vertices
    class SurfaceChart3D : Chart3D
    {
    }
}
