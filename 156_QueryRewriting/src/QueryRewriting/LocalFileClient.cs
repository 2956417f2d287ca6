namespace QueryRewriting
{
	/// <summary>
	/// The constructor passes the client to the base; the class itself adds only the interface
	/// list.
	/// </summary>
	internal sealed class LocalFileClient
		: KFP<SignatureFields, RequestSettings2, ObjectInfo2>, KFE, FaH, Faj, IBoxRequestHandler, IStreamWriter2
	{
		public LocalFileClient(CloudFileClient client)
			: base(client)
		{
		}
	}
}
