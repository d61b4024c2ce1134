/*
 * Creates and moves one enemy. The constructor picks a kind and start position from the shared
 * random source, scaling speed with the game scene's elapsed frame count. Exec advances it each
 * frame until a death animation finishes, and its return value tells the game scene when to remove
 * it. A five-entry log of recent positions feeds the trail drawn for the third kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX;
using SlimDX.Direct3D9;
using System.Drawing;

namespace mygame
{
	class Enemy : Chara
	{
		const int loglen = 5;
		public int type;
		public bool right;
		Rectangle rec;
		List<ShadowState> statelog;
		float val;

		public Enemy()
		{
			// b chooses the kind: 0–49 gives type 0 (50%), 50–79 type 1 (30%), 80–99 type 2; every
			// branch overwrites the random type drawn next.
			int b = Program.rand.Next(100);
			type = Program.rand.Next(3);
			right = Program.rand.Next(2) == 0;
			// Enemies moving right start just off the left edge at -16, others just off the right
			// at 656.
			pos.X = right ? -16 : 656;
			//0:----(50),1:^(30),2:~~(20)
			if (b < 50)
			{
				type = 0;
				pos.Y = 424;
				vel.Y = 0;
				// Speed grows with game time: at frame 2000 it is 2 plus up to 2.
				vel.X = (right ? 1 : -1) * (float)(2 + Program.rand.NextDouble() * (1f + Program.SGame.count[0] / 2000f));
			}
			else if (b < 80)
			{
				type = 1;
				// At frame 0 the height above y=440 is 120 to 280 pixels, and the range widens
				// with time; the loop pushes anything above y=80 back down.
				pos.Y = 440 - (120 + (float)Program.rand.NextDouble() * (160f + Program.SGame.count[0] / 10f));
				while (pos.Y < 80)
					pos.Y += 80;
				vel.Y = 0;
				vel.X = (right ? 1 : -1) * (float)(1.5f + Program.rand.NextDouble() * (Program.SGame.count[0] / 2500f));
			}
			else
			{
				type = 2;
				pos.Y = 440 - (120 + (float)Program.rand.NextDouble() * (160f + Program.SGame.count[0] / 10f));
				while (pos.Y < 80)
					pos.Y += 200;
				// val is the peak horizontal speed of the pulsing movement computed in Exec.
				val = (float)(3 + Program.rand.NextDouble() * (1f + Program.SGame.count[0] / 1500f));
			}

			statelog = new List<ShadowState>();
			ShadowState stt = new ShadowState();
			stt.pos.X = pos.X;
			stt.pos.Y = pos.Y;
			stt.right = true;
			for (b = 0; b < loglen; b++)
				statelog.Add(stt);

			// A random start offset puts type 2 enemies spawned on the same frame at different
			// points of their 120-frame pulse.
			count[0] = Program.rand.Next(100);
			rec = new Rectangle(128 + 32 * type, 0, 32, 32);
		}

		public override int Exec()
		{
			count.Inc();
			// State[0] is set to 1 by SceneGame's stomp check; the enemy then plays a 60-frame
			// death and returns 1 so the caller drops it.
			if (count.State[0] == 1)
			{
				if (count[0] <= 60)
					return 0;
				else
					return 1;
			}

			if (type == 1)
			{
				vel.Y += 0.15f;
			}
			else if (type == 2)
			{
				// Speed rises linearly from 0 to val over each 120-frame cycle, e.g. val 3 at
				// count 60 gives 1.5.
				vel.X = (right ? 1 : -1) * val * (count[0] % 120) / 120f;
			}

			pos += vel;
			// Walls at x=624 and x=16 reverse travel; type 2 recomputes vel.X from right each
			// frame, so flipping right is what turns it.
			if (pos.X > 620 + 4 && vel.X > 0)
			{
				pos.X = 620 + 4;
				vel.X = -vel.X;
				right = false;
			}

			if (pos.X < 20 - 4 && vel.X < 0)
			{
				pos.X = 20 - 4;
				vel.X = -vel.X;
				right = true;
			}

			// Type 1 falls under gravity and bounces at full speed off y=424.
			if (type == 1 && pos.Y > 440 - 16 && vel.Y > 0)
			{
				vel.Y = -vel.Y;
				pos.Y = 440 - 16;
			}

			if (type == 0 || type == 1)
			{
				if (vel.X < 0)
					right = false;
				if (vel.X > 0)
					right = true;
			}

			// Slide the window: drop the oldest entry and append the current one.
			ShadowState s = new ShadowState();
			s.pos.X = pos.X;
			s.pos.Y = pos.Y;
			s.right = right;
			statelog.RemoveAt(0);
			statelog.Add(s);

			return 0;
		}

		public override void Draw()
		{
			if (count.State[0] == 1)
			{
				// a runs from 0 to 1 over the death: the sprite shifts down, flattens toward zero
				// height and its alpha fades.
				float a = count[0] / 60f;
				GMisc.DrawSpr(rec, pos + new Vector3(0, 16 * a, 0), new Vector2(16, 16), 0f, new Vector2(right ? 1 : -1, 1 - a), new Color4(1 - a, 1, 1, 1));
				return;
			}
			else if (type == 2)
			{
				// Oldest entries come first and are drawn dimmer and more transparent, all
				// mirrored by the current facing.
				for (int i = 0; i < statelog.Count; i++)
				{
					Vector3 s = new Vector3(statelog[i].pos, 0);
					Color4 col = new Color4((float)i / statelog.Count / 2, (float)i / statelog.Count, (float)i / statelog.Count, 1);
					GMisc.DrawSpr(rec, s, new Vector2(16, 16), 0f, new Vector2(right ? 1 : -1, 1), col);
				}
				GMisc.DrawSpr(rec, pos, new Vector2(16, 16), 0f, new Vector2(right ? 1 : -1, 1), new Color4(1f, 0.8f, 0.8f, 0.8f));
			}
			else
			{
				GMisc.DrawSpr(rec, pos, new Vector2(16, 16), 0f, new Vector2(right ? 1 : -1, 1), null);
			}
		}
	}
}
