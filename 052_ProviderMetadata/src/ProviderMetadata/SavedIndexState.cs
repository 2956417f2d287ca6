/*
 * Carries the handler's index collection that RowSink saves under "jsonsavedindexes" and restores.
 */
namespace ProviderMetadata
{
	internal sealed class SavedIndexState : OperationBase
		{
		public JsonIndexCollection Indexes;
		public void ResetState()
			{
			}
		}
}
