/*
 * xUnit tests for the charge-and-fire game, run on the same Started and Game harness. They pick a
 * mode at the title, move the ship within its band, charge and fire, and check hits, kills,
 * scoring, escapes, the time limit and the charge sound. They also check both modes' gauge rules,
 * font cell layout and primitive batching. Put keeps constructing enemies until the constructor
 * rolls the wanted type, and Run removes every enemy except the kept ones after each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SlimDX;
using Xunit;

namespace mygame
{
	/// <summary>What the tests of this game share.</summary>
	public abstract class Playing : Started
	{
		/// <summary>Starts a game from the title in the mode that Down picks, or the first.</summary>
		internal static void Play(bool secondMode = false)
		{
			// Down moves the title's choice to the second mode before Z starts the game.
			if (secondMode)
				Game.Press(Keys.Down);
			Game.Press(Keys.Z);
		}

		/// <summary>An enemy of the kind rolled by its own constructor, standing at (x, y).</summary>
		internal static Enemy Put(int type, float x, float y)
		{
			Enemy e;
			// The type comes from the constructor's own random roll, so enemies are built until
			// one matches.
			do e = new Enemy(); while (e.type != type);
			e.pos = new Vector3(x, y, 0);
			e.count[0] = 0;
			Enemies.Add(e);
			return e;
		}

		/// <summary>Frames with no enemies but the ones kept.</summary>
		internal static void Run(int frames, params Enemy[] keep)
		{
			for (int i = 0; i < frames; i++)
			{
				Game.Frames(1);
				// Removal happens after each frame, so spawned enemies never act, and kept enemies
				// leave the list only when the game removes them.
				Enemies.RemoveAll(e => !keep.Contains(e));
			}
		}

		/// <summary>Holds Z for 60 frames and lets go, which fires in the first mode.</summary>
		internal static void Fire(params Enemy[] keep)
		{
			Game.Down(Program.mf, Keys.Z);
			Run(60, keep);
			Game.Up(Program.mf, Keys.Z);
			Run(1, keep);
		}
	}

	public class Jobs : Playing
	{
		[Fact]
		public void Title_PicksTheModeStartsAFreshGameAndOnlyAFreshEscapeEnds()
		{
			Play(true);
			Assert.Same(G, Game.Scene);
			Assert.Equal(1, G.mode);
			G.score = 99;
			Game.Down(Program.mf, Keys.Escape);
			Game.Frames(3);
			Assert.Same(Program.STitle, Game.Scene);
			Assert.False(Program.IsExiting);
			Game.Up(Program.mf, Keys.Escape);
			Game.Press(Keys.Up);
			Game.Press(Keys.Z);
			Assert.Equal(0, G.mode);
			Assert.Equal(0, G.score);
			Game.Press(Keys.Escape);
			Game.Down(Program.mf, Keys.Escape);
			Program.mf.Run();
			Assert.True(Program.IsExiting);
		}

		[Fact]
		public void Play_MovesWithinTheBandAndTheBeamHitsTheNearestEnemyInItsHeight()
		{
			Play();
			Game.Press(Keys.Up, 40);
			// Holding Up stops at 112, the top of the band, and 32 frames of Down reach 240.
			Assert.Equal(112, G.ms.pos.Y);
			Game.Press(Keys.Down, 32);
			Assert.Equal(240, G.ms.pos.Y);
			// near and far sit at the ship's height of 240, while low sits at 400.
			Enemy near = Put(2, 300, 240), far = Put(0, 500, 240), low = Put(0, 150, 400);
			Fire(near, far, low);
			Assert.Equal(1, G.ms.shotstate);
			Assert.Equal(9, near.hp);
			Assert.Equal(2, far.hp);
			Assert.Equal(2, low.hp);
			// minx is where the beam stopped, at near's x, so far takes no damage.
			Assert.Equal(near.pos.X, G.minx);
		}

		[Fact]
		public void Kills_TakeHpPerKindScoreComboTimesValueAndTheComboEndsWithTheShot()
		{
			Play();
			Enemy a = Put(0, 200, 240), b = Put(1, 300, 240);
			Fire(a, b);
			// Forty more frames let the shot end, and killed enemies turn into type 3.
			Run(40, a, b);
			Assert.Equal(3, a.type);
			Assert.Equal(3, b.type);
			// The first kill pays combo 1 × 10 and the second pays combo 2 × 30.
			Assert.Equal(1 * 10 + 2 * 30, G.score);
			Assert.Equal(new[] { 1, 1, 0, 0 }, G.beat);
			Assert.Equal(2, G.maxcombo);
			Assert.Equal(0, G.ms.shotstate);
			Assert.Equal(0, G.combo);
		}

		[Fact]
		public void Escapes_PassingX80CostsFiveTimesTheValueAndCountsAsMissed()
		{
			Play();
			// From x 81, one frame takes the enemy past 80. 5 × 10 = 50 is taken off the score,
			// beat[3] counts the miss, and the game later removes the enemy.
			Enemy e = Put(0, 81, 300);
			e.count[0] = 40;
			Run(1, e);
			Assert.Equal(-50, G.score);
			Assert.Equal(1, G.beat[3]);
			Run(61, e);
			Assert.DoesNotContain(e, Enemies);
		}

		[Fact]
		public void Time_After60sShowsTheResultsAndZKeepsTheHighScore()
		{
			Play();
			G.score = 321;
			// 3599 plus one frame reaches 3600, and the game's state becomes 1.
			G.count[0] = 3599;
			Run(1);
			Assert.Equal(1, G.count.State[0]);
			Run(300);
			Assert.True(StoolLib.Channels[4].Playing);
			Game.Press(Keys.Z);
			Assert.Same(Program.STitle, Game.Scene);
			Assert.Equal(321, G.highscore);
		}

		[Fact]
		public void Sound_TheChargeLoopFollowsTheGaugeAndShotAndKillPlay()
		{
			Assert.True(Enumerable.Range(1, 5).All(ch => StoolLib.Channels[ch].Loaded));
			Play();
			Enemy e = Put(0, 200, 240);
			Game.Down(Program.mf, Keys.Z);
			Run(30, e);
			Assert.True(StoolLib.Channels[1].Looping);
			// Pitch doubles for every 128 of gauge. For example, gauge 64 gives 44100 × √2,
			// truncated to 62366 Hz.
			Assert.Equal((int)(44100 * Math.Pow(2, G.ms.gauge / 128)), StoolLib.Channels[1].Frequency);
			Run(30, e);
			Game.Up(Program.mf, Keys.Z);
			Run(2, e);
			// Releasing Z stops the loop and plays channels 2 and 3. Channel 2 is silent again 40
			// frames later.
			Assert.False(StoolLib.Channels[1].Playing);
			Assert.True(StoolLib.Channels[2].Playing);
			Assert.True(StoolLib.Channels[3].Playing);
			Run(40);
			Assert.False(StoolLib.Channels[2].Playing);
		}
	}

	public class Rules : Playing
	{
		[Fact]
		public void FirstMode_ReleasingBelowHalfDrainsInsteadOfFiring()
		{
			Play();
			// After 20 frames of Z the release does not fire.
			Game.Press(Keys.Z, 20);
			Assert.Equal(0, G.ms.shotstate);
			float gauge = G.ms.gauge;
			Run(1);
			// After that, the gauge drops by 1 each frame.
			Assert.Equal(gauge - 1, G.ms.gauge);
		}

		[Fact]
		public void SecondMode_TapsChargeHoldingDoesNotAndXFiresOnlyAboveHalf()
		{
			Play(true);
			Game.Press(Keys.Z, 30);
			// In the second mode, holding Z adds nothing to the gauge, and one tap adds 18.
			Assert.Equal(0, G.ms.gauge);
			Game.Press(Keys.Z);
			Assert.Equal(18, G.ms.gauge);
			Game.Press(Keys.X);
			Assert.Equal(0, G.ms.shotstate);
			// Four more taps bring the gauge to 90, and X now fires, where at 18 it did not.
			for (int i = 0; i < 4; i++)
				Game.Press(Keys.Z);
			Game.Press(Keys.X);
			Assert.Equal(1, G.ms.shotstate);
		}

		[Fact]
		public void FontManager_CutsSixteenBySixCellsStartingAtSpace()
		{
			FontManager.Font_Data fd = FontManager.data[0];
			Assert.Equal(16, fd.width);
			Assert.Equal(16, fd.height);
			// At scale 2 each 16 px cell spans 32 px. é's cell moves 'A' from 10 to 42, and the
			// new line moves y from 20 to 52. Cells count from space, so 'A' is 0x41 − 0x20 = 33 =
			// 2 × 16 + 1, and "{0}" formats to '1', which is 17 = 16 + 1.
			FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 10, 20, 0, 2, 0xffffffff, "\u00e9A\n{0}", 1);
			// The vertices are read from FontManager's private field pm. Four are written per
			// drawn character, so v[4] is the first vertex of '1'.
			Vertex[] v = ((PrimitiveManager)Game.Get(typeof(FontManager), null, "pm")).Vertexes;
			// é draws nothing but takes its cell; 'A' is column 1 of row 2
			Assert.Equal(42, v[0].x);
			Assert.Equal(fd.tu, v[0].u, 0.001f);
			Assert.Equal(2 * fd.tv, v[0].v, 0.001f);
			// the new line goes back to x, one cell down; '1' is column 1 of row 1
			Assert.Equal(10, v[4].x);
			Assert.Equal(52, v[4].y);
			Assert.Equal(fd.tv, v[4].v, 0.001f);
		}

		[Fact]
		public void PrimitiveManager_AsksToDrawOnceEitherBufferReachesTheThreshold()
		{
			PrimitiveManager pm = new PrimitiveManager(Program.dev, 10, 20, 50);
			// With 10 vertex slots and a threshold of 50, four vertices stay under the threshold
			// and a fifth reaches it.
			pm.PushVertexes(new Vertex[4], 4);
			Assert.False(pm.ToBeDrawn());
			pm.PushVertex(new Vertex());
			Assert.True(pm.ToBeDrawn());
			pm.Draw();
			// Draw empties the vertex buffer, and 10 of 20 indexes alone then trip the check.
			pm.PushIndex(new int[10], 10);
			Assert.True(pm.ToBeDrawn());
			Assert.Equal(0, pm.VertexLen);

			// With a threshold of 150 and 10 vertex slots, 9 vertices do not trip the check.
			PrimitiveManager capped = new PrimitiveManager(Program.dev, 10, 10, 150);
			capped.PushVertexes(new Vertex[9], 9);
			Assert.False(capped.ToBeDrawn());
		}
	}
}
