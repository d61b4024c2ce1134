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
		                           Color4? Col)
		{
			//変換行列
			Matrix scale_;
			Vector3 scenter;
			
			//中心位置(スプライト協調)
			scenter = new Vector3(sprcenter, 0.0f);
			
			//未指定時標準色：白色不透明
			if (!Col.HasValue)
				Col = new Color4(1.0f, 1.0f, 1.0f,1);
			//scale
			scale_ = scale.HasValue ? Matrix.Scaling(scale.Value.X, scale.Value.Y, 1.0f) : Matrix.Identity;
			//ZRotate
			if (angle != 0.0f)
				scale_ *= Matrix.RotationZ((float) (angle*Math.PI/180.0));
			//目的地に移動
			scale_.M41 = center.X;
			scale_.M42 = center.Y;
			scale_.M43 = center.Z;
			
			Program.spr.Transform = scale_;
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
		private const int types = 1;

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
				data[i].fonttex = Resource.LoadTexture(file_path[i], out info);
				// The font image is treated as a 16x6 grid of equal cells; a 256x96 image gives
				// 16x16 pixel glyphs.
				data[i].width = info.Width/16;
				data[i].height = info.Height/6;

				//元テクスチャの大きさを取得し、1フォント文字のUV座標を計算
				var desc = data[i].fonttex.GetLevelDescription(0);
				// UVs are divided by the created texture's size rather than the image size,
				// because the loaded texture can be larger than the file; the cell then covers
				// only part of the 0..1 range.
				data[i].tu = (float) data[i].width/desc.Width;
				data[i].tv = (float) data[i].height/desc.Height;
			}

			return true;
		}

		//文字列表示
		public static void DrawString(FONT_TYPE type, float x, float y, float z, float scale, uint color,
		                              string msg, params Object[] args)
		{
			// Each drawn character uses 4 vertices and 6 indices from the shared PrimitiveManager
			// buffers (2000 each), so one call can emit at most 333 visible characters before the
			// index array overflows.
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
				if (tc == '\n')
				{
					ypos += h;
					xpos = x;
					continue;
				}

				// Control characters and codes above 127 have no glyph cell, but still advance the
				// pen by one character width so the spacing stays fixed.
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
				// Glyphs are laid out as 16 columns by 6 rows starting at character 32, so the row
				// is (code/16)-2 and the column is code&15; for 'A' (65) that is row 2, column 1.
				// The tiny offset nudges sampling off the cell border.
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
				i[c*6 + 1] = c*4 + 1;
				i[c*6 + 2] = c*4 + 2;
				i[c*6 + 3] = c*4 + 1;
				i[c*6 + 4] = c*4 + 2;
				i[c*6 + 5] = c*4 + 3;

				c++;
				xpos += w;
			}

			// Only characters actually emitted count; a string of only newlines or control
			// characters leaves both lengths at zero and Draw skips the draw call.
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
			var rect = new Rectangle(0, 0, bm.Width, bm.Height);

			var bits = bm.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly,
			                       System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			var bitmap = new byte[bits.Width*4];
			var data = tex.LockRectangle(0, LockFlags.None);
			for (var y = 0; y < bm.Height; y++)
			{
				var scan = bits.Scan0;
				// Rows are copied one at a time because the bitmap stride and the texture pitch
				// may differ; a single block copy would skew the image when they do not match.
				System.Runtime.InteropServices.Marshal.Copy(new IntPtr(scan.ToInt32() + y*bits.Stride), bitmap, 0,
				                                            bits.Width*4);
				System.Runtime.InteropServices.Marshal.Copy(bitmap, 0, new IntPtr(data.Data.DataPointer.ToInt32() + y*data.Pitch),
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
			MaxVertexLen_ = MaxVertexLen;
			MaxIndexLen_ = MaxIndexLen;
			dev_ = Dev;

			//問答無用で100%以上を切り捨てる
			Threshold_ = Threshold > 100 ? 100 : Threshold;

			//初期化
			Vertexes = new Vertex[MaxVertexLen];
			Indexes = new int[MaxIndexLen];
			VertexLen = IndexLen = Cached = Drown = 0;
		}

		//描画が実際に必要になるか、バッファが超えているかチェックして
		//アプリケーション側での分岐を容易にする
		public bool ToBeDrown()
		{
			Drown++;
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
			VertexLen = IndexLen = 0;
		}

		//バッファされたデータを描く。
		public void Draw()
		{
			if (VertexLen > 0 && IndexLen > 0)
			{
				dev_.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;
				// The vertex stride of 24 bytes must match the Vertex layout of position, diffuse
				// colour and one UV pair; the triangle count is IndexLen/3.
				dev_.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, VertexLen, IndexLen/3,
				                               Indexes, SlimDX.Direct3D9.Format.Index32, Vertexes, 24);
			}
			// The lengths are reset even when nothing was drawn so the next frame starts from an
			// empty buffer.
			VertexLen = IndexLen = 0;
		}

		//1頂点データを追加
		public void PushVertex(Vertex v)
		{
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

		public int VertexLen;
		public int IndexLen;
		public Vertex[] Vertexes;
		public int[] Indexes;

		public int Cached;
		public int Drown;

		public void Dispose()
		{
			Vertexes = null;
			Indexes = null;
		}
	};

	/****************************/
	/*DxLib20 -> DxLib30へ改変中*/
	/*今回の変更で互換性無くなってる所多し*/
	/****************************/
	//for Buttons
	internal class GInput : IDisposable
	{
		private const int BUTTON_MAX_ = 17;
		private Form form_;
		private bool FullScreen_;
		private int DeviceID_;
		private bool bButtonMap_;
		private bool bKeyMap_;

		private int MouseRX_;
		private int MouseRY_;
		private int MouseRZ_;
		private int MouseAX_;
		private int MouseAY_;

		private bool[] bRepeat_ = new bool[BUTTON_MAX_];
		private int RepeatFirst_ = 10;
		private int RepeatSpan_ = 5;
		private int Sense_ = 30;

		//javastの仕様に合わせたため、int型を使用(bool型に置き換え可)
		private int[] ButtonMap_ = new int[BUTTON_MAX_];
		private int[] KeyMap_ = new int[256];
		private int[] MappedButtonState_ = new int[BUTTON_MAX_];
		private int[] MappedButtonEdgeState_ = new int[BUTTON_MAX_];

		private int[] ButtonState_ = new int[BUTTON_MAX_];
		private int[] ButtonEdgeState_ = new int[BUTTON_MAX_];
		private int[] KeyState_ = new int[256];
		private int[] KeyEdgeState_ = new int[256];
		private int[] RepeatCount_ = new int[BUTTON_MAX_];

		private DirectInput DI_;
		private Joystick Joystick_;
		private Keyboard Keyboard_;
		private Mouse Mouse_;
		private int JS_; //joystick接続状態  0:ok 3:notfound

		private bool GI_CHECK(GI_BUTTON x)
		{
			return (int) x >= 0 && (int) x < BUTTON_MAX_;
		}

		private bool GI_CHECK_KEY(int x)
		{
			return x >= 0 && x < 256;
		}

		//初期化
		//キーボード入力、マウス入力、ジョイスティック入力(最初に見つかった１つ)
		public GInput(Form form, bool FullScreen)
		{
			form_ = form;
			FullScreen_ = FullScreen;
			JS_ = 3;
			bButtonMap_ = bKeyMap_ = false;

			for (var i = 0; i < BUTTON_MAX_; i++)
			{
				bRepeat_[i] = false;
				ButtonMap_[i] = i;
				MappedButtonState_[i] = MappedButtonEdgeState_[i] = 0;
				ButtonState_[i] = ButtonEdgeState_[i] = 0;
				RepeatCount_[i] = 0;
			}
			for (var i = 0; i < 256; i++)
			{
				KeyMap_[i] = -1;
				KeyState_[i] = KeyEdgeState_[i] = 0;
			}

			MouseRX_ = MouseRY_ = MouseRZ_ = MouseAX_ = MouseAY_ = 0;

			SetDefaultSetting();

			DI_ = new DirectInput();
			Keyboard_ = null;
			Joystick_ = null;

			var cooplevel = FullScreen_ ? CooperativeLevel.Exclusive | CooperativeLevel.Foreground :
				CooperativeLevel.Foreground;
			try
			{
				Keyboard_ = new Keyboard(DI_);
				Keyboard_.SetCooperativeLevel(form_, cooplevel);
			}
			catch (DirectInputException)
			{
			}
			if (Keyboard_ != null)
				Keyboard_.Acquire();

			try
			{
				Mouse_ = new Mouse(DI_);
				Mouse_.SetCooperativeLevel(form_, cooplevel);
			}
			catch (DirectInputException)
			{
			}
			if (Mouse_ != null)
				Mouse_.Acquire();

			foreach (var di in DI_.GetDevices(DeviceClass.GameController, DeviceEnumerationFlags.AttachedOnly))
			{
				try
				{
					Joystick_ = new Joystick(DI_, di.InstanceGuid);
					Joystick_.SetCooperativeLevel(form_, cooplevel);
					break;
				}
				catch (DirectInputException)
				{
				}
			}
			if (Joystick_ != null)
			{
				foreach (var doi in Joystick_.GetObjects())
				{
					if ((doi.ObjectType & (ObjectDeviceType.RelativeAxis | ObjectDeviceType.Axis)) > 0)
						Joystick_.GetObjectPropertiesById((int) doi.ObjectType).SetRange(-1000, 1000);
				}
				JS_ = 0;
				Joystick_.Acquire();
			}
		}

		~GInput()
		{
			Dispose();
		}

		public void Dispose()
		{
			//念のため
			//Keyboard & Mouse & Joystick
			if (Keyboard_ != null)
			{
				Keyboard_.Unacquire();
				Keyboard_.Dispose();
				Keyboard_ = null;
			}
			if (Mouse_ != null)
			{
				Mouse_.Unacquire();
				Mouse_.Dispose();
				Mouse_ = null;
			}
			if (Joystick_ != null)
			{
				Joystick_.Unacquire();
				Joystick_.Dispose();
				Joystick_ = null;
			}
			if (DI_ != null)
			{
				DI_.Dispose();
				DI_ = null;
			}
		}

		//デバイスについて(Keyboard_,Mouse_,Joystick_)
		//ゲーム側は、キーボード、マウス、ジョイスティックについて考えずにプログラミングできるので楽

		//キー状態をゲーム関数の入力｢GI_BUTTON_｣で取得,その時キーマッピングを行い、｢GI_BUTTON_｣に変換
		//配列ButtonState_、 KeyState_、MappedButtonState_、MappedButtonEdgeState_に状態保存

		//ButtonState_,KeyState_は現在の状態
		//MappedButtonState_ は押している間on,MappedButtonEdgeState_は前フレームから変化した時on

		public void GetState()
		{
			//前のフレームのMappedButtonState_保存
			int i;
			for (i = 0; i < BUTTON_MAX_; i++)
			{
				// The previous mapped state is stashed in the edge array first; after the new
				// state is built it is XORed in below, leaving 1 only for buttons that changed
				// this frame.
				MappedButtonEdgeState_[i] = MappedButtonState_[i];
				MappedButtonState_[i] = 0;
			}
			//キーボード
			if ((DeviceID_ & (int) GI_DEVICE.GI_KEYBOARD) > 0 && Keyboard_ != null)
			{
				//念のためデバイスチェック
				var result = Keyboard_.Acquire(); //入力デバイスを取得する
				if (!result.IsFailure)
				{
					var state = Keyboard_.GetCurrentState();
					// Index 255 is never read, so its key state always stays 0.
					for (i = 0; i < 255; i++)
					{
						KeyEdgeState_[i] = KeyState_[i];
						// The old value is XORed with the new one, so the edge entry is 1 only on
						// the frame a key goes down or up.
						KeyEdgeState_[i] ^= KeyState_[i] = state.IsPressed((Key) i) ? 1 : 0;
						if (bKeyMap_ && GI_CHECK((GI_BUTTON) KeyMap_[i]))
							MappedButtonState_[KeyMap_[i]] |= KeyState_[i];
					}
				}
			}
			//ジョイスティック
			if ((DeviceID_ & (int) GI_DEVICE.GI_JOYSTICK1) > 0 && Joystick_ != null)
			{
				//念のためデバイスチェック
				var result = Joystick_.Poll(); //入力デバイスをポーリングする
				if (result.IsFailure)
				{
					result = Joystick_.Acquire();
					if (!result.IsFailure)
						result = Joystick_.Poll();
				}

				if (!result.IsFailure)
				{
					var state = Joystick_.GetCurrentState();
					// Joystick buttons occupy slots 0 to 13 and the three mouse buttons are
					// written to slots 14 to 16 below.
					for (i = 0; i <= 13; i++)
						ButtonEdgeState_[i] = ButtonState_[i];
					//方向キー
					ButtonEdgeState_[(int) GI_BUTTON.GI_LEFT] ^=
						ButtonState_[(int) GI_BUTTON.GI_LEFT] = state.X > -1000 + 10*Sense_ ? 0 : 1;
					ButtonEdgeState_[(int) GI_BUTTON.GI_RIGHT] ^=
						ButtonState_[(int) GI_BUTTON.GI_RIGHT] = state.X < 1000 - 10*Sense_ ? 0 : 1;
					ButtonEdgeState_[(int) GI_BUTTON.GI_UP] ^=
						ButtonState_[(int) GI_BUTTON.GI_UP] = state.Y > -1000 + 10*Sense_ ? 0 : 1;
					ButtonEdgeState_[(int) GI_BUTTON.GI_DOWN] ^=
						ButtonState_[(int) GI_BUTTON.GI_DOWN] = state.Y < 1000 - 10*Sense_ ? 0 : 1;
					//ボタン
					var buttons = state.GetButtons();
					for (i = 0; i <= 9; i++)
					{
						if (i < buttons.Length)
							ButtonEdgeState_[i] ^= ButtonState_[i] = buttons[i] ? 1 : 0;
						else
							ButtonEdgeState_[i] = ButtonState_[i] = 0;
					}
				}
			}
			//マウス
			if ((DeviceID_ & (int) GI_DEVICE.GI_MOUSE) > 0 && Mouse_ != null)
			{
				//念のためデバイスチェック
				var result = Mouse_.Acquire(); //入力デバイスを取得する
				if (!result.IsFailure)
				{
					result = Mouse_.Poll(); //入力デバイスをポーリングする
					if (!result.IsFailure)
					{
						var state = Mouse_.GetCurrentState();
						for (i = 0; i < 3; i++)
						{
							var j = i + 14;
							ButtonEdgeState_[j] = ButtonState_[j];
							ButtonEdgeState_[j] ^= ButtonState_[j] = state.IsPressed(i) ? 1 : 0;
						}

						MouseRX_ = state.X;
						MouseRY_ = state.Y;
						MouseRZ_ = state.Z;

						var ap = Cursor.Position;
						// In windowed mode the absolute cursor is converted to client coordinates;
						// in full screen the screen position is used as is.
						if (!FullScreen_)
							ap = form_.PointToClient(ap);
						MouseAX_ = ap.X;
						MouseAY_ = ap.Y;
					}
				}
			}

			//バッファされた状態を元に，ボタン状態を作成する
			for (i = 0; i < BUTTON_MAX_; i++)
			{
				if (bButtonMap_)
				{
					// Several physical buttons can map to one logical button; their states are
					// ORed, so any of them holds it down.
					if (ButtonMap_[i] >= 0 && ButtonMap_[i] < BUTTON_MAX_)
						MappedButtonState_[ButtonMap_[i]] |= ButtonState_[i];
				}
				else
				{
					MappedButtonState_[i] |= ButtonState_[i];
				}
			}

			for (i = 0; i < BUTTON_MAX_; i++)
			{
				// Auto-repeat fires a new edge after RepeatFirst_ frames and then every
				// RepeatSpan_ frames; with 10 and 5 that is at frames 10, 15, 20 of holding.
				MappedButtonEdgeState_[i] ^= MappedButtonState_[i];
				if (bRepeat_[i])
				{
					RepeatCount_[i] = MappedButtonState_[i] > 0 ? RepeatCount_[i] + 1 : 0;
					if (MappedButtonState_[i] > 0 && RepeatCount_[i] >= RepeatFirst_ &&
					    (RepeatCount_[i] - RepeatFirst_)%RepeatSpan_ == 0)
						MappedButtonEdgeState_[i] = 1;
				}
			}
		}

		//Gamekey設定　横　左・上・右・下　Deviceキー 　左・上・右・下
		//キーマッピングへの対応

		//項目 : キーボード入力、 ジョイスティック入力、 マウス入力、ジョイパッド1、ボタン1,2,3
		//各ボタン用変数,bKeyMap_　: スイッチ(false:off true:on)

		/// <summary>
		/// デフォルトの設定を行います。
		/// </summary>
		public void SetDefaultSetting()
		{
			UseMapping(true);
			SetButtonMap(GI_BUTTON.GI_BUTTON4, GI_BUTTON.GI_BUTTON1);
			SetButtonMap(GI_BUTTON.GI_BUTTON5, GI_BUTTON.GI_BUTTON2);
			SetButtonMap(GI_BUTTON.GI_BUTTON6, GI_BUTTON.GI_BUTTON3);
			UseKeyMapping(true);
			SetKeyMap(SlimDX.DirectInput.Key.LeftArrow, GI_BUTTON.GI_LEFT);
			SetKeyMap(SlimDX.DirectInput.Key.RightArrow, GI_BUTTON.GI_RIGHT);
			SetKeyMap(SlimDX.DirectInput.Key.UpArrow, GI_BUTTON.GI_UP);
			SetKeyMap(SlimDX.DirectInput.Key.DownArrow, GI_BUTTON.GI_DOWN);
			SetKeyMap(SlimDX.DirectInput.Key.Z, GI_BUTTON.GI_BUTTON1);
			SetKeyMap(SlimDX.DirectInput.Key.X, GI_BUTTON.GI_BUTTON2);
			SetKeyMap(SlimDX.DirectInput.Key.C, GI_BUTTON.GI_BUTTON3);
			SetKeyMap(SlimDX.DirectInput.Key.Space, GI_BUTTON.GI_BUTTON1);
			SetKeyMap(SlimDX.DirectInput.Key.LeftShift, GI_BUTTON.GI_BUTTON2);
			SetKeyMap(SlimDX.DirectInput.Key.LeftControl, GI_BUTTON.GI_BUTTON3);
		}

		public void SetDevice(GI_DEVICE Dev)
		{
			// Only the lower two device bits are kept, so a value passed in can enable at most the
			// keyboard and joystick flags.
			DeviceID_ = (int) Dev&3;
		}

		public int CheckDevice(GI_DEVICE Dev)
		{
			if (Dev == GI_DEVICE.GI_JOYSTICK1)
				return JS_;
			return -1;
		}

		public void SetSensitivity(int Val)
		{
			// Sensitivity is kept within 0 to 100, so the stick threshold ranges from full
			// deflection down to the centre.
			Sense_ = Math.Min(100, Math.Max(0, Val));
		}

		/// <summary>
		/// ｢GI_BUTTON_｣で取得された入力状態を得る
		/// </summary>
		/// <param name="ButtonID"></param>
		/// <returns></returns>
		public bool Button(GI_BUTTON ButtonID)
		{
			return GI_CHECK(ButtonID) && MappedButtonState_[(int) ButtonID] > 0;
		}

		public bool ButtonEdge(GI_BUTTON ButtonID)
		{
			return GI_CHECK(ButtonID) && MappedButtonEdgeState_[(int) ButtonID] > 0;
		}

		public bool ButtonPress(GI_BUTTON ButtonID)
		{
			return GI_CHECK(ButtonID) &&
				   (MappedButtonState_[(int) ButtonID] > 0 && MappedButtonEdgeState_[(int) ButtonID] > 0);
		}

		//カーソル操作用
		public int CursorLR()
		{
			//左右ボタン押下なら、-1or1
			if (MappedButtonState_[(int) GI_BUTTON.GI_LEFT] > 0)
				return -1;
			if (MappedButtonState_[(int) GI_BUTTON.GI_RIGHT] > 0)
				return 1;
			return 0;
		}

		public int CursorUD()
		{
			//上下ボタン押下なら、-1or1
			if (MappedButtonState_[(int) GI_BUTTON.GI_UP] > 0)
				return -1;
			if (MappedButtonState_[(int) GI_BUTTON.GI_DOWN] > 0)
				return 1;
			return 0;
		}

		/// <summary>
		/// 指定したキーの入力状態を得る
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		public int Key(int ID)
		{
			if (GI_CHECK_KEY(ID))
				return KeyState_[ID];
			return -1;
		}

		public int KeyEdge(int ID)
		{
			if (GI_CHECK_KEY(ID))
				return KeyEdgeState_[ID];
			return -1;
		}

		public void UseRepeat(GI_BUTTON ButtonID, bool b)
		{
			if (GI_CHECK(ButtonID))
			{
				bRepeat_[(int) ButtonID] = b;
				RepeatCount_[(int) ButtonID] = 0;
			}
		}

		public void SetRepeatFirst(int frame)
		{
			RepeatFirst_ = Math.Max(0, frame);
		}

		public void SetRepeatSpan(int frame)
		{
			// The span is at least 1 because it is used as a modulus in GetState.
			RepeatSpan_ = Math.Max(1, frame);
		}

		public void UseMapping(bool b)
		{
			bButtonMap_ = b;
		}

		public void SetButtonMap(GI_BUTTON ButtonID, GI_BUTTON MapTo)
		{
			if (GI_CHECK(ButtonID) && GI_CHECK(MapTo))
				ButtonMap_[(int) ButtonID] = (int) MapTo;
		}

		public void ClearButtonMap()
		{
			for (var i = 0; i < BUTTON_MAX_; i++)
				ButtonMap_[i] = i;
		}

		public void UseKeyMapping(bool b)
		{
			bKeyMap_ = b;
		}

		//キー入力をコントローラ入力に置き換える
		/// <summary>
		/// キーマッピングの設定を行う
		/// </summary>
		/// <param name="Key"></param>
		/// <param name="MapTo"></param>
		public void SetKeyMap(Key Key, GI_BUTTON MapTo)
		{
			if (GI_CHECK_KEY((int) Key))
				KeyMap_[(int) Key] = (int) MapTo;
		}

		//全キー入力を解除
		public void ClearKeyMap()
		{
			for (var j = 0; j < 256; j++)
				KeyMap_[j] = -1;
		}

		//マウス関係の関数
		public int GetMouseX(bool relative)//マウスX軸入力
		{
			return relative ? MouseRX_ : MouseAX_;
		}

		public int GetMouseY(bool relative)//マウスY軸入力
		{
			return relative ? MouseRY_ : MouseAY_;
		}

		public int GetMouseZ()//マウスZ軸入力
		{
			return MouseRZ_;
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
			// An odd count drops the last value, so the array holds f.Length/2 points.
			var ret = new PointF[f.Length/2*2];

			for (var i = 0; i < f.Length; i += 2)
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
		private List<ShadowState> statelog;
		//ここまで//
		private bool right = true;

		private Rectangle rec = new Rectangle(0, 0, 32, 32);

		public override void Init()
		{
			count.Reset();
			pos.X = 320 ;
			pos.Y = 240 ;
			statelog = new List<ShadowState>();

			// The same ShadowState instance fills every trail slot at start; Exec replaces slots
			// with fresh objects, so the shared one is never changed.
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
			// The frame counter picks one of four 32-pixel animation cells, changing every 10
			// frames.
			rec.X = 32*((count[0]/10)%4);
			if (count.State[0] == 1 && count[0] > 180)
			{
				count.State[0] = 0;
				count[0] = 0;
			}
			
			// In state 2 the ship falls 5 pixels per frame without input and signals the game once
			// it passes below 496.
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
			// Holding the jump button halves gravity, which gives a higher jump; the fall speed is
			// capped at 8.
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
			// Dropping the oldest and appending the newest keeps the trail at loglen entries.
			statelog.RemoveAt(0);
			statelog.Add(newstate);
			
			return 0;
		}

		//残像を描いてから自機を描く
		public override void Draw()
		{
			if (count.State[0] == 0)
			{
				for (var j = 0; j < statelog.Count; j++)
				{
					var v = new Vector3(statelog[j].pos,0);
					// Older entries get lower colour values, so the trail fades towards the oldest
					// image with red kept at half.
					var c = new Color4((float) j/statelog.Count/2, (float) j/statelog.Count, (float) j/statelog.Count, 1f);
					GMisc.DrawSpr(rec, v, new Vector2(16f,16f), 0.0f, new Vector2((right ? 1f : -1f), 1f), c);
				}
				GMisc.DrawSpr(rec, pos, new Vector2(16f,16f), 0.0f, new Vector2((right ? 1f : -1f), 1f), null);
			}
			else if (count.State[0] == 1)
			{
				// In state 1 the ship blinks, shown for 5 frames and hidden for 5.
				if ((count[0]/5)%2 == 0)
				{
					GMisc.DrawSpr(rec, pos, new Vector2(16f,16f), 0.0f, new Vector2((right ? 1f : -1f), 1f), new Color4(0.75f, 1f, 1f, 1f));
				}
			}
			else
			{
				// A negative Y scale draws the sprite upside down for the falling state.
				GMisc.DrawSpr(rec, pos, new Vector2(16f,16f), 0.0f, new Vector2((right ? 1f : -1f), -1f), new Color4(0.75f, 1f, 1f, 1f));
			}
		}
	}
}
