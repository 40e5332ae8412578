/*
 * Holds three integer vertex indices, n0, n1 and n2, that name one triangle; the constructor
 * stores them in the order given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;

namespace WPFChart3D
{
    public class Triangle3D
    {
        public int n0;
        public int n1;
        public int n2;

        public Triangle3D(int m0, int m1, int m2)
        {
            n0 = m0;
            n1 = m1;
            n2 = m2;
        }
    }
}
