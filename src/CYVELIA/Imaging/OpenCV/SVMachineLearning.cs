using System;
using System.Collections.Generic;
using System.Drawing;

namespace CYVELIA.Imaging.OpenCV
{
    /// <summary> <!-- SVMachineLearning -->
    /// Helpers for the ICP fit of marker positions: nearest neighbour search and the rigid
    /// transform that best maps one point set onto another. The point sets are small, so both
    /// are computed directly.
    /// </summary> <!-- SVMachineLearning -->
    public static class SVMachineLearning
    {
        /// <summary>
        /// For each query point the k nearest data points: indices[j][q] is the index in data of
        /// the (j+1)-th nearest point to query[q], distances[j][q] its Euclidean distance. With
        /// fewer than k data points, the missing neighbours are -1 at distance infinity.
        /// </summary>
        public static void KNNSearch(List<Point> data, List<Point> query, int k, ref List<List<int>> indices, ref List<List<double>> distances)
        {
            indices = new List<List<int>>(k);
            distances = new List<List<double>>(k);
            for (int j = 0; j < k; j++)
            {
                indices.Add(new List<int>(query.Count));
                distances.Add(new List<double>(query.Count));
            }

            int[] order = new int[data.Count];
            double[] dist = new double[data.Count];
            foreach (Point q in query)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    order[i] = i;
                    double dx = data[i].X - q.X, dy = data[i].Y - q.Y;
                    dist[i] = Math.Sqrt(dx * dx + dy * dy);
                }
                // Stable for equal distances: the lower index comes first.
                Array.Sort(order, (a, b) => dist[a] != dist[b] ? dist[a].CompareTo(dist[b]) : a.CompareTo(b));
                for (int j = 0; j < k; j++)
                {
                    indices[j].Add(j < order.Length ? order[j] : -1);
                    distances[j].Add(j < order.Length ? dist[order[j]] : double.PositiveInfinity);
                }
            }
        }

        /// <summary>
        /// Least squares rotation R (2x2) and translation T with dst[i] ≈ R * src[i] + T for the
        /// pairs src[i], dst[i] (the SVD solution of the ICP step, without reflection). Empty sets
        /// give the identity.
        /// </summary>
        public static void FindBestTransform(List<Point> src, List<Point> dst, ref float[,] R, ref float[] T)
        {
            int n = Math.Min(src.Count, dst.Count);
            double sx = 0, sy = 0, dx = 0, dy = 0;
            for (int i = 0; i < n; i++)
            {
                sx += src[i].X; sy += src[i].Y;
                dx += dst[i].X; dy += dst[i].Y;
            }
            if (n > 0)
            {
                sx /= n; sy /= n; dx /= n; dy /= n;
            }

            double dot = 0, cross = 0;
            for (int i = 0; i < n; i++)
            {
                double ax = src[i].X - sx, ay = src[i].Y - sy;
                double bx = dst[i].X - dx, by = dst[i].Y - dy;
                dot += ax * bx + ay * by;
                cross += ax * by - ay * bx;
            }
            double angle = (dot == 0 && cross == 0) ? 0 : Math.Atan2(cross, dot);
            double c = Math.Cos(angle), s = Math.Sin(angle);

            R = new float[2, 2] { { (float)c, (float)-s }, { (float)s, (float)c } };
            T = new float[2] { (float)(dx - (c * sx - s * sy)), (float)(dy - (s * sx + c * sy)) };
        }
    }
}
