namespace QueryRewriting
{
	/// <summary>
	/// A thin wrapper whose only distinct interface is KFa.
	/// </summary>
	internal sealed class RemoteFileClient
		: KFP<SignatureFields, RequestSettings2, ObjectInfo2>, KFa, FaH, Faj, IBoxRequestHandler, IStreamWriter2
	{
		public RemoteFileClient(CloudFileClient client)
			: base(client)
		{
		}
	}
}
