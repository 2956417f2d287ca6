/*
 * Base for column mappings: ef says whether one applies, si rewrites a node.
 */
namespace EvdeFen.Raldebex
{
    internal abstract class Iza
    {
        protected Iza()
        {}
        protected internal abstract Idj si(Idj idj);
        protected internal abstract bool ef(int tableFieldType, string catalog, string schema, string table, string column);
    }
}
