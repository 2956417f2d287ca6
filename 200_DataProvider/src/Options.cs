/*
 * Public option fields with defaults; ConfigCache hands an instance to each TypeDetector it
 * builds. Separator defaults to empty, and both name arrays start empty rather than null.
 */
namespace DataProvider {
    internal class Options {
        public bool LogEnabled = true;
        public bool ShowTimes = true;
        public bool UseIndex = true;
        public bool AllowNulls = true;
        public bool DebugMode = true;
        public bool Binary = true;
        public bool IncludeHeaders = true;
        public bool Trace = true;
        public bool Verbose = false;
        public bool Pooling = true;
        public bool Strict = false;
        public bool Compress = false;
        public string Separator = "";
        public string[] ExcludedNames = { };
        public string[] IncludedNames = { };
        public bool Validate = true;
    }
}
