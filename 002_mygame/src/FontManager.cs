/*
 * Renders ASCII text as textured quads from bitmap fonts laid out as a 16 by 6 grid of glyphs.
 * Initialize must run first: it loads one texture per FONT_TYPE, derives the glyph size and UV
 * step, and creates a shared PrimitiveManager. DrawString writes straight into that manager's
 * arrays, one quad per printable character, and issues a single draw. Dispose releases the
 * textures and the manager.
 */
using System.Drawing;

using SlimDX;
using SlimDX.Direct3D9;

namespace mygame
{
	static class FontManager
	{
		public enum FONT_TYPE
		{
			FONT_DEFAULT,
			FONT_MAX
		}

		/// <summary>
		/// Indexed by FONT_TYPE, so it needs one entry for each value below FONT_MAX.
		/// </summary>
		private static string[] file_path = { "font.png" 
			           };
		private const int types = (int)FONT_TYPE.FONT_MAX;
		public struct Font_Data
		{
			public Texture fonttex;
			public float tu, tv; // 1文字の大きさ
			public int width, height; // 1文字の大きさ
		};
		public static Font_Data[] data;
		static PrimitiveManager pm;

		static Device dev_;

		public static bool Initialize(Device dev)
		{
			data = new Font_Data[types];
			dev_ = dev;

			pm = new PrimitiveManager(dev_, 2000, 2000, 90);

			for (int i = 0; i < types; i++)
			{
				ImageInformation ii;
				data[i].fonttex = Resource.LoadTexture(file_path[i], out ii);
				// The image is split into 16 columns and 6 rows, so a 256x96 image gives 16x16
				// pixel glyphs.
				data[i].width = ii.Width / 16;
				data[i].height = ii.Height / 6;
				
				SurfaceDescription sd;
				
				sd = data[i].fonttex.GetLevelDescription(0);
				
				// UV steps come from the level-0 surface size, which can be larger than the image;
				// a 256x128 surface with 16x16 glyphs gives tu 0.0625 and tv 0.125.
				data[i].tu = (float)data[i].width / sd.Width;
				data[i].tv = (float)data[i].height / sd.Height;

			}

			return true;
		}
		public static void Dispose()
		{
			for (int i = 0; i < types; i++)
			{
				data[i].fonttex.Dispose();
				data[i].fonttex = null;
			}

			pm.Dispose();
			pm = null;
		}
		public static void DrawString(FONT_TYPE type, float x, float y, float z, float scale, uint color,
			string msg, params object[] args)
		{
			char[] cmsg;

			// With no arguments the message is used as is, so braces in it are not treated as
			// format items.
			if (args.Length == 0)
				cmsg = msg.ToCharArray();
			else
				cmsg = string.Format(msg, args).ToCharArray();

			Font_Data fd = data[(int)type];

			Vertex[] vs = pm.Vertexes;
			int[] ia = pm.Indexes;

			float xpos = x, ypos = y;

			float w = fd.width * scale, h = fd.height * scale;

			dev_.SetTexture(0, fd.fonttex);
			dev_.VertexFormat = VertexFormat.Position | VertexFormat.Texture1 | VertexFormat.Diffuse;

			int cnt = 0;
			foreach (char c in cmsg)
			{
				if (c == '\n')
				{
					ypos += h;
					xpos = x;
					continue;
				}
				// Control and non-ASCII characters leave an empty cell one glyph wide.
				if (c < ' ' || c > 127)
				{
					xpos += w;
					continue;
				}

				vs[cnt * 4 + 0].x = xpos;
				vs[cnt * 4 + 0].y = ypos;
				vs[cnt * 4 + 1].x = xpos + w;
				vs[cnt * 4 + 1].y = ypos;
				vs[cnt * 4 + 2].x = xpos;
				vs[cnt * 4 + 2].y = ypos + h;
				vs[cnt * 4 + 3].x = xpos + w;
				vs[cnt * 4 + 3].y = ypos + h;
				
				// The column is the low four bits and the row is the high bits minus 2, so the
				// grid starts at space; 'A' (65) maps to column 1, row 2.
				vs[cnt * 4 + 0].u = (c & 15) * fd.tu + 0.00001953125f;
				vs[cnt * 4 + 0].v = ((c >> 4) - 2) * fd.tv + 0.00001953125f;
				vs[cnt * 4 + 1].u = vs[cnt * 4 + 0].u + fd.tu;
				vs[cnt * 4 + 1].v = vs[cnt * 4 + 0].v;
				vs[cnt * 4 + 2].u = vs[cnt * 4 + 0].u;
				vs[cnt * 4 + 2].v = vs[cnt * 4 + 0].v + fd.tv;
				vs[cnt * 4 + 3].u = vs[cnt * 4 + 0].u + fd.tu;
				vs[cnt * 4 + 3].v = vs[cnt * 4 + 0].v + fd.tv;

				
				vs[cnt * 4 + 0].z = vs[cnt * 4 + 1].z = vs[cnt * 4 + 2].z = vs[cnt * 4 + 3].z = z;
				vs[cnt * 4 + 0].Color = vs[cnt * 4 + 1].Color = vs[cnt * 4 + 2].Color = vs[cnt * 4 + 3].Color = color;
				
				ia[cnt * 6 + 0] = cnt * 4 + 0;
				ia[cnt * 6 + 1] = cnt * 4 + 1;
				ia[cnt * 6 + 2] = cnt * 4 + 2;
				ia[cnt * 6 + 3] = cnt * 4 + 1;
				ia[cnt * 6 + 4] = cnt * 4 + 2;
				ia[cnt * 6 + 5] = cnt * 4 + 3;

				cnt++;
				xpos += w;
			}

			// Each drawn glyph takes 4 vertices and 6 indices, so the 2000-entry index array holds
			// at most 333 glyphs per call.
			pm.VertexLen = cnt * 4;
			pm.IndexLen = cnt * 6;

			pm.Draw();
		}
	}
}
