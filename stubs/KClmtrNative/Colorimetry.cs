// Stand-in for the K-10 native library: the colour conversions of a Measurement.
using System;

namespace KClmtrBase.KClmtrNative
{
    internal static class Colorimetry
    {
        public const double NitsPerFootLambert = 3.4262591;

        // CIE 1931 2° spectral locus, 380 to 700 nm in 5 nm steps (x, y).
        static readonly double[] Locus =
        {
            0.1741,0.0050, 0.1740,0.0050, 0.1738,0.0049, 0.1736,0.0049, 0.1733,0.0048, 0.1730,0.0048,
            0.1726,0.0048, 0.1721,0.0048, 0.1714,0.0051, 0.1703,0.0058, 0.1689,0.0069, 0.1669,0.0086,
            0.1644,0.0109, 0.1611,0.0138, 0.1566,0.0177, 0.1510,0.0227, 0.1440,0.0297, 0.1355,0.0399,
            0.1241,0.0578, 0.1096,0.0868, 0.0913,0.1327, 0.0687,0.2007, 0.0454,0.2950, 0.0235,0.4127,
            0.0082,0.5384, 0.0039,0.6548, 0.0139,0.7502, 0.0389,0.8120, 0.0743,0.8338, 0.1142,0.8262,
            0.1547,0.8059, 0.1929,0.7816, 0.2296,0.7543, 0.2658,0.7243, 0.3016,0.6923, 0.3373,0.6589,
            0.3731,0.6245, 0.4087,0.5896, 0.4441,0.5547, 0.4788,0.5202, 0.5125,0.4866, 0.5448,0.4544,
            0.5752,0.4242, 0.6029,0.3965, 0.6270,0.3725, 0.6482,0.3514, 0.6658,0.3340, 0.6801,0.3197,
            0.6915,0.3083, 0.7006,0.2993, 0.7079,0.2920, 0.7140,0.2859, 0.7190,0.2809, 0.7230,0.2770,
            0.7260,0.2740, 0.7283,0.2717, 0.7300,0.2700, 0.7311,0.2689, 0.7320,0.2680, 0.7327,0.2673,
            0.7334,0.2666, 0.7340,0.2660, 0.7344,0.2656, 0.7346,0.2654, 0.7347,0.2653,
        };

        public static void Fill(ref Measurement m, double X, double Y, double Z, in GamutSpec g)
        {
            m.BigX = m.BigXRaw = m.MinX = m.MaxX = X;
            m.BigY = m.BigYRaw = m.MinY = m.MaxY = Y;
            m.BigZ = m.BigZRaw = m.MinZ = m.MaxZ = Z;
            m.Averagingby = 1;
            double sum = X + Y + Z, d = X + 15 * Y + 3 * Z;
            m.CIE1931_x = sum > 0 ? X / sum : 0;
            m.CIE1931_y = sum > 0 ? Y / sum : 0;
            m.CIE1976_u = d > 0 ? 4 * X / d : 0;
            m.CIE1976_v = d > 0 ? 9 * Y / d : 0;

            double[] rgb = Multiply(Invert(RgbToXyz(g)), new[] { X, Y, Z });
            m.RGB_Red = rgb[0]; m.RGB_Green = rgb[1]; m.RGB_Blue = rgb[2];
            double max = Math.Max(rgb[0], Math.Max(rgb[1], rgb[2])), min = Math.Min(rgb[0], Math.Min(rgb[1], rgb[2]));
            double c = max - min, hue = 0;
            if (c > 0)
            {
                if (max == rgb[0]) hue = 60 * (((rgb[1] - rgb[2]) / c + 6) % 6);
                else if (max == rgb[1]) hue = 60 * ((rgb[2] - rgb[0]) / c + 2);
                else hue = 60 * ((rgb[0] - rgb[1]) / c + 4);
            }
            m.Hue = hue; m.Saturation = max > 0 ? c / max : 0; m.Value = max;

            double[] w = White(g);
            double fx = LabF(X / w[0]), fy = LabF(Y / w[1]), fz = LabF(Z / w[2]);
            m.Lab_L = 116 * fy - 16; m.Lab_a = 500 * (fx - fy); m.Lab_b = 200 * (fy - fz);
            m.LCh_C = Math.Sqrt(m.Lab_a * m.Lab_a + m.Lab_b * m.Lab_b);
            m.LCh_h = (Math.Atan2(m.Lab_b, m.Lab_a) * 180 / Math.PI + 360) % 360;

            if (sum > 0)
            {
                Cct(m.CIE1931_x, m.CIE1931_y, out m.ColorTemperature_K, out m.ColorTemperature_duv);
                DominantWavelength(m.CIE1931_x, m.CIE1931_y, g, out m.Wavelength_nm, out m.Wavelength_duv);
            }
            m.RedRange = RangeOf(X); m.GreenRange = RangeOf(Y); m.BlueRange = RangeOf(Z);
        }

        public static MeasurementRange RangeOf(double value)
        {
            int range = 1;
            for (double limit = 0.5; value >= limit && range < 6; limit *= 10) range++;
            return (MeasurementRange)range;
        }

        public static void XyToXyz(double x, double y, double Y, out double X, out double Z)
        {
            X = y > 0 ? x * Y / y : 0;
            Z = y > 0 ? (1 - x - y) * Y / y : 0;
        }

        public static void UvPrimeToXy(double u, double v, out double x, out double y)
        {
            double d = 6 * u - 16 * v + 12;
            x = 9 * u / d; y = 4 * v / d;
        }

        static void XyToUvPrime(double x, double y, out double u, out double v)
        {
            double d = -2 * x + 12 * y + 3;
            u = 4 * x / d; v = 9 * y / d;
        }

        static double LabF(double t) => t > 216.0 / 24389 ? Math.Cbrt(t) : (24389.0 / 27 * t + 16) / 116;

        public static double[] White(in GamutSpec g)
        {
            XyToXyz(g.whiteX, g.whiteY, g.whiteBigY, out double X, out double Z);
            return new[] { X, g.whiteBigY, Z };
        }

        /// <summary>Matrix whose columns are the primaries' XYZ, scaled so RGB (1,1,1) is the white.</summary>
        public static double[,] RgbToXyz(in GamutSpec g)
        {
            double[] xs = { g.redX, g.greenX, g.blueX }, ys = { g.redY, g.greenY, g.blueY };
            var p = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                p[0, i] = xs[i] / ys[i]; p[1, i] = 1; p[2, i] = (1 - xs[i] - ys[i]) / ys[i];
            }
            double[] s = Multiply(Invert(p), White(g));
            for (int i = 0; i < 3; i++)
                for (int r = 0; r < 3; r++) p[r, i] *= s[i];
            return p;
        }

        public static double[] Multiply(double[,] a, double[] v)
        {
            var r = new double[3];
            for (int i = 0; i < 3; i++) r[i] = a[i, 0] * v[0] + a[i, 1] * v[1] + a[i, 2] * v[2];
            return r;
        }

        public static double[,] Invert(double[,] a)
        {
            double det = a[0, 0] * (a[1, 1] * a[2, 2] - a[1, 2] * a[2, 1])
                       - a[0, 1] * (a[1, 0] * a[2, 2] - a[1, 2] * a[2, 0])
                       + a[0, 2] * (a[1, 0] * a[2, 1] - a[1, 1] * a[2, 0]);
            var r = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    int r0 = (j + 1) % 3, r1 = (j + 2) % 3, c0 = (i + 1) % 3, c1 = (i + 2) % 3;
                    r[i, j] = (a[r0, c0] * a[r1, c1] - a[r0, c1] * a[r1, c0]) / det;
                }
            return r;
        }

        // Planckian locus in CIE 1960 uv (Kim et al. cubic approximation, 1667 K to 25000 K).
        static void Planck(double T, out double u, out double v)
        {
            double t = 1e3 / T, x = T < 4000
                ? -0.2661239 * t * t * t - 0.2343589 * t * t + 0.8776956 * t + 0.179910
                : -3.0258469 * t * t * t + 2.1070379 * t * t + 0.2226347 * t + 0.240390;
            double y = T < 2222 ? -1.1063814 * x * x * x - 1.34811020 * x * x + 2.18555832 * x - 0.20219683
                     : T < 4000 ? -0.9549476 * x * x * x - 1.37418593 * x * x + 2.09137015 * x - 0.16748867
                     : 3.0817580 * x * x * x - 5.87338670 * x * x + 3.75112997 * x - 0.37001483;
            XyToUvPrime(x, y, out u, out v);
            v = v * 2 / 3;
        }

        /// <summary>Unit normal of the locus at T, pointing to the side of positive duv (greener).</summary>
        static void PlanckNormal(double T, out double nu, out double nv)
        {
            Planck(T * 0.999, out double u0, out double v0);
            Planck(T * 1.001, out double u1, out double v1);
            double du = u1 - u0, dv = v1 - v0, len = Math.Sqrt(du * du + dv * dv);
            nu = dv / len; nv = -du / len;
            if (nv < 0) { nu = -nu; nv = -nv; }
        }

        public static void Cct(double x, double y, out double T, out double duv)
        {
            XyToUvPrime(x, y, out double u, out double v);
            v = v * 2 / 3;
            Func<double, double> dist = mired => { Planck(1e6 / mired, out double pu, out double pv); return (pu - u) * (pu - u) + (pv - v) * (pv - v); };
            double best = 40;
            for (double mired = 40; mired <= 600; mired += 1) if (dist(mired) < dist(best)) best = mired;
            double lo = Math.Max(40, best - 1), hi = Math.Min(600, best + 1);
            for (int i = 0; i < 60; i++)
            {
                double m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (dist(m1) < dist(m2)) hi = m2; else lo = m1;
            }
            T = 1e6 / ((lo + hi) / 2);
            Planck(T, out double lu, out double lv);
            PlanckNormal(T, out double nu, out double nv);
            duv = (u - lu) * nu + (v - lv) * nv;
        }

        public static void FromCct(double T, double duv, out double x, out double y)
        {
            Planck(T, out double u, out double v);
            PlanckNormal(T, out double nu, out double nv);
            u += duv * nu; v += duv * nv;
            UvPrimeToXy(u, v * 1.5, out x, out y);
        }

        /// <summary>Dominant wavelength seen from the gamut white (negative: complementary, purple
        /// side) and the distance from that white in u'v'.</summary>
        public static void DominantWavelength(double x, double y, in GamutSpec g, out double nm, out double duv)
        {
            XyToUvPrime(x, y, out double u, out double v);
            XyToUvPrime(g.whiteX, g.whiteY, out double wu, out double wv);
            duv = Math.Sqrt((u - wu) * (u - wu) + (v - wv) * (v - wv));
            nm = 0;
            if (duv == 0) return;
            foreach (int sign in new[] { 1, -1 })
            {
                double dx = sign * (x - g.whiteX), dy = sign * (y - g.whiteY);
                for (int i = 0; i + 3 < Locus.Length; i += 2)
                {
                    double ax = Locus[i], ay = Locus[i + 1], bx = Locus[i + 2] - ax, by = Locus[i + 3] - ay;
                    double den = dx * by - dy * bx;
                    if (den == 0) continue;
                    double t = ((ax - g.whiteX) * by - (ay - g.whiteY) * bx) / den;
                    double s = ((ax - g.whiteX) * dy - (ay - g.whiteY) * dx) / den;
                    if (t > 0 && s >= 0 && s <= 1)
                    {
                        nm = sign * (380 + 5 * (i / 2 + s));
                        return;
                    }
                }
            }
        }

        public static void FromWavelength(double nm, double duv, in GamutSpec g, out double x, out double y)
        {
            double pos = (Math.Abs(nm) - 380) / 5;
            int i = Math.Clamp((int)pos, 0, Locus.Length / 2 - 2);
            double s = pos - i;
            double lx = Locus[2 * i] + s * (Locus[2 * i + 2] - Locus[2 * i]);
            double ly = Locus[2 * i + 1] + s * (Locus[2 * i + 3] - Locus[2 * i + 1]);
            XyToUvPrime(lx, ly, out double lu, out double lv);
            XyToUvPrime(g.whiteX, g.whiteY, out double wu, out double wv);
            double du = lu - wu, dv = lv - wv, len = Math.Sqrt(du * du + dv * dv) * Math.Sign(nm);
            UvPrimeToXy(wu + duv * du / len, wv + duv * dv / len, out x, out y);
        }
    }
}
