using System;
using System.Drawing;

namespace Library {
	/// <summary>
	/// 色の変換。色相は度（0 以上 360 未満、無彩色は NaN）、彩度・輝度・明度は 0 から 1。
	/// </summary>
	internal static class ConvertColor {
		/// <summary>
		/// 知覚輝度（0 から 1）。sqrt(0.299 R² + 0.587 G² + 0.114 B²)。
		/// </summary>
		internal static float PerceivedBrightness(Color c) {
			return (float)(Math.Sqrt(0.299 * c.R * c.R + 0.587 * c.G * c.G + 0.114 * c.B * c.B) / 255d);
		}

		/// <summary>
		/// 色相（度）と、最大値・最小値（0 から 1）。
		/// </summary>
		static double Hue(Color c, out double max, out double min) {
			double r = c.R / 255d, g = c.G / 255d, b = c.B / 255d;
			max = Math.Max(r, Math.Max(g, b));
			min = Math.Min(r, Math.Min(g, b));
			double d = max - min;
			if (d == 0) return double.NaN;
			double h = max == r ? (g - b) / d : max == g ? (b - r) / d + 2 : (r - g) / d + 4;
			h *= 60;
			return h < 0 ? h + 360 : h;
		}

		/// <summary>
		/// scale が正なら、値を 1/scale 刻み（色相は 360/scale 度刻み）に丸める。
		/// </summary>
		static void Round(ref double hue, ref double v1, ref double v2, double scale) {
			if (scale <= 0) return;
			if (!double.IsNaN(hue)) hue = Math.Round(hue / 360 * scale) % scale / scale * 360;
			v1 = Math.Round(v1 * scale) / scale;
			v2 = Math.Round(v2 * scale) / scale;
		}

		/// <summary>
		/// HSL（色相、彩度、輝度）。
		/// </summary>
		/// <param name="scale">正なら 1/scale 刻みに丸める（例: 240 は Windows の色の設定の刻み）。</param>
		internal static void HslFromColor(Color c, out double hue, out double sat, out double lum, double scale = 0) {
			hue = Hue(c, out double max, out double min);
			lum = (max + min) / 2;
			sat = max == min ? 0 : (max - min) / (1 - Math.Abs(2 * lum - 1));
			Round(ref hue, ref sat, ref lum, scale);
		}

		/// <summary>
		/// HSV（色相、彩度、明度）。
		/// </summary>
		/// <param name="scale">正なら 1/scale 刻みに丸める。</param>
		internal static void HsvFromColor(Color c, out double hue, out double sat, out double val, double scale = 0) {
			hue = Hue(c, out double max, out double min);
			val = max;
			sat = max == 0 ? 0 : (max - min) / max;
			Round(ref hue, ref sat, ref val, scale);
		}

		/// <summary>
		/// HSL から色。色相は 360 度で一周し（NaN は 0）、彩度・輝度は 0 から 1 に収める。
		/// </summary>
		internal static Color oColorFromHsl(double hue, double sat, double lum, int alpha = 255) {
			hue = double.IsNaN(hue) ? 0 : (hue % 360 + 360) % 360;
			sat = Math.Max(0, Math.Min(1, sat));
			lum = Math.Max(0, Math.Min(1, lum));
			double c = (1 - Math.Abs(2 * lum - 1)) * sat;
			double x = c * (1 - Math.Abs(hue / 60 % 2 - 1));
			double m = lum - c / 2;
			double r, g, b;
			if (hue < 60) { r = c; g = x; b = 0; }
			else if (hue < 120) { r = x; g = c; b = 0; }
			else if (hue < 180) { r = 0; g = c; b = x; }
			else if (hue < 240) { r = 0; g = x; b = c; }
			else if (hue < 300) { r = x; g = 0; b = c; }
			else { r = c; g = 0; b = x; }
			return Color.FromArgb(alpha, (int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
		}
	}
}
