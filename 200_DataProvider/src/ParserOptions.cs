/*
 * Holds connection settings in public mutable fields with defaults: -1 for RetryCount and
 * PacketSize, null for every string and 60 for TimeoutSeconds.
 */
namespace DataProvider
{
	internal class ParserOptions
	{
		public int RetryCount = -1;
		public string Server = null;
		public string Database = null;
		public string User = null;
		public string Password = null;
		public string Domain = null;
		public string Locale = null;
		public int TimeoutSeconds = 60;

		public int PacketSize = -1;
		public string Charset = null;
		public string Schema = null;
		public string Catalog = null;
		public string Host = null;

		public string Protocol = null;
		public string Driver = null;
		public string Role = null;
		public string Path = null;

		/// <summary>
		/// These mode values are static but not readonly, so any code can reassign them.
		/// </summary>
		public static int ModeNone = 0;
		public static int ModeSingle = 1;
		public static int ModeMulti = 2;
	}
}
