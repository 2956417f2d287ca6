/*
 * Abstract base whose subclasses give a column count and a QueryNode for a MappingSpec and an int.
 * Each instance holds private separator options that default to an unquoted period.
 */
namespace QueryRewriting
{
    abstract class NameBuilderBase
    {
        private SeparatorOptions options;
        protected internal abstract int GetColumnCount(MappingSpec p0);
        protected internal abstract QueryNode BuildNode(MappingSpec p0, int p1);
        public NameBuilderBase() { options = new SeparatorOptions(); }
        sealed class SeparatorOptions { public string Name = "PERIOD", Separator = "."; public bool IsQuoted = false; public LookupTable<string, int> Lookup = null; }
    }
}
