/*
 * Stand-in for Windows (not Windows, not Wine): device contexts and the gdi32.dll entry points
 * the program declares. The only picture the model has is the desktop (its colour and wallpaper);
 * it is drawn with libgdiplus, which Mono's System.Drawing has loaded, into the Graphics whose
 * HDC the program passes (under Mono that HDC is the GpGraphics itself).
 */
#define _GNU_SOURCE
#include "win32.h"
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

static struct { HANDLE hwnd; int used; } D[64];
static int dc_peak;

HANDLE dc_new(HANDLE hwnd)
{
	lock();
	for (int i = 0; i < 64; i++) if (!D[i].used) {
		D[i].used = 1; D[i].hwnd = hwnd;
		int n = 0;
		for (int j = 0; j < 64; j++) n += D[j].used;
		if (n > dc_peak) dc_peak = n;
		unlock();
		return 0x01010000 + 4 * i;
	}
	unlock();
	return 0;
}

static int dc_index(HANDLE hdc)
{
	if (hdc < 0x01010000 || (hdc - 0x01010000) % 4 || (hdc - 0x01010000) / 4 >= 64) return -1;
	int i = (hdc - 0x01010000) / 4;
	return D[i].used ? i : -1;
}

int dc_release(HANDLE hdc)
{
	int i = dc_index(hdc);
	if (i < 0) return 0;
	D[i].used = 0;
	return 1;
}

int dc_count(int peak)
{
	int n = 0;
	for (int j = 0; j < 64; j++) n += D[j].used;
	return peak ? dc_peak : n;
}

/* ---- libgdiplus ---- */
static int (*ReleaseDC_)(void *, void *), (*GetDC_)(void *, void **), (*Fill)(void *, void *, int, int, int, int);
static int (*Brush)(uint32_t, void **), (*DeleteBrush)(void *), (*Load)(const WCHAR *, void **);
static int (*Width)(void *, uint32_t *), (*Height)(void *, uint32_t *), (*Draw)(void *, void *, int, int, int, int);
static int (*Dispose)(void *), (*Clip)(void *, int, int, int, int, int), (*ResetClip)(void *);
static int (*NewBitmap)(int, int, int, int, void *, void **), (*Context)(void *, void **);
static int (*Pixel)(void *, int, int, uint32_t *), (*DeleteGraphics)(void *);

static int gdiplus(void)
{
	static int ok = -1;
	if (ok >= 0) return ok;
	void *l = dlopen("libgdiplus.so.0", RTLD_LAZY);
#define S(v, n) (*(void **)&v = l ? dlsym(l, n) : NULL)
	ok = S(ReleaseDC_, "GdipReleaseDC") && S(GetDC_, "GdipGetDC") && S(Fill, "GdipFillRectangleI")
	  && S(Brush, "GdipCreateSolidFill") && S(DeleteBrush, "GdipDeleteBrush") && S(Load, "GdipLoadImageFromFile")
	  && S(Width, "GdipGetImageWidth") && S(Height, "GdipGetImageHeight") && S(Draw, "GdipDrawImageRectI")
	  && S(Dispose, "GdipDisposeImage") && S(Clip, "GdipSetClipRectI") && S(ResetClip, "GdipResetClip")
	  && S(NewBitmap, "GdipCreateBitmapFromScan0") && S(Context, "GdipGetImageGraphicsContext")
	  && S(Pixel, "GdipBitmapGetPixel") && S(DeleteGraphics, "GdipDeleteGraphics");
	return ok;
}

/* Draws the screen-sized desktop with its top left at (dx, dy): the colour, then the wallpaper
   as WallpaperStyle/TileWallpaper place it (10 fill, 6 fit, 2 stretch, 22 span, 0 centre or tile). */
int render_desktop(void *g, int dx, int dy)
{
	if (dc_index((HANDLE)g) >= 0) return 1;	/* a DC of a window: there is no surface behind it here */
	if (!gdiplus()) FAIL(ERROR_NOT_SUPPORTED, 0);
	lock();
	desktop_read();
	int W = M.w, H = M.h, style = M.wpstyle, tile = M.wptile;
	uint32_t c = M.colour;
	WCHAR path[512];
	u8to16(M.wallpaper, path, 512);
	unlock();
	void *hdc, *brush, *img = NULL;
	int busy = ReleaseDC_(g, g) == 0;	/* the program holds the HDC: let go of it while drawing */
	Brush(0xFF000000u | (c & 255) << 16 | (c & 0xFF00) | (c >> 16 & 255), &brush);
	Fill(g, brush, dx, dy, W, H);
	DeleteBrush(brush);
	if (path[0] && Load(path, &img) == 0) {
		uint32_t iw = 1, ih = 1;
		Width(img, &iw); Height(img, &ih);
		if (style == 0 && tile) {
			for (int y = 0; y < H; y += ih) for (int x = 0; x < W; x += iw) Draw(g, img, dx + x, dy + y, iw, ih);
		} else {
			double sx = (double)W / iw, sy = (double)H / ih;
			double s = style == 10 ? (sx > sy ? sx : sy) : style == 6 ? (sx < sy ? sx : sy) : 1;
			int w = style == 2 || style == 22 ? W : (int)(iw * s), h = style == 2 || style == 22 ? H : (int)(ih * s);
			Clip(g, dx, dy, W, H, 1);	/* CombineModeIntersect */
			Draw(g, img, dx + (W - w) / 2, dy + (H - h) / 2, w, h);
			ResetClip(g);
		}
		Dispose(img);
	}
	if (busy) GetDC_(g, &hdc);
	RET(1);
}

static int desktop_dc(HANDLE hdc)
{
	int i = dc_index(hdc);
	return i >= 0 && is_desktop_part(D[i].hwnd);
}

API int GetDeviceCaps(HANDLE hdc, int index)
{
	(void)hdc;
	model();
	switch (index) {
	case 88: case 90: RET(96);	/* LOGPIXELSX, LOGPIXELSY */
	case 8: RET(M.w);		/* HORZRES */
	case 10: RET(M.h);		/* VERTRES */
	case 12: RET(32);		/* BITSPIXEL */
	case 14: RET(1);		/* PLANES */
	}
	RET(0);
}

/* From a DC of the desktop, the model's picture; between DCs of System.Drawing (Mono's own
   calls, which mono.config sends here too), libgdiplus' BitBlt. */
API BOOL BitBlt(void *dst, int x, int y, int w, int h, HANDLE src, int xs, int ys, DWORD rop)
{
	model();
	if (dc_index(src) < 0) {
		static BOOL (*real)(void *, int, int, int, int, HANDLE, int, int, DWORD);
		void *l = dlopen("libgdiplus.so.0", RTLD_LAZY);
		if (!real && l) *(void **)&real = dlsym(l, "BitBlt");
		if (!real) FAIL(ERROR_INVALID_HANDLE, 0);
		RET(real(dst, x, y, w, h, src, xs, ys, rop));
	}
	if (!desktop_dc(src)) FAIL(ERROR_NOT_SUPPORTED, 0);	/* no picture of other windows */
	if (dc_index((HANDLE)dst) >= 0) RET(1);
	if (!gdiplus()) FAIL(ERROR_NOT_SUPPORTED, 0);
	int busy = ReleaseDC_(dst, dst) == 0;
	void *hdc;
	Clip(dst, x, y, w, h, 0);	/* CombineModeReplace */
	if (busy) GetDC_(dst, &hdc);
	BOOL r = render_desktop(dst, x - xs, y - ys);
	busy = ReleaseDC_(dst, dst) == 0;
	ResetClip(dst);
	if (busy) GetDC_(dst, &hdc);
	RET(r);
}

API uint32_t GetPixel(HANDLE hdc, int x, int y)
{
	model();
	void *bmp, *g;
	uint32_t argb = 0;
	if (!desktop_dc(hdc) || !gdiplus() || x < 0 || y < 0 || x >= M.w || y >= M.h) RET(0xFFFFFFFFu);	/* CLR_INVALID */
	NewBitmap(1, 1, 0, 0x26200A, NULL, &bmp);	/* PixelFormat32bppARGB */
	Context(bmp, &g);
	render_desktop(g, -x, -y);
	Pixel(bmp, 0, 0, &argb);
	DeleteGraphics(g);
	Dispose(bmp);
	RET((argb >> 16 & 255) | (argb & 0xFF00) | (argb & 255) << 16);
}
