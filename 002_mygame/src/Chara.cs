/*
 * Base for game objects: position, velocity and a counter, with virtual Init, Exec, Draw and
 * Dispose that subclasses such as MyShip override.
 */
using System;

using SlimDX;

namespace mygame
{
	class Chara : IDisposable
	{
		public Vector3 pos = new Vector3();
		public Vector3 vel = new Vector3();
		public Counter count = new Counter();

		// 継承するクラスで任意のデバイスのリソースを作って管理させる
		public static void InitClass() { }
		public static void DisposeClass() { }

		public virtual void Init() {}
		public virtual void Dispose() {}

		public virtual int Exec() { return 0; }
		public virtual void Draw() { }
	}
}
