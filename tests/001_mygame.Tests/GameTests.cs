/*
 * xUnit tests for the jumping game. Each test starts a new game through Started, drives it with
 * simulated key events and frames through Game, and checks how the game state or sound channels
 * respond. Together they cover the title and exit flow, movement and jump height, stomp scoring
 * and combos, lives and results, sound channels, spawn rate, enemy walls, GInput edges and repeat,
 * and texture loading. Playing adds helpers that start play, clear the enemy list between frames,
 * and build enemies in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using SlimDX;
using SlimDX.Direct3D9;
using Xunit;

namespace mygame
{
	/// <summary>What the tests of this game share.</summary>
	public abstract class Playing : Started
	{
		/// <summary>Starts a game from the title and lets the ship land.</summary>
		internal static void Play()
		{
			Game.Press(Keys.Z);
			Game.Frames(40);
		}

		/// <summary>Frames with no enemies but the test's own.</summary>
		internal static void Quiet(int frames)
		{
			// The list is cleared before each frame, so the only enemies that exist are ones
			// spawned during that frame. A test's own enemies are cleared too.
			for (int i = 0; i < frames; i++)
			{
				Enemies.Clear();
				Game.Frames(1);
			}
		}

		/// <summary>
		/// Builds an enemy without adding it to the game. The default y of 424 is the floor the
		/// bouncer test lands on, and count[0] starts at zero.
		/// </summary>
		internal static Enemy Make(int type, float x, float y = 424)
		{
			Enemy e = new Enemy();
			e.type = type;
			e.pos = new Vector3(x, y, 0);
			e.vel = new Vector3();
			e.count[0] = 0;
			return e;
		}

		internal static Enemy Put(int type, float x)
		{
			Enemy e = Make(type, x);
			Enemies.Add(e);
			return e;
		}

		/// <summary>Drops the ship onto enemies of these types standing under it.</summary>
		internal static void Stomp(params int[] types)
		{
			foreach (int t in types)
				Put(t, G.ms.pos.X);
			// The ship starts above the enemies and falling, so the two frames carry it down onto
			// them.
			G.ms.pos.Y = 400;
			G.ms.vel.Y = 8;
			Game.Frames(2);
		}
	}

	public class Jobs : Playing
	{
		[Fact]
		public void Title_StartsAFreshGameAndOnlyAFreshEscapeEndsTheProgram()
		{
			Game.Press(Keys.Space);
			Assert.Same(G, Game.Scene);
			G.score = 500;
			G.left = 0;
			// Escape is still held when the game returns to the title, so the title does not treat
			// it as a new press and does not exit.
			Game.Down(Program.mf, Keys.Escape);
			Game.Frames(3);
			Assert.Same(Program.STitle, Game.Scene);
			Assert.False(Program.IsExiting);
			Game.Up(Program.mf, Keys.Escape);
			Game.Press(Keys.Z);
			Assert.Same(G, Game.Scene);
			Assert.Equal(0, G.score);
			Assert.Equal(2, G.left);
			// Press returns to the title and releases Escape. The following Down is then a fresh
			// press, which mf.Run lets the title act on.
			Game.Press(Keys.Escape);
			Game.Down(Program.mf, Keys.Escape);
			Program.mf.Run();
			Assert.True(Program.IsExiting);
		}

		[Fact]
		public void Play_MovesAndAHeldJumpGoesHigher()
		{
			Play();
			float x = G.ms.pos.X;
			Game.Press(Keys.Right, 10);
			// Ten held frames moved the ship 40 px to the right, and five frames to the left take
			// back 20.
			Assert.Equal(x + 40, G.ms.pos.X);
			Game.Press(Keys.Left, 5);
			Assert.Equal(x + 20, G.ms.pos.X);
			float tapped = Peak(1), held = Peak(40);
			// Smaller Y is higher on screen, so a jump held for 40 frames must peak more than 50
			// px above a one-frame tap.
			Assert.True(held < tapped - 50, held + " " + tapped);
		}

		/// <summary>
		/// Holds Z for the given number of frames inside a 70-frame window and returns the smallest
		/// Y reached. Enemies are cleared each frame so none interrupt the jump.
		/// </summary>
		static float Peak(int frames)
		{
			float top = G.ms.pos.Y;
			Game.Down(Program.mf, Keys.Z);
			for (int i = 0; i < 70; i++)
			{
				if (i == frames)
					Game.Up(Program.mf, Keys.Z);
				Quiet(1);
				top = Math.Min(top, G.ms.pos.Y);
			}
			return top;
		}

		[Fact]
		public void Stomp_ScoresCountsTheKillRaisesTheComboAndLandingEndsIt()
		{
			Play();
			Stomp(0);
			Assert.Equal(10, G.score);
			// beat counts kills per enemy type, and a type 0 kill goes in the first slot.
			Assert.Equal(new[] { 1, 0, 0, 0 }, G.beat);
			Assert.Equal(1, G.combo);
			Assert.Equal(1, G.maxcombo);
			// Sixty quiet frames let the ship land. Landing resets combo but leaves maxcombo.
			Quiet(60);
			Assert.Equal(0, G.combo);
		}

		[Fact]
		public void Lives_ContactCostsALifeAndTheLastEndsInResultsThatKeepTheHighScore()
		{
			Play();
			Put(0, G.ms.pos.X + 8);
			Game.Frames(2);
			Assert.Equal(1, G.left);
			// After contact the ship's state is 1, and 180 frames later it is back to 0.
			Assert.Equal(1, G.ms.count.State[0]);
			Quiet(180);
			Assert.Equal(0, G.ms.count.State[0]);

			G.left = 0;
			G.score = 1234;
			Put(0, G.ms.pos.X + 8);
			Game.Frames(1);
			// With no lives left, contact puts the ship in state 2, and within 20 frames the
			// game's own state becomes 1.
			Assert.Equal(2, G.ms.count.State[0]);
			Quiet(20);
			Assert.Equal(1, G.count.State[0]);
			Game.Frames(300);
			// After 300 more frames channel 4 plays, and then Z returns to the title.
			Assert.True(StoolLib.Channels[4].Playing);
			Game.Press(Keys.Z);
			Assert.Same(Program.STitle, Game.Scene);
			Assert.Equal(1234, G.highscore);
		}

		[Fact]
		public void Sound_EachEffectReachesItsLoadedChannel()
		{
			Assert.True(Enumerable.Range(1, 5).All(ch => StoolLib.Channels[ch].Loaded));
			Play();
			Game.Press(Keys.Z);
			Assert.True(StoolLib.Channels[1].Playing);
			Stomp(0);
			Assert.True(StoolLib.Channels[2].Playing);
			Assert.Equal(44100, StoolLib.Channels[2].Frequency);
			Quiet(60);
			Put(0, G.ms.pos.X + 8);
			Game.Frames(1);
			Assert.True(StoolLib.Channels[3].Playing);
		}
	}

	public class Rules : Playing
	{
		[Fact]
		public void Stomp_PaysDestSquaredTimesComboCappedAtEightTimesValue_AndTheToneClimbs()
		{
			Play();
			G.combo = 4;
			Stomp(0, 2);
			// Two kills square to 4, the combo of 4 rises to 5, and the values 10 and 30 add to
			// 40, so the score is 4 × 5 × 40 = 800.
			Assert.Equal(2 * 2 * 5 * (10 + 30), G.score);
			Assert.Equal(new[] { 1, 0, 1, 0 }, G.beat);
			Assert.Equal(66075, StoolLib.Channels[2].Frequency);
			G.combo = 9;
			G.score = 0;
			Stomp(1);
			// At combo 9 the type-1 kill pays the cap, 8 × its value of 20, and channel 5 plays.
			Assert.Equal(8 * 20, G.score);
			Assert.True(StoolLib.Channels[5].Playing);
		}

		[Fact]
		public void Spawn_ComesFasterEvery900FramesInThreeKinds()
		{
			Play();
			// A fixed seed makes the spawn counts repeatable.
			Program.rand = new Random(7);
			var kinds = new HashSet<int>();
			Func<int, int, int> spawned = (from, frames) =>
			{
				// Setting count[0] moves the game clock. Starting at 2700, three 900-frame steps
				// in, 360 frames spawn 6 enemies instead of 4.
				G.count[0] = from;
				int n = 0;
				for (int i = 0; i < frames; i++)
				{
					Game.Frames(1);
					n += Enemies.Count;
					kinds.UnionWith(Enemies.Select(e => e.type));
					Enemies.Clear();
				}
				return n;
			};
			Assert.Equal(4, spawned(0, 360));
			Assert.Equal(6, spawned(2700, 360));
			spawned(2700, 600);
			Assert.Equal(new[] { 0, 1, 2 }, kinds.OrderBy(k => k));
		}

		[Fact]
		public void Enemy_TurnsAtTheWallsLetsOneInFromOutsideAndBounces()
		{
			Enemy walker = Make(0, 622);
			walker.vel.X = 3;
			walker.Exec();
			// Moving 3 px from 622 would pass 624, so the walker stops at 624 and its speed
			// reverses.
			Assert.Equal(624, walker.pos.X);
			Assert.Equal(-3, walker.vel.X);
			Assert.False(walker.right);

			Enemy entering = Make(0, -16);
			entering.vel.X = 3;
			entering.Exec();
			// An enemy outside the left edge keeps walking in rather than turning.
			Assert.Equal(-13, entering.pos.X);

			Enemy bouncer = Make(1, 300, 423);
			bouncer.vel.Y = 2;
			bouncer.Exec();
			Assert.Equal(424, bouncer.pos.Y);
			// The bouncer lands on 424 and leaves with upward speed.
			Assert.True(bouncer.vel.Y < 0);
		}

		[Fact]
		public void GInput_MapsKeysToButtonsAndReportsPressAndReleaseEdges()
		{
			GInput gi = Program.gi;
			Game.Down(Program.mf, Keys.Space);
			gi.GetState();
			Assert.True(gi.ButtonPress(GI_BUTTON.GI_BUTTON1));
			gi.GetState();
			Assert.True(gi.Button(GI_BUTTON.GI_BUTTON1));
			// Without repeat, ButtonEdge stays false while the button is held. It becomes true on
			// the release frame, when ButtonPress goes false.
			Assert.False(gi.ButtonEdge(GI_BUTTON.GI_BUTTON1));
			Game.Up(Program.mf, Keys.Space);
			gi.GetState();
			Assert.True(gi.ButtonEdge(GI_BUTTON.GI_BUTTON1));
			Assert.False(gi.ButtonPress(GI_BUTTON.GI_BUTTON1));

			Game.Down(Program.mf, Keys.ShiftKey);
			Game.Down(Program.mf, Keys.Left);
			Game.Down(Program.mf, Keys.Escape);
			gi.GetState();
			// Shift maps to button 2, and Left reads -1 on CursorLR.
			Assert.True(gi.Button(GI_BUTTON.GI_BUTTON2));
			Assert.Equal(-1, gi.CursorLR());
			// KeyEdge reads 1 on the frame a key goes down and 0 while it is held. Key 256 reads
			// -1.
			Assert.Equal(1, gi.KeyEdge(53));
			gi.GetState();
			Assert.Equal(1, gi.Key(53));
			Assert.Equal(0, gi.KeyEdge(53));
			Assert.Equal(-1, gi.Key(256));
		}

		[Fact]
		public void GInput_RepeatsAHeldButtonAfterTheFirstDelayThenEverySpan()
		{
			GInput gi = Program.gi;
			gi.UseRepeat(GI_BUTTON.GI_BUTTON1, true);
			Game.Down(Program.mf, Keys.Z);
			var edges = new List<int>();
			for (int frame = 1; frame <= 20; frame++)
			{
				gi.GetState();
				if (gi.ButtonEdge(GI_BUTTON.GI_BUTTON1))
					edges.Add(frame);
			}
			// The first edge comes at once, the next one 9 frames later, and after that one every
			// 5 frames.
			Assert.Equal(new[] { 1, 10, 15, 20 }, edges);
		}

		[Fact]
		public void Resource_LoadsTheEmbeddedImageElseTheFileOnDisk()
		{
			ImageInformation ii;
			Resource.LoadTexture("font.png", out ii);
			// The embedded font is 256 × 96 px, which is sixteen by six cells of 16 px.
			Assert.Equal(256, ii.Width);
			Assert.Equal(96, ii.Height);
			// disk.png is written to the working folder, and the loader reads it from there.
			using (Bitmap b = new Bitmap(24, 8))
				b.Save("disk.png", ImageFormat.Png);
			Resource.LoadTexture("disk.png", out ii);
			Assert.Equal(24, ii.Width);
			Assert.Equal(8, Resource.LoadTexture("disk.png").GetLevelDescription(0).Height);
		}
	}
}
