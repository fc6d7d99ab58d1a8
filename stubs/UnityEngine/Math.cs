// Stand-in for the Unity engine's math types (Vector2, Vector3, Quaternion, Bounds, Rect, Color,
// Mathf): plain single-precision math, written for this project; not the engine.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float _x, float _y)
		{
			this.x = _x;
			this.y = _y;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		public float magnitude { get { return (float)Math.Sqrt(this.x * this.x + this.y * this.y); } }

		public static float Distance(Vector2 _a, Vector2 _b)
		{
			return (_a - _b).magnitude;
		}

		public static Vector2 operator +(Vector2 _a, Vector2 _b) { return new Vector2(_a.x + _b.x, _a.y + _b.y); }
		public static Vector2 operator -(Vector2 _a, Vector2 _b) { return new Vector2(_a.x - _b.x, _a.y - _b.y); }
		public static Vector2 operator *(Vector2 _a, float _d) { return new Vector2(_a.x * _d, _a.y * _d); }

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1})", this.x, this.y);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float _x, float _y, float _z)
		{
			this.x = _x;
			this.y = _y;
			this.z = _z;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }

		public float magnitude { get { return (float)Math.Sqrt(this.x * this.x + this.y * this.y + this.z * this.z); } }

		public static float Distance(Vector3 _a, Vector3 _b)
		{
			return (_a - _b).magnitude;
		}

		public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
		public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
		public static Vector3 operator *(Vector3 _a, float _d) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
		public static Vector3 operator /(Vector3 _a, float _d) { return new Vector3(_a.x / _d, _a.y / _d, _a.z / _d); }
		public static bool operator ==(Vector3 _a, Vector3 _b) { return (_a - _b).magnitude < 1E-05f; }
		public static bool operator !=(Vector3 _a, Vector3 _b) { return !(_a == _b); }

		public override bool Equals(object _other)
		{
			// Equals here is as loose as ==, whereas Unity's Equals compares the three components
			// exactly.
			return _other is Vector3 && this == (Vector3)_other;
		}

		public override int GetHashCode()
		{
			return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2) ^ (this.z.GetHashCode() >> 2);
		}

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1}, {2:F1})", this.x, this.y, this.z);
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float _x, float _y, float _z, float _w)
		{
			this.x = _x;
			this.y = _y;
			this.z = _z;
			this.w = _w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion AngleAxis(float _angle, Vector3 _axis)
		{
			float len = _axis.magnitude;
			if (len < 1E-06f)
			{
				return Quaternion.identity;
			}
			double half = _angle * Math.PI / 360.0;
			float s = (float)Math.Sin(half) / len;
			return new Quaternion(_axis.x * s, _axis.y * s, _axis.z * s, (float)Math.Cos(half));
		}

		public static Quaternion operator *(Quaternion _a, Quaternion _b)
		{
			return new Quaternion(
				_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
				_a.w * _b.y + _a.y * _b.w + _a.z * _b.x - _a.x * _b.z,
				_a.w * _b.z + _a.z * _b.w + _a.x * _b.y - _a.y * _b.x,
				_a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
		}

		public static Vector3 operator *(Quaternion _q, Vector3 _v)
		{
			Quaternion p = _q * new Quaternion(_v.x, _v.y, _v.z, 0f) * new Quaternion(-_q.x, -_q.y, -_q.z, _q.w);
			return new Vector3(p.x, p.y, p.z);
		}

		public override string ToString()
		{
			return string.Format("({0:F3}, {1:F3}, {2:F3}, {3:F3})", this.x, this.y, this.z, this.w);
		}
	}

	public struct Bounds
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Vector3 center { get { return this.m_Center; } set { this.m_Center = value; } }
		public Vector3 min { get { return this.m_Center - this.m_Extents; } set { this.SetMinMax(value, this.max); } }
		public Vector3 max { get { return this.m_Center + this.m_Extents; } set { this.SetMinMax(this.min, value); } }

		public void SetMinMax(Vector3 _min, Vector3 _max)
		{
			this.m_Extents = (_max - _min) * 0.5f;
			this.m_Center = _min + this.m_Extents;
		}

		public override string ToString()
		{
			return "Center: " + this.m_Center + ", Extents: " + this.m_Extents;
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float _x, float _y, float _width, float _height)
		{
			this.x = _x;
			this.y = _y;
			this.width = _width;
			this.height = _height;
		}

		/// <summary>
		/// These edges are read-only here; in Unity they can be set, which moves that edge while
		/// the opposite edge stays in place.
		/// </summary>
		public float xMin { get { return this.x; } }
		public float yMin { get { return this.y; } }
		public float xMax { get { return this.x + this.width; } }
		public float yMax { get { return this.y + this.height; } }
		public Vector2 center
		{
			get { return new Vector2(this.x + this.width / 2f, this.y + this.height / 2f); }
			set { this.x = value.x - this.width / 2f; this.y = value.y - this.height / 2f; }
		}

		public bool Contains(Vector2 _point)
		{
			return _point.x >= this.xMin && _point.x < this.xMax && _point.y >= this.yMin && _point.y < this.yMax;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float _r, float _g, float _b, float _a)
		{
			this.r = _r;
			this.g = _g;
			this.b = _b;
			this.a = _a;
		}

		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

		public static Color Lerp(Color _a, Color _b, float _t)
		{
			_t = Mathf.Clamp(_t, 0f, 1f);
			return new Color(_a.r + (_b.r - _a.r) * _t, _a.g + (_b.g - _a.g) * _t, _a.b + (_b.b - _a.b) * _t, _a.a + (_b.a - _a.a) * _t);
		}

		public override string ToString()
		{
			return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", this.r, this.g, this.b, this.a);
		}
	}

	public struct Mathf
	{
		public static float Max(float _a, float _b) { return (_a > _b) ? _a : _b; }
		public static float Min(float _a, float _b) { return (_a < _b) ? _a : _b; }

		public static float Clamp(float _value, float _min, float _max)
		{
			if (_value < _min)
			{
				return _min;
			}
			return (_value > _max) ? _max : _value;
		}
	}
}
