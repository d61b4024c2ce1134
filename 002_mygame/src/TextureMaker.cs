/*
 * Lets callers draw with GDI+ into a 32-bit ARGB bitmap and then turn it into a managed A8R8G8B8
 * texture of the same size. MakeTexture copies the bitmap into texture level 0 and disposes the
 * bitmap and Graphics, so both properties return null afterwards and later calls return the
 * texture unchanged. The texture goes to the caller, and Dispose here never releases it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using SlimDX;
using SlimDX.Direct3D9;
using System.ComponentModel;

namespace mygame
{
	class TextureMaker : IDisposable
	{
		private Bitmap bm;
		private Graphics g;
		
		private Texture tex;

		public TextureMaker(Device dev, int Width, int Height)
		{
			// bm, graphics初期化
			bm = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
			g = Graphics.FromImage(bm);

			// datarectangle初期化
			tex = new Texture(dev, Width, Height, 0, Usage.None, Format.A8R8G8B8, Pool.Managed);
		}
		public Graphics Graphics
		{
			get { return g; }
		}
		public Bitmap Bitmap
		{
			get { return bm; }
		}

		public Texture MakeTexture()
		{
			if (bm == null || g == null) return tex;

			// bm -> tex copy
			BitmapData bmd = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height),
					ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			// Rows are copied one at a time through this buffer because the bitmap Stride and the
			// texture Pitch can differ from Width*4; a 100-pixel row moves 400 bytes.
			byte[] binarys = new byte[bmd.Width * 4];

			// PixelPtrMap   TextureMap   Texture
			DataRectangle rect = tex.LockRectangle(0, LockFlags.None);

			// 1ﾗｲﾝずつｺﾋﾟｰ
			for (int y = 0; y < bm.Height; y++)
			{
				// srcの画像の y 列目の第0バイト先頭アドレスを
				//  bmd.Scan0からstride * yバイトだけオフセットして
				IntPtr src = new IntPtr(bmd.Scan0.ToInt64() + bmd.Stride * y);

				// src -> binarys
				Marshal.Copy(src, binarys, 0, bmd.Width * 4);

				// dstの画像の、 y 列目の、0バイト目に
				// src(binarys) の内容をstride * Y バイト分オフセットしてコピー
				Marshal.Copy(binarys, 0, new IntPtr(rect.Data.DataPointer.ToInt64() + rect.Pitch * y), bmd.Width * 4);
			}

			bm.UnlockBits(bmd);
			tex.UnlockRectangle(0);

			// barの破棄
			Dispose();

			return tex;
		}

		public void Dispose()
		{
			if (bm != null) bm.Dispose();
			if (g != null) g.Dispose();

			bm = null;
			g = null;
		}
	}
}
