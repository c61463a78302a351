// Stand-in for the Unity engine: the value types the game's scripts use.
namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero
		{
			get { return new Vector2(0, 0); }
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0);
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y) : this(x, y, 0)
		{
		}

		public static Vector3 operator *(Vector3 v, float d)
		{
			return new Vector3(v.x * d, v.y * d, v.z * d);
		}

		public static Vector3 operator /(Vector3 v, float d)
		{
			return new Vector3(v.x / d, v.y / d, v.z / d);
		}
	}

	public struct Vector4
	{
		public float x, y, z, w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Vector4 zero
		{
			get { return new Vector4(0, 0, 0, 0); }
		}
	}

	public struct Quaternion
	{
		/// <summary>
		/// Holds the Euler angles as a field; Unity's Quaternion stores x, y, z and w and derives
		/// eulerAngles from them.
		/// </summary>
		public Vector3 eulerAngles;

		public static Quaternion identity
		{
			get { return new Quaternion(); }
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public static implicit operator Color(Vector4 v)
		{
			return new Color { r = v.x, g = v.y, b = v.z, a = v.w };
		}
	}
}
