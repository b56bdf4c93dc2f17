/*
 * Gathers Windows desktop helpers in one static class: clamping forms onto a screen while allowing
 * for the invisible DWM frame, reading window styles, z-order, pixels, DPI and GDI/USER counts
 * through Win32, estimating an icon's background color, and formatting sizes, dates, spans, access
 * keys and Shift-JIS-width-limited text. bNeedShow relies on bOverlappedWin, which walks the
 * z-order with GetWinStyle and GetWinExStyle; LimitWidth measures with StringWidth;
 * ScreenDpiWithRetry loops over ScreenDpi and waits with Delay. RegWatcher blocks a background
 * thread on registry change notifications and calls back, through a synchronizing object when one
 * is set. ShStockIconBitmap refills one static struct on every call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace Library {
    //----------------------------------------------------------------------
    internal static partial class Util {
        //------------------------------------------------------------------
        private const string SizeUnit = "KMGTPEZY";
        /// <summary>
        /// Digits then letters; Ack and cSck index into KeyN + KeyA (or the reverse) modulo the
        /// combined length of 36, so any non-negative n maps to a key character and larger n wraps
        /// around.
        /// </summary>
        private const string KeyN = "1234567890";
        private const string KeyA = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        //------------------------------------------------------------------
        #region ShStockIconBitmap()

		private static NativeMethods.SHSTOCKICONINFO StockIconInfo = new NativeMethods.SHSTOCKICONINFO {
			cbSize = (UInt32)Marshal.SizeOf(typeof(NativeMethods.SHSTOCKICONINFO)) };

        /// <summary>
        /// ショートカットの矢印等の、Icon.ExtractIconでは取得できないアイコンを取得。
        /// </summary>
        /// <param name="siid">NativeMethods.SHSTOCKICONID。</param>
        /// <param name="small">true だと16x16。false だと32x32。</param>
		internal static Bitmap ShStockIconBitmap(int siid, bool small) {
			//	5:shortcut, 30:processor, 43:volume, 67:folder
			UInt32 uFlags = 0x100;	//	SHGSI_ICON
			uFlags |= small ? 0x1u : 0x0u;	//	SHGSI_SMALLICON : SHGSI_LARGEICON
			// The static StockIconInfo is passed by ref and refilled on each call; its cbSize was
			// set once in the initializer and must stay equal to the struct size, because the API
			// checks it before writing.
			if (NativeMethods.SHGetStockIconInfo(siid, uFlags, ref StockIconInfo) != NativeMethods.S_OK) {
				return null;
			}
			// A success result can still carry a zero icon handle, and Icon.FromHandle must not
			// receive zero, so this case also yields null.
			if (StockIconInfo.hIcon == IntPtr.Zero) {
				return null; //if uFlags doesn't support siid.
			}
			// The bitmap is created before the handle is destroyed below; the caller owns the
			// returned Bitmap and must dispose it.
			Bitmap bmp = Icon.FromHandle(StockIconInfo.hIcon).ToBitmap();

			// The shell allocates hIcon for the caller, so it is destroyed on every path that got
			// one; the bitmap no longer needs it.
			NativeMethods.DestroyIcon(StockIconInfo.hIcon);

			//	Icon.FromHandle(siInfo.hIcon) が返したIconは
			//	つまり hIcon はコピーで、
			//	ico.ToBitmap() が返した Bitmap は
			//	つまりこれもまた独立した別のコピー。

			return bmp;
		}
		#endregion
		//------------------------------------------------------------------
		#region ImeIsOn()
		internal static bool ImeIsOn(Control con) {
			// Reading Handle forces creation of the control's window if it does not exist yet.
			IntPtr hWnd = con.Handle;
			IntPtr hImc = NativeMethods.ImmGetContext(hWnd);
			// No input context means no IME is attached, which is reported as off; nothing was
			// obtained, so nothing is released.
			if (hImc == IntPtr.Zero) return false;
			bool bIsOn = NativeMethods.ImmGetOpenStatus(hImc);
			// The context from ImmGetContext is released before returning, after its open status
			// has been read.
			NativeMethods.ImmReleaseContext(hWnd, hImc);
			return bIsOn;
		}

		#endregion
		//------------------------------------------------------------------
		#region IsTopMost
		internal static bool IsTopMost(IntPtr hWnd) {
			// ToInt64 widens the pointer-sized result on both 32- and 64-bit processes; only the
			// topmost bit of the extended style is tested.
			return (NativeMethods.GetWindowLongPtr(hWnd, NativeMethods.GWL_EXSTYLE).ToInt64()
				& NativeMethods.WS_EX_TOPMOST) != 0;
		}
		#endregion
		//------------------------------------------------------------------
		#region sWallPaperSourcePath
		internal static string sWallPaperSourcePath() {
			int V1 = Environment.OSVersion.Version.Major;
			int V2 = Environment.OSVersion.Version.Minor;

			// b is true for major version 10 and up, 5 and below, or exactly 6.0, which read
			// WallPaper under Control Panel\Desktop; versions 6.1 to 6.3 read WallpaperSource from
			// the other key. Example: 6.1 gives b false.
			bool b = V1 >= 10 || V1 <= 5 || V1 == 6 && V2 == 0;
			string sPath = b ? @"Control Panel\Desktop" : @"Software\Microsoft\Internet Explorer\Desktop\General";
			string sName = b ? "WallPaper" : "WallpaperSource";
			RegistryKey oKey = Registry.CurrentUser.OpenSubKey(sPath);
			// A missing key yields null rather than an exception.
			if (oKey == null) return null;
			// A missing value also yields null through the null-conditional call; any other value
			// is turned into text with ToString.
			string sDesktopBgPath = oKey.GetValue(sName)?.ToString();
			oKey.Close();
			return sDesktopBgPath;
		}
		#endregion
		//------------------------------------------------------------------
		#region Form.Location

		internal static bool bAdjustLocation(Form oForm) {
			// Topmost forms may cover the taskbar, so they are kept within the full screen bounds,
			// others within the working area. The area is widened by BoundsToExtend so that the
			// visible frame, not the larger Bounds, is what must fit.
			Screen oScreen = Screen.FromControl(oForm);
			Rectangle oArea = BoundsToExtend(oForm, oForm.TopMost ? oScreen.Bounds : oScreen.WorkingArea);
			return bAdjustLocation(oForm, oArea);
		}

		/// <summary>
		/// Moves the form only when clamping changed its position, so an in-range form gets no
		/// Location assignment; returns whether it moved.
		/// </summary>
		internal static bool bAdjustLocation(Form oForm, Rectangle oArea) {
			Point oLocAdj;
			bool bAdj = bAdjustLocation(oForm.Bounds, oArea, out oLocAdj);
			if (bAdj) {
				oForm.Location = oLocAdj;
			}
			return bAdj;
		}

		internal static bool bAdjustLocation(Rectangle oBounds, Rectangle oArea, out Point oLocAdj) {
			return bAdjustLocation(oBounds.Location, oBounds.Size, oArea, out oLocAdj);
		}

		/// <summary>
		/// Clamps each axis separately and returns true if either moved. The near edge is tested
		/// first, so a form wider than the area with X left of it is aligned to the left edge and
		/// still extends past the right. Example: area 0..1920, X 1800, width 300: 1800 + 300 &gt;
		/// 1920, so X becomes 1620.
		/// </summary>
		internal static bool bAdjustLocation(Point oLoc, Size oSize, Rectangle oArea, out Point oLocAdj) {
			bool bAdjX = true;
			bool bAdjY = true;

			// oLocAdj starts as the input, so an axis needing no change keeps its original
			// coordinate.
			oLocAdj = oLoc;

			if (oLocAdj.X < oArea.Left) {
				oLocAdj.X = oArea.Left;
			} else if (oLocAdj.X + oSize.Width > oArea.Right) {
				oLocAdj.X = oArea.Right - oSize.Width;
			} else bAdjX = false;

			if (oLocAdj.Y < oArea.Top) {
				oLocAdj.Y = oArea.Top;
			} else if (oLocAdj.Y + oSize.Height > oArea.Bottom) {
				oLocAdj.Y = oArea.Bottom - oSize.Height;
			} else bAdjY = false;

			return bAdjX || bAdjY;
		}

		#endregion
		//------------------------------------------------------------------
		#region System.DateTime DwmGetWindowAttribute方面

		internal static bool DwmGetExtendFrameRECT(IntPtr hWnd, out NativeMethods.RECT rc) {
			// The struct size is passed so the API knows how many bytes it may write into rc.
			int iSize = Marshal.SizeOf(typeof(NativeMethods.RECT));
			// Only S_OK counts as success; any other result makes BoundsToExtend fall back to the
			// unchanged rectangle.
			return NativeMethods.DwmGetWindowAttribute(
				hWnd, NativeMethods.DWMWA.EXTENDED_FRAME_BOUNDS, out rc, iSize)
				== NativeMethods.S_OK;
		}

		/// <summary>
		/// Translates rect so that clamping the form's Bounds into it keeps the DWM-drawn visible
		/// frame inside the original rect. Example: form.Left 100 with the visible frame's left at
		/// 107 turns rect.Left 0 into -7, letting the invisible 7-pixel border go off-screen. Width
		/// and height grow by the total invisible border. If the DWM query fails, rect is returned
		/// unchanged.
		/// </summary>
		internal static Rectangle BoundsToExtend(Form form, Rectangle rect) {
			NativeMethods.RECT rcExtend;
			if (!DwmGetExtendFrameRECT(form.Handle, out rcExtend)) {
				return rect;
			}
			return new Rectangle(
				rect.Left - rcExtend.Left + form.Left,
				rect.Top - rcExtend.Top + form.Top,
				rect.Width - rcExtend.Width + form.Width,
				rect.Height - rcExtend.Height + form.Height);
		}

		#endregion
		//------------------------------------------------------------------
		//	入力dXで、直線yの値を得る。
		internal static double dCalcLinearValue(double dX0, double dX1, double dY0, double dY1, double dXvalue) {
			// Builds the line through (dX0, dY0) and (dX1, dY1) and evaluates it at dXvalue,
			// extrapolating outside the range. Example: points (0, 0) and (10, 100) at 5 give 50.
			// Equal dX0 and dX1 divide by zero in double arithmetic, which yields infinity or NaN
			// rather than an exception.
			double dSlope = (dY1 - dY0) / (dX1 - dX0);
			double dInterceptY = dY0 - dSlope * dX0;
			return dSlope * dXvalue + dInterceptY;
		}
		//------------------------------------------------------------------
		//	dSize / pow( dKilo, X ) <= 1000 に最小のXを超えた文字を返す。
		//	戻り値は例"234 KB"。nDigitMin で、Xを大きくする数値の長さを設定できる。
		internal static string sLucidSize(
				double dSize,
				double dKilo,
				int iDigitMin,
				string sUnit = null,
				string sFormat = @"#,0") {
			// i ends as the unit index: 0 for no prefix, otherwise the prefix letter SizeUnit[i -
			// 1].
			int i;
			double dIdx = 0;
			// Picks the smallest power of dKilo whose rounded quotient drops below 1000.
			for (i = 0; i < SizeUnit.Length; i++) {
				dIdx = Math.Round(dSize / Math.Pow(dKilo, i), 0, MidpointRounding.AwayFromZero);
				if (dIdx < 1000) break;
			}
			// Then steps back to smaller units while the rounded value has fewer than iDigitMin
			// digits. Example: 1536 with dKilo 1024 first gives 2 at i 1 (1.5 rounds away from
			// zero); with iDigitMin 3, 2 < 100 steps back to i 0 and 1536.
			while (i > 0 && dIdx < Math.Pow(10, iDigitMin - 1)) {
				i--;
				dIdx = Math.Round(dSize / Math.Pow(dKilo, i), 0, MidpointRounding.AwayFromZero);
			}
			// The default "#,0" adds the current culture's group separators and shows no decimals.
			string s = dIdx.ToString(sFormat);
			// Without a prefix, sUnit gets its own space-separated suffix only when given, e.g.
			// "1,536 B"; with a prefix, the letter and sUnit follow one space, e.g. "2 KB", or "2
			// K" when sUnit is null.
			if (i == 0) {
				if (sUnit != null) s += " " + sUnit;
			} else {
				s += " " + SizeUnit[i-1] + sUnit;
			}
			return s;
		}
		//------------------------------------------------------------------
		#region oGetBackColor
		//
		//	Bitmapから多数色を除いて平均する。
		//
		internal static Color oGetBackColor(Bitmap oBmp) {
			//--------------------------------------------------------------
			#region iDiffColor2()
			//  RGB距離の2乗
			int iDiffColor2(Color oAve,Color oP) {
				int r=(oP.R-oAve.R);
				int g=(oP.G-oAve.G);
				int b=(oP.B-oAve.B);
				return r*r+g*g+b*b;
			}
			//--------------------------------------------------------------
			#endregion

			List<Color> oPixels = new List<Color>();
			// GetPixel reads every pixel one by one into a list, which the passes below shrink.
			int iPwid = oBmp.Width;
			int iPhei = oBmp.Height;
			int iPsiz = iPwid * iPhei;
			for (int y = 0; y < iPhei; y++) {
				for (int x = 0; x < iPwid; x++) {
					oPixels.Add(oBmp.GetPixel(x, y));
				}
			}

			// iPlim is the pixel count at which trimming stops: a third of all pixels, but at
			// least 5. Example: a 16x16 icon has 256 pixels, giving iPlim 85 and iPsiz2 25.
			int iPlim = Math.Max(iPsiz / 3, 5);
				//	アイコンの色数が多い場合に、最下限の画素数になるように、
				//	外れ値色は3分の1までしか除かないとする。残りを背景色の平均値とする。
				//	最下限画素数 iPlim はアイコン中心2X2画素と推定される。
			Color oMedian = Color.Empty;
			int iCount = 0;
			// iPsiz2, a tenth of the original count, is how many of the farthest pixels each pass
			// aims to drop.
			int iPsiz2 = iPsiz / 10;
			int c = iPsiz;
			// Each pass takes the per-channel median, then removes the pixels farthest from it, so
			// the remaining colors converge on the dominant one. The returned median is the one
			// computed at the start of the last pass, before that pass's removal.
			do {
				iCount++;
				oMedian = oMedianColor(oPixels.ToArray());
						//	外れ値は、8ビット値を色数無視で比較してあまり意味はない。

				//	小数点以下を四捨五入しているが、ほとんど同じ値なので切り捨てと同じ。
				//	XとYを入れ替えて計算しても大差ない。
				//	安定する繰り返し回数は、7回、457回、3回。
				//	この最小値の色を背景色とみなす案もありそうだが、
				//	24BPPBitmapをコピーしたGDI+Bitmapは各pixelが同じ色でも
				//	記録する値にかなりばらつきがで、誤検知が起きた。
				if (c <= iPlim) break;

				//	現在のmedianから最遠(最も色が異なる)Pixelのうちn個を外れ値とみなして除外する。
				int iValueMax = iDiffColor2(oMedian, oPixels[0]);
				// aValue keeps distances in pixel order so its indices still match oPixels for the
				// removal below.
				int[] aValue = new int[c];
				aValue[0] = iValueMax;
				for (int i = 1; i < c; i++) {
					aValue[i] = iDiffColor2(oMedian, oPixels[i]);
				}
					//	距離を比較する指標は、8ビット値の差を2乗して各々加算したもの。
					//	pow(R差,2)+pow(G差,2)+pow(B差,2)で色空間の距離を求めるのだが、根号を外しても大小の比較はできる。
				int[] aSorted = (int[])aValue.Clone();
				// The sorted copy yields the threshold: the distance at position c - iPsiz2, so
				// about iPsiz2 pixels lie at or above it; every pixel tied with the threshold is
				// removed too, which can remove more.
				Array.Sort(aSorted);
				int iDistMin = aSorted[(c < iPsiz2) ? 0 : c - iPsiz2];
				// Removing from the end backward keeps the lower indices valid while RemoveAt
				// shifts the list.
				for (int i = c-1; i >= 0; i--) {
					if (aValue[i] >= iDistMin) oPixels.RemoveAt(i);
				}
				// c is refreshed from the list because ties make the number removed vary.
				c = oPixels.Count;
			} while (c > iPlim);
			return oMedian;
		}

		//	RGBの中央値
		internal static Color oMedianColor(Color[] oaPix) {
			// Takes the median of each channel separately, so the result need not match any input
			// pixel's color. For an even count the upper middle element is used: four values give
			// index 2. Alpha is dropped and the result is opaque.
			int c = oaPix.Length;
			byte[] aR = new byte[c];
			byte[] aG = new byte[c];
			byte[] aB = new byte[c];
			for (int i=0; i<c; i++) {
				Color oC = oaPix[i];
				aR[i] = oC.R;
				aG[i] = oC.G;
				aB[i] = oC.B;
			}
			Array.Sort(aR);
			Array.Sort(aG);
			Array.Sort(aB);
			int i2=c/2;
			return Color.FromArgb(aR[i2],aG[i2],aB[i2]);
		}
		#endregion
		//------------------------------------------------------------------
		#region string sFileAssociation
		internal static string AssociatedExecutable(string sExt) {
			// Uses the two-call pattern: the first call with no buffer only reports the needed
			// length in characters, the second fills a buffer of that size.
			uint nBuffLength = 0;
			NativeMethods.AssocQueryString(
				NativeMethods.AssocF.Init_IgnoreUnknown,
				NativeMethods.AssocStr.Executable,
				sExt, null, null, ref nBuffLength);
			// A zero length means nothing is associated with the extension, so null is returned
			// without the second call.
			if (nBuffLength == 0) return null;
			StringBuilder sbBuffer = new StringBuilder((int)nBuffLength);
			NativeMethods.AssocQueryString(
				NativeMethods.AssocF.Init_IgnoreUnknown,
				NativeMethods.AssocStr.Executable,
				sExt, null, sbBuffer, ref nBuffLength);
			return sbBuffer.ToString();
		}
		#endregion
		//------------------------------------------------------------------
		#region MixColor

		internal static Color MixColor(Color c1, Color c2, float ratio2) {
			// Only the RGB interpolation exists, so MixColor forwards to it.
			return MixColorRGB(c1, c2, ratio2);
		}

		internal static Color MixColorRGB(Color c1, Color c2, float ratio2) {
			// Interpolates each channel linearly: ratio2 0 gives c1, 1 gives c2. Example: R 0 and
			// 255 at 0.5 give 127.5, truncated to 127 by the int cast. Alpha is not mixed; results
			// are opaque. Ratios outside 0..1 can give channel values outside 0..255, which
			// Color.FromArgb rejects with an ArgumentException.
			float r = ((c2.R - c1.R) * ratio2) + c1.R;
			float g = ((c2.G - c1.G) * ratio2) + c1.G;
			float b = ((c2.B - c1.B) * ratio2) + c1.B;
			return Color.FromArgb((int)r, (int)g, (int)b);
		}

		#endregion
		//------------------------------------------------------------------
		#region ResizeImage

		internal static Bitmap ResizeAndTrimImage(Image img, Size size, bool trim) {
			// x and y are the source offset, which stays 0 unless trimming crops.
			float zoom, x = 0, y = 0;
			int wi, he;
			// Trim mode fills size exactly: the image is scaled to cover it and the overflow is
			// cropped equally from both sides. Example: 400x300 into 200x100: 2.0 > 1.33, so zoom
			// is 0.5, the source band is 200 high and y is 50.
			if (trim) {
				wi = size.Width;
				he = size.Height;
				if (size.Width / (float)size.Height > img.Width / (float)img.Height) {
					zoom = size.Width / (float)img.Width;
					float dh = size.Height / zoom;
					y = (img.Height - dh) / 2f;
				} else {
					zoom = size.Height / (float)img.Height;
					float dw = size.Width / zoom;
					x = (img.Width - dw) / 2f;
				}
			} else {
				// Without trimming the image is scaled to fit inside size, keeping its aspect
				// ratio, and the bitmap takes the scaled image size. Example: 400x300 into 200x100
				// scales by 1/3 to a 133x100 bitmap.
				if (size.Width / (float)size.Height > img.Width / (float)img.Height) {
					zoom = size.Height / (float)img.Height;
				} else {
					zoom = size.Width / (float)img.Width;
				}
				wi = (int)(img.Width * zoom);
				he = (int)(img.Height * zoom);
			}
			// Bitmap rejects zero width or height, so tiny results are raised to 1.
			if (wi < 1) wi = 1;
			if (he < 1) he = 1;
			Bitmap bmp = new Bitmap(wi, he);
			using (Graphics g = Graphics.FromImage(bmp)) {
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
				// Destination and source rectangles are both derived from the full target size, so
				// the drawing scale equals zoom in both modes; in fit mode the area past the image
				// falls outside the smaller bitmap and is clipped. The caller owns the returned
				// Bitmap.
				g.DrawImage(img, new Rectangle(0, 0, size.Width, size.Height), x, y,
					size.Width / zoom, size.Height / zoom, GraphicsUnit.Pixel);
			}
			return bmp;
		}

		#endregion
		//------------------------------------------------------------------
		#region DateTime dtBuildDateTime
		[StructLayout(LayoutKind.Sequential)]
		private struct IMAGE_FILE_HEADER {
			/// <summary>
			/// Sequential layout mirrors the 20-byte COFF file header that follows the PE
			/// signature, so the bytes read below map onto it field by field.
			/// </summary>
			internal UInt16 Machine;
			internal UInt16 NumberOfSections;
			/// <summary>
			/// Seconds since the Unix epoch as written by the linker; the only field this code
			/// uses.
			/// </summary>
			internal UInt32 TimeDateStamp;
			internal UInt32 PointerToSymbolTable;
			internal UInt32 NumberOfSymbols;
			internal UInt16 SizeOfOptionalHeader;
			internal UInt16 Characteristics;
		}
		//  http://jvcl.svn.sourceforge.net/viewvc/jvcl/trunk/common/JVCLInfo.pas?view=markup
		/// <summary>
		/// ビルド日時を読みとる。
		/// オペレーションが失敗した場合はDateTime.MinValueを戻す。
		/// </summary>
		internal static DateTime dtBuildDateTime(Assembly oAsm) {
			// A null argument reads the assembly that contains this code.
			if (oAsm == null) {
				oAsm = Assembly.GetExecutingAssembly();
			}
			// Without a file on disk at Location there is nothing to read, so MinValue signals
			// failure.
			if (!File.Exists(oAsm.Location))
				return DateTime.MinValue;

			//構造体 IMAGE_FILE_HEADER のサイズ
			Type oType = typeof(IMAGE_FILE_HEADER);
			// The buffer is at least 4 bytes because it first holds the 4-byte header offset, then
			// the header itself.
			byte[] abBytes = new byte[Math.Max(Marshal.SizeOf(oType), 4)];
			using (FileStream fs = new FileStream(oAsm.Location, FileMode.Open, FileAccess.Read)) {
				//60バイト目(0x3c)にはPEヘッダへのポインタが格納されています
				fs.Position = 0x3c;
				fs.Read(abBytes, 0, 4);
				//PEヘッダは4バイトの PE シグネチャの後にあります
				fs.Position = BitConverter.ToUInt32(abBytes, 0) + 4;
				// The header is read into the same buffer, overwriting the offset bytes.
				fs.Read(abBytes, 0, abBytes.Length);
			}
	
			//残りのヘッダデータを構造体にマッピング
			GCHandle hfh = GCHandle.Alloc(abBytes, GCHandleType.Pinned);
			IMAGE_FILE_HEADER file_header;
			DateTime dt;
			try {
				//バイトデータを構造体に変換する
				file_header = (IMAGE_FILE_HEADER)Marshal.PtrToStructure(hfh.AddrOfPinnedObject(), oType );
				//現在のタイムゾーンを取得
				TimeZone timeZone = TimeZone.CurrentTimeZone;
				//時刻データをUTCからローカルタイムに変換する
				dt = new DateTime(1970, 1, 1);
				// The stamp is added as seconds to the epoch, treated as UTC and converted to
				// local time. Example: a stamp of 86400 is one day after the epoch in UTC, then
				// shifted by the local offset.
				dt = timeZone.ToLocalTime(dt.AddSeconds(file_header.TimeDateStamp));
			} finally {
				hfh.Free();
			}
			return dt;
		}
		#endregion
		//------------------------------------------------------------------
		#region bool bOverlappedWin
		internal static bool bOverlappedWin(Control oControl) {
			return bOverlappedWin(oControl, out bool bNoNeedBothTB, out IntPtr hWnd);
		}
		internal static bool bOverlappedWin(Control oControl, out bool bTopMost) {
			return bOverlappedWin(oControl, out bTopMost, out _);
		}
		/// <summary>
		/// Walks the z-order upward from the control's own window and stops at the first visible,
		/// non-minimized window whose rectangle intersects the control's Bounds, reporting whether
		/// that window is topmost. Bounds are compared with the screen coordinates from
		/// GetWindowRect, which match for top-level forms. hWnd is left at the window where the
		/// walk stopped.
		/// </summary>
		internal static bool bOverlappedWin(Control oControl, out bool bTopMost, out IntPtr hWnd) {
			bool bOverlapped = false;
			bTopMost = false;
			hWnd = oControl.Handle;
			NativeMethods.RECT oRect = new NativeMethods.RECT();
			NativeMethods.SetLastError(0);	//	複雑な呼出ツリーのLastWin32Error()は古いので初期化する。
			// The count only caps the walk; it normally ends at a zero handle when no window lies
			// above.
			for (int i = 0; i < 99999; i++) {
				hWnd = NativeMethods.GetWindow(hWnd, NativeMethods.GW_HWNDPREV);
				// A failed style read ends the walk with whatever was found so far.
				if (hWnd == IntPtr.Zero || GetWinStyle(hWnd, out uint eWinStyle) != 0) {
					break;
				}
				// Hidden and minimized windows cover nothing on screen, so they are skipped.
				if (!IsFlag(eWinStyle, NativeMethods.WS_VISIBLE) || IsFlag(eWinStyle, NativeMethods.WS_MINIMIZE)) {
					continue;
				}
				// A failed rectangle query also ends the walk, leaving bOverlapped false.
				if (!NativeMethods.GetWindowRect(hWnd, ref oRect)) {
					break;
				}
				if (!oControl.Bounds.IntersectsWith(new Rectangle(
						oRect.Left, oRect.Top,
						oRect.Right - oRect.Left, oRect.Bottom - oRect.Top))) {
					continue;
				}
				bOverlapped = true;

				//	最小単位で、TopMostの重なりを無視できるか判断する。
				if (GetWinExStyle(hWnd, out uint eWinExStyle) != 0) {
					break;
				}
				bTopMost = IsFlag(eWinExStyle, NativeMethods.WS_EX_TOPMOST);
				// Only the nearest overlapping window above is examined.
				break;
			}
			return bOverlapped;
		}

		#endregion
		//------------------------------------------------------------------
		#region bNeedShow()
			/// <summary>
			/// アクティブじゃなくて重なるTopMostがなければ、親はShow()する。
			/// </summary>
			/// <param name="oForm"></param>
			/// <param name="bActive">親がアクティブならShow()しない。</param>
			/// <param name="ctMenu">コンテキストメニュー。</param>
			/// <returns>表示OKならtrue。</returns>
			internal static bool bNeedShow(Form oForm, bool bActive = false, ContextMenuStrip ctMenu = null) {
			// Starts true, so every case not decided below asks for Show().
			bool bNeedShow = true;
			if (oForm == null) return true;
			if (oForm.WindowState == FormWindowState.Minimized) return true;
				//	最小化の場合は、コンテキストメニューは必要ない。
			if (oForm.Visible) {
				// For a visible form the result is false when the context menu was opened on this
				// form; with bActive, true only when the form is not the application's active
				// form; otherwise true only when bOverlappedWin finds an overlapping window that
				// is not topmost, so nothing above gives false. A hidden form keeps the initial
				// true.
				if (ctMenu != null && ReferenceEquals(oForm, ctMenu.SourceControl)) {
					//	アクティブ化したコンテキストメニュー自身がこの親ならShowは必要ない。
					bNeedShow = false;
				} else if (bActive) {
					//	親がアクティブなら、他のプログラムAの紐づけ起動を消して、親をアクティブのまま浮かせる。
					//	Form.ActiveFormは、アプリ内でアクティベートしたウィンドウのForm財産を返す。
					//	アクティベートしていなければnullを返す。
					//	foreach(Form o in Application.OpenForms) には、非表示も一部の子も列挙される。
					bNeedShow = !ReferenceEquals(oForm, Form.ActiveForm);
					//	アクティベートしたら最上面に表示してしまう。
				} else {
					//	他のプログラムAを紐づけ起動で隠す前に重ねていたTopMostウィンドウは、アクティブ化の移動は動かないので、
					//	表示を続けてよい。TopMostが他のウィンドウ外なら親のみかTopMostのみしか表示しない。
					bNeedShow = bOverlappedWin(oForm, out bool bNoNeedBothTB) && !bNoNeedBothTB;
							//	重なるウィンドウがTopMostでなければ表示する。
				}
			}
			return bNeedShow;
		}
		#endregion
		//------------------------------------------------------------------
		#region sLimit()
		/// <summary>
		/// 長さを超える場合は、sMore追尾で長さに収める。
		/// </summary>
		internal static string sLimit(string sText, int iLength, string sMore = "") {
			// Texts shorter than iLength return unchanged; otherwise the text is cut so that the
			// kept part plus sMore is exactly iLength long. Example: "abcdefgh", 5, ".." gives
			// "abc..".
			return (sText.Length < iLength) ? sText :
					sText.Substring(0, iLength - sMore.Length) + sMore;
		}
		#endregion
		//------------------------------------------------------------------
		#region sDateTimeSimple()
		/// <summary>
		/// dtNow と比べて省略した書式で dtDate を文字列化する。
		/// </summary>
		internal static string sDateTimeSimple(DateTime dtDate, DateTime dtNow, bool bSecond = false, bool b2Digit = false,
				bool bFormat = false, bool bMonth = true) {
			// The format drops what dtNow already shares with dtDate: another year shows the full
			// date, another month or day shows month and day, the same day shows only the time.
			// bMonth false shortens a same-month date to the day number.
			string sFormat;
			if (dtDate.Year != dtNow.Year) {
				sFormat = "yyyy/MM/dd HH:mm";
			} else {
				if (dtDate.Month != dtNow.Month) {
					sFormat = "M/dd HH:mm";
				} else if (dtDate.Day != dtNow.Day) {
					sFormat = bMonth ? "M/dd HH:mm" : "d HH:mm";
				} else {
					sFormat = "H:mm";
				}
				// Doubling the first character pads the leading field to two digits: "M/dd HH:mm"
				// becomes "MM/dd HH:mm" and "H:mm" becomes "HH:mm"; the year format already has
				// fixed widths and is left alone.
				if (b2Digit) sFormat = sFormat[0] + sFormat;
			}
			if (bSecond) sFormat += ":ss";
			// bFormat returns the chosen pattern itself instead of a formatted value. In .NET
			// custom formats "/" and ":" are replaced by the culture's separators.
			return !bFormat ? dtDate.ToString(sFormat) : sFormat;
		}
		#endregion
		//------------------------------------------------------------------
		#region SpanStr()
		/// <summary>
		/// 時間間隔を、0 でない最大の単位から units 個の単位（日、時間、分、秒）で文字列化する。
		/// 例: 3日 4時間。
		/// </summary>
		/// <param name="lang">'j' は日本語の単位、以外は d, h, m, s。</param>
		/// <param name="bZero">0 の単位も書く。</param>
		internal static string SpanStr(TimeSpan span, char lang, int units, bool bZero) {
			string[] saUnit = lang == 'j' ? new string[] { "日", "時間", "分", "秒" } : new string[] { "d", "h", "m", "s" };
			// Only days through seconds are used; milliseconds are ignored.
			int[] naVal = { span.Days, span.Hours, span.Minutes, span.Seconds };
			string s = null;
			// Output starts at the first nonzero unit; an all-zero span gives -1 and skips the
			// loop.
			int i = Array.FindIndex(naVal, n => n != 0);
			// units counts positions, not printed units, so a skipped zero still uses one.
			// Example: 3 days, 0 hours, 5 minutes with units 2 gives "3d"; with bZero it gives "3d
			// 0h".
			for (int j = 0; 0 <= i && i < naVal.Length && j < units; i++, j++) {
				if (naVal[i] != 0 || bZero) s += (s == null ? null : " ") + naVal[i] + saUnit[i];
			}
			// A span with no nonzero whole unit prints zero seconds, "0s" or "0秒".
			return s ?? "0" + saUnit[3];
		}
		#endregion
		//------------------------------------------------------------------
		#region TextSortMrgn()
		/// <summary>
		/// メニュー項目に並べ替えの値を付ける。margin なら右側の余白（ショートカット・キーの欄）に、
		/// 以外は名前の次の行に付ける。sortVal が null なら付けない（前回の値は消す）。Text は名前を設定済みのこと。
		/// </summary>
		internal static void TextSortMrgn(this ToolStripMenuItem tsmi, string sortVal, bool margin) {
			// The margin column is set or cleared on every call, so non-margin mode also removes a
			// margin value from an earlier call.
			tsmi.ShortcutKeyDisplayString = margin ? sortVal : null;
			// Text is appended to, not replaced, so it must hold only the name before each call.
			if (!margin && sortVal != null) tsmi.Text += "\r\n" + sortVal;
		}
		#endregion
		//------------------------------------------------------------------
		#region DPI情報の取得

		internal static int DpiX(IntPtr hWnd) {
			// Uses the window's DC; LOGPIXELSX reports its horizontal logical pixels per inch.
			IntPtr hDC = NativeMethods.GetWindowDC(hWnd);
			int nDpiX = NativeMethods.GetDeviceCaps(hDC, NativeMethods.LOGPIXELSX);
			NativeMethods.ReleaseDC(IntPtr.Zero, hDC);
			return nDpiX;
		}

		internal static int DpiX(Screen screen, NativeMethods.MDT_DPI dpiType) {
			// The point one pixel inside the screen's top-left corner identifies its monitor;
			// MDP_NEAREST picks the closest monitor if the point is on none.
			IntPtr hMonitor = NativeMethods.MonitorFromPoint(
				new Point(
					screen.Bounds.Left + 1,
					screen.Bounds.Top  + 1),
					NativeMethods.MDP_NEAREST);
			NativeMethods.GetDpiForMonitor(hMonitor, dpiType, out int dpix, out int dpiy);
			return dpix;
		}

		internal static int ScreenDpiWithRetry(Screen screen, NativeMethods.MDT_DPI typ, out string error, double max, int wait) {
			// dtLimit bounds the retries to max seconds; the do loop makes at least one attempt
			// even when max is zero or negative.
			DateTime dtLimit = DateTime.Now.AddSeconds(max);
			int dpi;
			do {
				dpi = ScreenDpi(screen, typ, out error);
				// Stops on the first success; otherwise blocks this thread for wait milliseconds
				// before trying again. Example: max 3 and wait 100 allow about 30 attempts.
				if (error == null) break;
					//	通常 "(0x8007000E): 十分なメモリ リソースがありません。"
					//	スリープからメインスレッドがクランプされて回復まで2秒半掛かった。
					//	最初は同じだが、速い時は0.1秒である。
				Delay(wait).Wait();
			} while (DateTime.Now <= dtLimit);
			// After the deadline the standard 96 DPI is returned instead of a failed reading.
			return error == null ? dpi : 96;
		}

		internal static int ScreenDpi(Screen screen, NativeMethods.MDT_DPI typ, out string error) {
			// A null screen means the primary screen.
			if (screen == null) screen = Screen.PrimaryScreen;
			int hr;
			hr = GetScreenDpi(screen, typ, out int dpiX, out _);
			// A nonzero HRESULT is turned into its system message through the exception it maps
			// to, and 96 is returned.
			if (hr != 0) {
				error = Marshal.GetExceptionForHR(hr).Message;
				return 96;
			} else {
				error = null;
				return dpiX;
			}
		}

		/// <summary>
		/// Returns the raw HRESULT; dpiX and dpiY are meaningful only when it is zero.
		/// </summary>
		internal static int GetScreenDpi(Screen screen, NativeMethods.MDT_DPI dpiType, out int dpiX, out int dpiY) {
			IntPtr hMonitor = NativeMethods.MonitorFromPoint(
				new Point(
					screen.Bounds.Left + 1,
					screen.Bounds.Top  + 1),
					NativeMethods.MDP_NEAREST);
			return NativeMethods.GetDpiForMonitor(hMonitor, dpiType, out dpiX, out dpiY);
		}
		#endregion
		//------------------------------------------------------------------
		#region グラフィックス・リソース

		internal static bool GetGuiResourcesCount(ref uint[] gr) {
			// Fills gr in a fixed order: GDI objects, USER objects, then their peaks. The caller's
			// array length chooses how many, up to four; null or longer arrays throw.
			IntPtr hProcess = NativeMethods.GetCurrentProcess();
			uint[] aTypes = new uint[] {
				NativeMethods.GR_GDIOBJECTS, NativeMethods.GR_USEROBJECTS
				, NativeMethods.GR_GDIOBJECTS_PEAK, NativeMethods.GR_USEROBJECTS_PEAK
			};
			if (gr == null || gr.Length > aTypes.Length) {
				throw new ArgumentException();
			}
			bool b = true;
			for (int i = 0; i < gr.Length; i++) {
				uint u = NativeMethods.GetGuiResources(hProcess, aTypes[i]);
				// GetGuiResources returns zero both for a real zero and for failure, so a zero
				// counts as success only when the last Win32 error is zero. Every requested slot
				// is filled even after a failure; the result is false if any read failed.
				b &= u != 0 || Marshal.GetLastWin32Error() == 0;
				gr[i] = u;
			}
			return b;
		}
		#endregion
		//------------------------------------------------------------------
		#region Efk・ショートカット・アクセスキー(Efk)記号

		internal static string AckA(int n) {
			// Letters only, so n 0 gives " (&A)" and n 26 wraps back to A.
			return Ack(n, "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
		}
		internal static string Ack(int n) {
			return Ack(n, false);
		}
		internal static string Ack(int n, bool numberOnly) {
			// The "&" makes the following character the access key. Example: n 0 gives " (&1)", 9
			// gives " (&0)", 10 gives " (&A)"; with numberOnly, n is taken modulo 10 and only
			// digits appear.
			return " (&" + (KeyN + KeyA)[n % (numberOnly ? 10 : (KeyN + KeyA).Length)] + ")";
		}
		internal static string Ack(int n, string skeys) {
			// Same pattern over a caller-supplied key set.
			return string.Format(" (&{0})", skeys[n % skeys.Length]);
		}
		#endregion
		#region 遅延実行

		/// <summary>
		/// Completes a task after the given time using a one-shot System.Timers.Timer, whose
		/// Elapsed runs on a thread-pool thread, so a caller that Wait()s blocks only its own
		/// thread. Interval must be positive, or the Timer rejects it with an ArgumentException.
		/// </summary>
		internal static Task Delay(double milliseconds) {
			var tcs = new TaskCompletionSource<bool>();
			var timer = new System.Timers.Timer();
			timer.Interval = milliseconds;
			// AutoReset false makes Elapsed fire once.
			timer.AutoReset = false;
			// The handler disposes the timer it captured and completes the task; TrySetResult
			// tolerates a repeat call.
			timer.Elapsed += delegate (object sender, ElapsedEventArgs ea) { timer.Dispose(); tcs.TrySetResult(true); };
			timer.Start();
			return tcs.Task;
		}
		#endregion
		#region 文字列情報取得
		/// <summary>
		/// Limits text to a width counted in Shift-JIS bytes, where full-width characters count 2
		/// and ASCII counts 1, appending more when cut.
		/// </summary>
		internal static string LimitWidth(this string txt, int limit, string more = "..") {
			if (txt == null) return null;
			// A limit of zero or less leaves only the marker.
			if (limit <= 0) return more;
			int length = txt.Length;
			// Even if every character were two wide the text would fit, so the per-character count
			// is skipped.
			if (length * 2 <= limit) return txt;

			int olen = StringWidth.Count(more);
			// If the marker alone fills the limit, only the marker is returned.
			if (olen >= limit) return more;
			int limit3 = limit - olen;

			// -8 marks that no cut position has been recorded yet.
			int iFrom3 = -8;
			int len = 0;
			for (int i = 0; i < length; i++) {
				int d = StringWidth.Count(txt[i].ToString());
				len += d;
				// The first time the running width passes limit3, index i - 1 is recorded; the
				// text is cut there only if the total later passes limit, so text within limit is
				// returned whole. Example: "abcdefghij", limit 6, ".." records 3 at 'e' and
				// returns "abc.." when 'g' passes 6. If the first character already passes limit3,
				// the index is -1 and only the marker is returned.
				if (iFrom3 == -8 && len > limit3) iFrom3 = i - 1;
				else if (len > limit) {
					return iFrom3 != -1 ? txt.Substring(0, iFrom3) + more : more;
				}
			}
			return txt;
		}

		#endregion
		//------------------------------------------------------------------
		#region プロセス・API

		internal static Exception NewException(string exc) {
			return new Exception(exc + " failed.");
		}

		internal static Exception NewWin32Exception(string exc) {
			// sWin32Error reads the last Win32 error when called, so this must be built right
			// after the failing call, before other API calls overwrite it.
			return new Exception(exc + " failed.\r\n" + Util.sWin32Error());
		}

		/// <summary>
		/// Tries to make hWnd the foreground window and returns the handle that was foreground
		/// before, or zero when SetForegroundWindow failed. Failures of the helper APIs throw with
		/// the system message.
		/// </summary>
		internal static IntPtr ForegroundWin(this IntPtr hWnd) {
			IntPtr handle = NativeMethods.GetForegroundWindow();

			//対象のウィンドウがフォアグランドウィンドウでなければ処理を継続します
			if (handle == hWnd || handle == IntPtr.Zero) {
				// When hWnd is already foreground or no window is, raising it in the z-order
				// suffices.
				if (!NativeMethods.BringWindowToTop(hWnd)) {
					throw NewWin32Exception("BringWindowToTop()");
				}
				return handle;
			}
			bool bAttached = false;
			uint uiPid, uiTid;
			// The foreground window's thread and process decide whether input must be attached.
			uiTid = NativeMethods.GetWindowThreadProcessId(handle, out uiPid);
			if (uiTid == 0) {
				throw NewWin32Exception("GetWindowThreadProcessId()");
			}
			uint uiTidSelf = 0;
			//フォアグランドのスレッドと対象のスレッドをアタッチ(結合)します
			if (uiPid != NativeMethods.GetCurrentProcessId()) {
				// Input is attached only when the foreground window belongs to another process, so
				// that this thread shares input state with the foreground thread during
				// SetForegroundWindow.
				uiTidSelf = NativeMethods.GetCurrentThreadId();
				if (uiTidSelf == 0) {
					throw NewException("GetCurrentThreadId()");
				}
				// bAttached records success so the detach below runs only when attaching worked.
				bAttached = NativeMethods.AttachThreadInput(uiTidSelf, uiTid, true);
			}

			uint dUpTime = 0;
			// The foreground lock timeout is saved so it can be restored afterwards.
			if (!NativeMethods.SystemParametersInfoGet(
					NativeMethods.SPI_GETFOREGROUNDLOCKTIMEOUT, 0, ref dUpTime, 0)) {
				throw NewWin32Exception("SystemParametersInfoGet()");
			}
			// A nonzero timeout is set to zero around SetForegroundWindow and restored to the
			// saved value right after.
			if (dUpTime != 0) {
				NativeMethods.SetActiveWindow(hWnd);
				if (!NativeMethods.SystemParametersInfoSet(
						NativeMethods.SPI_SETFOREGROUNDLOCKTIMEOUT, 0, 0, 0)) {
					throw NewWin32Exception("SystemParametersInfoGet()");
				}
			}

			//対象ウィンドウをフォアグランド化します
			if (!NativeMethods.SetForegroundWindow(hWnd)) {
				// Failure here is reported by a zero result rather than an exception.
				handle = IntPtr.Zero;
			}
			if (dUpTime != 0 && 
					!NativeMethods.SystemParametersInfoSet(
						NativeMethods.SPI_SETFOREGROUNDLOCKTIMEOUT, 0, dUpTime, 0)) {
				throw NewWin32Exception("SystemParametersInfoGet()");
			}
			// Input is detached again with the same thread pair.
			if (bAttached && !NativeMethods.AttachThreadInput(uiTidSelf, uiTid, false)) {
				throw NewException("AttachThreadInput()");
			}
			return handle;
		}

		/// <summary>
		/// Marshal.GetLastWin32Error() を 日本語メッセージとして表現する strError に 変換する。
		/// </summary>
		/// <returns></returns>
		internal static string LastWin32Error() {
			// Converts the current last Win32 error to its system message, or null when it is
			// zero.
			return Util.sWin32Error(Marshal.GetLastWin32Error());
		}

		internal static int GetWinText(IntPtr hWnd, out string text) {
			var sb = new StringBuilder(1024);
			// GetWindowText returns zero both for an empty title and for failure, so the last
			// error is cleared first and read afterwards to tell them apart.
			NativeMethods.SetLastError(0);
			NativeMethods.GetWindowText(hWnd, sb, 1024);
			int error = Marshal.GetLastWin32Error();
			// On error, text holds the system message instead of the title; titles longer than the
			// 1024-character buffer are truncated.
			text = error == 0 ? sb.ToString() : sWin32Error(error);
			return error;
		}

		internal static int GetWinClassName(IntPtr hWnd, out string text) {
			var sb = new StringBuilder(1024);
			NativeMethods.SetLastError(0);
			// A zero-length class name means failure, so only then is the last error read.
			int error = NativeMethods.GetClassName(hWnd, sb, 1024) == 0 ? Marshal.GetLastWin32Error() : 0;
			text = error == 0 ? sb.ToString() : sWin32Error(error);
			return error;
		}

		internal static int GetWinOwner(IntPtr hWnd, out IntPtr owner) {
			NativeMethods.SetLastError(0);
			// For a top-level window this index yields the owner; a zero owner is valid, which is
			// why the cleared last error decides success.
			owner = NativeMethods.GetWindowLongPtr(hWnd, NativeMethods.GWL_HWNDPARENT);
			return Marshal.GetLastWin32Error();
		}

		internal static string sWin32Error() {
			return sWin32Error(Marshal.GetLastWin32Error());
		}

		internal static string sWin32Error(int nError) {
			// Zero means no error and gives null, so callers can test or concatenate the result.
			if (nError == 0) return null;
			var sb = new StringBuilder(1024);
			// Fills the buffer with the system's text for the code, with language 0 letting the
			// system choose.
			NativeMethods.FormatMessage(
					NativeMethods.FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, (uint)nError
					, 0, sb, sb.Capacity, IntPtr.Zero);
			return sb.ToString();
		}

		/// <summary>
		/// 複数のフラグが0か1かは判定できない。
		/// </summary>
		internal static bool IsFlag(uint val, uint flag) {
			// True only when every bit of flag is set in val, so a zero flag is always true.
			// Example: val 0x3 with flag 0x5 is false because bit 0x4 is missing.
			return (val & flag) == flag;
		}

		internal static bool IsFlag(int val, int flag) {
			return (val & flag) == flag;
		}

		//パネルのボーダー強さ。
		internal enum EStyle {
			/// <summary>
			/// The order of the checks in WinStyle decides the result; Stay is returned when no
			/// rule matches.
			/// </summary>
			Stay, None, Single, ThreeD, ThreeDFrame, Sizable, BarNone, BarSizable
		}

		//	形客観情報が得られないと判別できないウィンドウのパネルのボーダー強さ。
		internal static EStyle WinStyle(uint style, uint exStyle) {
			// WS_CAPTION consists of the border and dialog-frame bits, so IsFlag requires both for
			// a title bar.
			bool b = IsFlag(style, NativeMethods.WS_CAPTION);
			bool c1 = IsFlag(exStyle, NativeMethods.WS_EX_CLIENTEDGE);	//	外側が凹んで見えるパネル。
			bool d = IsFlag(style, NativeMethods.WS_DLGFRAME);	//	ダイアログ枠。
			bool t = IsFlag(style, NativeMethods.WS_THICKFRAME);	//	サイズ変更可能罫線。
			// n marks windows with neither title bar nor sizing frame; the Single, ThreeD and
			// ThreeDFrame cases apply only to them.
			bool n = !b && !t;

			bool e = n & d & c1;	//	3次元枠線
			bool f = n & d && !c1;	//	サイズ変更不能で境界ある3次元
			bool s = n && !d
				 && IsFlag(style, NativeMethods.WS_BORDER)
				 && !c1;
			// o means no frame of any kind was found: no sizing frame, no client or static edge
			// and none of the three thin-frame cases.
			bool o = !t && !f && !e && !s && !c1		//	罫線なしを確認する。
				&& !IsFlag(exStyle, NativeMethods.WS_EX_STATICEDGE);

			// Checks run in order and the first match wins. Example: a title bar with a sizing
			// frame matches only the last rule, BarSizable; a window with only a client edge and
			// no frame bits matches none and stays Stay.
			EStyle eWinStyle = EStyle.Stay;
			if (!b && o) {
				eWinStyle = EStyle.None;
			} else if (s) {
				eWinStyle = EStyle.Single;
			} else if (f) {
				eWinStyle = EStyle.ThreeD;
			} else if (e) {
				eWinStyle = EStyle.ThreeDFrame;
			} else if (!b && t) {
				eWinStyle = EStyle.Sizable;
			} else if (b && o) {
				eWinStyle = EStyle.BarNone;
			} else if (b && t) {
				eWinStyle = EStyle.BarSizable;
			}
			return eWinStyle;
		}

		internal static int GetWinStyle(IntPtr hWnd, out uint style) {
			int error = 0;
			NativeMethods.SetLastError(0);
			// On 64-bit the pointer-sized result is masked to its low 32 bits, where the style
			// flags are.
			style = IntPtr.Size == 4
				? NativeMethods.GetWindowLong32U(hWnd, NativeMethods.GWL_STYLE)
				: (uint)(NativeMethods.GetWindowLong64U(hWnd, NativeMethods.GWL_STYLE) &(ulong)uint.MaxValue);
			// A zero style can be legitimate, so the last error, cleared above, decides whether it
			// was a failure.
			if (style == 0) {
				error = Marshal.GetLastWin32Error();
			}
			return error;
		}

		internal static int GetWinStyle(IntPtr hWnd, out int style) {
			int error = 0;
			NativeMethods.SetLastError(0);
			// Same as the uint overload but signed, for callers comparing with int flags.
			style = IntPtr.Size == 4
				? NativeMethods.GetWindowLong32(hWnd, NativeMethods.GWL_STYLE)
				: (int)(NativeMethods.GetWindowLong64U(hWnd, NativeMethods.GWL_STYLE) & (ulong)uint.MaxValue);
			if (style == 0) {
				error = Marshal.GetLastWin32Error();
			}
			return error;
		}

		internal static int GetWinExStyle(IntPtr hWnd, out uint exStyle) {
			int error = 0;
			NativeMethods.SetLastError(0);
			exStyle = IntPtr.Size == 4
				? NativeMethods.GetWindowLong32U(hWnd, NativeMethods.GWL_EXSTYLE)
				: (uint)(NativeMethods.GetWindowLong64U(hWnd, NativeMethods.GWL_EXSTYLE) & (ulong)uint.MaxValue);
			// Many windows have no extended style at all; a zero is an error only when the last
			// error is set.
			if (exStyle == 0) {
				error = Marshal.GetLastWin32Error();
			}
			return error;
		}

		internal static int GetWinClassStyle(IntPtr hWnd, out uint style) {
			NativeMethods.SetLastError(0);
			UIntPtr uipStyle = NativeMethods.GetClassLongPtrU(hWnd, NativeMethods.GCL_STYLE);
			// Here the last error is read after every call, not only on a zero result; on error
			// style is zero.
			int error = Marshal.GetLastWin32Error();
			style = error == 0 ? (uint)uipStyle.ToUInt32() : 0;
			return error;
		}
		#endregion
		//------------------------------------------------------------------
		#region CaptureArea

		internal static Bitmap CaptureArea(IntPtr hWnd, int x, int y, int wi, int he, out string error) {
			// Copies a wi-by-he block from the window's whole DC, non-client area included,
			// starting at (x, y) within the window, into a new bitmap; on failure it returns null
			// with error set. The caller owns the returned Bitmap.
			error = null;
			IntPtr hDC = NativeMethods.GetWindowDC(hWnd);	//	(hWnd, x, y, 1); だと行番号0にしか書き込めない。
			Bitmap bmp = new Bitmap(wi, he);
			using (var oGraphics = Graphics.FromImage(bmp)) {
				// The bitmap's DC must be released before the Graphics is disposed, so ReleaseHdc
				// runs inside the using block.
				IntPtr hDestDC = oGraphics.GetHdc();
				if (!NativeMethods.BitBlt(hDestDC, 0, 0, wi, he, hDC, x, y, 0x40CC0020)) {	//	SRCCOPY | CAPTUREBLT
					error = "BitBlt(): " + sWin32Error();
					// The bitmap is disposed on failure so no half-filled image reaches the
					// caller.
					bmp.Dispose();
					bmp = null;
				}
				oGraphics.ReleaseHdc(hDestDC);
			}
			// ReleaseDC returns 1 on success; its failure is reported only when no earlier error
			// holds the message.
			if (NativeMethods.ReleaseDC(hWnd, hDC) != 1 && error == null)
					error = $"ReleaseDC(0x{hDC.ToInt64():X}): 失敗。";
			return bmp;
		}

		#endregion
		//------------------------------------------------------------------
		#region GetDrawingPixel

		/// <summary>
		/// アイコンの背景を透かして描かれた色を取得する。
		/// </summary>
		//
		//	GetDCEx()
		//	は、プライマリ スクリーン ディスプレイ上の描画可能サーフェス全体 (ウィンドウのクライアント 領域外のものも含む) をカバーする
		//	ディスプレイ デバイス コンテキストを返す。
		//
		//	GetDC()
		//	は、hWnd のクライアント領域のディスプレイ DC ハンドルを取得する。
		//	具体的には、非ハンドルのClientRectangle範囲外の要素物はすべて描画点が無視される。
		//	一部変換してからの描画は有効なので、Dispose()で上から2度Formを表示させる描画も不可能ではない。
		//
		//	CreateDC()
		//	を作成し、拡張情報かをシステム メモリに取り込む。
		//
		//	背景色の何色に重ならなくても、ストライプ領域の小型ウィンドウのアイコンの
		//	中央の点、可能な限り中の点を見る。
		//	Win7以前は、下から6行目は y%4==0 の場合に複数色で見えるらしいので、回避する。
		//	少なくともウィンドウが透過して見える描画は対象外にする。
		//	座標がウィンドウ外の場合は、GetPixel()には-1が戻るらしく、
		//	画像補正でのkeyColorの検出を誤る。
		//	ウィンドウにアイコンを重ねると半透明を報告することが分かった。
		internal static int WinPixel(IntPtr hWnd, int x, int y, out string error) {
			error = null;
			// GetDC covers only the client area, so x and y are client coordinates.
			IntPtr hDC = NativeMethods.GetDC(hWnd);	//	(hWnd, x, y, 1); だと行番号0にしか書き込めない。
			if (hDC == IntPtr.Zero) {
				error = $"GetDC(0x{hWnd.ToInt64():X}) 失敗。";
				return 0;
			}
			// GetPixel returns a COLORREF laid out as 0x00BBGGRR, or -1 on failure; the return
			// below swaps red and blue into 0x00RRGGBB. Example: 0x00112233 becomes 0x332211. A
			// failed read of -1 becomes 0xFFFFFF, so callers must check error rather than the
			// color.
			int iRGB = NativeMethods.GetPixel(hDC, x, y);
			if (iRGB == -1) {
				error = $"GetPixel(hWnd 0x{hWnd.ToInt64():X}, hDc 0x{hDC.ToInt64():X}, {x}, {y}) 失敗。";
			}
			if (NativeMethods.ReleaseDC(hWnd, hDC) != 1 && error == null)
				error = $"ReleaseDC(0x{hWnd.ToInt64():X}, 0x{hDC.ToInt64():X}) 失敗。";
			//RETURN: = 透過色;
			return ((iRGB & 0xFF) << 16)	//	R
					| (iRGB & 0x00FF00)	//	G
					| (iRGB >> 16 & 0xFF)	//	B
					;
		}

		#endregion
		//------------------------------------------------------------------
		#region Marshal

		internal static byte[] BitmapBytes(Bitmap bmp) {
			// A null bitmap yields null.
			if (bmp == null) return null;
			int w = bmp.Width;
			int h = bmp.Height;
			// Locked in the bitmap's own format, so the bytes keep that layout with no conversion.
			BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, bmp.PixelFormat);
			int stride = Math.Abs(data.Stride);
			// Each row occupies the full stride, padding included: a 3-pixel-wide 24-bit row uses
			// 9 bytes but stride 12, so length is 12 times the height.
			int length = stride * h;
			byte[] bytes = new byte[length];
			Marshal.Copy(data.Scan0, bytes, 0, length);
			// Unlocked once the copy is complete; the array does not depend on the bitmap
			// afterwards.
			bmp.UnlockBits(data);
			return bytes;
		}

		#endregion
		//------------------------------------------------------------------
		#region DwmSetWindowAttribute

		/// <summary>
		/// Aeroの表示を転送切り替える。
		/// 最大化など移動の変更に、移動アニメーションが付くのを避ける。
		/// </summary>
		internal static int DwmDisableAnimation(IntPtr hWnd, bool disable) {
			// Before major version 6 there is no DWM, so the call is skipped and 0, the success
			// HRESULT, is returned.
			if (Environment.OSVersion.Version.Major < 6) {
				return 0;
			}
			// The attribute value is a 4-byte BOOL, nonzero for true.
			int pvAttribute = disable ? -1 : 0;
			return NativeMethods.DwmSetWindowAttribute(hWnd, 3, ref pvAttribute, Marshal.SizeOf(pvAttribute));
		}

		#endregion
		//------------------------------------------------------------------
		#region string文字列変形

		internal static char cSck(int n, bool bAlpha = false) {
			// bAlpha puts letters first, so n 0 gives 'A' instead of '1'; n wraps modulo 36.
			string s = bAlpha ? KeyA + KeyN : KeyN + KeyA;
			return s[n % s.Length];
		}

		//	メッセージを翻訳して後出しされた値で埋める。
		internal static string sInterpret(string sText, string[] sKey, string[] sValue, char cChar='%', int nNest=3) {
			// Replaces each %key% with its value, repeating up to nNest passes so values that
			// contain further placeholders are expanded too. Example: keys a and b with values
			// "%b%x" and "y" turn "%a%" into "yx" within one pass, since keys are replaced in
			// order. The loop ends early once no marker character remains. sValue needs at least
			// as many entries as sKey.
			string s = sText;
			for (int j=0; j<nNest; j++) {
				if (s.IndexOf(cChar) < 0) break;
				for (int i=0; i<sKey.Length; i++) {
					string sWord = cChar + sKey[i] + cChar;
					// String.Replace here compares ordinally and is case-sensitive.
					s = s.Replace(sWord, sValue[i]);
				}
			}
			return s;
		}
		#endregion
		//------------------------------------------------------------------
		#region SetUSERDATA

		internal static void SetUSERDATA(IntPtr hWnd, int data) {
			// GWLP_USERDATA is the per-window value slot reserved for the application.
			const int GWLP_USERDATA = -21;
			// The int is widened to a pointer-sized value.
			NativeMethods.SetWindowLongPtr(hWnd, GWLP_USERDATA, new IntPtr(data));
		}

		#endregion
		//------------------------------------------------------------------
		#region RegWatcher
		internal class RegWatcher: IDisposable {
			private const REG_NOTIFY_CHANGE ceFilter = REG_NOTIFY_CHANGE.LAST_SET;
			private string sKeyPath_;
			private string sValueName_;
			private DlgChanged dlgChanged_;
			/// <summary>
			/// The value read at start and refreshed after each change while the managed key handle
			/// is in use.
			/// </summary>
			private object oValueLatest_;
			private object oDefault_;
			private Thread oThread;
			/// <summary>
			/// The key opened by StartWatchReg; CloseRegKey sets it to null, which callers also
			/// see.
			/// </summary>
			internal RegistryKey oRegKey;
			/// <summary>
			/// Inside RegWatcher this nested class hides the outer NativeMethods, so the names
			/// below refer to these three imports.
			/// </summary>
			private class	NativeMethods {
				[DllImport("advapi32.dll")]
				internal static extern int RegNotifyChangeKeyValue(
						IntPtr hKey,
						bool bSubtree,
						REG_NOTIFY_CHANGE eFilter,
						IntPtr hEvent,
						bool bAsync);
				[DllImport("advapi32.dll", EntryPoint = "RegOpenKeyExW", CharSet = CharSet.Unicode)]
				internal static extern int RegOpenKeyEx(
						IntPtr hKey,
						string sSubKey,
						int nOptions,
						int nSamDesired,
						out IntPtr hResult);
				[DllImport("advapi32.dll")]
				internal static extern int RegCloseKey(IntPtr hKey);
			}
			/// <summary>
			/// The access right needed to ask for change notifications on a key opened by path.
			/// </summary>
			private const int KEY_NOTIFY = 0x10;

			internal delegate void DlgChanged(RegistryKey oRegKey);

			/// <summary>
			/// When set, the change callback is invoked on its thread, for example a form's UI
			/// thread, instead of the watcher thread.
			/// </summary>
			internal System.ComponentModel.ISynchronizeInvoke SynchronizingObject;
			//	クロススレッドでInvoke。最低限のスレッド対策。

			internal string sKeyPath {
				get {
					return sKeyPath_;
				}
			}
			internal string sValueName {
				get {
					return sValueName_;
				}
			}
			internal DlgChanged dlgChanged {
				get {
					return dlgChanged_;
				}
			}
			internal object oValueLatest {
				get {
					return oValueLatest_;
				}
			}
			internal object oDefault {
				get {
					return oDefault_;
				}
				set {
					oDefault_ = value;
				}
			}
			/// <summary>
			/// Fixed for the duration of a watch; set through StartWatchReg.
			/// </summary>
			private REG_NOTIFY_CHANGE eFilter_ = REG_NOTIFY_CHANGE.LAST_SET;
			internal REG_NOTIFY_CHANGE eFilter {
				get {
					return eFilter_;
				}
			}
			private ThreadPriority eThPriority_ = ThreadPriority.Normal;
			internal ThreadPriority eThPriority {
				get {
					return eThPriority_;
				}
				set {
					// The priority is applied when the thread starts, so changing it while
					// watching is refused.
					if (oThread != null) {
						throw new Exception("監視中はThreadPriorityを変更できません。");
					}
					eThPriority_ = value;
				}
			}

			internal RegWatcher() {
			}

			/// <summary>
			/// The finalizer still closes the key if Dispose was not called.
			/// </summary>
			~RegWatcher() {
				Dispose(false);
			}
			private void Dispose(bool bDisposing) {
				if (bDisposing) {
					// After an explicit Dispose the finalizer has nothing left to do.
					GC.SuppressFinalize(this);
				}
				CloseRegKey();
			}
			public void Dispose() {
				Dispose(true);
			}
			/// <summary>
			/// These overloads default to no default value and to value-change notifications.
			/// </summary>
			internal void StartWatchReg(string sKeyPath, string sValueName, DlgChanged dlgChanged) {
				StartWatchReg(sKeyPath, sValueName, dlgChanged, out _, null, REG_NOTIFY_CHANGE.LAST_SET);
			}
			internal void StartWatchReg(string sKeyPath, string sValueName, DlgChanged dlgChanged, out object oValue) {
				StartWatchReg(sKeyPath, sValueName, dlgChanged, out oValue, null, REG_NOTIFY_CHANGE.LAST_SET);
			}
			internal void StartWatchReg(string sKeyPath, string sValueName, DlgChanged dlgChanged, object oDefault) {
				StartWatchReg(sKeyPath, sValueName, dlgChanged, out _, oDefault, REG_NOTIFY_CHANGE.LAST_SET);
			}
			internal void StartWatchReg(string sKeyPath, string sValueName, DlgChanged dlgChanged, out object oValue
					, object oDefault, REG_NOTIFY_CHANGE eFilter) {
				// One watch per instance: a second start throws until CloseRegKey has cleared
				// oThread.
				if (oThread != null) {
					throw new Exception("StartWatchReg(): 既に監視中です。ThreadState: " + oThread.ThreadState.ToString());
				}
				sKeyPath_ = sKeyPath;
				sValueName_ = sValueName;
				dlgChanged_ = dlgChanged;
				oDefault_ = oDefault;
				eFilter_ = eFilter;

				// The path splits at its first backslash into hive name and subkey, so it must
				// contain one. Example: "HKEY_CURRENT_USER\Software\X" gives hive
				// "HKEY_CURRENT_USER" and subkey "Software\X".
				string[] sParts = sKeyPath_.Split(new char[] {'\\'}, 2);
				// ToUpper makes the hive name case-insensitive.
				string sRoot = sParts[0].ToUpper();
				string sSubKey = sParts[1];
				if (sSubKey == "") {
					throw new ArgumentException("StartWatchReg(): SubKeyが指定されていません。", "sKeyPath");
				}
				RegistryKey oRegBase;
				switch (sRoot) {
					case "HKEY_CURRENT_USER":
						oRegBase = Registry.CurrentUser; break;
					case "HKEY_LOCAL_MACHINE":
						oRegBase = Registry.LocalMachine; break;
					case "HKEY_CLASSES_ROOT":
						oRegBase = Registry.ClassesRoot; break;
					case "HKEY_USERS":
						oRegBase = Registry.Users; break;
					case "HKEY_PERFORMANCE_DATA":
						oRegBase = Registry.PerformanceData; break;
					case "HKEY_CURRENT_CONFIG":
						oRegBase = Registry.CurrentConfig; break;
					default:
						throw new ArgumentException("StartWatchReg(): Rootが不正です。", "sKeyPath");
				}
				// Opened read-only; the managed key stays open for the watch and is passed to the
				// callback.
				oRegKey = oRegBase.OpenSubKey(sSubKey);
				if (oRegKey == null) {
					throw new Exception("StartWatchReg(): OpenSubKey() 失敗。");
				}
				// The current value is read before the thread starts, so the caller receives it
				// through oValue.
				oValueLatest_ = oRegKey.GetValue(sValueName_, oDefault_);
				oValue = oValueLatest_;
				oThread = new Thread(Start);
				// A background thread does not keep the process alive.
				oThread.IsBackground = true;
				oThread.Priority = this.eThPriority_;
				oThread.Name = "RegWatcher " + sValueName;
				oThread.Start();
			}
			internal void StopWatchReg() {
				if (oThread == null) return;
				// Closing the key also clears oThread; the watcher loop checks that field each
				// time its wait returns and exits.
				if (oThread.IsAlive) CloseRegKey();
			}
 			/// <summary>
 			/// Runs on the watcher thread: waits synchronously for a change under the key or its
 			/// subkeys, then refreshes the latest value and calls the callback, repeating until
 			/// stopped or until an error occurs.
 			/// </summary>
 			private void Start() {
				IntPtr hKeyByPath = IntPtr.Zero;
				try {
					// The native handle is taken from RegistryKey's non-public hkey field when the
					// runtime has one.
					FieldInfo fiHkey = typeof(RegistryKey).GetField("hkey", BindingFlags.NonPublic | BindingFlags.Instance);
					if (fiHkey == null) {
						//	hkey の無い RegistryKey は、同じキーをパスで開いたハンドルで待つ。
						//	その RegistryKey は閉じ、値も読まない。同じキーを開いている間は全員が一つの値の写しを
						//	共有し、ほかから書かれた値を読まないので、ここで開くと他のスレッドが古い値を読む。
						string[] sParts = sKeyPath_.Split(new char[] {'\\'}, 2);
						// The hive name loses "HKEY_" and its underscores before a
						// case-insensitive parse: "HKEY_CURRENT_USER" becomes "CURRENTUSER", i.e.
						// RegistryHive.CurrentUser, whose value is the predefined hive handle.
						RegistryHive eHive = (RegistryHive)Enum.Parse(typeof(RegistryHive), sParts[0].Substring(5).Replace("_", ""), true);
						int errOpen = NativeMethods.RegOpenKeyEx(new IntPtr((int)eHive), sParts[1], 0, KEY_NOTIFY, out hKeyByPath);
						if (errOpen != 0) {
							throw new Exception("RegOpenKeyEx()に失敗しました。戻値: " + errOpen.ToString());
						}
						oRegKey.Close();
					}
					IntPtr hRegKey = fiHkey == null ? hKeyByPath : ((SafeHandle)fiHkey.GetValue(oRegKey)).DangerousGetHandle();
							//	直接プラットフォーム キー ハンドルを使うと、
							//	アプリケーションドメインの連結が切れる可能性が出るが回避する方法がない。
					while (true) {
						// bAsync false with no event blocks this thread until a change matching
						// eFilter happens under the key.
						int err = NativeMethods.RegNotifyChangeKeyValue(
								hRegKey, true, eFilter_, IntPtr.Zero, false);
						// oThread is null once CloseRegKey has run, which ends the loop without
						// calling back.
						if (oThread == null) break;
						if (err != 0) {
							CloseRegKey();
							throw new Exception("RegNotifyChangeKeyValue()に失敗しました。戻値: " + err.ToString());
						}
						// With a path-opened handle the value is not reread, so oValueLatest keeps
						// the start value.
						if (fiHkey != null) oValueLatest_ = oRegKey.GetValue(sValueName_, oDefault_);
						// Invoke blocks until the target thread has run the callback, so
						// notifications are handled one at a time.
						if (SynchronizingObject != null && SynchronizingObject.InvokeRequired) {
							SynchronizingObject.Invoke(dlgChanged, new object[] { oRegKey });
						} else {
							dlgChanged(oRegKey);
						}
					}
				} catch {
					//変更通知だけ行うメソッドなので、エラーは無視する。
				}
				// Every exit closes the managed key, and the path-opened handle if one was used.
				CloseRegKey();
				if (hKeyByPath != IntPtr.Zero) NativeMethods.RegCloseKey(hKeyByPath);
			}
			private void CloseRegKey() {
				// Returns at once when the key is already gone, so repeated calls do nothing.
				if (oRegKey == null) return;
				// Clearing oThread first is the stop signal read by the watcher loop.
				oThread = null;
				oRegKey.Close();
				oRegKey = null;
			}
			internal bool IsWatching {
				get {
					// True only while the watcher thread is running.
					return oThread != null && oThread.IsAlive;
				}
			}
		}
		#endregion
		//------------------------------------------------------------------
		#region 文字数を得る
		internal static class StringWidth {
			/// <summary>
			/// Windows code page 932, Shift-JIS.
			/// </summary>
			private const int codePageSJIS = 932;
			private static Encoding sjis = null;

			/// <summary>
			/// バイト列を数える。
			/// </summary>
			internal static int Count(string str) {
				if (str == null) return 0;
				// The encoding is created on first use and kept for later calls.
				if (sjis == null) {
					sjis = Encoding.GetEncoding(codePageSJIS);
				}
				// Counts bytes in Shift-JIS: ASCII counts 1 and full-width characters 2, so "aあ"
				// gives 3.
				return sjis.GetByteCount(str);
			}

			internal static int MaxCount(string str) {
				if (str == null) return 0;
				// Lines are split on CRLF or LF and empty lines are dropped; the widest line wins.
				// Example: "ab\r\nあいう" gives 6.
				string[] lines = str.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
				int max = 0;
				foreach (string line in lines) {
					max = Math.Max(max, Count(line));
				}
				return max;
			}
		}
		#endregion
		//------------------------------------------------------------------
		#region ショートカットファイルを得る
		/// <summary>
		/// ショートカットファイルの内容を読み取る。
		/// </summary>
		internal static class ShortcutFile {
			//------------------------------------------------------------------
			internal class Data {
				internal string Arguments;
				internal string Description;
				internal string FullName;
				internal string Hotkey;
				internal string IconLocation;
				internal string TargetPath;
				internal int WindowStyle;
				internal string WorkingDirectory;
				/// <summary>
				/// Set instead of the values when reading fails; null on success.
				/// </summary>
				internal string Error;
				public override string ToString() {
					string Str(string s) {
						// null is written as null and an empty string as two quote marks, so the
						// two can be told apart.
						if (s == null) return "null";
						if (s == "") return @"""""";
						return s;
					}
					return $"{{FullName={Str(FullName)}, Error={Str(Error)}, TargetPath={Str(TargetPath)},"
				+ $" Arguments={Str(Arguments)}, Hotkey={Str(Hotkey)}, WindowStyle={WindowStyle},"
				+ $" WorkingDirectory={Str(WorkingDirectory)}, Description={Str(Description)}}}";
				}
			}
			//------------------------------------------------------------------
			internal static Data Read(string path) {
				// Names the step in progress, so a caught exception's message says where it
				// happened.
				string sErrPos = null;
				// FullName starts as the given path so failed reads still name the file.
				Data oData = new Data { FullName = path };
				dynamic DynamicShell = null;
				dynamic FriendMode = null;
				try {
					sErrPos = "File.Exists()";
					// The shell object would create a new in-memory shortcut for a missing path
					// instead of failing, so existence is checked first.
					if (!File.Exists(path)) {
						oData.Error = "ショートカットが見つかりません。";
						return oData;
					}

					sErrPos = "Activator.CreateInstance(WScript.Shell)";
					// WScript.Shell is created by ProgID and used through dynamic, so its members
					// are bound at run time.
					DynamicShell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));

					sErrPos = "CreateShortcut()";
					FriendMode = DynamicShell.CreateShortcut(path);
					// An empty target is treated as unreadable and leaves the other fields unset.
					if (string.IsNullOrEmpty(FriendMode.TargetPath)) {
						oData.Error = "ショートカットを読み取れません。";
						return oData;
					}

					sErrPos = "値取得";
					oData.Arguments = FriendMode.Arguments;
					oData.Description = FriendMode.Description;
					// On success FullName takes the shell's form of the path.
					oData.FullName = FriendMode.FullName;
					oData.Hotkey = FriendMode.Hotkey;
					oData.IconLocation = FriendMode.IconLocation;
					oData.TargetPath = FriendMode.TargetPath;
					oData.WindowStyle = FriendMode.WindowStyle;
					oData.WorkingDirectory = FriendMode.WorkingDirectory;
				} catch (Exception exc) {
					// Any COM or binding failure is caught and turned into Error prefixed with its
					// step name.
					oData.Error = sErrPos + ": " + exc.Message;
				} finally {
					// Both COM objects are released on every path, including the early returns.
					if (DynamicShell != null) Marshal.ReleaseComObject(DynamicShell);
					if (FriendMode != null) Marshal.ReleaseComObject(FriendMode);
				}

				return oData;
			}
		}
		#endregion
		//------------------------------------------------------------------
		#region bool CopyRitchTextBox
		internal static bool CopyRitchTextBox(RichTextBox rtb, bool rtf, bool all, bool str, out string tip, out Exception exc) {
			// Copies the whole text or the selection, as RTF or plain text, and builds a tip
			// describing the result; returns true only when the clipboard was set, with exc
			// holding any clipboard exception.
			var bCopied = false;
			exc = null;
			string sText;
			string sTextRF;
			if (all) {
				sText = rtb.Text;
				// With rtf, the RTF markup is copied while sText, the plain text, is still used
				// for counting.
				sTextRF = rtf ? rtb.Rtf : sText;
			} else {
				sText = rtb.SelectedText;
				sTextRF = rtf ? rtb.SelectedRtf : sText;
			}
			string sFormat;
			// Nothing to copy: if only the selection is empty while the box has text, the tip asks
			// for a selection first; otherwise the copy is cancelled.
			if (string.IsNullOrEmpty(sTextRF)) {
				tip = (!all && rtb.TextLength != 0)
					? "事前にドラッグ等により\r\n対象指定が必要です。"
					: "コピーをキャンセル";
			} else {
				sFormat = rtf ? DataFormats.Rtf : DataFormats.Text;

				try {
					// Clipboard access needs an STA thread and can throw while the clipboard is
					// held elsewhere; both cases land in the catch.
					Clipboard.SetData(sFormat, sTextRF);
					int n = 0;
					// Lines are counted by newlines, plus one for a last line without a newline,
					// or always when str is set. Example: "a\nb" gives 2 lines and 3 characters;
					// "a\n" gives 1 line, which omits the line part.
					foreach (char c in sText) if (c == '\n') n++;
					n += (str || !sText.EndsWith("\n")) ? 1 : 0;
					string sSize = (n == 1 ? null : $"{n} 行 ") + $"{sText.Length} 文字";
					tip = (rtf ? "書式付き " : null)
						+ (all ? "全行" : sSize) + "コピー"
						+ (all ? "\r\n" + sSize : null);
					bCopied = true;
				} catch (Exception exc2) {
					tip = "コピー失敗";
					exc = exc2;
				}
			}
			return bCopied;
		}
		#endregion
		//------------------------------------------------------------------
		#region FileSignature()
		/// <summary>
		/// exeファイルの署名を標準関数で確認して、httpsSCの会社の行を得る。
		/// </summary>
		/// <param name="path">exeまたはdllファイルのパス</param>
		/// <returns>署名の会社，(None) または ? ("ファイルが見つかりません。")</returns>
		internal static string FileSignature(string path) {
			// WinTrust.VerifyEmbeddedSignature checks the file's embedded signature; any result
			// other than success or not-signed gives "?".
			WinVerifyTrustResult iChek = WinTrust.VerifyEmbeddedSignature(path);
			if (iChek != WinVerifyTrustResult.Success) {
				//	デジタルで署名したかデータが改ざんされたためにファイルにはコード署名がありません。
				if (iChek != WinVerifyTrustResult.FileNotSigned) {
					return "?";
				}
				return "(None)";
			}
			// Loading a signed file's path into X509Certificate2 yields the signer's certificate.
			using (var oCer = new X509Certificate2(path)) {
				// The subject is split on commas, with or without a following space, and the O=
				// token names the organization.
				string[] aTokens = oCer.Subject.Split(new string[] { ", ", "," }, StringSplitOptions.None);
				//	例: CN=Sharex, O=ShareX Team, L=Stockholm, S=Stockholms lan, C=SE
				string sLine = Array.Find(aTokens, s => s.StartsWith("O="));
				//	O=ShareX Team
				if (sLine == null) return "?";
				// Surrounding quotes are removed: O="X Y" gives X Y, and O=X Y gives the same.
				string sCompany = sLine.Length > 2 && sLine[2] == '"' && sLine[sLine.Length - 1] == '"'
						? sLine.Substring(3, sLine.Length - 4)
						: sLine.Substring(2);
				//	期間チェックも行えるが判定ミスしやすい。
				//	Skype は署名期限がexe書き出し日に終わるが、指定監査機関は24時間待ってから登録するらしい。
				if (!oCer.Verify()) {
					// Verify failed: the note says expired when the expiry date has passed, not
					// yet valid when the start date is in the future, and Unverified otherwise.
					// The date strings are parsed with the current culture.
					DateTime dtNow = DateTime.Now;
					string sExpire = oCer.GetExpirationDateString();   //	有効期限
					if (DateTime.TryParse(sExpire, out DateTime dtExpire) && dtExpire < dtNow) {
						sCompany = sCompany + " (Expire " + sExpire + ")";
					} else {
						string sEffect = oCer.GetEffectiveDateString();    //	使用開始日
						if (DateTime.TryParse(sEffect, out DateTime dtEffect) && dtEffect > dtNow) {
							sCompany = sCompany + " (Effect " + sEffect + ")";
						} else {
							sCompany += " (Unverified)";
						}
					}
				}
				return sCompany;
			}
		}
		#endregion
		//------------------------------------------------------------------
	}
	//----------------------------------------------------------------------
}
