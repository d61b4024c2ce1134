// Stand-in for the StoolLib sound library, a sound device that can't be had here. It keeps each
// channel's state (sound loaded, playing, looping, frequency) and plays nothing.
using System;
using System.IO;

public static class StoolLib
{
	public class Channel
	{
		public bool Loaded, Playing, Looping;
		public int Frequency;
	}

	public static Channel[] Channels = new Channel[0];

	/// <summary>Opens the sound device for a window, with every channel empty.</summary>
	public static void STInit(IntPtr window)
	{
		Channels = new Channel[16];
		for (int i = 0; i < Channels.Length; i++)
			Channels[i] = new Channel();
	}

	/// <summary>Loads a WAV file into a channel at the file's own sample rate.</summary>
	public static void STLoad(int ch, string file)
	{
		byte[] wav = File.ReadAllBytes(file);
		Channels[ch] = new Channel { Loaded = true, Frequency = BitConverter.ToInt32(wav, 24) };
	}

	public static void STPlay(int ch)
	{
		Channels[ch].Playing = Channels[ch].Loaded;
		Channels[ch].Looping = false;
	}

	public static void STLoop(int ch)
	{
		Channels[ch].Playing = Channels[ch].Looping = Channels[ch].Loaded;
	}

	public static void STStop(int ch, int fade = 0)
	{
		Channels[ch].Playing = Channels[ch].Looping = false;
	}

	public static void STSetPitch(int ch, int hz)
	{
		Channels[ch].Frequency = hz;
	}

	/// <summary>Releases every channel and closes the device.</summary>
	public static void STEnd()
	{
		Channels = new Channel[0];
	}
}
