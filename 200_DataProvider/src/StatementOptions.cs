/*
 * Mutable bag of statement parse settings in public fields: clause texts start as empty strings,
 * Alias starts null, Wildcard starts as an asterisk and MaxRows as -1.
 */
namespace DataProvider
{
	/// <summary>
	/// Class representing the SQL query parse state(s).
	/// </summary>
	internal sealed class StatementOptions
	{
		public bool IsQuoted;
		public bool IsDistinct;

		public string Alias = null;
		public string Prefix = "";
		public string Suffix = "";
		public string Wildcard = "*";
		public string Separator = "";

		public bool IsNegated = false;

		public string Where = "";
		public string Having = "";
		public string Ordering = "";
		public string Grouping = "";
		public string Limit = "";
		public string Offset = "";
		public string Joins = "";
		public string Comment = "";
		public string Hint = "";
		public string Template = "";
		public string Format = "";

		/// <summary>
		/// These field initializers run per instance, so two StatementOptions objects never share
		/// the same buffer or options collection.
		/// </summary>
		public TypeMappingList buffer = new TypeMappingList();

		public bool IsEnabled = true;
		public bool IsStrict = true;
		public bool IsCached = false;
		public bool IsPrepared = false;
		public bool IsVerbose = false;

		public int MaxRows = -1;

		public CookieJar options = new CookieJar();
	}
}
