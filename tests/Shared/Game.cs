using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using SlimDX;
using SlimDX.Direct3D9;
using Xunit;

// Program's state is static: one game at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace mygame
{
	/// <summary>
	/// Starts a game as Program.Main does, up to its message loop, and drives it frame by frame
	/// through Program.MainLoop with keys given through the game window's key events.
	/// </summary>
	static class Game
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

		public static void Start()
		{
			Program.IsExiting = false;
			Misc.LogSetting();
			Configuration.SetConfiguration();
			Program.mf = new MainForm();
			Program.mf.Show();
			typeof(Program).GetMethod("InitializeGameDevice", Any).Invoke(null, null);
		}

		public static void Release()
		{
			typeof(Program).GetMethod("ReleaseGameDevice", Any).Invoke(null, null);
		}

		public static object Scene
		{
			get { return Get(typeof(Program), null, "CurScene"); }
		}

		public static object Get(System.Type type, object o, string field)
		{
			return type.GetField(field, Any).GetValue(o);
		}

		public static void Down(Form form, Keys key)
		{
			typeof(Control).GetMethod("OnKeyDown", Any).Invoke(form, new object[] { new KeyEventArgs(key) });
		}

		public static void Up(Form form, Keys key)
		{
			typeof(Control).GetMethod("OnKeyUp", Any).Invoke(form, new object[] { new KeyEventArgs(key) });
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Program.MainLoop();
		}

		/// <summary>Holds a key for the given frames, then lets it go for one frame.</summary>
		public static void Press(Keys key, int frames = 1)
		{
			Down(Program.mf, key);
			Frames(frames);
			Up(Program.mf, key);
			Frames(1);
		}
	}

	/// <summary>Each test starts the game as Program does and releases it as Program does.</summary>
	public abstract class Started : IDisposable
	{
		protected Started() { Game.Start(); }
		public void Dispose() { Game.Release(); }

		internal static SceneGame G { get { return Program.SGame; } }
		internal static List<Enemy> Enemies { get { return (List<Enemy>)Game.Get(typeof(SceneGame), G, "enemies"); } }
	}

	/// <summary>Start-up, and the engine pieces that each game compiles from its own part.</summary>
	public class Shared : Started
	{
		[Fact]
		public void Start_OpensTheWindowLogsEachStepAndShowsTheTitle()
		{
			Assert.Equal("GUNYUU", Program.mf.Text);
			Assert.Equal(new Size(640, 480), Program.mf.ClientSize);
			string log = File.ReadAllText("debug.txt", Encoding.GetEncoding("Shift_JIS"));
			foreach (string step in new[] { "プログラムを開始します。", "入力デバイスを初期化します。", "Direct3DDeviceを作成します。",
				"テクスチャを生成します。", "グラフィック関連クラスを初期化します。", "サウンド関連クラスを初期化します。" })
				Assert.Contains(step, log);
			Assert.Same(Program.STitle, Game.Scene);
		}

		[Fact]
		public void TextureMaker_CopiesTheBitmapRowByRow()
		{
			TextureMaker tm = new TextureMaker(Program.dev, 3, 2);
			tm.Bitmap.SetPixel(2, 1, Color.FromArgb(255, 10, 20, 30));
			Texture tex = tm.MakeTexture();
			DataRectangle rect = tex.LockRectangle(0, LockFlags.None);
			byte[] row = new byte[12];
			Marshal.Copy(new IntPtr(rect.Data.DataPointer.ToInt64() + rect.Pitch), row, 0, 12);
			Assert.Equal(new byte[] { 30, 20, 10, 255 }, row.Skip(8));
			Assert.Null(tm.Bitmap);
		}

		[Fact]
		public void CreatePointArray_PairsValuesAndDropsAnOddLastOne()
		{
			Assert.Equal(new[] { new PointF(1, 2), new PointF(3, 4) }, MiscFunc.CreatePointArray(1, 2, 3, 4, 5));
		}
	}
}
