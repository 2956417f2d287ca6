/*
 * Holds eight public boolean switches with fixed defaults; only Trace and Retry start true.
 */
namespace QueryRewriting
{
	internal class CommandOptions {
		public bool Trace = true;
		public bool Log = false;
		public bool Debug = false;
		public bool Retry = true;
		public bool Strict = false;
		public bool Secure = false;
		public bool Compress = false;
		public bool Async = false;
	}
}
