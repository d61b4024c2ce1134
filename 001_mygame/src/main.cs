/*
 * Game helpers and the player ship for a SlimDX Direct3D9 game. GMisc draws one frame of the
 * shared sprite texture through a scale, rotate and translate matrix. FontManager turns a string
 * into textured quads inside a PrimitiveManager buffer and draws them as one indexed triangle
 * list, so Initialize must run before DrawString. TextureMaker lets GDI+ draw into a Bitmap and
 * then copies its rows into a managed texture. MyShip moves and jumps from input, keeps its last
 * five positions for afterimages, and draws differently for each value of count.State[0].
 */
using System;

namespace mygame
{
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using SlimDX;
	using SlimDX.Direct3D9;
	using SlimDX.DirectInput;
	using Device = SlimDX.Direct3D9.Device;

	//ゲーム中よく使うものを集めておく
	internal static class GMisc
	{
		/// <summary>
		/// 2Dスケールを考慮して画像を描くのに使う
		/// </summary>
		/// <param name="sprrect"></param>
		/// <param name="center"></param>
		/// <param name="sprcenter"></param>
		/// <param name="angle"></param>
		/// <param name="scale"></param>
		/// <param name="Col"></param>
		public static void DrawSpr(Rectangle sprrect, Vector3 center, Vector2 sprcenter, float angle, Vector2? scale,
		                           Color4? Col = null)
		{
			//変換行列
			Matrix trans;
			// The sprite centre becomes the pivot given to Draw, so scaling, mirroring and
			// rotation all happen around that point instead of around the rectangle's corner.
			Vector3 scenter;
			
			//中心位置(スプライト協調)
			scenter = new Vector3(sprcenter, 0.0f);
			
			//未指定時標準色：白色不透明
			if (!Col.HasValue)
				Col = new Color4(1.0f, 1.0f, 1.0f,1);
			//scale
			trans = scale.HasValue ? Matrix.Scaling(scale.Value.X, scale.Value.Y, 1.0f) : Matrix.Identity;
			//ZRotate
			if (angle != 0.0f)
				trans *= Matrix.RotationZ((float) (angle*Math.PI/180.0));
			//目的地に移動
			trans.M41 = center.X;
			// Translation is written straight into the fourth row after scaling and rotation,
			// which places the pivot at center; e.g. center (320,240,0) puts the sprite's pivot at
			// that screen point.
			trans.M42 = center.Y;
			trans.M43 = center.Z;
			
			// The transform is set on the shared sprite before every Draw, so each call is placed
			// by its own matrix.
			Program.spr.Transform = trans;
			Program.spr.Draw(Program.maintex, sprrect, scenter, null,Col.Value);
		}
	}

	//----------
	//テキスト描画
	//FontManager
	//----------
	static class FontManager
	{
		//フォントの種類数
		private const int types = (int) FONT_TYPE.FONT_MAX;

		/// <summary>
		/// FONT_MAX counts the entries before it, and that count sizes data, file_path lookups and
		/// the loops.
		/// </summary>
		public enum FONT_TYPE
		{
			FONT_DEFAULT = 0,
			FONT_MAX,
		};

		public struct Font_Data
		{
			//フォントテクスチャへのポインタ
			public Texture fonttex;
			//各字幅(UV座標)
			public float tu;
			public float tv;
			//基本サイズ
			public int width;
			public int height;
		};

		//データファイルパス
		private static string[] file_path = {"font.png"};
		//フォントタイプデータ配列
		public static Font_Data[] data;

		//テクスチャ出力
		private static PrimitiveManager pm;
		/// <summary>
		/// Kept so DrawString can bind the font texture and vertex format on the same device the
		/// buffer draws to.
		/// </summary>
		private static Device dev_;

		//初期化
		public static bool Initialize(Device dev)
		{
			//フォントをリソースから読み込む
			//フォント数分確保する
			data = new Font_Data[types];

			//デバイス保存
			dev_ = dev;

			//PrimitiveManager初期化
			pm = new PrimitiveManager(dev_, 2000, 2000, 90);

			//フォントをマネージャ管理下に読み込み
			for (var i = 0; i < types; i++)
			{
				//テクスチャをリソースとしてロード
				ImageInformation info;
				// The font image is laid out as 16 columns by 6 rows of cells; e.g. a 256x96 image
				// gives 16x16 pixel glyphs.
				data[i].fonttex = Resource.LoadTexture(file_path[i], out info);
				data[i].width = info.Width/16;
				data[i].height = info.Height/6;

				//元テクスチャの大きさを取得し、1フォント文字のUV座標を計算
				var desc = data[i].fonttex.GetLevelDescription(0);
				// UV steps divide by the texture's level-0 size, which can be larger than the
				// loaded image, so glyphs still line up when the texture is padded.
				data[i].tu = (float) data[i].width/desc.Width;
				data[i].tv = (float) data[i].height/desc.Height;
			}

			return true;
		}

		//文字列表示
		public static void DrawString(FONT_TYPE type, float x, float y, float z, float scale, uint color,
		                              string msg, params Object[] args)
		{
			// With no args the message is used verbatim, so braces in it are not treated as format
			// items.
			char[] tcs;
			//書式指定に対応させたいので、C#としては負荷高くなるけど以下のようにします
			if (args.Length == 0)
				tcs = msg.ToCharArray();
			else
				tcs = String.Format(msg, args).ToCharArray();


			Font_Data fdt = data[(int) type];
			Vertex[] v = pm.Vertexes;
			int[] i = pm.Indexes;

			float xpos = x, ypos = y;
			float w = fdt.width*scale;
			float h = fdt.height*scale;

			dev_.SetTexture(0, fdt.fonttex);
			dev_.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;

			var c = 0;
			foreach (var tc in tcs)
			{
				// A newline returns the cursor to the starting x and moves down one scaled glyph
				// height without using a quad.
				if (tc == '\n')
				{
					ypos += h;
					xpos = x;
					continue;
				}

				// Control characters and characters above 127 leave a blank of one glyph width;
				// only codes 32 to 127 get quads.
				if (tc < ' ' || tc > 127)
				{
					xpos += w;
					continue;
				}

				//頂点の位置
				v[c*4].x = xpos;
				v[c*4].y = ypos;
				v[c*4 + 1].x = xpos + w;
				v[c*4 + 1].y = ypos;
				v[c*4 + 2].x = xpos;
				v[c*4 + 2].y = ypos + h;
				v[c*4 + 3].x = xpos + w;
				v[c*4 + 3].y = ypos + h;

				//頂点のUV位置
				v[c*4].u = (tc&0xF)*fdt.tu + 0.5f/25600.0f;
				v[c*4].v = ((tc >> 4) - 2)*fdt.tv + 0.5f/25600.0f;
				v[c*4 + 1].u = v[c*4].u + fdt.tu;
				v[c*4 + 1].v = v[c*4].v;
				v[c*4 + 2].u = v[c*4].u;
				v[c*4 + 2].v = v[c*4].v + fdt.tv;
				v[c*4 + 3].u = v[c*4].u + fdt.tu;
				v[c*4 + 3].v = v[c*4].v + fdt.tv;

				//zバッファ
				v[c*4 + 3].z = v[c*4 + 0].z = v[c*4 + 1].z = v[c*4 + 2].z = z;

				//色
				v[c*4 + 3].Color = v[c*4 + 2].Color = v[c*4 + 1].Color = v[c*4 + 0].Color = color;

				//インデックス
				i[c*6] = c*4;
				// Two triangles, (0,1,2) and (1,2,3), cover each quad.
				i[c*6 + 1] = c*4 + 1;
				i[c*6 + 2] = c*4 + 2;
				i[c*6 + 3] = c*4 + 1;
				i[c*6 + 4] = c*4 + 2;
				i[c*6 + 5] = c*4 + 3;

				// c counts only drawn glyphs, so skipped characters leave no holes in the buffers;
				// at 6 indices each, the 2000-index buffer holds 333 glyphs.
				c++;
				xpos += w;
			}

			// Draw submits these lengths and then resets them to zero for the next call.
			pm.VertexLen = c*4;
			pm.IndexLen = c*6;
			pm.Draw();
		}

		//解放処理
		public static void Dispose()
		{
			//フォントをすべて解放
			for (var i = 0; i < types; i++)
			{
				data[i].fonttex.Dispose();
				data[i].fonttex = null;
			}

			pm.Dispose();
			pm = null;
		}
	}

	//----------
	//TextureMaker
	//----------
	class TextureMaker : IDisposable
	{
		/// <summary>
		/// bm and g are the drawing surface handed out to callers; tex receives the pixels and
		/// outlives them.
		/// </summary>
		private Bitmap bm;
		private Graphics g;
		private Texture tex;

		//コンストラクタ
		public TextureMaker(Device dev, int Width, int Height)
		{
			//Bitmapオブジェクトを作る
			bm = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

			//Bitmapに書き込むためのGraphicsオブジェクトを作る。
			g = Graphics.FromImage(bm);

			//Surfaceの作成
			//ここでは便宜上Textureとして作っているが、最適化したり、SurfaceをRenderTargetに指定するためにテクスチャではなく
			//直接Surfaceを使用しても良い。その場合は
			//texture.GetSurfaceLevel(0) で Surface オブジェクトをTexture から取り出して使う。
			tex = new Texture(dev, Width, Height, 0, Usage.None, Format.A8R8G8B8, Pool.Managed);
		}

		//コンストラクタで作られたGraphicsオブジェクトを取得 描くものはこれでGUIと同様に描く
		public Graphics Graphics
		{
			get { return g; }
		}

		//コンストラクタで作られたBitmapオブジェクトを取得
		public Bitmap Bitmap
		{
			get { return bm; }
		}

		//GraphicsやBitmapを使っている場合は破棄されてから処理する。
		public Texture MakeTexture()
		{
			//bitmapからテクスチャへデータ転送
			if (bm == null || g == null)
				return tex;
			// After MakeTexture or Dispose, bm and g are null and the texture is returned as it
			// stands.
			var rect = new Rectangle(0, 0, bm.Width, bm.Height);

			var bits = bm.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly,
			                       System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			// One row buffer of Width*4 bytes, reused for every scanline.
			var bitmap = new byte[bits.Width*4];
			var data = tex.LockRectangle(0, LockFlags.None);
			for (var y = 0; y < bm.Height; y++)
			{
				var scan = bits.Scan0;
				// Rows are copied one at a time because the bitmap stride and the texture pitch
				// can differ; both use 32-bit ARGB, so bytes move without conversion. Only mip
				// level 0 is filled.
				System.Runtime.InteropServices.Marshal.Copy(new IntPtr(scan.ToInt64() + y*bits.Stride), bitmap, 0,
				                                            bits.Width*4);
				System.Runtime.InteropServices.Marshal.Copy(bitmap, 0, new IntPtr(data.Data.DataPointer.ToInt64() + y*data.Pitch),
				                                            bits.Width*4);
			}

			bm.UnlockBits(bits);
			tex.UnlockRectangle(0);

			//メモリ解放
			Dispose();
			return tex;
		}

		//すべてのリソースを解放する。
		public void Dispose()
		{
			if (bm != null)
				bm.Dispose();
			if (g != null)
				g.Dispose();
			bm = null;
			g = null;
		}
	};

	//----------
	//プリミティブオブジェクト管理クラス
	//dx7 to dx9ということで、他のソフトの設計を引用しています
	//PrimitiveManager
	//----------
	class PrimitiveManager : IDisposable
	{
		private Device dev_;

		private int MaxVertexLen_;
		private int MaxIndexLen_;
		private int Threshold_;

		public PrimitiveManager(Device Dev, int MaxVertexLen, int MaxIndexLen, int Threshold)
		{
			// Threshold is a percentage of each buffer's capacity.
			MaxVertexLen_ = MaxVertexLen;
			MaxIndexLen_ = MaxIndexLen;
			dev_ = Dev;

			//問答無用で100%以上を切り捨てる
			Threshold_ = Threshold > 100 ? 100 : Threshold;

			//初期化
			Vertexes = new Vertex[MaxVertexLen];
			Indexes = new int[MaxIndexLen];
			VertexLen = IndexLen = Cached = Drawn = 0;
		}

		//描画が実際に必要になるか、バッファが超えているかチェックして
		//アプリケーション側での分岐を容易にする
		public bool ToBeDrawn()
		{
			// Drawn counts every call and Cached counts calls that report no draw needed; e.g.
			// with 2000 and 90 the limit is 1800 vertices or 1800 indices.
			Drawn++;
			//↓ここ短絡評価，頂点が埋まってからインデックス数も判定するので
			if (VertexLen < MaxVertexLen_*Threshold_/100 && IndexLen < MaxIndexLen_*Threshold_/100)
			{
				Cached++;
				return false;
			}
			return true;
		}

		//バッファを解放。Drawは実際に描く。
		public void Clear()
		{
			// Discards buffered data without drawing it.
			VertexLen = IndexLen = 0;
		}

		//バッファされたデータを描く。
		public void Draw()
		{
			if (VertexLen > 0 && IndexLen > 0)
			{
				dev_.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;
				// Triangle count is IndexLen/3 with 32-bit indices; the 24-byte stride matches
				// position (12), diffuse (4) and one UV pair (8).
				dev_.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, VertexLen, IndexLen/3,
				                               Indexes, SlimDX.Direct3D9.Format.Index32, Vertexes, 24);
			}
			// Lengths reset even when nothing was drawn.
			VertexLen = IndexLen = 0;
		}

		//1頂点データを追加
		public void PushVertex(Vertex v)
		{
			// Writes at VertexLen and advances it, so the total must stay within the array size
			// given to the constructor.
			Vertexes[VertexLen++] = v;
		}

		//複数頂点データを追加
		public void PushVertexes(Vertex[] vs, int len)
		{
			for (var i = 0; i < len; i++)
				Vertexes[VertexLen++] = vs[i];
		}

		//1インデックスデータを追加
		public void PushIndex(int i)
		{
			Indexes[IndexLen++] = i;
		}

		//複数インデックスデータを追加
		public void PushIndex(int[] ia, int len)
		{
			for (var i = 0; i < len; i++)
				Indexes[IndexLen++] = ia[i];
		}

		/// <summary>
		/// Public so callers such as DrawString can fill the arrays directly and set the lengths
		/// themselves.
		/// </summary>
		public int VertexLen;
		public int IndexLen;
		public Vertex[] Vertexes;
		public int[] Indexes;

		public int Cached;
		public int Drawn;

		public void Dispose()
		{
			Vertexes = null;
			Indexes = null;
		}
	};

	//----------
	//便利メンバー群
	//MiscFunc
	//----------
	class MiscFunc
	{
		//floatの配列からPointF配列を生成
		//パラメータはx,yの順番で
		public static PointF[] CreatePointArray(params float[] f)
		{
			// Floats are read in x,y pairs; an odd trailing value is ignored, e.g. five floats
			// give two points.
			var ret = new PointF[f.Length/2];

			for (var i = 0; i + 1 < f.Length; i += 2)
				ret[i/2] = new PointF(f[i], f[i + 1]);
			return ret;
		}
	};

	//キャラクターの基本クラス
	internal class Chara : IDisposable
	{
		public Vector3 pos = new Vector3();
		public Vector3 vel = new Vector3();
		//ステータスカウンベース機能
		public Counter count = new Counter();

		//class系の初期化・解放
		public static void InitClass()
		{
		}

		public static void DisposeClass()
		{
		}

		//メンバ初期化
		public virtual void Init()
		{
		}

		public virtual void Dispose()
		{
		}

		//戻り値0で続行
		public virtual int Exec()
		{
			return 0;
		}

		public virtual void Draw()
		{
		}
	}

	//デバッグログ用
	internal class ShadowState
	{
		public Vector2 pos = new Vector2();
		public bool right = true;
		public int flag;
	}

	//自機メインクラス
	class MyShip : Chara
	{
		//デバッグ用変数
		//ここから//
		const int loglen = 5;
		/// <summary>
		/// Oldest state first; Exec keeps exactly loglen entries.
		/// </summary>
		private List<ShadowState> statelog;
		//ここまで//
		private bool right = true;

		private Rectangle rec = new Rectangle(0, 0, 32, 32);

		public override void Init()
		{
			count.Reset();
			pos.X = 320 ;
			pos.Y = 240 ;
			// The same initial object is added loglen times; Exec replaces entries with new
			// objects and never modifies them.
			statelog = new List<ShadowState>();

			var inidata = new ShadowState();
			inidata.pos.X = pos.X;
			inidata.pos.Y = pos.Y;
			inidata.right = true;
			for (var i = 0; i < loglen; i++)
				statelog.Add(inidata);
		}

		public override int Exec()
		{
			count.Inc();
			// Every ten counts advances one of four 32-pixel frames; e.g. count 25 gives frame 2,
			// X 64.
			rec.X = 32*((count[0]/10)%4);
			// State 1 lasts until the counter passes 180, then returns to state 0 with the counter
			// cleared.
			if (count.State[0] == 1 && count[0] > 180)
			{
				count.State[0] = 0;
				count[0] = 0;
			}
			
			// In state 2 input is ignored and the ship falls 5 per tick; once below 496 it sets
			// the game scene's state to 1.
			if (count.State[0] == 2)
			{
				pos.Y += 5;
				if (pos.Y > 496)
				{
					Program.SGame.count[0] = 0;
					Program.SGame.count.State[0] = 1;
				}
				return 0;
			}

			//左右移動、画像改変
			if (Program.gi.Button(GI_BUTTON.GI_LEFT))
			{
				vel.X = -4f;
				right = false;
			}
			else if (Program.gi.Button(GI_BUTTON.GI_RIGHT))
			{
				vel.X = 4f;
				right = true;
			}
			else vel.X = 0;
			//jump
			if (pos.Y >= 424 && Program.gi.ButtonPress(GI_BUTTON.GI_BUTTON1))
			{
				vel.Y = -10f;
				StoolLib.STPlay(1);
			}
			// Holding the button halves gravity, so a longer hold gives a higher jump; fall speed
			// is capped at 8.
			vel.Y += Program.gi.Button(GI_BUTTON.GI_BUTTON1) ? 0.3f : 0.6f;
			if (vel.Y > 8) vel.Y = 8;
			
			pos += vel;
			
			
			
			//画面端判定
			if (pos.X > 628) pos.X = 628;
			if (pos.X < 12) pos.X = 12;
			//地面判定
			if (pos.Y > 424) {
				pos.Y = 424;
				vel.Y = 0;
				Program.SGame.combo = Program.SGame.comboscore = 0;
			}

			//デバッグ用処置
			var newstate = new ShadowState();
			newstate.pos.X = pos.X;
			newstate.pos.Y = pos.Y;
			newstate.right = right;
			// Dropping the oldest entry before adding the newest keeps the log at five.
			statelog.RemoveAt(0);
			statelog.Add(newstate);
			
			return 0;
		}

		//残像を描いてから自機を描く
		public override void Draw()
		{
			// State 0 draws afterimages then the ship, state 1 blinks every five counts, and any
			// other state draws it upside down.
			if (count.State[0] == 0)
			{
				for (var j = 0; j < statelog.Count; j++)
				{
					var v = new Vector3(statelog[j].pos,0);
					// Older entries are darker; e.g. j=4 of 5 gives (0.4, 0.8, 0.8).
					var c = new Color4((float) j/statelog.Count/2, (float) j/statelog.Count, (float) j/statelog.Count, 1f);
					// A negative X scale mirrors the sprite around its 16,16 pivot to face left.
					GMisc.DrawSpr(rec, v, new Vector2(16f,16f), 0.0f, new Vector2((right ? 1f : -1f), 1f), c);
				}
				GMisc.DrawSpr(rec, pos, new Vector2(16f,16f), 0.0f, new Vector2((right ? 1f : -1f), 1f), null);
			}
			else if (count.State[0] == 1)
			{
				if ((count[0]/5)%2 == 0)
				{
					GMisc.DrawSpr(rec, pos, new Vector2(16f,16f), 0.0f, new Vector2((right ? 1f : -1f), 1f), new Color4(0.75f, 1f, 1f, 1f));
				}
			}
			else
			{
				GMisc.DrawSpr(rec, pos, new Vector2(16f,16f), 0.0f, new Vector2((right ? 1f : -1f), -1f), new Color4(0.75f, 1f, 1f, 1f));
			}
		}
	}
}
