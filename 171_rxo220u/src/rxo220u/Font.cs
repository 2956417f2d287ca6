/*
 * Holds font settings as strings, with size 11 and Calibri by default. j compares all nine fields
 * by exact string equality, so fonts that differ even in text form, such as "0" and "", count as
 * different.
 */
using System;

namespace rxo220u {
internal sealed class Font
{
	public string m = string.Concat(11);

	public string l = "Calibri";

	public string w = "0";

	public string y = "0";

	public string q = "0";

	public string S = "";

    public string U = "auto=;indexed=;rgb=;tint=;theme=";

	public string N = "";
    public string A = "";

	public bool j(Font other)
	{
		if (other == null)
		{
			return false;
		}
		return m.Equals(other.m) && l.Equals(other.l) && w.Equals(other.w) && y.Equals(other.y) && q.Equals(other.q) && S.Equals(other.S) && U.Equals(other.U) && N.Equals(other.N) && A.Equals(other.A);
	}
}
}
