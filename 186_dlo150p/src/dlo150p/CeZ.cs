namespace dlo150p
{
	/// <summary>
	/// Private class marshalled to thread and queued during processing
	/// </summary>	
	internal sealed class CeZ
	{
		/// <summary>
		/// k is the script path, E the event name, S the message and M an optional callback.
		/// </summary>
		public string k;
		public Cat S;
		public Cfu M;
		public string E = "";

		public CeZ(string pEventKey, string pEventTitle, Cat pEventMsg, Cfu pCallback)
		{
			this.k = pEventKey;
			this.S = pEventMsg;
			this.E = pEventTitle;
			this.M = pCallback;
		}
	}

}
