namespace QueryEngine {
	/// <summary>
	/// Combines IStreamEventSource, EventSink and IHttp3Connection and adds flag and prefix
	/// callbacks; IHttp3Connection also arrives through EventSink, which the language allows.
	/// </summary>
	internal interface ITransferEventSink : IStreamEventSource, QueryEngine.EventSink, QueryEngine.IHttp3Connection {
		void OnFlags(int index, int count, bool[] flags);
		void OnPrefixListed(int index, string bucket, string prefix, long size, string lastModified, string etag, string storageClass);
	}

}
