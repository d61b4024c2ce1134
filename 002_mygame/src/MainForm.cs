/*
 * Calls Program.Tick through SlimDX's MessagePump whenever the message queue is idle, and closes
 * the window on the first Tick after Program.IsExiting is set.
 */
using System.Drawing;
using System.Windows.Forms;

using SlimDX.Windows;

namespace mygame
{
	/// <summary>
	/// ゲームのウインドウ。Runは閉じられるかProgram.IsExitingが立つまでフレームを回す
	/// </summary>
	class MainForm : Form
	{
		public MainForm()
		{
			Text = Configuration.WindowText;
			ClientSize = new Size(Configuration.WindowWidth, Configuration.WindowHeight);
		}

		public void Run()
		{
			MessagePump.Run(this, () =>
			{
				Program.Tick();
				if (Program.IsExiting)
					Close();
			});
		}
	}
}
