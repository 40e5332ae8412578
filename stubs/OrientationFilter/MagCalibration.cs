// Stand-in for the sensor maker's OrientationFilter library, which can't be had here: a working
// replacement of its magnetometer fit, holding only the members that MagCalProcedure calls.
using System;
using System.Linq;

namespace OrientationFilter
{
    /// <summary>
    /// Scores the magnetometer samples of one sensor by how well a sphere fits them.
    /// </summary>
    public class MagCalibration
    {
        private double[] mX;
        private double[] mY;
        private double[] mZ;

        // The last fit: centre, radius and RMS of the samples' distances from the sphere.
        private double mCentreX;
        private double mCentreY;
        private double mCentreZ;
        private double mRadius;
        private double mRms;

        public MagCalibration(double[] x, double[] y, double[] z)
        {
            mX = x;
            mY = y;
            mZ = z;
        }

        /// <summary>
        /// 100 x (1 - RMS distance from the least-squares sphere / its radius), or NaN where no
        /// sphere can be fitted: fewer than four samples, or all on one point or in one plane.
        /// </summary>
        public double GetFitGoodness()
        {
            if (!FitSphere()) { return double.NaN; }
            return 100 * (1 - mRms / mRadius);
        }

        /// <summary>
        /// The smallest of the three axes' standard deviations over the samples' mean length.
        /// </summary>
        public double GetDataSpread()
        {
            if (mX.Length == 0) { return double.NaN; }
            double minStd = Math.Min(StandardDeviation(mX), Math.Min(StandardDeviation(mY), StandardDeviation(mZ)));
            double meanLength = Enumerable.Range(0, mX.Length).Average(i => Math.Sqrt(mX[i] * mX[i] + mY[i] * mY[i] + mZ[i] * mZ[i]));
            return minStd / meanLength;
        }

        /// <summary>
        /// The fraction of the samples that are farther from both neighbours than five times the
        /// median step between consecutive samples.
        /// </summary>
        public double SpikeDetector()
        {
            int n = mX.Length;
            if (n < 3) { return 0; }
            double[] steps = Enumerable.Range(0, n - 1).Select(i => Distance(i, i + 1)).ToArray();
            double[] sorted = steps.OrderBy(s => s).ToArray();
            double median = (sorted[(sorted.Length - 1) / 2] + sorted[sorted.Length / 2]) / 2;
            int spikes = 0;
            for (int i = 1; i < n - 1; i++)
            {
                if (steps[i - 1] > 5 * median && steps[i] > 5 * median) { spikes++; }
            }
            return (double)spikes / n;
        }

        /// <summary>
        /// Drops the samples farther from the fitted sphere than three times the RMS, so that a
        /// later fit is made on the rest.
        /// </summary>
        public void DetectOutliers()
        {
            if (!FitSphere()) { return; }
            int[] kept = Enumerable.Range(0, mX.Length)
                .Where(i => Math.Abs(DistanceFromCentre(i) - mRadius) <= 3 * mRms).ToArray();
            mX = kept.Select(i => mX[i]).ToArray();
            mY = kept.Select(i => mY[i]).ToArray();
            mZ = kept.Select(i => mZ[i]).ToArray();
        }

        // Least squares on x^2 + y^2 + z^2 = 2ax + 2by + 2cz + d, whose sphere has centre (a, b, c)
        // and radius^2 = d + a^2 + b^2 + c^2. The samples are first centred on their mean and
        // scaled to unit RMS length so that the normal equations stay well conditioned.
        private bool FitSphere()
        {
            int n = mX.Length;
            if (n < 4) { return false; }
            double meanX = mX.Average();
            double meanY = mY.Average();
            double meanZ = mZ.Average();
            double scale = Math.Sqrt(Enumerable.Range(0, n).Average(i =>
                Square(mX[i] - meanX) + Square(mY[i] - meanY) + Square(mZ[i] - meanZ)));
            if (scale == 0) { return false; }

            double[,] normal = new double[4, 5];
            for (int i = 0; i < n; i++)
            {
                double[] row = { 2 * (mX[i] - meanX) / scale, 2 * (mY[i] - meanY) / scale, 2 * (mZ[i] - meanZ) / scale, 1 };
                double rhs = (row[0] * row[0] + row[1] * row[1] + row[2] * row[2]) / 4;
                for (int j = 0; j < 4; j++)
                {
                    for (int k = 0; k < 4; k++) { normal[j, k] += row[j] * row[k]; }
                    normal[j, 4] += row[j] * rhs;
                }
            }
            double[] solution = Solve(normal, 1e-9 * n);
            if (solution == null) { return false; }

            double radiusSquared = solution[3] + Square(solution[0]) + Square(solution[1]) + Square(solution[2]);
            if (radiusSquared <= 0) { return false; }
            mCentreX = meanX + solution[0] * scale;
            mCentreY = meanY + solution[1] * scale;
            mCentreZ = meanZ + solution[2] * scale;
            mRadius = Math.Sqrt(radiusSquared) * scale;
            mRms = Math.Sqrt(Enumerable.Range(0, n).Average(i => Square(DistanceFromCentre(i) - mRadius)));
            return true;
        }

        // Gauss-Jordan elimination with partial pivoting on an augmented 4 x 5 matrix; null when
        // a pivot is below the tolerance, i.e. the samples don't fix a sphere.
        private static double[] Solve(double[,] m, double tolerance)
        {
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++)
                {
                    if (Math.Abs(m[r, col]) > Math.Abs(m[pivot, col])) { pivot = r; }
                }
                if (Math.Abs(m[pivot, col]) < tolerance) { return null; }
                for (int c = 0; c < 5; c++)
                {
                    double t = m[col, c]; m[col, c] = m[pivot, c]; m[pivot, c] = t;
                }
                for (int r = 0; r < 4; r++)
                {
                    if (r == col) { continue; }
                    double f = m[r, col] / m[col, col];
                    for (int c = col; c < 5; c++) { m[r, c] -= f * m[col, c]; }
                }
            }
            return Enumerable.Range(0, 4).Select(r => m[r, 4] / m[r, r]).ToArray();
        }

        private double DistanceFromCentre(int i)
        {
            return Math.Sqrt(Square(mX[i] - mCentreX) + Square(mY[i] - mCentreY) + Square(mZ[i] - mCentreZ));
        }

        private double Distance(int i, int j)
        {
            return Math.Sqrt(Square(mX[i] - mX[j]) + Square(mY[i] - mY[j]) + Square(mZ[i] - mZ[j]));
        }

        private static double StandardDeviation(double[] values)
        {
            double mean = values.Average();
            return Math.Sqrt(values.Average(v => Square(v - mean)));
        }

        private static double Square(double v)
        {
            return v * v;
        }
    }
}
