namespace ProviderMetadata
{
	/// <summary>
	/// This class allows us to preserve the state of pagination if it is enabled.
	/// </summary>
    internal sealed class JsonPendingOperation : OperationBase
	{
		internal RowSink Operation = null;

		public JsonPendingOperation(RowSink operation)
		{
			Operation = operation;
		}
		
		//If paging is used, we do not want to preserve a mountain of data in state memory because statestore memory in use is cumulative.
		public void Reset()
		{
			Operation = null;
		}
	}
}
