/*
 * Loads Direct3D textures, first from embedded resources keyed by the path with its extension
 * removed, and otherwise by reading the file at that path. A failed file load is logged and ends
 * the process. Both overloads follow the same steps; the second also returns image information and
 * uses box filtering.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SlimDX.Direct3D9;

namespace mygame
{
	/// <summary>
	/// 画像リソースのロードをローカルフォルダ、リソースファイルで
	/// トグル化するためだけのクラス
	/// </summary>
	static class Resource
	{

		/// <summary>
		/// 各ファイルの初期化を行う。
		/// </summary>
		/// <returns>初期化の成否の可否</returns>
		public static Boolean Initialize()
		{
			// Nothing to prepare; always reports success.
			return true;
		}

		/// <summary>
		/// パスからTextureを作成する。
		/// </summary>
		/// <param name="path">Texture画像のパス</param>
		/// <returns>相対パスに対応するTexture</returns>
		public static Texture LoadTexture(string path)
		{
			Texture tmp = null;

			string resourceName = path;
			// Everything from the first dot is cut, so "img/ship.png" looks up "img/ship"; a dot
			// at index 0, as in "./a.png", leaves the name whole.
			if (resourceName.IndexOf('.') > 0)
			    resourceName = resourceName.Remove(resourceName.IndexOf('.'));

			try
			{
				// A missing resource gives null and moves on to the file; an object that is not a
				// byte array throws, is logged, and the file is then tried.
				byte[] buf = (byte[])Resource1.ResourceManager.GetObject(resourceName);
				if (buf != null)
					tmp = Texture.FromMemory(Program.dev, buf, 0, 0, 0, Usage.None, Format.A8B8G8R8, Pool.Managed, Filter.Linear, Filter.Linear, 0);
			}
			catch(Exception e)
			{
				Misc.Log("テクスチャのリソースからの読み込みに失敗({0},{1})\n", resourceName, e.Message);
			}
			if (tmp != null)
				return tmp;
			try
			{
				tmp = Texture.FromFile(Program.dev, path, 0, 0, 0, Usage.None, Format.A8B8G8R8, Pool.Managed, Filter.Linear, Filter.Linear, 0);
			}
			catch (Exception e)
			{
				Misc.Log("テクスチャの読み込みに失敗({0},{1})\n", path, e.Message);
				// Environment.Exit does not return, so this branch never hands back a null
				// texture.
				Environment.Exit(0);
			}
			return tmp;
		}

		/// <summary>
		/// ImageInformation付きバージョン
		/// </summary>
		/// <param name="path">Texture画像のパス</param>
		/// <param name="ii">Texture画像の情報</param>
		/// <returns>相対パスに対応するTexture</returns>
		public static Texture LoadTexture(string path, out ImageInformation ii)
		{
			Texture tmp = null;

			string resourceName = path;
			ii = new ImageInformation();
			if (resourceName.IndexOf('.') > 0)
				resourceName = resourceName.Remove(resourceName.IndexOf('.'));

			try
			{
				byte[] buf = (byte[])Resource1.ResourceManager.GetObject(resourceName);
				if (buf != null)
					tmp = Texture.FromMemory(Program.dev, buf, 0, 0, 0, Usage.None, Format.A8B8G8R8, Pool.Managed, Filter.Box, Filter.Box, 0, out ii);
			}
			catch(Exception e)
			{
				Misc.Log("テクスチャのリソースからの読み込みに失敗({0},{1})\n", resourceName, e.Message);
			}
			if (tmp != null)
				return tmp;
			try
			{
				tmp = Texture.FromFile(Program.dev, path, 0, 0, 0, Usage.None, Format.A8B8G8R8, Pool.Managed, Filter.Box, Filter.Box, 0, out ii);
			}
			catch (Exception e)
			{
				Misc.Log("テクスチャの読み込みに失敗({0},{1})\n", path, e.Message);
				Environment.Exit(0);
			}
			// Application.Exit only asks the message loop to close, so null is still returned to
			// this caller.
			if (tmp == null)
				Application.Exit();
			return tmp;
		}

	}
}
