using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Integer 2D vector (cells, sizes). Blittable (passed to the native simulation) and serialisable
/// (GVars.m_shipPos is saved). Converts implicitly to Vector2 and Vector3 (never from them), so a
/// call with an int2 is ambiguous where a method has both a Vector2 and a Vector3 overload.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct int2 : IEquatable<int2>
{
	public int x;
	public int y;

	public static readonly int2 zero		= new int2(0, 0);
	public static readonly int2 one			= new int2(1, 1);
	public static readonly int2 up			= new int2(0, 1);
	public static readonly int2 right		= new int2(1, 0);
	public static readonly int2 negative	= new int2(-1, -1);

	//================================================================================
	//================================================================================
	public int2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public int2(Vector2 v)
	{
		x = (int)v.x;
		y = (int)v.y;
	}

	public float magnitude		{ get { return Mathf.Sqrt(x * x + y * y); } }
	public int sqrMagnitude		{ get { return x * x + y * y; } }

	//================================================================================
	//================================================================================
	public static int2 operator +(int2 a, int2 b)		{ return new int2(a.x + b.x, a.y + b.y); }
	public static int2 operator -(int2 a, int2 b)		{ return new int2(a.x - b.x, a.y - b.y); }
	public static int2 operator -(int2 a)				{ return new int2(-a.x, -a.y); }
	public static int2 operator *(int2 a, int k)		{ return new int2(a.x * k, a.y * k); }
	public static Vector2 operator *(int2 a, float k)	{ return new Vector2(a.x * k, a.y * k); }
	public static Vector2 operator /(int2 a, float k)	{ return new Vector2(a.x / k, a.y / k); }
	public static bool operator ==(int2 a, int2 b)		{ return a.x == b.x && a.y == b.y; }
	public static bool operator !=(int2 a, int2 b)		{ return a.x != b.x || a.y != b.y; }

	public static implicit operator Vector2(int2 a)		{ return new Vector2(a.x, a.y); }
	public static implicit operator Vector3(int2 a)		{ return new Vector3(a.x, a.y, 0); }

	//================================================================================
	//================================================================================
	public bool Equals(int2 other)				{ return x == other.x && y == other.y; }
	public override bool Equals(object obj)		{ return obj is int2 && Equals((int2)obj); }
	public override int GetHashCode()			{ return x * 73856093 ^ y * 19349663; }
	public override string ToString()			{ return "(" + x + ", " + y + ")"; }
}
