namespace QueryRewriting
{
	/// <summary>
	/// A thin wrapper whose only distinct interface is KKK.
	/// </summary>
	internal sealed class CachedBlobClient
		: KFP<SignatureFields, RequestSettings2, ObjectInfo2>, KKK, FaH, Faj, IBoxRequestHandler, IStreamWriter2
	{
		public CachedBlobClient(CloudFileClient client)
			: base(client)
		{
		}
	}
}
