/*
 * Holds one border edge as a style name and a color string, compared by exact string equality.
 */
using System;

namespace rxo220u {
internal sealed class BorderSide
{
	public string s = "none";

	public string h = "auto=;indexed=;rgb=;tint=;theme=";

	public bool U(BorderSide other)
	{
		if (other == null)
		{
			return false;
		}
		return s.Equals(other.s) && h.Equals(other.h);
	}
}
}
