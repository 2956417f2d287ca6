/*
 * Merge action of kind NoAction that carries no data.
 */
namespace DataProviderSettings
{
    internal class MergeNoOpAction : MergeAction
    {
        public MergeNoOpAction() : base(MergeActionKind.NoAction)
        {
        }
    }
}
