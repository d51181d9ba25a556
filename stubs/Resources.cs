// Stand-in for Managed DirectX (namespace Microsoft.DirectX.Direct3D, Direct3DX): surfaces,
// textures, vertex buffers, the box mesh and the sprite. They keep what is written into them and
// draw nothing. On Windows the real assemblies replace this project.
using System;
using System.Drawing;
using Microsoft.DirectX;

namespace Microsoft.DirectX.Direct3D
{
	public class Surface { }

	/// <summary>
	/// A 2D texture: a render target, or an image made from a bitmap, whose pixels it keeps (ARGB, row by row).
	/// </summary>
	public class Texture : IDisposable
	{
		private readonly Surface surface = new Surface();
		private readonly int[] pixels;

		public Texture(Device device, int width, int height, int numLevels, Usage usage, Format format, Pool pool) { }

		public Texture(Device device, Bitmap image, Usage usage, Pool pool)
		{
			pixels = new int[image.Width * image.Height];
			for (int y = 0; y < image.Height; y++)
				for (int x = 0; x < image.Width; x++)
					pixels[y * image.Width + x] = image.GetPixel(x, y).ToArgb();
		}

		public Surface GetSurfaceLevel(int level)
		{
			return surface;
		}

		public void Dispose() { }
	}

	/// <summary>
	/// A volume texture; it keeps what is written into its locked box.
	/// </summary>
	public class VolumeTexture
	{
		private Array box;

		public VolumeTexture(Device device, int width, int height, int depth, int numLevels, Usage usage, Format format, Pool pool) { }

		/// <summary>
		/// Gives the texels of a level as an array of the given type and ranks, the same on each lock.
		/// </summary>
		public Array LockBox(Type typeLock, int level, LockFlags flags, params int[] ranks)
		{
			lock (this)
			{
				if (box == null)
					box = Array.CreateInstance(typeLock, ranks);
				return box;
			}
		}

		public void UnlockBox(int level) { }
	}

	/// <summary>
	/// A vertex buffer; Lock gives its vertices, which it keeps.
	/// </summary>
	public class VertexBuffer
	{
		private readonly Array vertices;

		public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
		{
			vertices = Array.CreateInstance(typeVertexType, numVerts);
		}

		/// <summary>
		/// Raised when the buffer is made anew after a lost device; the stand-in's device is never lost.
		/// </summary>
		public event EventHandler Created;

		public Array Lock(int offsetToLock, LockFlags flags)
		{
			return vertices;
		}

		public void Unlock() { }
	}

	public class CustomVertex
	{
		public struct PositionTextured
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Texture1;

			public float X, Y, Z, Tu, Tv;

			public PositionTextured(float xvalue, float yvalue, float zvalue, float u, float v)
			{
				X = xvalue;
				Y = yvalue;
				Z = zvalue;
				Tu = u;
				Tv = v;
			}
		}
	}

	/// <summary>
	/// A mesh; Box makes the box, which the stand-in does not draw.
	/// </summary>
	public class Mesh : IDisposable
	{
		public static Mesh Box(Device device, float width, float height, float depth)
		{
			return new Mesh();
		}

		public void DrawSubset(int attributeId) { }
		public void Dispose() { }
	}

	public class Sprite : IDisposable
	{
		public Sprite(Device device) { }
		public void Begin(SpriteFlags flags) { }
		public void Draw(Texture srcTexture, Rectangle srcRectangle, Vector3 center, Vector3 position, Color color) { }
		public void End() { }
		public void Dispose() { }
	}
}
