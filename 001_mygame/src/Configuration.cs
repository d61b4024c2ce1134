/*
 * Holds the game's global window and display settings as static fields. SetConfiguration fills
 * them before use. A helper reads one key from the Game section of an ini file through the Win32
 * GetPrivateProfileString call.
 */
using System;
using System.Text;
using SlimDX;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace mygame
{
	static class Configuration
	{
		[DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
		private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

		/// <summary>
		/// Reads key into a 255-character buffer, falling back to defvalue, and trims whitespace;
		/// inifile must already be set by SetConfiguration.
		/// </summary>
		private static string IniReadValue(string key, string defvalue)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(255);
			GetPrivateProfileString(Section, key, defvalue, sb, 255, inifile);
			return sb.ToString().Trim();
		}

		private const string Section = "Game";
		static string inifile = "";
		public static int WindowWidth, WindowHeight, ScreenWidth, ScreenHeight;
		public static bool Fullscreen = false;
		public static bool WaitVsync;
		public static string WindowText;

		public static void SetConfiguration()
		{
			string strPath = Application.ExecutablePath;

			// The ini path uses the working directory, not the executable's folder, plus the
			// executable's base name with ".ini".
			inifile = System.IO.Directory.GetCurrentDirectory() + "\\" + System.IO.Path.GetFileNameWithoutExtension(strPath) + ".ini";
			// Fixed defaults: a 640×480 window and screen, windowed, no vsync.
			WindowWidth = 640;
			WindowHeight = 480;
			ScreenHeight = 480;
			ScreenWidth = 640;
			Fullscreen = false;
			WaitVsync = false;
			WindowText = "GUNYUU";
		}
	}
}
