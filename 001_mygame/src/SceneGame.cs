/*
 * Runs the main play screen and its results screen. Each frame Exec advances the scene counter.
 * While its state is 0, GameExec moves the ship, spawns and updates enemies and resolves
 * collisions. Once the state is nonzero, Exec paces the results and returns to the title. Draw
 * renders the backdrop quads, the sprites and then DrawBoard's overlay, all reading the score,
 * combo, lives and per-type kill counts that Collision updates.
 */
using System;
using System.Collections.Generic;
using SlimDX;
using SlimDX.Direct3D9;
using System.Drawing;

namespace mygame
{
	class SceneGame : mygame.Scene
	{
		/// <summary>
		/// Raised only when leaving the results screen, and Init does not reset it, so it survives
		/// across rounds.
		/// </summary>
		public int highscore;
		public MyShip ms;
		/// <summary>
		/// Kills per enemy type, indexed by Enemy.type (0–2).
		/// </summary>
		public int[] beat;
		List<Enemy> enemies;
		/// <summary>
		/// Spare lives; going below 0 marks the ship's final loss.
		/// </summary>
		public int left;

		/// <summary>
		/// endtim holds the play time in frames; comboscore accumulates points of the current
		/// combo.
		/// </summary>
		public int endtim, score, combo, comboscore, maxcombo;

		PrimitiveManager pm;

		public override void Init()
		{
			ms = new MyShip();
			ms.Init();
			enemies = new List<Enemy>();
			count.Reset();
			left = 2;
			score = combo = comboscore = maxcombo = 0;
			beat = new int[4];
			StoolLib.STStop(1);
		}

		public override void Exit()
		{
			StoolLib.STStop(1);
		}


		public SceneGame(Device dev)
		{
			// Registers with the base class list so Dispose_all reaches it.
			Scenes.Add(this);
			pm = new PrimitiveManager(Program.dev, 1000, 1000, 100);
		}

		public override void Dispose()
		{
		}

		public override Scene Exec()
		{
			count.Inc();
			if (count.State[0] == 0)
			{
				// endtim follows the counter only during play, so it keeps the final play time
				// afterwards.
				endtim = count[0];
				GameExec();
			}
			else
			{
				// One STPlay(4) call per results line, matching the 60-frame steps at which
				// DrawBoard reveals them.
				if (count[0] == 60 || count[0] == 120 || count[0] == 180 || count[0] == 240 || count[0] == 300)
					StoolLib.STPlay(4);
				// Input is ignored until every line is shown; the high score changes only on this
				// exit, which keeps DrawBoard's New Record test true while the results are up.
				if (count[0] > 300 && Program.gi.ButtonPress(GI_BUTTON.GI_BUTTON1))
				{
					if (highscore < score)
						highscore = score;

					return Program.STitle;
				}
			}

			// Escape leaves to the title at any time without updating the high score.
			if (Program.gi.Key((int)SlimDX.DirectInput.Key.Escape) > 0)
			{
				return Program.STitle;
			}

			return this;
		}

		void Collision()
		{
			int dest = 0, lost = 0, recxcoef = 0;
			// Skipped only when the ship's state exceeds 1 and the scene has also left play.
			if (ms.count.State[0] > 1 && count.State[0] > 0)
				return;

			foreach (Enemy e in enemies)
			{
				if (e.count.State[0] > 0 || Math.Abs(ms.pos.X - e.pos.X) > 16)
					continue;
				// A stomp needs both axes within 16 pixels and the ship's previous y (pos minus
				// vel) more than 14 above the enemy's previous y, so the ship must come from
				// above.
				if (Math.Abs(e.pos.Y - ms.pos.Y) < 16 && ms.pos.Y - ms.vel.Y < e.pos.Y - e.vel.Y - 14)
				{
					dest++;
					recxcoef += (e.type + 1) * 10;
					e.count.State[0] = 1;
					e.count[0] = 0;
					beat[e.type]++;
				}
				else if (ms.count.State[0] == 0 && Math.Abs(ms.pos.Y - e.pos.Y) < 12 && Math.Abs(ms.pos.X - e.pos.X) < 12)
				{
					// Side contact within 12 pixels costs a life only while the ship's state is 0.
					lost++;
				}
			}

			if (dest > 0)
			{
				StoolLib.STPlay(1);
				ms.vel.Y = -12;
				combo++;
				if (maxcombo < combo)
					maxcombo = combo;
				// Points = hits² × combo capped at 8 × the sum of (type+1)×10; stomping a type 0
				// and a type 2 at combo 3 gives 4 × 3 × 40 = 480.
				score += dest * dest * (combo > 8 ? 8 : combo) * recxcoef;
				comboscore += dest * dest * (combo > 8 ? 8 : combo) * recxcoef;
				if (combo >= 8)
				{
					StoolLib.STPlay(5);
				}
				else
				{
					// Combos 1–7 step up a major scale: combo 3 uses 4 semitones, 44100 × 2^(4/12)
					// ≈ 55562. From 8 on, STPlay(5) runs instead, so sep is never indexed past 6.
					int[] sep = { 0, 2, 4, 5, 7, 9, 11 };
					float frq = 44100f * (float)Math.Pow(2.0, sep[combo - 1] / 12.0);
					StoolLib.STStop(2);
					StoolLib.STSetPitch(2, (int)frq);
					StoolLib.STPlay(2);
				}
			}
			if (lost > 0)
			{
				// Several touches in one frame cost one life; state 2 marks the last life lost, 1
				// an ordinary hit.
				left--;
				ms.count.State[0] = (left < 0) ? 2 : 1;
				ms.count[0] = 0;
				StoolLib.STPlay(3);
			}
		}

		void GameExec()
		{
			ms.Exec();

			bool create = false;
			// The spawn interval shortens from 90 frames to 80, 70 and finally 60 at each
			// 900-frame step.
			if (count[0] < 900)
				create = count[0] % 90 == 0;
			else if (count[0] < 1800)
				create = count[0] % 80 == 0;
			else if (count[0] < 2700)
				create = count[0] % 70 == 0;
			else
				create = count[0] % 60 == 0;
			// Spawning pauses while more than 200 enemies exist.
			if (enemies.Count > 200)
			{
				create = false;
			}

			if (create)
			{
				enemies.Add(new Enemy());
			}

			// The loop runs backward so RemoveAt does not skip the next enemy.
			for (int i = enemies.Count - 1; i >= 0; i--)
			{
				if (enemies[i].Exec() > 0)
					enemies.RemoveAt(i);
			}

			// Collision runs after every move, comparing this frame's positions.
			Collision();
		}

		public override void Draw()
		{
			Device dev = Program.dev;
			Vertex[] vtxs = new Vertex[4];
			int[] idxs = new int[6];
			dev.SetRenderState(RenderState.AlphaBlendEnable, true);
			dev.Clear(ClearFlags.Target, Color.Black, 0f, 0);
			dev.SetRenderState(RenderState.AlphaTestEnable, true);
			dev.SetRenderState(RenderState.AlphaRef, 8);
			dev.SetRenderState(RenderState.AlphaFunc, Compare.GreaterEqual);
			dev.SetRenderState(RenderState.ZEnable, false);
			dev.SetRenderState(RenderState.AlphaBlendEnable, true);
			// Blend factors are set twice; the later pair wins, giving source-alpha over
			// inverse-source-alpha blending.
			dev.SetRenderState(RenderState.DestinationBlend, Blend.SourceAlpha);
			dev.SetRenderState(RenderState.SourceBlend, Blend.InverseSourceAlpha);
			dev.SetRenderState(RenderState.DestinationBlend, Blend.InverseSourceAlpha);
			dev.SetRenderState(RenderState.SourceBlend, Blend.SourceAlpha);

			dev.SetRenderState(RenderState.CullMode, Cull.None);
			dev.SetRenderState(RenderState.Lighting, false);
			dev.SetTextureStageState(0, TextureStage.ColorOperation, TextureOperation.Modulate);
			dev.SetTextureStageState(0, TextureStage.ColorArg1, TextureArgument.Texture);
			dev.SetTextureStageState(0, TextureStage.ColorArg2, TextureArgument.Diffuse);
			dev.SetTextureStageState(0, TextureStage.AlphaOperation, TextureOperation.Modulate);
			dev.SetTextureStageState(0, TextureStage.AlphaArg1, TextureArgument.Texture);
			dev.SetTextureStageState(0, TextureStage.AlphaArg2, TextureArgument.Diffuse);
			dev.SetSamplerState(0, SamplerState.MagFilter, (int)TextureFilter.Linear);
			dev.SetSamplerState(0, SamplerState.MinFilter, (int)TextureFilter.Linear);
			dev.SetSamplerState(0, SamplerState.MipFilter, (int)TextureFilter.Linear);
			dev.BeginScene();
			// Backdrop: one quad over y 0–440 and a second over 440–480, each split into triangles
			// 0-1-2 and 0-2-3.
			vtxs[0].x = vtxs[3].x = 0;
			vtxs[1].x = vtxs[2].x = 640;
			vtxs[0].y = vtxs[1].y = 0;
			vtxs[3].y = vtxs[2].y = 440;
			vtxs[0].Color = vtxs[1].Color = vtxs[2].Color = vtxs[3].Color = 0xff7f7fff;
			idxs[0] = idxs[3] = 0;
			idxs[1] = 1;
			idxs[2] = idxs[4] = 2;
			idxs[5] = 3;
			pm.Clear();
			pm.PushVertexes(vtxs, 4);
			pm.PushIndex(idxs, 6);
			vtxs[0].y = vtxs[1].y = 440f;
			vtxs[3].y = vtxs[2].y = 480f;
			vtxs[0].Color = vtxs[1].Color = vtxs[2].Color = vtxs[3].Color = 0xff3fcf3f;
			// The second quad's indices start at 4 because its vertices follow the first four in
			// the buffer.
			idxs[0] = idxs[3] = 4;
			idxs[1] = 5;
			idxs[2] = idxs[4] = 6;
			idxs[5] = 7;
			pm.PushVertexes(vtxs, 4);
			pm.PushIndex(idxs, 6);
			// SelectArg2 takes colour and alpha from the vertex diffuse alone, since no texture is
			// bound yet; Modulate is restored for the sprites.
			dev.SetTextureStageState(0, TextureStage.ColorOperation, TextureOperation.SelectArg2);
			dev.SetTextureStageState(0, TextureStage.AlphaOperation, TextureOperation.SelectArg2);
			pm.Draw();
			dev.SetTextureStageState(0, TextureStage.ColorOperation, TextureOperation.Modulate);
			dev.SetTextureStageState(0, TextureStage.AlphaOperation, TextureOperation.Modulate);
			dev.SetTexture(0, Program.maintex);
			Program.spr.Begin(SpriteFlags.AlphaBlend);
			// Enemies are drawn before the ship, so the ship appears on top.
			foreach (Enemy e in enemies)
			{
				e.Draw();
			}
			ms.Draw();
			Program.spr.End();
			// The HUD gets its own sprite batch, which DrawBoard itself ends and reopens.
			Program.spr.Begin(SpriteFlags.AlphaBlend);
			DrawBoard();
			Program.spr.End();
			dev.EndScene();
		}

		void DrawBoard()
		{
			Vertex[] vtxs = new Vertex[4];
			int[] idxs = { 0, 1, 2, 0, 3, 2 };
			pm.Clear();

			// While playing, the top colour byte drops from 0xff to 0x7f whenever the ship is
			// above y=100, dimming the HUD over it.
			FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 250, 0, 0, 1,
				0x00ffffff | (count.State[0] == 0 && ms.pos.Y < 100 ? 0x7f000000 : 0xff000000),
				"HiScore : {0, 5}", highscore
			);
			FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 250, 20, 0, 1,
				0x00ffffff | (count.State[0] == 0 && ms.pos.Y < 100 ? 0x7f000000 : 0xff000000),
				"Score   : {0, 5}", score
			);
			// Frames divided by 60, e.g. 3600 frames shows 60.
			FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 0, 0, 0, 1,
				0x00ffffff | (count.State[0] == 0 && ms.pos.Y < 100 ? 0x7f000000 : 0xff000000),
				"Time : {0}", endtim / 60
			);
			FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 0, 32, 0, 1,
				0x00ffffff | (count.State[0] == 0 && ms.pos.Y < 100 ? 0x7f000000 : 0xff000000),
				"Left : "
			);
			if (count.State[0] == 0)
			{
				if (combo > 0)
				{
					if (combo < 8)
					{
						FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 100, 80, 0, 1,
							0x00ffffff | (count.State[0] == 0 && ms.pos.Y < 100 ? 0x7f000000 : 0xff000000),
							"{0} Combo! {1} pt", combo, comboscore
						);
					}
					else
					{
						// The low byte cycles from 0 to 252 in steps of 4, wrapping every 64
						// frames, for a flashing colour.
						uint clr = (uint)(count[0] * 4 % 256);
						FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 40, 80, 0, 1.5f,
							0x00ffff00 | (count.State[0] == 0 && ms.pos.Y < 100 ? 0x7f000000 : 0xff000000) | clr,
							"{0} Combo! {1}pt", combo, comboscore
						);
					}
				}

				// One icon per spare life, 32 pixels apart from x=160.
				for (uint i = 0; i < left; i++)
				{
					GMisc.DrawSpr(new Rectangle(0, 0, 32, 32), new Vector3(160 + i * 32, 48, 0), new Vector2(16, 16), 0, null, new Color4(count.State[0] == 0 && ms.pos.Y < 100 ? 0.5f : 1f, 1f, 1f, 1f));
				}
			}

			// Flushes the sprites so the overlay quad that follows is drawn over the HUD.
			Program.spr.End();
			Program.spr.Begin(SpriteFlags.AlphaBlend);

			if (count.State[0] == 1)
			{
				vtxs[0].Color = vtxs[1].Color = vtxs[2].Color = vtxs[3].Color = 0x7f000000;
				vtxs[0].x = vtxs[1].x = 0;
				vtxs[2].x = vtxs[3].x = 640;
				vtxs[0].y = vtxs[3].y = 0;
				vtxs[1].y = vtxs[2].y = 640;
				// Indices are offset by the vertices already in pm, which is 0 after the Clear
				// above; the 640×640 quad covers the whole 640×480 screen.
				idxs[0] = pm.VertexLen;
				idxs[1] = pm.VertexLen + 1;
				idxs[2] = pm.VertexLen + 2;
				idxs[3] = pm.VertexLen;
				idxs[4] = pm.VertexLen + 2;
				idxs[5] = pm.VertexLen + 3;
				pm.PushVertexes(vtxs, 4);
				pm.PushIndex(idxs, 6);
			}

			Program.dev.SetTextureStageState(0, TextureStage.ColorOperation, TextureOperation.SelectArg2);
			Program.dev.SetTextureStageState(0, TextureStage.AlphaOperation, TextureOperation.SelectArg2);
			pm.Draw();
			Program.dev.SetTextureStageState(0, TextureStage.ColorOperation, TextureOperation.Modulate);
			Program.dev.SetTextureStageState(0, TextureStage.AlphaOperation, TextureOperation.Modulate);

			// Results lines appear one by one at frames 60, 120, 180, 240 and 300.
			if (count.State[0] == 1)
			{
				if (count[0] >= 60)
				{
					GMisc.DrawSpr(new Rectangle(128, 0, 32, 32), new Vector3(150, 120, 0), new Vector2(16, 16), 0, null);
					FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 200, 100, 0, 1,
						0xffffffff,
						" : {0, 5}", beat[0]
					);
				}
				if (count[0] >= 120)
				{
					GMisc.DrawSpr(new Rectangle(160, 0, 32, 32), new Vector3(150, 170, 0), new Vector2(16, 16), 0, null);
					FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 200, 150, 0, 1,
						0xffffffff,
						" : {0, 5}", beat[1]
					);
				}
				if (count[0] >= 180)
				{
					GMisc.DrawSpr(new Rectangle(192, 0, 32, 32), new Vector3(150, 220, 0), new Vector2(16, 16), 0, null);
					FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 200, 200, 0, 1,
						0xffffffff,
						" : {0, 5}", beat[2]
					);
				}
				if (count[0] >= 240)
				{
					FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 50, 250, 0, 1,
							0xffffffff,
							"MaxCombo : {0, 5}", maxcombo);
				}
				if (count[0] >= 300)
				{
					FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 50, 300, 0, 1.5f,
							0xffffffff,
							"Score : {0, 5}", score);
					// highscore still holds the previous best here, because Exec updates it only
					// when leaving.
					if (score > highscore)
					{
						uint clr = (uint)(count[0] * 4 % 256);
						FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 50, 380, 0, 2,
							0xffffff00 | clr,
							"New Record!!");
					}
				}
			}
		}
	}
}
