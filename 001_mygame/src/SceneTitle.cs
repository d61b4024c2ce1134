using System;
using SlimDX;
using SlimDX.Direct3D9;
using System.Drawing;

namespace mygame
{
	/// <summary>
	/// Title: GI_BUTTON1 starts a fresh game, a fresh Escape press ends the program.
	/// </summary>
	class SceneTitle : mygame.Scene
	{
		Texture tex;

		public SceneTitle(Device dev)
		{
			Scenes.Add(this);
		}

		public override void Init()
		{
			// The title picture is drawn once with GDI+ and kept as a texture.
			TextureMaker tm = new TextureMaker(Program.dev, 512, 128);
			tm.Graphics.FillPolygon(Brushes.DarkGreen, MiscFunc.CreatePointArray(0, 64, 64, 0, 448, 0, 512, 64, 448, 128, 64, 128));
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
			if (Program.gi.ButtonPress(GI_BUTTON.GI_BUTTON1))
			{
				Program.SGame.Init();
				return Program.SGame;
			}
			// Only a fresh press: the Escape that just left a game does not also quit.
			if (Program.gi.Key((int)SlimDX.DirectInput.Key.Escape) > 0 && Program.gi.KeyEdge((int)SlimDX.DirectInput.Key.Escape) > 0)
				return null;
			return this;
		}

		public override void Draw()
		{
			Device dev = Program.dev;
			dev.Clear(ClearFlags.Target, Color.Black, 0f, 0);
			dev.SetRenderState(RenderState.AlphaBlendEnable, true);
			dev.SetRenderState(RenderState.SourceBlend, Blend.SourceAlpha);
			dev.SetRenderState(RenderState.DestinationBlend, Blend.InverseSourceAlpha);
			dev.SetRenderState(RenderState.Lighting, false);
			dev.BeginScene();
			Program.spr.Begin(SpriteFlags.AlphaBlend);
			Program.spr.Transform = Matrix.Identity;
			Program.spr.Draw(tex, new Rectangle(0, 0, 512, 128), new Vector3(256, 64, 0), new Vector3(320, 160, 0), new Color4(1, 1, 1, 1));
			FontManager.DrawString(FontManager.FONT_TYPE.FONT_DEFAULT, 240, 320, 0, 1, 0xffffffff, "PUSH Z KEY");
			Program.spr.End();
			dev.EndScene();
		}
	}
}
