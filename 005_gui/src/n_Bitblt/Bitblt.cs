/*
 * Draws System.Drawing bitmaps onto a Graphics surface through GDI StretchBlt, and keeps GDI
 * handles for each bitmap so later draws skip the conversion. Init allocates three parallel
 * 50-slot arrays. For each bitmap, DrawImage finds or fills a slot holding an HBITMAP and a
 * compatible memory DC with that bitmap selected, then stretches it onto the target's HDC. Close
 * deletes the handles of every filled slot. DrawImageOne keeps a single memory DC and bitmap pair
 * of its own, which it creates on its first call.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace n_Bitblt
{
	public static class Blt
	{

		/// <summary>
		/// Slot capacity. Once all 50 slots hold other bitmaps, DrawImage finds no slot for a new
		/// bitmap and returns false without drawing.
		/// </summary>
		private const int MaxL = 50;

		/// <summary>
		/// Parallel arrays: index i in BitmapList, bmpPtrList and memdcPtrList all describe the
		/// same cached bitmap.
		/// </summary>
		private static System.Drawing.Bitmap[] BitmapList;
		private static IntPtr[] bmpPtrList;
		private static IntPtr[] memdcPtrList;

		/// <summary>
		/// Index of the slot most recently filled by DrawImage.
		/// </summary>
		public static int Number = 0;

		public enum TernaryRasterOperations
		{
			SRCCOPY = 0x00CC0020,
			SRCPAINT = 0x00EE0086,
			SRCAND = 0x008800c6,
			SRCINVERT = 0x00660046,
			SRCERASE = 0x00440328,
			NOTSRCCOPY = 0x00330008,
			NOTSRCERASE = 0x001100A6,
			MERGECOPY = 0x00C000CA,
			MERGEPAINT = 0x00BB0226,
			PATCOPY = 0x00F00021,
			PATPAINT = 0x00FB0A09,
			PATINVERT = 0x005A0049,
			DSTINVERT = 0x00550009,
			BLACKNESS = 0x00000042,
			WHITENESS = 0x00FF0062,

		}

		[DllImport("gdi32.dll", EntryPoint = "BitBlt")]
		private static extern bool BitBlt(
			IntPtr hdcDest,
			int nXDest,
			int nYDest,
			int nWidth,
			int nHeight,
			IntPtr hdcSrc,
			int nXSrc,
			int nYSrc,
			TernaryRasterOperations dwRop);

		[DllImport("gdi32.dll", EntryPoint = "StretchBlt")]
		private static extern bool StretchBlt(
			IntPtr hdcDest, // handle to destination DC 
			int nXOriginDest, // x-coord of destination upper-left corner 
			int nYOriginDest, // y-coord of destination upper-left corner 
			int nWidthDest, // width of destination rectangle 
			int nHeightDest, // height of destination rectangle 
			IntPtr hdcSrc, // handle to source DC 
			int nXOriginSrc, // x-coord of source upper-left corner 
			int nYOriginSrc, // y-coord of source upper-left corner 
			int nWidthSrc, // width of source rectangle 
			int nHeightSrc, // height of source rectangle 
			TernaryRasterOperations dwRop
		); // raster operation code

		[DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC", ExactSpelling = true, SetLastError = true)]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdcPtr);

		[DllImport("gdi32.dll", EntryPoint = "SelectObject", ExactSpelling = true)]
		public static extern IntPtr SelectObject(IntPtr hdcPtr, IntPtr hObject);

		[DllImport("gdi32.dll", EntryPoint = "DeleteDC", ExactSpelling = true)]
		public static extern bool DeleteDC(IntPtr hdcPtr);

		[DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
		public static extern bool DeleteObject(IntPtr hObject);

		[DllImport("Msimg32.dll")]
		public static extern bool TransparentBlt(
			IntPtr hdcDest,              //目标设备的句柄
			int nXOriginDest,    //目标X偏移
			int nYOriginDest,   //目标Y偏移
			int nWidthDest,      //目标宽度
			int hHeightDest,    //目标高度
			IntPtr hdcSrc,               //源设备的句柄
			int nXOriginSrc,     //源X偏移
			int nYOriginSrc,    //源Y偏移
			int nWidthSrc,       //源宽度
			int nHeightSrc,     //源高度
			uint crTransparent //透明色,COLORREF类型
		);

		/// <summary>
		/// Must run before DrawImage, which indexes these arrays. It also sets Used, so that Close
		/// does its work.
		/// </summary>
		public static void Init()
		{
			BitmapList = new System.Drawing.Bitmap[MaxL];
			bmpPtrList = new IntPtr[MaxL];
			memdcPtrList = new IntPtr[MaxL];
			Used = true;
		}

		/// <summary>
		/// Does nothing if Init never ran. The DC is deleted before the bitmap, so the bitmap is no
		/// longer selected into a DC when it is deleted.
		/// </summary>
		public static void Close()
		{
			if (!Used) return;
			for (int i = 0; i < MaxL; i++)
			{
				if (BitmapList[i] != null)
				{
					DeleteDC(memdcPtrList[i]);
					DeleteObject(bmpPtrList[i]);
				}
			}
		}


		/// <summary>
		/// Slots are scanned in order and compared by reference. If the bitmap is already cached,
		/// the loop reaches its slot before any empty one. Otherwise the first empty slot is
		/// filled, and the second test matches it on the same pass. The whole bitmap is stretched
		/// to w×h, so a 100×50 bitmap drawn with w=200, h=100 comes out at double size.
		/// </summary>
		public static bool DrawImage(System.Drawing.Graphics clientDC, System.Drawing.Bitmap bmp, int x, int y, int w, int h)
		{
			// The HDC stays locked until ReleaseHdc at the end, so the Graphics object must not be
			// drawn through in between.
			System.IntPtr hdcPtr = clientDC.GetHdc();
			bool ret = false;
			for (int i = 0; i < MaxL; i++)
			{
				if (BitmapList[i] == null)
				{
					BitmapList[i] = bmp;
					bmpPtrList[i] = bmp.GetHbitmap();
					memdcPtrList[i] = CreateCompatibleDC(hdcPtr);
					// Selecting the HBITMAP into the memory DC makes it the source surface that
					// StretchBlt reads from.
					SelectObject(memdcPtrList[i], bmpPtrList[i]);
					Number = i;
				}
				if (BitmapList[i] == bmp)
				{
					ret = StretchBlt(hdcPtr, x, y, w, h, memdcPtrList[i], 0, 0, bmp.Width, bmp.Height, TernaryRasterOperations.SRCCOPY);
					break;
				}
			}

			clientDC.ReleaseHdc(hdcPtr);
			return ret;
		}
		private static bool Used = false;
		private static bool ok = false;
		private static System.IntPtr bmpPtr = IntPtr.Zero;
		private static System.IntPtr memdcPtr = IntPtr.Zero;
		/// <summary>
		/// The memory DC and HBITMAP come from the bitmap passed on the first call only, and later
		/// calls reuse them. The source size of each blit still comes from the bmp argument of the
		/// current call.
		/// </summary>
		public static void DrawImageOne(System.Drawing.Graphics clientDC, System.Drawing.Bitmap bmp, int x, int y, int w, int h)
		{
			System.IntPtr hdcPtr = clientDC.GetHdc();
			if (!ok)
			{
				ok = true;
				memdcPtr = CreateCompatibleDC(hdcPtr);
				bmpPtr = bmp.GetHbitmap();
				SelectObject(memdcPtr, bmpPtr);
			}
			StretchBlt(hdcPtr, x, y, w, h, memdcPtr, 0, 0, bmp.Width, bmp.Height, TernaryRasterOperations.SRCCOPY);
			clientDC.ReleaseHdc(hdcPtr);
		}

	}
}
