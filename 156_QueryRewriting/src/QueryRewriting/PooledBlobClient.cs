namespace QueryRewriting
{
	/// <summary>
	/// A thin wrapper whose only distinct interface is KKG.
	/// </summary>
	internal sealed class PooledBlobClient
		: KFP<SignatureFields, RequestSettings2, ObjectInfo2>, KKG, FaH, Faj, IBoxRequestHandler, IStreamWriter2
	{
		public PooledBlobClient(CloudFileClient client)
			: base(client)
		{
		}
	}
}
