// Stand-in for Managed DirectX (namespace Microsoft.DirectX): the math and the exception that
// Volumes calls. On Windows the real assemblies replace this project.
using System;

namespace Microsoft.DirectX
{
	/// <summary>
	/// An error of the device; ErrorString holds its text.
	/// </summary>
	public class DirectXException : Exception
	{
		public DirectXException(string message) : base(message) { }

		public string ErrorString { get { return Message; } }
	}

	/// <summary>
	/// A point or direction in space.
	/// </summary>
	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	/// <summary>
	/// A 4 × 4 matrix for row vectors (v * M), as Direct3D uses it.
	/// </summary>
	public struct Matrix
	{
		public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

		#region Transforms
		public static Matrix RotationX(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			return FromRows(1, 0, 0, 0, 0, c, s, 0, 0, -s, c, 0, 0, 0, 0, 1);
		}

		public static Matrix RotationY(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			return FromRows(c, 0, -s, 0, 0, 1, 0, 0, s, 0, c, 0, 0, 0, 0, 1);
		}

		/// <summary>
		/// Left-handed perspective projection of a view volume w wide and h high at the near plane.
		/// </summary>
		public static Matrix PerspectiveLH(float w, float h, float zn, float zf)
		{
			return FromRows(2 * zn / w, 0, 0, 0, 0, 2 * zn / h, 0, 0, 0, 0, zf / (zf - zn), 1, 0, 0, zn * zf / (zn - zf), 0);
		}

		/// <summary>
		/// Left-handed perspective projection with the vertical field of view fovY (radians).
		/// </summary>
		public static Matrix PerspectiveFovLH(float fovY, float aspect, float zn, float zf)
		{
			float yScale = (float)(1 / Math.Tan(fovY / 2));
			return PerspectiveLH(2 * zn * aspect / yScale, 2 * zn / yScale, zn, zf);
		}

		public static Matrix OrthoLH(float w, float h, float zn, float zf)
		{
			return FromRows(2 / w, 0, 0, 0, 0, 2 / h, 0, 0, 0, 0, 1 / (zf - zn), 0, 0, 0, zn / (zn - zf), 1);
		}

		/// <summary>
		/// Left-handed view from eye towards at, with up pointing upwards.
		/// </summary>
		public static Matrix LookAtLH(Vector3 eye, Vector3 at, Vector3 up)
		{
			Vector3 z = Normalize(new Vector3(at.X - eye.X, at.Y - eye.Y, at.Z - eye.Z));
			Vector3 x = Normalize(Cross(up, z));
			Vector3 y = Cross(z, x);
			return FromRows(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0, -Dot(x, eye), -Dot(y, eye), -Dot(z, eye), 1);
		}

		public static Matrix operator *(Matrix left, Matrix right)
		{
			float[] a = left.ToArray(), b = right.ToArray(), m = new float[16];
			for (int row = 0; row < 4; row++)
				for (int col = 0; col < 4; col++)
					for (int k = 0; k < 4; k++)
						m[row * 4 + col] += a[row * 4 + k] * b[k * 4 + col];
			return FromRows(m);
		}
		#endregion

		#region Helpers
		private static Matrix FromRows(params float[] m)
		{
			return new Matrix
			{
				M11 = m[0], M12 = m[1], M13 = m[2], M14 = m[3],
				M21 = m[4], M22 = m[5], M23 = m[6], M24 = m[7],
				M31 = m[8], M32 = m[9], M33 = m[10], M34 = m[11],
				M41 = m[12], M42 = m[13], M43 = m[14], M44 = m[15]
			};
		}

		private float[] ToArray()
		{
			return new float[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
		}

		private static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		private static float Dot(Vector3 a, Vector3 b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		private static Vector3 Normalize(Vector3 v)
		{
			float length = (float)Math.Sqrt(Dot(v, v));
			return new Vector3(v.X / length, v.Y / length, v.Z / length);
		}
		#endregion
	}
}
