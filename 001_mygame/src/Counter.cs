/*
 * Keeps five independent frame counters, each with a state number and a stop flag, which scenes
 * and characters advance once per frame and read through the indexer.
 */
namespace mygame
{
	/// <summary>
	/// カウンター
	/// </summary>
	class Counter
	{
		const int Length = 5;
		int[] Count;
		public bool[] Stop;
		public int[] State;

		public Counter()
		{
			Count = new int[Length];
			State = new int[Length];
			Stop = new bool[Length];
		}

		/// <summary>
		/// カウントを1進める
		/// </summary>
		public void Inc()
		{
			// A slot whose Stop flag is set keeps its value.
			for (int i = 0; i < Length; i++)
				if (!Stop[i])
					Count[i]++;
		}

		/// <summary>
		/// カウントを0でリセットする
		/// </summary>
		public void Reset()
		{
			// Clears counts and states but leaves the Stop flags as they were.
			for (int i = 0; i < Length; i++)
			{
				Count[i] = 0;
				State[i] = 0;
			}
		}

		/// <summary>
		/// indexerメンバ
		/// </summary>
		public int this[int i]
		{
			get { return Count[i]; }
			set { Count[i] = value; }
		}
	}
}
