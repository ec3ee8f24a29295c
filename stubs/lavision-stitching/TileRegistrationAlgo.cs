// Stand-in for the LaVision stitching SDK (namespace LaVision.Stitching) that 038's
// StitchingFFTController calls: TileRegistrationAlgo.RegisterTiles, InputTile, StitchingParams,
// TileResult. Each pair of overlapping tiles is registered by phase correlation of the overlap
// strips (FFT), the shift is checked by normalized cross-correlation, and the tiles are placed
// along a maximum spanning tree of these qualities, starting from the first tile.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CYVELIA.LORROLIO;

namespace LaVision.Stitching
{
    public class InputTile
    {
        public string Id { get; set; }
        public PointF InitTilePos { get; set; }
        public CSVImageROI ImageRoi { get; set; }
    }

    public class StitchingParams
    {
        /// <summary>Debug: report every tile at its initial position.</summary>
        public bool DebugFoundPosSameAsInit { get; set; }
        /// <summary>Largest shift searched between two tiles, in pixels (x and y).</summary>
        public int MaxDisplacementXY { get; set; }
        public int NumOfThreads { get; set; }
    }

    public class TileResult
    {
        public string Id { get; set; }
        public PointF FoundTilePos { get; set; }
    }

    public static class TileRegistrationAlgo
    {
        private class Link
        {
            public int A, B;
            public Point Shift; // found position of B minus nominal, relative to A
            public double Quality;
        }

        public static List<TileResult> RegisterTiles(List<InputTile> tiles, StitchingParams parameters)
        {
            int n = tiles.Count;
            var found = tiles.Select(t => t.InitTilePos).ToArray();
            if (!parameters.DebugFoundPosSameAsInit && n > 1)
            {
                var pixels = tiles.Select(t => ReadPixels(t.ImageRoi)).ToArray();
                var links = new List<Link>();
                for (int a = 0; a < n; a++)
                    for (int b = a + 1; b < n; b++)
                    {
                        var link = RegisterPair(tiles[a], pixels[a], tiles[b], pixels[b], parameters.MaxDisplacementXY);
                        if (link != null)
                        {
                            link.A = a;
                            link.B = b;
                            links.Add(link);
                        }
                    }
                Place(tiles, links, found);
            }
            return tiles.Select((t, i) => new TileResult { Id = t.Id, FoundTilePos = found[i] }).ToList();
        }

        /// <summary>
        /// Prim's algorithm on the link qualities; a placed tile passes its correction to the next.
        /// Tiles with no link keep their initial position.
        /// </summary>
        private static void Place(List<InputTile> tiles, List<Link> links, PointF[] found)
        {
            var placed = new HashSet<int> { 0 };
            while (true)
            {
                Link best = null;
                foreach (var l in links)
                {
                    if (placed.Contains(l.A) == placed.Contains(l.B))
                        continue;
                    if (best == null || l.Quality > best.Quality)
                        best = l;
                }
                if (best == null)
                    break;
                int from = placed.Contains(best.A) ? best.A : best.B;
                int to = from == best.A ? best.B : best.A;
                int sign = from == best.A ? 1 : -1;
                PointF initFrom = tiles[from].InitTilePos, initTo = tiles[to].InitTilePos;
                found[to] = new PointF(found[from].X + (initTo.X - initFrom.X) + sign * best.Shift.X,
                                       found[from].Y + (initTo.Y - initFrom.Y) + sign * best.Shift.Y);
                placed.Add(to);
            }
        }

        private static Link RegisterPair(InputTile ta, float[,] a, InputTile tb, float[,] b, int maxDisp)
        {
            // nominal overlap in global coordinates
            var ra = new RectangleF(ta.InitTilePos, new SizeF(a.GetLength(1), a.GetLength(0)));
            var rb = new RectangleF(tb.InitTilePos, new SizeF(b.GetLength(1), b.GetLength(0)));
            var ov = Rectangle.Round(RectangleF.Intersect(ra, rb));
            if (ov.Width <= 2 * maxDisp + 8 || ov.Height <= 2 * maxDisp + 8)
                return null;

            int ax = (int)Math.Round(ov.X - ta.InitTilePos.X), ay = (int)Math.Round(ov.Y - ta.InitTilePos.Y);
            int bx = (int)Math.Round(ov.X - tb.InitTilePos.X), by = (int)Math.Round(ov.Y - tb.InitTilePos.Y);
            int w = Math.Min(ov.Width, Math.Min(a.GetLength(1) - ax, b.GetLength(1) - bx));
            int h = Math.Min(ov.Height, Math.Min(a.GetLength(0) - ay, b.GetLength(0) - by));

            int nw = NextPow2(w), nh = NextPow2(h);
            var fa = Strip(a, ax, ay, w, h, nw, nh);
            var fb = Strip(b, bx, by, w, h, nw, nh);
            Fft2D(fa, false);
            Fft2D(fb, false);
            // cross-power spectrum Fa * conj(Fb): its peak lies at the shift s with b(u) = a(u + s)
            for (int y = 0; y < nh; y++)
                for (int x = 0; x < nw; x++)
                {
                    Complex p = fa[y, x] * Complex.Conj(fb[y, x]);
                    double m = p.Abs();
                    fa[y, x] = m > 1e-12 ? p / m : new Complex(0, 0);
                }
            Fft2D(fa, true);

            Point best = Point.Empty;
            double bestVal = double.MinValue;
            for (int sy = -maxDisp; sy <= maxDisp; sy++)
                for (int sx = -maxDisp; sx <= maxDisp; sx++)
                {
                    double v = fa[(sy + nh) % nh, (sx + nw) % nw].Re;
                    if (v > bestVal)
                    {
                        bestVal = v;
                        best = new Point(sx, sy);
                    }
                }
            double q = Ncc(a, ax, ay, b, bx, by, w, h, best);
            if (double.IsNaN(q))
                return null;
            return new Link { Shift = best, Quality = q };
        }

        /// <summary>
        /// Normalized cross-correlation of b(u) and a(u + s) over their common part.
        /// </summary>
        private static double Ncc(float[,] a, int ax, int ay, float[,] b, int bx, int by, int w, int h, Point s)
        {
            double sa = 0, sb = 0, saa = 0, sbb = 0, sab = 0;
            int cnt = 0;
            for (int y = Math.Max(0, -s.Y); y < Math.Min(h, h - s.Y); y++)
                for (int x = Math.Max(0, -s.X); x < Math.Min(w, w - s.X); x++)
                {
                    double va = a[ay + y + s.Y, ax + x + s.X], vb = b[by + y, bx + x];
                    sa += va; sb += vb; saa += va * va; sbb += vb * vb; sab += va * vb;
                    cnt++;
                }
            if (cnt == 0)
                return double.NaN;
            double cov = sab - sa * sb / cnt, va2 = saa - sa * sa / cnt, vb2 = sbb - sb * sb / cnt;
            if (va2 <= 0 || vb2 <= 0)
                return 0;
            return cov / Math.Sqrt(va2 * vb2);
        }

        /// <summary>
        /// The strip without its mean, under a Hann window, zero padded to nw x nh.
        /// </summary>
        private static Complex[,] Strip(float[,] img, int x0, int y0, int w, int h, int nw, int nh)
        {
            double mean = 0;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    mean += img[y0 + y, x0 + x];
            mean /= (double)w * h;
            var res = new Complex[nh, nw];
            for (int y = 0; y < h; y++)
            {
                double wy = 0.5 - 0.5 * Math.Cos(2 * Math.PI * (y + 0.5) / h);
                for (int x = 0; x < w; x++)
                {
                    double wx = 0.5 - 0.5 * Math.Cos(2 * Math.PI * (x + 0.5) / w);
                    res[y, x] = new Complex((img[y0 + y, x0 + x] - mean) * wx * wy, 0);
                }
            }
            return res;
        }

        private static unsafe float[,] ReadPixels(CSVImageROI roi)
        {
            int w = (int)roi.GetWidth(), h = (int)roi.GetHeight();
            int bpc = (int)roi.GetNofBitsPerChannel();
            long line = roi.GetNextLineBytes(), pix = roi.GetNextPixelBytes();
            byte* p = roi.GetReadAccess();
            var res = new float[h, w];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    byte* q = p + y * line + x * pix;
                    res[y, x] = bpc <= 8 ? *q : bpc <= 16 ? *(ushort*)q : *(float*)q;
                }
            return res;
        }

        private static int NextPow2(int v)
        {
            int n = 1;
            while (n < v)
                n <<= 1;
            return n;
        }

        private static void Fft2D(Complex[,] data, bool inverse)
        {
            int h = data.GetLength(0), w = data.GetLength(1);
            var row = new Complex[w];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++) row[x] = data[y, x];
                Fft(row, inverse);
                for (int x = 0; x < w; x++) data[y, x] = row[x];
            }
            var col = new Complex[h];
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++) col[y] = data[y, x];
                Fft(col, inverse);
                for (int y = 0; y < h; y++) data[y, x] = col[y];
            }
        }

        /// <summary>
        /// In-place radix-2 FFT (length a power of two); the inverse is not scaled.
        /// </summary>
        private static void Fft(Complex[] a, bool inverse)
        {
            int n = a.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                    j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    var t = a[i]; a[i] = a[j]; a[j] = t;
                }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double ang = 2 * Math.PI / len * (inverse ? 1 : -1);
                var wl = new Complex(Math.Cos(ang), Math.Sin(ang));
                for (int i = 0; i < n; i += len)
                {
                    var wk = new Complex(1, 0);
                    for (int k = 0; k < len / 2; k++)
                    {
                        Complex u = a[i + k], v = a[i + k + len / 2] * wk;
                        a[i + k] = u + v;
                        a[i + k + len / 2] = u - v;
                        wk = wk * wl;
                    }
                }
            }
        }

        private struct Complex
        {
            public readonly double Re, Im;
            public Complex(double re, double im) { Re = re; Im = im; }
            public static Complex operator +(Complex a, Complex b) { return new Complex(a.Re + b.Re, a.Im + b.Im); }
            public static Complex operator -(Complex a, Complex b) { return new Complex(a.Re - b.Re, a.Im - b.Im); }
            public static Complex operator *(Complex a, Complex b) { return new Complex(a.Re * b.Re - a.Im * b.Im, a.Re * b.Im + a.Im * b.Re); }
            public static Complex operator /(Complex a, double d) { return new Complex(a.Re / d, a.Im / d); }
            public static Complex Conj(Complex a) { return new Complex(a.Re, -a.Im); }
            public double Abs() { return Math.Sqrt(Re * Re + Im * Im); }
        }
    }
}
