/*
 * Writes timestamped lines to debug.txt in Shift_JIS. LogSetting truncates the file at start-up,
 * and Log appends, opening and closing the file on each call.
 */
using System;
using System.Text;
using System.IO;

namespace mygame
{
	static class Misc
	{
		const string DebugFileName = "debug.txt";

		/// <summary>
		/// ログファイルにメッセージを出力
		/// </summary>
		public static void Log(string msg, params object[] args)
		{
			StreamWriter sw = new StreamWriter(DebugFileName, true, Encoding.GetEncoding("Shift_JIS"));
			// msg is itself a format string, so literal braces in it must be doubled.
			string message = string.Format("[{0}] {1}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), string.Format(msg, args));
			sw.WriteLine(message);
			sw.Close();
		}

		/// <summary>
		/// ログファイル初期化＆起動メッセージ出力
		/// </summary>
		public static void LogSetting()
		{
			StreamWriter sw = new StreamWriter(DebugFileName, false, Encoding.GetEncoding("Shift_JIS"));
			sw.WriteLine("[{0}] プログラムを開始します。", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
			sw.Close();
		}
	}
}
