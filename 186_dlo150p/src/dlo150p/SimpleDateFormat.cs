namespace dlo150p
{
	/// <summary>
	/// Summary description for SimpleDateFormat.
	/// </summary>
	internal sealed class SimpleDateFormat
	{
		internal SimpleDateFormat () : this("")
		{
		}

		string pattern = "";

		internal SimpleDateFormat (string initPat)
		{
			pattern = initPat;
		}
	}
}
