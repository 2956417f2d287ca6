/*
 * Seven public boolean flags; UseCache, UseSchema and UseLocks default to true, the rest false.
 */
namespace QueryRewriting
{
	internal class SchemaOptions {
		public bool UseCache = true;
		public bool UseSchema = true;
		public bool UseLocks = true;
		public bool AllowNulls = false;
		public bool AllowDuplicates = false;
		public bool AllowEmpty = false;
		public bool Verbose = false;
	}
}
