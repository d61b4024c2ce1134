// Stand-in for SlimDX.Direct3D9: only the members the games call. Direct3D is a renderer that
// does not run here, so the device and the sprite take what they are given and draw nothing.
// Textures are real where the games read a result: image sizes, and locked memory.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace SlimDX.Direct3D9
{
	public enum SwapEffect { Discard }
	public enum Format { A8R8G8B8, A8B8G8R8, Index32 }
	public enum DeviceType { Hardware }
	public enum CreateFlags { HardwareVertexProcessing }
	public enum TransformState { World, View, Projection }
	public enum RenderState { AlphaBlendEnable, AlphaTestEnable, AlphaRef, AlphaFunc, ZEnable, DestinationBlend, SourceBlend, CullMode, Lighting }
	public enum Compare { GreaterEqual }
	public enum Blend { SourceAlpha, InverseSourceAlpha }
	public enum TextureStage { ColorOperation, ColorArg1, ColorArg2, AlphaOperation, AlphaArg1, AlphaArg2 }
	public enum TextureOperation { Modulate, SelectArg2 }
	public enum TextureArgument { Texture, Diffuse }
	public enum SamplerState { MagFilter, MinFilter, MipFilter }
	public enum TextureFilter { None, Point, Linear }
	public enum Cull { None = 1 }
	public enum ClearFlags { Target }
	[Flags]
	public enum VertexFormat { Position = 2, Diffuse = 0x40, Texture1 = 0x100 }
	public enum PrimitiveType { TriangleList }
	public enum SpriteFlags { AlphaBlend }
	public enum Usage { None }
	public enum Pool { Managed }
	public enum Filter { Box, Linear }
	public enum LockFlags { None }

	public class Direct3D : IDisposable
	{
		public void Dispose() { }
	}

	public class PresentParameters
	{
		public SwapEffect SwapEffect;
		public int BackBufferWidth, BackBufferHeight;
		public Format BackBufferFormat;
		public bool Windowed;
	}

	public class Device : IDisposable
	{
		public Device(Direct3D direct3D, int adapter, DeviceType type, IntPtr window, CreateFlags flags, PresentParameters parameters) { }

		public VertexFormat VertexFormat { get; set; }

		public void SetTransform(TransformState state, Matrix value) { }
		public void SetRenderState(RenderState state, bool value) { }
		public void SetRenderState(RenderState state, int value) { }
		public void SetRenderState<T>(RenderState state, T value) where T : struct { }
		public void SetTextureStageState(int stage, TextureStage state, TextureOperation value) { }
		public void SetTextureStageState(int stage, TextureStage state, TextureArgument value) { }
		public void SetSamplerState(int sampler, SamplerState state, int value) { }
		public void SetSamplerState(int sampler, SamplerState state, TextureFilter value) { }
		public void SetTexture(int stage, Texture texture) { }

		public void Clear(ClearFlags flags, Color color, float z, int stencil) { }
		public void BeginScene() { }
		public void EndScene() { }
		public void Present() { }

		public void DrawIndexedUserPrimitives<S, T>(PrimitiveType type, int minimumVertexIndex, int vertexCount, int primitiveCount,
			S[] indexData, Format indexDataFormat, T[] vertexData, int vertexStride) where S : struct where T : struct { }

		public void Dispose() { }
	}

	public class Sprite : IDisposable
	{
		public Sprite(Device device) { }

		public Matrix Transform { get; set; }

		public void Begin(SpriteFlags flags) { }
		public void Draw(Texture texture, Rectangle source, Vector3 center, Vector3? position, Color4 color) { }
		public void End() { }
		public void Dispose() { }
	}

	public struct ImageInformation
	{
		public int Width, Height;
	}

	public struct SurfaceDescription
	{
		public int Width, Height;
	}

	/// <summary>A texture owning Width*Height*4 bytes of memory.</summary>
	public class Texture : IDisposable
	{
		readonly int width, height;
		IntPtr memory;

		public Texture(Device device, int width, int height, int levelCount, Usage usage, Format format, Pool pool)
		{
			this.width = width;
			this.height = height;
			// The memory is left uninitialised and holds a single level; levelCount is ignored,
			// while Direct3D creates the requested mip levels.
			memory = Marshal.AllocHGlobal(width * height * 4);
		}

		public static Texture FromMemory(Device device, byte[] memory, int width, int height, int mipLevels, Usage usage, Format format,
			Pool pool, Filter filter, Filter mipFilter, int colorKey)
		{
			ImageInformation info;
			return FromMemory(device, memory, width, height, mipLevels, usage, format, pool, filter, mipFilter, colorKey, out info);
		}

		public static Texture FromMemory(Device device, byte[] memory, int width, int height, int mipLevels, Usage usage, Format format,
			Pool pool, Filter filter, Filter mipFilter, int colorKey, out ImageInformation imageInformation)
		{
			using (var image = new Bitmap(new MemoryStream(memory)))
			{
				imageInformation = new ImageInformation { Width = image.Width, Height = image.Height };
				// Only the image size is read: the pixels are never copied into the texture,
				// unlike Direct3D, which loads the image into it.
				return new Texture(device, image.Width, image.Height, mipLevels, usage, format, pool);
			}
		}

		public static Texture FromFile(Device device, string fileName, int width, int height, int mipLevels, Usage usage, Format format,
			Pool pool, Filter filter, Filter mipFilter, int colorKey)
		{
			ImageInformation info;
			return FromFile(device, fileName, width, height, mipLevels, usage, format, pool, filter, mipFilter, colorKey, out info);
		}

		/// <summary>Throws when the file is missing or is no image.</summary>
		public static Texture FromFile(Device device, string fileName, int width, int height, int mipLevels, Usage usage, Format format,
			Pool pool, Filter filter, Filter mipFilter, int colorKey, out ImageInformation imageInformation)
		{
			return FromMemory(device, File.ReadAllBytes(fileName), width, height, mipLevels, usage, format, pool, filter, mipFilter, colorKey, out imageInformation);
		}

		public SurfaceDescription GetLevelDescription(int level)
		{
			// Every level reports the full size here, while in Direct3D each further mip level is
			// smaller.
			return new SurfaceDescription { Width = width, Height = height };
		}

		public DataRectangle LockRectangle(int level, LockFlags flags)
		{
			// The pitch here is exactly width*4; Direct3D may return a pitch larger than the row
			// width.
			return new DataRectangle(width * 4, new DataStream(memory));
		}

		public void UnlockRectangle(int level) { }

		public void Dispose()
		{
			if (memory != IntPtr.Zero)
				Marshal.FreeHGlobal(memory);
			memory = IntPtr.Zero;
		}
	}
}
