namespace QueryRewriting
{
	/// <summary>
	/// A thin wrapper whose only distinct interface is KKU.
	/// </summary>
	internal sealed class CloudBlobClient
		: KFP<SignatureFields, RequestSettings2, ObjectInfo2>, KKU, FaH, Faj, IBoxRequestHandler, IStreamWriter2
	{
		public CloudBlobClient(CloudFileClient client)
			: base(client)
		{
		}
	}
}
