namespace rxo220u {
internal sealed class WWp
{
	public string R = "";

	public string q = "";

	public WWp(string id, string code)
	{
		R = id;
		q = code;
	}
}
}
