/*
 * Base type for the actions of a merge statement; each subtype fixes its kind through this
 * constructor, and GetKind reports it.
 */
namespace DataProviderSettings
{
    public abstract class MergeAction
    {
        public MergeAction (MergeActionKind kind)
        {
            this.kind = kind;
        }
        private MergeActionKind kind;
        public MergeActionKind GetKind()
        {
            MergeActionKind result = this.kind;
            return result;
        }
    }
}
