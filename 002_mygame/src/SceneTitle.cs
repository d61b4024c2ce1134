/*
 * Exec reads Program.gi, stores the chosen fire mode in Program.SGame.mode and returns the scene
 * to run next: SGame after initialising it, null on Escape, or itself to stay. Draw uses the
 * texture that Init builds, so Init must come first; Dispose frees that texture.
 */
using System;
using System.Drawing;

using SlimDX;
using SlimDX.Direct3D9;

namespace mygame
{
	/// <summary>
	/// Sceneクラス(タイトル) Up/Downでmodeを選び、GI_BUTTON1で開始、Escapeで終了
	/// </summary>
	class SceneTitle : Scene
	{
		Texture tex;

		public SceneTitle(Device dev)
		{
			// The constructor only registers the scene; the texture waits for Init.
			Scenes.Add(this);
		}

		public override void Init()
		{
			// タイトル画像はGDI+で一度だけ描いてテクスチャにする
			TextureMaker tm = new TextureMaker(Program.dev, 512, 128);
			// The six points form a hexagon with pointed left and right ends filling the 512x128
			// texture.
			tm.Graphics.FillPolygon(Brushes.DarkBlue, MiscFunc.CreatePointArray(0, 64, 64, 0, 448, 0, 512, 64, 448, 128, 64, 128));
			using (Font f = new Font(FontFamily.GenericSansSerif, 48, FontStyle.Bold))
				tm.Graphics.DrawString(Configuration.WindowText, f, Brushes.White, 80, 24);
			tex = tm.MakeTexture();
		}

		public override void Dispose()
		{
			tex.Dispose();
		}

		public override Scene Exec()
		{
			// 0: Zを押し続けてチャージ、離して発射 1: Z連打でチャージ、Xで発射
			if( Program.gi.ButtonPress( GI_BUTTON.GI_UP ) ) Program.SGame.mode = 0;
			if( Program.gi.ButtonPress( GI_BUTTON.GI_DOWN ) ) Program.SGame.mode = 1;

			if( Program.gi.ButtonPress( GI_BUTTON.GI_BUTTON1 ) )
			{
				// Init runs before switching, so each start begins a fresh game.
				Program.SGame.Init();
				return Program.SGame;
			}
			// ゲームから戻ったEscapeでは終了しない
			if( Program.gi.Key( (int)SlimDX.DirectInput.Key.Escape ) > 0 && Program.gi.KeyEdge( (int)SlimDX.DirectInput.Key.Escape ) > 0 )
				return null;
			return this;
		}

		public override void Draw()
		{
			Device dev = Program.dev;
			dev.Clear( ClearFlags.Target, System.Drawing.Color.Black, 0, 0 );
			dev.SetRenderState(RenderState.AlphaBlendEnable, true );
			dev.SetRenderState<Blend>(RenderState.SourceBlend, Blend.SourceAlpha );
			dev.SetRenderState<Blend>(RenderState.DestinationBlend, Blend.InverseSourceAlpha );
			dev.SetRenderState(RenderState.Lighting, false);
			dev.BeginScene();
			Program.spr.Begin(SpriteFlags.AlphaBlend);
			Program.spr.Transform = Matrix.Identity;
			// The centre 256,64 is the middle of the texture, so it lands centred on screen point
			// 320,160.
			Program.spr.Draw( tex, new Rectangle(0,0,512,128), new Vector3(256,64,0), new Vector3(320,160,0), new Color4(1,1,1,1) );
			FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 240, 320, 0,1,0xFFFFFFFF, "PUSH Z KEY" );
			// The text follows the current mode, so a change made in Exec shows in the same frame.
			FontManager.DrawString( FontManager.FONT_TYPE.FONT_DEFAULT, 120, 360, 0,1,0xFFFFFFFF, "MODE {0} : {1}",
				Program.SGame.mode, Program.SGame.mode == 0 ? "HOLD Z, RELEASE TO FIRE" : "TAP Z, X TO FIRE" );
			Program.spr.End();
			dev.EndScene();
		}
	}
}
