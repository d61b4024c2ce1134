/*
 * Entry point and frame driver. Main sets up logging, configuration and the form, creates the
 * device, shared globals and both scenes, runs the form and then releases everything. Tick runs
 * MainLoop once, paces frames to 60 per second and measures FPS and load; MainLoop polls input,
 * runs and draws the current scene, handles scene switches and presents. The device, sprite, main
 * texture, input and random generator are shared through static fields that the other classes
 * read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;

using SlimDX;
using SlimDX.Direct3D9;


// このゲームはリアリティを無視して作られています。
// 物理系の数値をデタラメに設定しています。



namespace mygame
{
	static class Program
	{
		// const
		private const int Hz = 60; // 垂直帰線回数
		
		// 共有もの
		public static MainForm mf;
		private static long Pre_Tick = 0;
		public static bool IsExiting = false;
		public static float FPS = 0;
		public static float FPS_load = 0;
		private static int FPS_count = 0;
		private static long Pre_Tick_FPS = 0;
		private static long FPS_exec_tick = 0;
		
		// グローバル変数
		public static GInput gi;
		public static Direct3D d3d;
		public static Device dev;
		public static Sprite spr;
		public static Texture maintex;
		
		// シーンが持ってるもの
		private static Scene CurScene;
		
		// エントリ
		[STAThread]
		static void Main()
		{
			Misc.LogSetting();
			Configuration.SetConfiguration();
			Misc.Log("解像度 {0}x{1} {2}で初期化します。", Configuration.ScreenWidth, Configuration.ScreenHeight,
				(Configuration.Fullscreen ? "(フルスクリーン)" : "(ウインドウモード)"));

			mf = new MainForm();
			mf.Show();

			if (InitializeGameDevice())
				mf.Run();
			// Release runs after the form's Run returns.
			ReleaseGameDevice();
		}
		
		/// <summary>
		/// ticks lockをして色々描画して入力
		/// </summary>
		public static void Tick()
		{
			// The next frame is due one 60th of a second after the previous wait ended; with a 10
			// MHz Stopwatch that is 166,666 ticks, and milli is 10,000.
			long next_tick = Pre_Tick + System.Diagnostics.Stopwatch.Frequency / Program.Hz;
			long milli = System.Diagnostics.Stopwatch.Frequency / 1000;

			long w = System.Diagnostics.Stopwatch.GetTimestamp();
			MainLoop();
			// Only MainLoop time is summed here, which feeds FPS_load.
			FPS_exec_tick += System.Diagnostics.Stopwatch.GetTimestamp() - w;

			// Sleeps 1 ms while more than 2 ms remain, then spins, since Sleep(1) can overshoot; a
			// late frame does not wait and is not caught up later.
			while ((Pre_Tick = System.Diagnostics.Stopwatch.GetTimestamp()) < next_tick)
			{
				if (next_tick - Pre_Tick > milli * 2)
					System.Threading.Thread.Sleep(1);
			}

			Pre_Tick = System.Diagnostics.Stopwatch.GetTimestamp();
			FPS_count++;

			// About once a second, FPS is frames over elapsed seconds and FPS_load is the percent
			// of that time spent in MainLoop; 60 frames with 0.25 s of MainLoop in 1 s give 60 and
			// 25.
			if (Pre_Tick > Pre_Tick_FPS + System.Diagnostics.Stopwatch.Frequency)
			{
				Program.FPS = FPS_count / ((float)(Pre_Tick - Pre_Tick_FPS) / System.Diagnostics.Stopwatch.Frequency);
				FPS_load = 100f * FPS_exec_tick / (Pre_Tick - Pre_Tick_FPS);
				FPS_count = 0;
				FPS_exec_tick = 0;
				Pre_Tick_FPS = Pre_Tick;
			}
		}

		// direct3dの初期化
		private static bool InitializeGameDevice()
		{
			// 入力デバイスの初期化
			Misc.Log("入力デバイスを初期化します。");
			gi = new GInput(mf, Configuration.Fullscreen);
			gi.SetDevice(GI_DEVICE.GI_KEYBOARD);

			// d3dの初期化
			d3d = new Direct3D();

			PresentParameters present_params = new PresentParameters(); // 初期化パラメータ
			present_params.SwapEffect = SwapEffect.Discard;
			present_params.BackBufferWidth = Configuration.ScreenWidth;
			present_params.BackBufferHeight = Configuration.ScreenHeight;
			present_params.BackBufferFormat = Format.A8R8G8B8;
			present_params.Windowed = !Configuration.Fullscreen;

			// devの初期化
			Misc.Log("Direct3DDeviceを作成します。");
			dev = new Device(d3d, 0, DeviceType.Hardware, mf.Handle,
				CreateFlags.HardwareVertexProcessing, present_params);

			// d3d初期化
			// 射影行列
			dev.SetTransform(TransformState.World, Matrix.Identity);
			// The camera sits at z -1000 looking toward +z, with an orthographic projection from
			// 0..width and height..0, so x and y are screen pixels with y pointing down, and world
			// z from about -999.9 to 1000 is visible.
			dev.SetTransform(TransformState.View, Matrix.LookAtLH(new Vector3(0, 0, -1000), new Vector3(0, 0, 0), new Vector3(0, 1, 0)));
			dev.SetTransform(TransformState.Projection, Matrix.OrthoOffCenterLH(0, Configuration.ScreenWidth, Configuration.ScreenHeight, 0, 0.1f, 2000f));

			Misc.Log("テクスチャを生成します。");
			CreateTexture();

			Misc.Log("グラフィック関連クラスを初期化します。");
			Resource.Initialize();
			FontManager.Initialize(dev);
			Program.spr = new Sprite(dev);
			Misc.Log("サウンド関連クラスを初期化します。");
			SoundManager.Initialize(mf);

			// The title scene is current first; SGame is kept in a static field because MyShip
			// reads its mode and minx.
			STitle = new SceneTitle(dev);
			STitle.Init();
			SGame = new SceneGame(dev);
			SGame.Init();

			CurScene = STitle;
			return true;
		}

		// directXの終了
		private static void ReleaseGameDevice()
		{
			Misc.Log("終了します。");
			// The sprite, fonts and scenes go before the device they were created on, and the
			// device goes before Direct3D.
			spr.Dispose();
			FontManager.Dispose();
			Scene.Dispose_all();
			dev.Dispose();
			d3d.Dispose();
			mf.Dispose();
			SoundManager.Dispose_all();
			gi.Dispose();
		}
		private static void CreateTexture()
		{
			maintex = Resource.LoadTexture("gra.png");
		}

		//シーンリスト
		public static List<Scene> Scenes = new List<Scene>();
		public static Scene STitle;
		public static SceneGame SGame;

		/// <summary>
		/// デバイスを使ったロジックはここにかく 2007-04-01
		/// </summary>
		public static void MainLoop()
		{
			// ここから描画シーン
			gi.GetState();

			if (CurScene != null)
			{
				// The current scene still draws this frame even when Exec returns another scene;
				// Exit and Enter run before the next frame.
				Scene next = CurScene.Exec();
				CurScene.Draw();

				// シーンが変わってたらここで処理
				if (next != CurScene)
				{
					// 入れ替えた瞬間だけカレントのシーンが１個増える
					CurScene.Exit();
					if (next != null)
					{
						next.Enter();
					}
					else
					{
						// 次シーンがNULLはプログラム終了
						IsExiting = true;
					}
					// A null next scene sets IsExiting and leaves no current scene, but Present
					// still runs each frame.
					CurScene = next;
				}

			}
			dev.Present();
		}
		
		///	<summary>乱数 </summary>
		public static Random rand = new System.Random();
	}
}
