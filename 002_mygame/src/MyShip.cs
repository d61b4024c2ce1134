/*
 * Player ship with a charge-and-shoot cycle. Exec runs once per frame: while shotstate is 0 it
 * moves the ship vertically and builds the gauge from button input, and once the gauge is high
 * enough it switches to shotstate 1, which drains the gauge back to 0. Each frame it also records
 * a snapshot in a ten-entry history and makes StoolLib calls for IDs 1 and 2. Draw renders the
 * history as a tinted trail and the ship through the shared sprite, then a charge ring or a beam
 * as untextured triangles through its own PrimitiveManager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using SlimDX;
using SlimDX.Direct3D9;

namespace mygame
{
	class MyShip : Chara
	{
		/// <summary>
		/// 0 while charging and moving, 1 while shooting; Draw also uses it as the sprite column.
		/// </summary>
		public int shotstate;
		/// <summary>
		/// Charge level, kept between 0 and 120.
		/// </summary>
		public float gauge;

		private const int loglen = 10;
		/// <summary>
		/// Oldest snapshot first; the length stays at loglen because each frame removes one entry
		/// and adds one.
		/// </summary>
		List<ShadowState> statelog;

		private PrimitiveManager pm;
		
		public override void Init()
		{
			count.Reset();

			pos.X = 40;
			pos.Y = 240;
			shotstate = 0;
			gauge = 0;

			// All ten entries start as the same object at the start position; entries are only
			// read or replaced later, never modified.
			statelog = new List<ShadowState>() ;

			int i;
			ShadowState ss = new ShadowState();
			ss.pos.X = pos.X;
			ss.pos.Y = pos.Y;
			ss.state = shotstate;
			for (i = 0; i < loglen; i++)
			{
				statelog.Add(ss);
			}



			// シェイドのためのPrimitiveタイプセット
			pm = new PrimitiveManager(Program.dev, 1000, 1000, loglen);

		}
		public override int Exec()
		{
			count.Inc();

			float pregauge = gauge;
			int preshotstate = shotstate;
			
			// ゲージ control
			if (shotstate == 0)
			{
				// Speed is 4 per frame while Up or Down is held, and Down wins if both are held; Y
				// is then clamped to 112..448.
				vel.Y = 0;
				if (Program.gi.Button(GI_BUTTON.GI_UP)) vel.Y = -4;
				if (Program.gi.Button(GI_BUTTON.GI_DOWN)) vel.Y = +4;

				pos += vel;
				if (pos.Y > 448) pos.Y = 448;
				if (pos.Y < 112) pos.Y = 112;

			}

			if (shotstate == 0)
			{
				// NORMALMODE
				if (Program.SGame.mode == 0)
				{
					// ゲージを増やしていく
					if (Program.gi.Button(GI_BUTTON.GI_BUTTON1))
					{
						// The gain shrinks as the gauge rises: 1.3 at 0, 0.8 at 80, 0.55 at 120.
						// Releasing the button fires only above 60; otherwise the gauge decays by
						// 1 per frame.
						gauge += 1.3f - gauge / (8 * 20);
						if (gauge >= 120) gauge = 120;
					}
					else if (gauge > 120 / 2)
						shotstate = 1;
					else
					{
						gauge--;
						if (gauge < 0) gauge = 0;
					}
				}
				else
				{
					// Each press adds 20 - gauge/10, and the gauge also loses 1 on every frame
					// that does not fire, so one press from 0 leaves 19.
					if (Program.gi.ButtonPress(GI_BUTTON.GI_BUTTON1))
					{
						gauge += 20 - gauge / 10;
						if (gauge >= 120) gauge = 120;
					}

					// Firing in this mode needs a Button2 press while the gauge is above 60.
					if (gauge > 120 / 2 && Program.gi.ButtonPress(GI_BUTTON.GI_BUTTON2))
						shotstate = 1;
					else
					{
						gauge--;
						if (gauge < 0) gauge = 0;
					}
				}
			}
			else
			{
				// シュート待ち ゲージを減らしていく
				gauge-=2;
				// Draining by 2 per frame, a full 120 gauge goes negative on the 61st frame, which
				// resets the gauge and returns to shotstate 0.
				if (gauge < 0) {
					gauge = 0;
					shotstate = 0;
				}
			}

			// Snapshot taken after this frame's update; dropping index 0 keeps the list at loglen.
			ShadowState ss = new ShadowState();
			ss.pos.X = pos.X;
			ss.pos.Y = pos.Y;
			ss.state = shotstate;

			statelog.RemoveAt(0);
			statelog.Add(ss);

			// チャージ中ならサウンドのPITCHをゲージに合わせる
			if (shotstate == 0)
			{
				// Calls for ID 1 follow the gauge leaving or returning to zero while charging.
				if (pregauge > 0 && gauge == 0)
					StoolLib.STStop(1, 0);

				if (pregauge == 0 && gauge > 0)
				{
					StoolLib.STLoop(1);
				}

				if (gauge > 0)
				{
					// Pitch grows exponentially with the gauge as 44100 * 2^(gauge/128), so a
					// gauge of 64 gives about 62367.
					StoolLib.STSetPitch(1, (int)(44100 * Math.Pow(2, gauge / 128)));
				}
			}

			// ・シュートになったら
			if (shotstate == 1 && preshotstate == 0)
			{
				// On the frame shooting starts, ID 1 is stopped and ID 2 played; ID 2 is stopped
				// on the frame shooting ends.
				StoolLib.STStop(1, 0);
				StoolLib.STPlay(2);
			}

			if (shotstate == 0 && preshotstate == 1)
				StoolLib.STStop(2, 0);



			return 0;
		}
		public override void Draw()
		{
			int i;
			float len;

			Vertex[] vs = new Vertex[4];
			// Default quad order, triangles 0-1-2 and 0-3-2; the beam quad uses it unchanged
			// because pm is still empty when that quad is pushed.
			int[] ind = { 0, 1, 2, 0, 3, 2 };

			Program.spr.Begin(SpriteFlags.AlphaBlend);
			
			// 過去の動き
			pm.Clear();
			// Oldest first, so newer snapshots draw on top; the tint scales with i/Count, from 0
			// for the oldest to 0.9 for the newest.
			for (i = 0; i < statelog.Count; i++)
			{
				Vector3 cpos = new Vector3(statelog[i].pos, 0);
				Color4 col = new Color4(0.5f, (float)i / statelog.Count,
						(float)i / statelog.Count, 1);

				// The source x is state*64, so the state picks a 64x64 cell of maintex.
				GMisc.DrawSpr(new Rectangle(statelog[i].state*64, 0, 64, 64), cpos, new Vector2(32, 32), 0,
					new Vector2(1f, 1), col);
			}

			// 今浮遊してる円くん
			GMisc.DrawSpr(new Rectangle(shotstate * 64, 0, 64, 64), pos, new Vector2(32, 32), 0, 
				new Vector2(1f, 1), null);

			Program.spr.End();

			
			if (shotstate == 0)
			{
				if (gauge > 64)
				{
					// Radius is gauge/6 plus 5 plus a 0 to 4 pulse from the counter; a gauge of 90
					// gives 20 to 24.
					len = gauge / 6 + count[0] % 5 + 5;
					vs[1].Color = vs[2].Color = 0xffffffff;
					vs[0].Color = 0x7f0000ff;
					// A filled fan of 32 triangles around a point 10 pixels left of the ship; only
					// vs[0..2] and ind[0..2] are used here.
					for (i = 0; i < 32; i++)
					{
						vs[0].x = pos.X - 10;
						vs[0].y = pos.Y;
						vs[1].x = pos.X - 10 + len * (float)Math.Cos(i * 2 * Math.PI / 32);
						vs[1].y = pos.Y + len * (float)Math.Sin(i * 2 * Math.PI / 32);
						vs[2].x = pos.X - 10 + len * (float)Math.Cos((i + 1) * 2 * Math.PI / 32);
						vs[2].y = pos.Y + len * (float)Math.Sin((i + 1) * 2 * Math.PI / 32);

						ind[0] = pm.VertexLen;
						ind[1] = pm.VertexLen + 1;
						ind[2] = pm.VertexLen + 2;
						pm.PushVertexes(vs, 3);
						pm.PushIndex(ind, 3);
					}
				}
				else if (gauge > 0.5)
				{
					len = gauge / 6 + count[0] % 5 + 5;
					vs[0].Color = vs[1].Color = 0xffffffff;
					vs[3].Color = vs[2].Color = 0x7f0000ff;
					// From just above 0.5 up to 64 the charge shows instead as a 3-pixel-thick
					// ring of 32 quads.
					for (i = 0; i < 32; i++)
					{
						vs[0].x = pos.X - 10 + len * (float)Math.Cos(i * 2 * Math.PI / 32);
						vs[0].y = pos.Y + len * (float)Math.Sin(i * 2 * Math.PI / 32);
						vs[1].x = pos.X - 10 + len * (float)Math.Cos((i + 1) * 2 * Math.PI / 32);
						vs[1].y = pos.Y + len * (float)Math.Sin((i + 1) * 2 * Math.PI / 32);
						vs[2].x = pos.X - 10 + (len - 3) * (float)Math.Cos((i + 1) * 2 * Math.PI / 32);
						vs[2].y = pos.Y + (len - 3) * (float)Math.Sin((i + 1) * 2 * Math.PI / 32);
						vs[3].x = pos.X - 10 + (len - 3) * (float)Math.Cos(i * 2 * Math.PI / 32);
						vs[3].y = pos.Y + (len - 3) * (float)Math.Sin(i * 2 * Math.PI / 32);

						ind[0] = pm.VertexLen;
						ind[1] = pm.VertexLen + 1;
						ind[2] = pm.VertexLen + 2;
						ind[3] = pm.VertexLen;
						ind[4] = pm.VertexLen + 3;
						ind[5] = pm.VertexLen + 2;
						pm.PushVertexes(vs, 4);
						pm.PushIndex(ind, 6);
					}
				}
			}
			
		else
		{
			float h;
			// The half-height follows the gauge up to 32, and the length fraction cycles 0, 0.1
			// ... 0.9 with the counter, for up to 96 pixels.
			h = gauge / 2;
			if (h > 32) h = 32;
			len = (count[0] % loglen) / (float)loglen;
			vs[0].x = vs[3].x = pos.X + 10;
			vs[1].x = vs[2].x = vs[0].x + len * 96;
			vs[0].y = vs[1].y = pos.Y - h;
			vs[2].y = vs[3].y = pos.Y + h;
			// The byte (count%10)*255/10 is copied into the three low bytes by *0x010101 and ORed
			// in; a count%10 of 5 gives 127, so 0x7f7f7f.
			vs[0].Color = vs[3].Color =
					(uint)(0xff0000ff | ((int)((count[0]%loglen) * 0xff / loglen) * 0x010101));
			vs[1].Color = vs[2].Color = 0xffffffff;

			pm.PushVertexes(vs, 4);
			pm.PushIndex(ind, 6);

			// 残りの軌道
			vs[0].Color = vs[3].Color = 0xff0000ff;
			vs[0].x = vs[3].x = vs[1].x;
			// Tiles 96-pixel segments from the beam tip until they reach SGame.minx; nothing is
			// added if the tip is already at or past it.
			while (vs[0].x < Program.SGame.minx)
			{
				vs[1].x = vs[2].x = vs[0].x + 96;
				if (vs[1].x >= Program.SGame.minx)
				{
					// The last segment is clipped at minx and its end colour scaled by the covered
					// fraction: from 900 to a minx of 948 gives 0.5, so i is 128.
					len = (Program.SGame.minx - vs[0].x) / 96f;
					i = (int)(0x100 * len);
					if (i >= 0x100) i = 0x100;
					if (i < 0) i = 0;
					vs[1].x = vs[2].x = Program.SGame.minx;
					vs[1].Color = vs[2].Color =
						0xff0000ff | (uint)(i * 0x010100);
					
				}
				
				ind[0] = pm.VertexLen;
				ind[1] = pm.VertexLen + 1;
				ind[2] = pm.VertexLen + 2;
				ind[3] = pm.VertexLen;
				ind[4] = pm.VertexLen + 3;
				ind[5] = pm.VertexLen + 2;
				
				pm.PushVertexes(vs, 4);
				pm.PushIndex(ind, 6);
				vs[0].x = vs[3].x = vs[1].x;
			}

		}
			// とりあえずﾃｸｽﾁｬ無しで移動させる
			Program.dev.SetTextureStageState(0, TextureStage.ColorOperation, TextureOperation.SelectArg2);
			Program.dev.SetTextureStageState(0, TextureStage.AlphaOperation, TextureOperation.SelectArg2);
			// Stage 0 uses SelectArg2 only around this draw and is set back to Modulate right
			// after it.
			pm.Draw();
			Program.dev.SetTextureStageState(0, TextureStage.ColorOperation, TextureOperation.Modulate);
			Program.dev.SetTextureStageState(0, TextureStage.AlphaOperation, TextureOperation.Modulate); 

		}
	}
}
