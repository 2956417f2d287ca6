/*
 * Holds ten independent boolean switches, each false until set; the class itself neither reads
 * them nor checks how they combine.
 */
namespace QueryRewriting
{
	internal class CacheOptions
	{
		public bool AllowNulls = false;
		public bool IsReadOnly = false;
		public bool IsBatch = false;
		public bool UseCache = false;
		public bool TraceEnabled = false;
		public bool IsStrict = false;
		public bool IsVerbose = false;
		public bool IsCompact = false;
		public bool IsDebug = false;
		public bool IsEnabled = false;
	}
}
