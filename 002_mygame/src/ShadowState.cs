/*
 * One trail history entry: the ship's shot state and position.
 */
using SlimDX;


namespace mygame
{
	class ShadowState
	{
		public int state;
		public Vector2 pos = new Vector2();
	}
}
