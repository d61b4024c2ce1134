/*
 * Accumulates vertices and indices in plain arrays, through the Push methods or direct writes to
 * the public fields, then submits them as one indexed triangle list in Draw, which also resets
 * both lengths. Pushes do no bounds check, so going past the capacity given to the constructor
 * throws IndexOutOfRangeException.
 */
using System;

using SlimDX;
using SlimDX.Direct3D9;




namespace mygame
{
	class PrimitiveManager : IDisposable
	{
		private Device dev_;
		// 基本情報
		private int MaxVertexLen_;
		private int MaxIndexLen_;
		private int Threshold_;  // 欠けたら描く
		public int VertexLen, IndexLen; // 現在の格納数

		// 格納領域
		public Vertex[] Vertexes;
		public int[] Indexes;

		// 格納する
		public PrimitiveManager(Device Dev, int MaxVertexLen, int MaxIndexLen, int Threshold)
		{
			MaxVertexLen_ = MaxVertexLen;
			MaxIndexLen_ = MaxIndexLen;
			dev_ = Dev;
			// Threshold is a percentage, capped at 100.
			Threshold_ = (Threshold>100)?100:Threshold;

			Vertexes = new Vertex[MaxVertexLen];
			Indexes = new int[MaxIndexLen];
			VertexLen = IndexLen = 0;
			Cached = Drawn = 0;
		}

		public int Cached;
		public int Drawn;

		/// <summary>
		/// True once either array reaches Threshold percent of its capacity; with 1000 and 90 it
		/// stays false until 900 entries.
		/// </summary>
		public bool ToBeDrawn()
		{
			Drawn++;
			if (VertexLen < MaxVertexLen_ * Threshold_ / 100 &&
				IndexLen  < MaxIndexLen_  * Threshold_ / 100)
			{
				Cached++;
				return false;
			}
			return true;
		}

		public void Clear()
		{
			VertexLen = IndexLen = 0;
		}
		public void Draw()
		{
			if (VertexLen > 0 && IndexLen > 0)
			dev_.DrawIndexedUserPrimitives<int, Vertex>(PrimitiveType.TriangleList, 0,
				VertexLen, IndexLen / 3, Indexes, Format.Index32, Vertexes, 24);

			VertexLen = IndexLen = 0;
		}
		public void PushVertex(Vertex v)
		{
			Vertexes[VertexLen++] = v;
		}
		public void PushVertexes(Vertex[] vs, int len)
		{
			for (int i = 0; i < len; i++)
			{
				Vertexes[VertexLen++] = vs[i];
			}
		}
		public void PushIndex(int i)
		{
			Indexes[IndexLen++] = i;
		}
		public void PushIndex(int[] ia, int len)
		{
			for (int i = 0; i < len; i++)
			{
				Indexes[IndexLen++] = ia[i];
			}
		}
		public void Dispose()
		{
			Vertexes = null;
			Indexes = null;
		}
	}
}
