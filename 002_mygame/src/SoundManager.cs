/*
 * Initialize starts StoolLib on the form's window handle before loading anything; the sound paths
 * come from the application base directory, not the working directory.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace mygame
{
	/// <summary>
	/// 効果音。StoolLibをウインドウに開き、チャンネル1～5にsound/se1.wav～se5.wavを読み込む
	/// </summary>
	static class SoundManager
	{
		private const int Channels = 5;

		public static void Initialize(Form form)
		{
			StoolLib.STInit(form.Handle);
			for (int ch = 1; ch <= Channels; ch++)
				StoolLib.STLoad(ch, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sound", "se" + ch + ".wav"));
		}

		public static void Dispose_all()
		{
			StoolLib.STEnd();
		}
	}
}
