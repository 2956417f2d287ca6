namespace QueryRewriting
{
	/// <summary>
	/// A thin wrapper whose only distinct interface is KKb.
	/// </summary>
	internal sealed class StreamingBlobClient
		: KFP<SignatureFields, RequestSettings2, ObjectInfo2>, KKb, FaH, Faj, IBoxRequestHandler, IStreamWriter2
	{
		public StreamingBlobClient(CloudFileClient client)
			: base(client)
		{
		}
	}
}
