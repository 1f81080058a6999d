// Stand-in for the Unity engine's value types and maths (Vector3, Quaternion, Color, Mathf, Random):
// only the members the game's scripts call, with the engine's conventions (degrees, Euler order Z-X-Y).
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float X, float Y, float Z = 0)
		{
			x = X;
			y = Y;
			z = Z;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 forward => new Vector3(0, 0, 1);

		/// <summary>
		/// Any axis other than 0 or 1 gives z in this stub. Unity throws for an index outside 0 to
		/// 2.
		/// </summary>
		public float this[int Axis] => Axis == 0 ? x : Axis == 1 ? y : z;

		public static Vector3 operator +(Vector3 A, Vector3 B) => new Vector3(A.x + B.x, A.y + B.y, A.z + B.z);
		public static Vector3 operator -(Vector3 A, Vector3 B) => new Vector3(A.x - B.x, A.y - B.y, A.z - B.z);
		public static Vector3 operator -(Vector3 A) => new Vector3(-A.x, -A.y, -A.z);
		public static Vector3 operator *(Vector3 A, float D) => new Vector3(A.x * D, A.y * D, A.z * D);
		public static Vector3 operator *(float D, Vector3 A) => A * D;

		internal static Vector3 Cross(Vector3 A, Vector3 B) => new Vector3(A.y * B.z - A.z * B.y, A.z * B.x - A.x * B.z, A.x * B.y - A.y * B.x);

		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float X, float Y, float Z, float W)
		{
			x = X;
			y = Y;
			z = Z;
			w = W;
		}

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		// The engine turns about z first, then x, then y.
		public static Quaternion Euler(float X, float Y, float Z)
		{
			float H = MathF.PI / 360f;
			var AboutX = new Quaternion(MathF.Sin(X * H), 0, 0, MathF.Cos(X * H));
			var AboutY = new Quaternion(0, MathF.Sin(Y * H), 0, MathF.Cos(Y * H));
			var AboutZ = new Quaternion(0, 0, MathF.Sin(Z * H), MathF.Cos(Z * H));
			return AboutY * AboutX * AboutZ;
		}

		public Vector3 eulerAngles
		{
			get
			{
				float X = MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1f, 1f));
				float Y = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				float Z = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				return new Vector3(Mathf.Repeat(X * Mathf.Rad2Deg, 360), Mathf.Repeat(Y * Mathf.Rad2Deg, 360), Mathf.Repeat(Z * Mathf.Rad2Deg, 360));
			}
		}

		public static Quaternion Inverse(Quaternion Q) => new Quaternion(-Q.x, -Q.y, -Q.z, Q.w);

		public static Quaternion operator *(Quaternion A, Quaternion B) => new Quaternion(
			A.w * B.x + A.x * B.w + A.y * B.z - A.z * B.y,
			A.w * B.y - A.x * B.z + A.y * B.w + A.z * B.x,
			A.w * B.z + A.x * B.y - A.y * B.x + A.z * B.w,
			A.w * B.w - A.x * B.x - A.y * B.y - A.z * B.z);

		public static Vector3 operator *(Quaternion Q, Vector3 V)
		{
			var Axis = new Vector3(Q.x, Q.y, Q.z);
			Vector3 T = Vector3.Cross(Axis, V) * 2;
			return V + T * Q.w + Vector3.Cross(Axis, T);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float R, float G, float B, float A = 1)
		{
			r = R;
			g = G;
			b = B;
			a = A;
		}

		public static Color white => new Color(1, 1, 1);

		public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public static class Mathf
	{
		public const float Rad2Deg = 180f / MathF.PI;

		public static float Clamp(float Value, float Min, float Max) => Value < Min ? Min : Value > Max ? Max : Value;
		public static float Lerp(float A, float B, float T) => A + (B - A) * Clamp(T, 0, 1);
		public static int FloorToInt(float Value) => (int)MathF.Floor(Value);
		public static float Abs(float Value) => MathF.Abs(Value);
		public static int Max(params int[] Values) => Values.Length == 0 ? 0 : System.Linq.Enumerable.Max(Values);
		public static float Repeat(float Value, float Length) => Value - MathF.Floor(Value / Length) * Length;

		// A critically damped spring toward the target angle, taking the shorter way round.
		public static float SmoothDampAngle(float Current, float Target, ref float Velocity, float SmoothTime)
		{
			// Unlike Unity's SmoothDamp, which stops the value at the target when a step would
			// pass it and clamps to a maximum speed, this stub has neither check, so a large
			// deltaTime can overshoot.
			float Delta = Repeat(Target - Current, 360);
			Target = Current + (Delta > 180 ? Delta - 360 : Delta);
			float DeltaTime = Time.deltaTime;
			float Omega = 2f / MathF.Max(0.0001f, SmoothTime);
			float K = Omega * DeltaTime;
			float Decay = 1f / (1f + K + 0.48f * K * K + 0.235f * K * K * K);
			float Change = Current - Target;
			float Temp = (Velocity + Omega * Change) * DeltaTime;
			Velocity = (Velocity - Omega * Temp) * Decay;
			return Target + (Change + Temp) * Decay;
		}
	}

	public static class Random
	{
		static System.Random Source = new System.Random();

		public static void InitState(int Seed) => Source = new System.Random(Seed);
		public static int Range(int Min, int Max) => Max <= Min ? Min : Source.Next(Min, Max);
		/// <summary>
		/// NextDouble is below 1, so the result never reaches Max. Unity's float Range includes
		/// Max.
		/// </summary>
		public static float Range(float Min, float Max) => Min + (float)Source.NextDouble() * (Max - Min);
		public static float value => (float)Source.NextDouble();
	}
}
