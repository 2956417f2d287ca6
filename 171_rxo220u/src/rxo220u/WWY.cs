/*
 * Holds one pattern fill: pattern type, foreground and background color strings, and extra markup,
 * with m comparing all four by exact string equality.
 */
using System;

namespace rxo220u {
internal sealed class WWY
{
	public string A = "none";

	public string f = "auto=;indexed=;rgb=;tint=;theme=";

	public string O = "auto=;indexed=;rgb=;tint=;theme=";

	public string d = "";

	public bool m(WWY other)
	{
		if (other == null)
		{
			return false;
		}
		return f.Equals(other.f) && O.Equals(other.O) && A.Equals(other.A) && d.Equals(other.d);
	}
}
}
