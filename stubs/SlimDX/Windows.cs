// Stand-in for SlimDX.Windows: the message pump that drives a game's frames.
using System.Windows.Forms;

namespace SlimDX.Windows
{
	public delegate void MainLoop();

	public static class MessagePump
	{
		/// <summary>Shows the form, then calls the loop between Application.DoEvents until the form is closed.</summary>
		public static void Run(Form form, MainLoop mainLoop)
		{
			bool closed = false;
			form.FormClosed += (sender, e) => closed = true;
			form.Show();
			while (!closed)
			{
				Application.DoEvents();
				if (!closed)
					mainLoop();
			}
		}
	}
}
