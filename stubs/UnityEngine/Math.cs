// Stand-in for Unity's math and Transform (UnityEngine): vectors, quaternions, colours and the object hierarchy,
// with Unity's meaning (left-handed, +z forward, rotations applied z, x, then y). System.Numerics does the arithmetic.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
		public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
		/// <summary>
		/// Any index other than 0 or 1 gives z here, whereas Unity throws an
		/// IndexOutOfRangeException for indexes outside 0 to 2.
		/// </summary>
		public float this[int i] => i == 0 ? x : i == 1 ? y : z;
		public static Vector3 zero => new Vector3();
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => MathF.Sqrt(sqrMagnitude);
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public static Vector3 MoveTowards(Vector3 a, Vector3 b, float step) {
			float d = Distance(a, b);
			return d <= step ? b : a + (b - a) / d * step;
		}
		/// <summary>Turns the direction by the angle's share and blends the lengths, as Unity does.</summary>
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp01(t);
			float la = a.magnitude, lb = b.magnitude;
			float angle = la * lb < 1e-6f ? 0 : MathF.Acos(Math.Clamp(N.Vector3.Dot(a / la, b / lb), -1f, 1f));
			if (angle < 1e-3f || angle > MathF.PI - 1e-3f) return Lerp(a, b, t);
			Vector3 dir = (a / la * MathF.Sin((1 - t) * angle) + b / lb * MathF.Sin(t * angle)) / MathF.Sin(angle);
			return dir * (la + (lb - la) * t);
		}
		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
	}

	public struct Quaternion {
		public float x, y, z, w;
		public static implicit operator N.Quaternion(Quaternion q) => new N.Quaternion(q.x, q.y, q.z, q.w);
		public static implicit operator Quaternion(N.Quaternion q) => new Quaternion { x = q.X, y = q.Y, z = q.Z, w = q.W };
		public static Quaternion identity => N.Quaternion.Identity;
		const float Rad = MathF.PI / 180;
		public static Quaternion Euler(float x, float y, float z) => N.Quaternion.CreateFromYawPitchRoll(y * Rad, x * Rad, z * Rad);
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
		public static Quaternion AngleAxis(float angle, Vector3 axis) => N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), angle * Rad);
		public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
			N.Vector3 f = N.Vector3.Normalize(forward), r = N.Vector3.Normalize(N.Vector3.Cross(up, f)), u = N.Vector3.Cross(f, r);
			return N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1));
		}
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => N.Quaternion.Slerp(a, b, Mathf.Clamp01(t));
		public static Quaternion Inverse(Quaternion q) => N.Quaternion.Inverse(q);
		public static Quaternion operator *(Quaternion a, Quaternion b) => N.Quaternion.Multiply(a, b);
		public static Vector3 operator *(Quaternion q, Vector3 v) => N.Vector3.Transform(v, q);
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red => new Color(1, 0, 0);
		public static Color white => new Color(1, 1, 1);
		public static Color yellow => new Color(1, 0.92f, 0.016f);
	}

	public static class Mathf {
		public const float Infinity = float.PositiveInfinity;
		public static float Round(float f) => MathF.Round(f);
		public static float Clamp01(float f) => Math.Clamp(f, 0, 1);
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
		/// <summary>
		/// The result can equal min but never max, because NextDouble stays below 1; Unity's float
		/// Range can also return max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public class Transform : Component, IEnumerable {
		public Vector3 localPosition, localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;
		internal List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }
		public Transform root => parent == null ? this : parent.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// A transform without a parent gives 0 here, whereas Unity gives its place among the
		/// scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => parent?.children.IndexOf(this) ?? 0;
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
		public Vector3 position {
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}
		public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
		public Vector3 up => rotation * Vector3.up;
		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = lossyScale, q = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(q.x / s.x, q.y / s.y, q.z / s.z);
		}
		public Vector3 TransformDirection(float x, float y, float z) => rotation * new Vector3(x, y, z);
		public void LookAt(Transform target) => LookAt(target, Vector3.up);
		public void LookAt(Transform target, Vector3 worldUp) => rotation = Quaternion.LookRotation(target.position - position, worldUp);
		/// <summary>Moves under a new parent, keeping the world position and rotation.</summary>
		public void SetParent(Transform newParent) {
			// Only position and rotation are restored here and localScale is left as it was;
			// Unity's SetParent also keeps the world scale by changing localScale.
			Vector3 p = position;
			Quaternion r = rotation;
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
			position = p;
			rotation = r;
		}
	}
}
