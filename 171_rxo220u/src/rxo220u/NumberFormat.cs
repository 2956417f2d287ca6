/*
 * Pairs a number format id (R) with its format code (q); both start empty.
 */
namespace rxo220u {
internal sealed class NumberFormat
{
	public string R = "";

	public string q = "";

	public NumberFormat(string id, string code)
	{
		R = id;
		q = code;
	}
}
}
