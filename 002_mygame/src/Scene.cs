/*
 * Runs the timed shooting round and its result screen on a small scene framework in which Exec
 * returns the scene that should run next. SceneGame.Exec drives GameExec for 3600 frames; GameExec
 * updates the ship, spawns and updates enemies, then resolves one beam hit. After that
 * count.State[0] becomes 1 and the results are revealed step by step. Enemies change the shared
 * score and beat tallies through Program.SGame, and Collision marks kills by setting an enemy's
 * type to 3.
 */
using System.Collections.Generic;
using System;
using System.Drawing;

using SlimDX;
using SlimDX.Direct3D9;
using SlimDX.Windows;


namespace mygame
{
	/// <summary>
	/// SceneManager
	/// </summary>
	abstract class Scene : IDisposable
	{
		// シーンのリスト
		public static List<Scene> Scenes = new List<Scene>();
		/// <summary>
		/// count[0] counts frames and count.State[0] selects the phase, 0 for play and 1 for the
		/// result screen.
		/// </summary>
		public Counter count = new Counter();

		protected Scene()
		{
		}

		public virtual void Enter(){}
		public virtual void Exit(){}

		/// <summary>
		/// Returning this keeps the scene active; returning another scene asks for a switch.
		/// </summary>
		public virtual Scene Exec(){return this;}

		public virtual void Draw(){}

		public virtual void Init(){}

		public virtual void Dispose(){}

		/// <summary>
		/// Disposes every scene in Scenes; SceneGame adds itself there in its constructor.
		/// </summary>
		public static void Dispose_all()
		{
			foreach( Scene sc in Scenes )
			{
				sc.Dispose();
			}
		}
	}
	


	/// <summary>
	/// Sceneクラス(ゲーム)
	/// </summary>
	class SceneGame : Scene
	{
		public MyShip ms;
		
		List<Enemy> enemies;		//敵

		public int score;			//スコア
		public int highscore;
		
		public int missed;
		
		public int combo;			//同時撃墜数
		public int comboscore;		// Combo によるスコア
		public int maxcombo;		//最大combo数
		
		public int mode;
		public float minx;
		
		public int[] beat;			// 0 = 10pointEnemy, 1 = 30pointEnemy, 2 = 100pointEnemy, 3 = missed
		
		PrimitiveManager pm;
		
		/// <summary>
		/// Must run before each round, since Exec and Draw use ms, enemies and beat created here;
		/// highscore is left untouched so it carries across rounds.
		/// </summary>
		public override void Init()
		{
			ms = new MyShip();
			ms.Init();
			
			enemies = new List<Enemy>();

			count.Reset();
			
			score = 0;
			missed = 0;
			combo = 0;
			maxcombo = 0;
			
			beat = new int[]{ 0, 0, 0, 0 };

			StoolLib.STStop(1,0);
		}
		public override void Exit(){ StoolLib.STStop( 1 , 0 );}

		public SceneGame(Device dev)
		{
			Scenes.Add(this);
			
			// Buffer for the board's flat quads, cleared and refilled on each DrawBoard call.
			pm = new PrimitiveManager( Program.dev, 1000, 1000, 100 );
		}
		
		public override void Dispose()
		{}
		
		public override Scene Exec()
		{
			count.Inc();
			
			//3600フレーム(1分)経つと結果表示に移行
			if( count.State[0] == 0 && count[0] >= 3600 )
			{
				count.State[0]= 1;
				count[0] = 0;
				
				StoolLib.STStop( 1 , 0 );
				StoolLib.STStop( 2, 0 );
				StoolLib.STStop( 3, 0 );
			}

			if( count.State[0]==0 )
			{
				GameExec();
			}
			else	//結果表示
			{
				// One sound per reveal step, matching the rows DrawBoard adds at frames 60 to 300.
				if( count[0]==60 || count[0]==120 || count[0]==180 || count[0]==240 || count[0]==300 )
					StoolLib.STPlay( 4 );

				//表示が終ったら終了判定
				if( count[0] > 300 )
				{
					if( Program.gi.ButtonPress( GI_BUTTON.GI_BUTTON1 ) )
					{
						// The best score is stored only when the results are left with the button,
						// after DrawBoard has compared against the old value.
						if( highscore < score )
							highscore = score;
						
						return Program.STitle;
					}
				}
			}
			// Escape returns to the title from play or results, without updating highscore.
			if( Program.gi.Key( (int)SlimDX.DirectInput.Key.Escape ) > 0 )
			{
				return Program.STitle;
			}
			
			return this;
		}
		
		//当たり判定
		void Collision()
		{
			Enemy enemy = null;
			// When shotstate is 0 no hit is resolved, and the combo chain and its score reset.
			if( ms.shotstate == 0 )
			{
				combo = 0;
				comboscore = 0;
				return;
			}
			//自分の前方にいる全エネミーを探す
			minx = 656;
			// Beam half-height is half the gauge, capped at 32, plus 8 for the enemy's half-size;
			// a gauge of 40 gives a band 28 pixels above and below the ship.
			float useShotHeight = ms.gauge / 2;
			if( useShotHeight > 32 )
				useShotHeight = 32;
			
			foreach( Enemy e in enemies )
			{
				
				// Skips enemies that are escaping, already dying, or out of hit points.
				if( e.count.State[0] == 1 || e.type == 3 || e.hp <= 0 ) continue;
				if( Math.Abs( e.pos.Y - ms.pos.Y ) < useShotHeight+8 && e.pos.X < minx )
				{
					// Keeps the enemy with the smallest X in the band; only it loses 1 HP this
					// frame, so a 10-HP enemy needs 10 beam frames.
					enemy = e;
					minx = e.pos.X;
				}
			}

			//対象なかったら飛ばす
			if( enemy == null ) return;

			//当たり判定
			enemy.hp-=1;
			
			//HP 0 での処理
			if( enemy.hp <= 0 )
			{
				// Each kill while the beam stays out raises the multiplier: the third kill in a
				// row of a 30-point enemy adds 90.
				combo++;
				
				// Tallied before type becomes 3, which would otherwise index beat[3], the miss
				// count.
				Program.SGame.beat[enemy.type]++;
				
				enemy.type = 3;
				// Restarts the counter so the enemy's 60-frame fall and fade begin now.
				enemy.count.Reset();
				
				score += combo*enemy.score;
				comboscore += combo*enemy.score;
				
				StoolLib.STPlay( 3 );

				if( combo>maxcombo )maxcombo=combo;		//self combo rec
			}
		}
		
		//ゲーム実行
		void GameExec()
		{
			//プレイヤー処理
			ms.Exec();
			
			//エネミー生成
			bool b = false;
			// The spawn gap shrinks each 900-frame quarter: one enemy every 40, 32, 26, then 20
			// frames.
			if( count[0] < 900 )		//15秒まで
				b = (count[0]%40)==0;
			else if( count[0] < 1800 )	//30秒まで
				b = (count[0]%32)==0;
			else if( count[0] < 2700 )	//45秒まで
				b = (count[0]%26)==0;
			else						//60秒まで
				b = (count[0]%20)==0;
			
			if( b )
			{
				enemies.Add( new Enemy() );
			}

			//エネミー処理
			for( int e = enemies.Count-1; e >= 0; e-- )
			{
				// Walks backward so RemoveAt does not shift an unvisited enemy into the current
				// index.
				if( enemies[e].Exec() > 0 )
				{
					enemies.RemoveAt( e );
				}
			}

			//当たり判定処理
			Collision();
		}
		
		public override void Draw()
		{
			Device dev = Program.dev;
			dev.SetRenderState(RenderState.AlphaBlendEnable, true );
			//----------------------
			//
			//	バックバッファのクリア
			//
			//----------------------

			dev.Clear( ClearFlags.Target, System.Drawing.Color.Black, 0 , 0 );

			// Alpha test drops texels with alpha below 8; depth is off since everything is flat
			// 2D.
			dev.SetRenderState(RenderState.AlphaTestEnable, true );
			dev.SetRenderState(RenderState.AlphaRef, 8 );
			dev.SetRenderState<Compare>(RenderState.AlphaFunc, Compare.GreaterEqual );
			dev.SetRenderState(RenderState.ZEnable, false );

			//テクスチャステージステートの設定
			dev.SetRenderState(RenderState.AlphaBlendEnable, true );
			dev.SetRenderState<Blend>(RenderState.DestinationBlend, Blend.SourceAlpha);
			dev.SetRenderState<Blend>(RenderState.SourceBlend, Blend.InverseSourceAlpha);
			// These later assignments are the ones in effect: source colour times source alpha
			// plus destination times inverse source alpha.
			dev.SetRenderState<Blend>(RenderState.DestinationBlend, Blend.InverseSourceAlpha );
			dev.SetRenderState<Blend>(RenderState.SourceBlend, Blend.SourceAlpha );
			dev.SetRenderState(RenderState.CullMode, Cull.None);
			dev.SetRenderState(RenderState.Lighting, false);

			dev.SetTextureStageState( 0, TextureStage.ColorOperation, TextureOperation.Modulate );
			dev.SetTextureStageState( 0, TextureStage.ColorArg1, TextureArgument.Texture );
			dev.SetTextureStageState( 0, TextureStage.ColorArg2, TextureArgument.Diffuse );
			dev.SetTextureStageState( 0, TextureStage.AlphaOperation, TextureOperation.Modulate );
			dev.SetTextureStageState( 0, TextureStage.AlphaArg1, TextureArgument.Texture );
			dev.SetTextureStageState( 0, TextureStage.AlphaArg2, TextureArgument.Diffuse );

			// Point sampling with no mip filter keeps hard pixel edges on scaled sprites.
			dev.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Point);
			dev.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Point);
			dev.SetSamplerState(0, SamplerState.MipFilter, TextureFilter.None);

			dev.BeginScene();
			
			//------
			//
			//2D描画
			//
			//------

			dev.SetTexture(0, Program.maintex );
			
			ms.Draw();
			
			//エネミー描画
			Program.spr.Begin(SpriteFlags.AlphaBlend);
			foreach( Enemy enemy in enemies )
			{
				enemy.Draw();
			}
			Program.spr.End();

			//Board描画
			Program.spr.Begin(SpriteFlags.AlphaBlend);
			DrawBoard();
			Program.spr.End();
			
			//------
			//
			//	終了
			//
			//------
			
			dev.EndScene();
		}
		
		//プレイ中の情報を画面にプロットする
		void DrawBoard()
		{
			Vertex[] v = new Vertex[4];
			// Two triangles per quad over corners 0-1-2 and 0-2-3; later quads add pm.VertexLen,
			// read before pushing since pushing grows it.
			int[] i = new int[6]{0,1,2,0,3,2};

			pm.Clear();
			
			// Alpha cycles from 0 to 252 every 64 frames, making the line at x 78 to 80 pulse.
			uint c = (uint)((count[0]*4)%256);
			
			v[0].Color = v[1].Color = v[2].Color = v[3].Color = (c<<24) + 0xFFFFFF;
			v[0].x = v[1].x = 80;
			v[2].x = v[3].x = 78;
			v[0].y = v[3].y = 80;
			v[1].y = v[2].y = 480;
			
			pm.PushVertexes( v, 4 );
			pm.PushIndex( i, 6 );

			v[0].Color = v[1].Color = v[2].Color = v[3].Color = 0xFF00003F;
			v[0].x = v[1].x = 0;
			v[2].x = v[3].x = 640;
			v[0].y = v[3].y = 0;
			v[1].y = v[2].y = 80;
			
			i[0]=pm.VertexLen;		i[1]=pm.VertexLen+1;	i[2]=pm.VertexLen+2;
			i[3]=pm.VertexLen;		i[4]=pm.VertexLen+2;	i[5]=pm.VertexLen+3;
			
			pm.PushVertexes( v, 4 );
			pm.PushIndex( i, 6 );

			v[0].Color = v[1].Color = v[2].Color = v[3].Color = 0xFFFFFFFF;
			v[0].x = v[1].x = 40;
			v[2].x = v[3].x = 128+38;
			v[0].y = v[3].y = 40;
			v[1].y = v[2].y = 70;
			
			i[0]=pm.VertexLen;		i[1]=pm.VertexLen+1;	i[2]=pm.VertexLen+2;
			i[3]=pm.VertexLen;		i[4]=pm.VertexLen+2;	i[5]=pm.VertexLen+3;

			pm.PushVertexes( v, 4 );
			pm.PushIndex( i, 6 );

			v[0].Color = v[1].Color = v[2].Color = v[3].Color = 0xFF000000;
			v[0].x = v[1].x = 43;
			v[2].x = v[3].x = 128+36;
			v[0].y = v[3].y = 42;
			v[1].y = v[2].y = 68;
			
			i[0]=pm.VertexLen;		i[1]=pm.VertexLen+1;	i[2]=pm.VertexLen+2;
			i[3]=pm.VertexLen;		i[4]=pm.VertexLen+2;	i[5]=pm.VertexLen+3;

			pm.PushVertexes( v, 4 );
			pm.PushIndex( i, 6 );
			
			//ゲージ
			if( ms.gauge > 0 )
			{
				// Past 64 the bar flickers in random opaque colours; otherwise the grey level is
				// gauge*4, so a gauge of 32 gives 0xFF808080.
				if( ms.gauge > 64 )//shipのshot状態MAXのゲージ代
				{
					c = (uint)(0xFF000000 + Program.rand.Next( 0x1000000 ));	//最大値到達時に揺らす
				}
				else
				{
					c = (uint)(ms.gauge*4);
					if( c>255 ) c = 255;
					c = 0xFF000000 + (c<<16) + (c<<8) + c;
				}
				
				v[0].Color = v[1].Color = v[2].Color = v[3].Color = c;
				v[0].x = v[1].x = 43;
				// Bar width in pixels equals the gauge.
				v[2].x = v[3].x = 40+ms.gauge+3;
				v[0].y = v[3].y = 43;
				v[1].y = v[2].y = 67;

				i[0]=pm.VertexLen;		i[1]=pm.VertexLen+1;	i[2]=pm.VertexLen+2;
				i[3]=pm.VertexLen;		i[4]=pm.VertexLen+2;	i[5]=pm.VertexLen+3;

				pm.PushVertexes( v, 4 );
				pm.PushIndex( i, 6 );
			}

			if( count.State[0] == 1 )
			{
				// Dims the play area below the header at about three-quarter opacity for the
				// results.
				v[0].Color = v[1].Color = v[2].Color = v[3].Color = 0xBF000000;
				v[0].x = v[1].x = 0;
				v[2].x = v[3].x = 640;
				v[0].y = v[3].y = 80;
				v[1].y = v[2].y = 640;
				
				i[0]=pm.VertexLen;		i[1]=pm.VertexLen+1;	i[2]=pm.VertexLen+2;
				i[3]=pm.VertexLen;		i[4]=pm.VertexLen+2;	i[5]=pm.VertexLen+3;

				pm.PushVertexes( v, 4 );
				pm.PushIndex( i, 6 );
			}
			
			// Quads use only vertex colour, ignoring the bound texture; modulation is restored for
			// the sprites and text that follow.
			Program.dev.SetTextureStageState( 0, TextureStage.ColorOperation, TextureOperation.SelectArg2 );
			Program.dev.SetTextureStageState( 0, TextureStage.AlphaOperation, TextureOperation.SelectArg2 );
			
			pm.Draw();
			
			Program.dev.SetTextureStageState( 0, TextureStage.ColorOperation, TextureOperation.Modulate );
			Program.dev.SetTextureStageState( 0, TextureStage.AlphaOperation, TextureOperation.Modulate );
			
			
			//終了時，描画
			if( count.State[0] == 1 )
			{
				// Each row appears 60 frames after the previous one, in step with the sounds in
				// Exec.
				if( count[0] >= 60 )
				{
					GMisc.DrawSpr( new Rectangle(0,240,16,16), new Vector3( 150,120,0 ), new Vector2(8.0f,8.0f), 0.0f, new Vector2(2.0f,2.0f) );
					FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 200, 100, 0,1,0xFFFFFFFF, " : {0, 5}", beat[0] );
				}
				
				if( count[0] >= 120 )
				{
					GMisc.DrawSpr( new Rectangle(48,240,16,16), new Vector3( 150,170,0 ), new Vector2(8.0f,8.0f), 0.0f, new Vector2(2.0f,2.0f) );
					FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 200, 150, 0,1,0xFFFFFFFF, " : {0, 5}", beat[1] );
				}

				if( count[0] >= 180 )
				{
					GMisc.DrawSpr( new Rectangle(80,240,16,16), new Vector3( 150,220,0 ), new Vector2(8.0f,8.0f), 0.0f, new Vector2(2.0f,2.0f) );
					FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 200, 200, 0,1,0xFFFFFFFF, " : {0, 5}", beat[2] );
				}

				if( count[0] >= 240 )
				{
					FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 100, 250, 0,1,0xFFFFFFFF, "Missed : {0, 5}", beat[3] );
				}
				if( count[0] >= 300 )
				{
					FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 50, 300, 0,1.5f,0xFFFFFFFF, "Score : {0, 5}", score );
					// highscore still holds the previous best here, since Exec updates it only on
					// leaving.
					if( score > highscore )
					{
						c = (uint)((count[0]*4)%256);
						FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 50, 380, 0,2.0f,0xFFFFFF00 + c, "New Record!!" );
					}
				}
			}
			
			FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 250, 0, 0,1,0xFFFFFFFF, "HiScore : {0, 5}", highscore );

			FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 250, 20, 0,1,0xFFFFFFFF, "Score   : {0, 5}", score );

			FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 250, 40, 0,1,0xFFFFFFFF, "MaxCombo: {0, 5}", maxcombo );
			
			// Seconds left; at count 1230 this shows 39.
			if( count.State[0] == 0 )FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 0, 0, 0,1,0xFFFFFFFF, "Time : {0}", (3600 - count[0])/60 );
			if( combo > 0 && count.State[0] == 0 )
			{
				// Chains of five or more get larger text whose colour cycles with the frame count.
				if( combo < 5 )
					FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 200, 80, 0,1,0xFFFFFFFF, "{0} Combo! {1} pt", combo, comboscore );
				else
				{
					c = (uint)((count[0]*4)%256);
					FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 80, 80, 0,1.5f,0xFFFFFF00 + c, "{0} Combo! {1}pt", combo, comboscore );
				}
			}
			
		}
	}
}
