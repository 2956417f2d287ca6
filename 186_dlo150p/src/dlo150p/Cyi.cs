namespace dlo150p
{
	/// <summary>
	/// Summary description for SimpleDateFormat.
	/// </summary>
	internal sealed class Cyi
	{
		internal Cyi () : this("")
		{
		}

		string pattern = "";

		internal Cyi (string initPat)
		{
			pattern = initPat;
		}
	}
}
