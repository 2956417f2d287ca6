/*
 * Two plain holders of boolean switches with fixed starting values; nothing in either class reads
 * or changes them.
 */
namespace QueryRewriting
{
    class FeatureFlags
    {
        public bool UseCache = true, UseIndex = true, UseJoin = true, UseSafe = false, UseBatch = false, UseStream = false, UseTrace = false;
    }
    class OptionFlags2 { public bool AllowNull = true, Strict = false, Verbose = false, Trim = true, Quiet = false, Debug = false, Trace = false, Ordered = false; }
}
