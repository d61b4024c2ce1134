/*
 * Models one enemy: the constructor rolls its kind, hit points, value and start height, Exec moves
 * it each frame and returns 1 once it should be removed, and Draw picks a sprite effect from its
 * state. Type 3 marks a kill set by the game scene; count.State[0] of 1 marks an enemy that
 * escaped left.
 */
using System;
using System.Drawing;
using SlimDX;
using SlimDX.Direct3D9;

namespace mygame
{
	class Enemy : Chara
	{
		public int type;
		public int hp;

		int angle;
		public int score;

		Rectangle rec;
		
		public Enemy()
		{
			// r runs from 0 to 99, giving a 50% chance of type 0, 30% of type 1 and 20% of type 2.
			int r = Program.rand.Next( 100 );
			
			type = Program.rand.Next( 3 );
			
			pos.X = 650.0f;
			pos.Y = Program.rand.Next( 100, 460 );

			if( r < 50 )
			{
				type = 0;
				hp = 2;
				score = 10;
			}
			else if( r < 80 )
			{
				type = 1;
				hp = 5;
				angle = Program.rand.Next( -45, 45 );
				score = 30;
			}
			else
			{
				type = 2;
				hp = 10;
				score = 100;
				angle = Program.rand.Next( -60, 60 );
			}

			count[0] = Program.rand.Next( 100 );	//動きの周期を各自分散させる

			angle = 0;

			rec = new Rectangle( 0, 240, 16, 16 );
		}

		//エネミー実行
		override public int Exec()
		{
			count.Inc();
			
			if( type == 3 )			//撃墜された
			{
				pos.Y -= 1;
				
				if( count[0] > 60 )	//撃墜後60フレームで消滅
				{
					return 1;
				}
			}
			else if( count.State[0] == 0 )
			{
				//移動処理
				if( type == 0)
				{
					// Each 90-frame cycle holds still for 30 frames, then drifts left for 60.
					if( count[0]%90 < 30 )
					{
						vel.X = 0 ;
					}
					else
					{
						vel.X = -1.5f;
					}
					
					rec.X = 16*((count[0]/180)%3);
				}
				else if( type == 1 )
				{
					if( count[0]%180 == 0 )
					{
						angle = Program.rand.Next( -45, 45 );
					}

					// Speed ramps from 0 to just under 2 over each 180-frame cycle; 45 frames into
					// the cycle v is 0.5.
					float v = (count[0]%180)/(90.0f);
					vel.X = -v*(float)(Math.Cos(angle*Math.PI/180.0));
					vel.Y = v*(float)(Math.Sin(angle*Math.PI/180.0));
					
					rec.X = 48 + 16*((count[0]/180)%2);
				}
				else if( type == 2 )
				{
					if( count[0]%60 == 0 )
					{
						angle = Program.rand.Next( -60, 60 );
					}
					
					float v = 1.6f;
					vel.X = -v*(float)(Math.Cos(angle*Math.PI/180.0));
					vel.Y = v*(float)(Math.Sin(angle*Math.PI/180.0));
					
					rec.X = 80 + 16*((count[0]/180)%2);
				}
				
				pos += vel;
				
				if( pos.Y > 448 )	pos.Y = 448;
				if( pos.Y < 112 )		pos.Y = 112;

				//画面外に出たら敵消滅+ペナルティ
				if( pos.X < 80 )
				{
					// Escaping costs five times the enemy's value, 150 for a 30-point enemy, and
					// starts a 60-frame fade before removal.
					Program.SGame.score -= 5*score;

					count[0] = 0;
					count.State[0] = 1;
					
					Program.SGame.beat[3]++;
				}
			}
			else if( count[0] > 60 )
			{
				return 1;
			}

			return 0;
		}

		//エネミー描画
		override public void Draw()
		{
			if( type == 3 )
			{
				// Over 60 frames the killed sprite narrows, stretches upward and fades; at frame
				// 30 the scale is (0.5, 2) and alpha 0.5.
				GMisc.DrawSpr( new Rectangle( 112,240,16,16 ), pos, new Vector2(16.0f,16.0f), 0.0f, new Vector2(1.0f-count[0]/60.0f,1.0f+count[0]/30.0f), new Color4((60-count[0])/60.0f,1,1,1) );
			}
			else if( count.State[0] == 1)
			{
				GMisc.DrawSpr( rec, pos, new Vector2(16.0f,16.0f), 0.0f, new Vector2(1.0f+count[0]/30.0f,1.0f+count[0]/30.0f),new Color4((60-count[0])/60.0f,1,1,1));
			}
			else
			{
				GMisc.DrawSpr( rec, pos, new Vector2(16.0f,16.0f), 0.0f, new Vector2(1.0f,1.0f) );
			}
		}

	}
}
