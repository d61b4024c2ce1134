// Stand-in for SlimDX's maths types: only the members the games call. The maths is real,
// since the games move and place their sprites by it.
using System;

namespace SlimDX
{
	public struct Vector2
	{
		public float X, Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public Vector3(Vector2 v, float z) : this(v.X, v.Y, z) { }

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		internal static Vector3 Normalize(Vector3 v)
		{
			float l = (float)Math.Sqrt(Dot(v, v));
			return new Vector3(v.X / l, v.Y / l, v.Z / l);
		}

		internal static float Dot(Vector3 a, Vector3 b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		internal static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}
	}

	/// <summary>Row-vector 4x4 matrix, as Direct3D uses: translation in M41-M43.</summary>
	public struct Matrix
	{
		public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

		public static Matrix Identity
		{
			get { return Scaling(1, 1, 1); }
		}

		public static Matrix Scaling(float x, float y, float z)
		{
			return new Matrix { M11 = x, M22 = y, M33 = z, M44 = 1 };
		}

		public static Matrix RotationZ(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			return new Matrix { M11 = c, M12 = s, M21 = -s, M22 = c, M33 = 1, M44 = 1 };
		}

		public static Matrix operator *(Matrix a, Matrix b)
		{
			float[] x = a.ToArray(), y = b.ToArray(), r = new float[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
			return FromArray(r);
		}

		/// <summary>Left-handed view matrix looking from eye at target.</summary>
		public static Matrix LookAtLH(Vector3 eye, Vector3 target, Vector3 up)
		{
			Vector3 z = Vector3.Normalize(new Vector3(target.X - eye.X, target.Y - eye.Y, target.Z - eye.Z));
			Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
			Vector3 y = Vector3.Cross(z, x);
			return FromArray(new float[] {
				x.X, y.X, z.X, 0,
				x.Y, y.Y, z.Y, 0,
				x.Z, y.Z, z.Z, 0,
				-Vector3.Dot(x, eye), -Vector3.Dot(y, eye), -Vector3.Dot(z, eye), 1 });
		}

		/// <summary>Left-handed orthographic projection of the box left..right, bottom..top, near..far.</summary>
		public static Matrix OrthoOffCenterLH(float left, float right, float bottom, float top, float znear, float zfar)
		{
			return new Matrix {
				M11 = 2 / (right - left), M22 = 2 / (top - bottom), M33 = 1 / (zfar - znear),
				M41 = (left + right) / (left - right), M42 = (top + bottom) / (bottom - top),
				M43 = znear / (znear - zfar), M44 = 1 };
		}

		float[] ToArray()
		{
			return new float[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
		}

		static Matrix FromArray(float[] m)
		{
			return new Matrix {
				M11 = m[0], M12 = m[1], M13 = m[2], M14 = m[3], M21 = m[4], M22 = m[5], M23 = m[6], M24 = m[7],
				M31 = m[8], M32 = m[9], M33 = m[10], M34 = m[11], M41 = m[12], M42 = m[13], M43 = m[14], M44 = m[15] };
		}
	}

	/// <summary>A colour of four floats, alpha first.</summary>
	public struct Color4
	{
		public float Alpha, Red, Green, Blue;

		public Color4(float alpha, float red, float green, float blue)
		{
			Alpha = alpha;
			Red = red;
			Green = green;
			Blue = blue;
		}
	}

	/// <summary>The outcome of a device call.</summary>
	public struct Result
	{
		public bool IsFailure { get; private set; }
	}

	/// <summary>Memory handed out by a lock.</summary>
	public class DataStream
	{
		public IntPtr DataPointer { get; private set; }

		internal DataStream(IntPtr pointer)
		{
			DataPointer = pointer;
		}
	}

	/// <summary>A locked rectangle: its memory and the bytes from one row to the next.</summary>
	public class DataRectangle
	{
		public DataStream Data { get; private set; }
		public int Pitch { get; private set; }

		internal DataRectangle(int pitch, DataStream data)
		{
			Pitch = pitch;
			Data = data;
		}
	}
}
