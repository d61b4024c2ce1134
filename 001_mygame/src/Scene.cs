/*
 * Base class for game screens. Subclasses add themselves to the shared Scenes list so Dispose_all
 * can release them. Exec returns the scene to run on the next frame, or the scene itself to stay.
 */
using System;
using System.Collections.Generic;

namespace mygame
{
	abstract class Scene : IDisposable
	{
		public static List<Scene> Scenes = new List<Scene>();

		public static void Dispose_all()
		{
			foreach (Scene s in Scenes)
			{
				s.Dispose();
			}
		}

		public virtual void Enter() { }
		public virtual void Exit() { }

		public Counter count = new Counter();

		protected Scene()
		{ }

		public virtual Scene Exec()
		{
			return this;
		}

		public virtual void Draw()
		{
		}

		public virtual void Init()
		{

		}

		public virtual void Dispose()
		{
		}
	}
}
