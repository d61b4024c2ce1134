/*
 * Draws one region of Program.maintex with the shared Program.spr sprite, placed by a transform
 * built from an optional scale, a rotation in degrees and a translation to center. Callers wrap
 * calls in Program.spr.Begin and End, as MyShip.Draw does.
 */
using System;
using System.Drawing;

using SlimDX;
using SlimDX.Direct3D9;

using mygame;

namespace mygame
{
	static class GMisc
	{
		/// <summary>
		/// 中心から描画
		/// </summary>
		/// <param name="sprrect">スプライトの描画させる範囲</param>
		/// <param name="center">画面上の、スプライトが減ってる中心位置</param>
		/// <param name="sprcenter">sprectに対して、画面上で中心と認識すべき位置</param>
		/// <param name="angle">描画時に回転させる角度</param>
		/// <param name="scale">拡大</param>
		public static void DrawSpr(Rectangle sprrect, Vector3 center, Vector2 sprcenter, float angle,
			Vector2? scale, Color4? Col = null)
		{
			Matrix trans;
			Vector3 csprcenter = new Vector3(sprcenter, 0);

			// A missing colour defaults to all ones, which is opaque white and leaves the sprite
			// untinted.
			if (Col.HasValue == false)
			{
				Col = new Color4(1, 1, 1, 1);
			}

			// 位置指定用変換行列
			if (scale.HasValue)
			{
				trans = Matrix.Scaling(scale.Value.X, scale.Value.Y, 1);
				sprcenter.X *= scale.Value.X;
				sprcenter.Y *= scale.Value.Y;
			}
			else
			{
				trans = Matrix.Identity;
			}
			if (angle != 0f)
			{
				trans *= Matrix.RotationZ((float)(angle * Math.PI / 180));
			}
			trans.M41 = center.X;
			trans.M42 = center.Y;
			trans.M43 = center.Z;

			// 描画
			Program.spr.Transform = trans;
			Program.spr.Draw(Program.maintex, sprrect, csprcenter, new Vector3(0,0,0), Col.Value);
		}
	}
}
