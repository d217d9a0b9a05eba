using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>A colour of four bytes (r, g, b, a), laid out so arrays of it can be handed to native code.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct ColorByte
{
	public byte r;
	public byte g;
	public byte b;
	public byte a;

	/// <summary>From components in 0..1.</summary>
	public ColorByte(float r, float g, float b, float a)
	{
		this.r = ToByte(r);
		this.g = ToByte(g);
		this.b = ToByte(b);
		this.a = ToByte(a);
	}

	public ColorByte(Color c) : this(c.r, c.g, c.b, c.a)
	{
	}

	static byte ToByte(float v)
	{
		return (byte)Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255);
	}
}
