namespace QueryEngine
{
	/// <summary>
	/// A message record.
	/// </summary>
	internal sealed class RequestMessage
	{
		public string Id = "";

		public string Title = "";

		public string Owner = "";

		public string Address = "";

		public string Port = "";

		public long Timeout = 0L;

		public string Payload = "";

		public CellBatch Options = new CellBatch();

		public ConnectionOptions3 Settings = new ConnectionOptions3("", "", "", "");

		public string Source = "";

		public string Target = "";

		public string Mode = "";

		public string Label = "";

		public string Region = "";

		public string Scope = "";

		public string Zone = "";

		public string Description = "";

		public string Category = "";

		public string Tag = "";

		/// <summary>
		/// Initializes an empty message.
		/// </summary>
		internal RequestMessage()
		{
		}

		/// <summary>
		/// Initializes a message.
		/// </summary>
		internal RequestMessage(string id, string title, string owner, string address, string port, long timeout, string payload, CellBatch options, string source, string target, string mode, string label, string region, string scope, string zone)
		{
			Id = id;
			this.Title = title;
			this.Owner = owner;
			Address = address;
			Port = port;
			Timeout = timeout;
			Payload = payload;
			Options = options;
			Source = source;
			Target = target;
			Mode = mode;
			Label = label;
			Region = region;
			Scope = scope;
			Zone = zone;
		}

		/// <summary>
		/// Sets the description to the given value.
		/// </summary>
		public void SetDescription(string description)
		{
			Description = description;
		}

		/// <summary>
		/// Sets the category to the given value.
		/// </summary>
		public void SetCategory(string category)
		{
			Category = category;
		}

		/// <summary>
		/// Sets the tag to the given value.
		/// </summary>
		public void SetTag(string tag)
		{
			this.Tag = tag;
		}

		/// <summary>
		/// Sets the settings to the given value.
		/// </summary>
		public void SetSettings(ConnectionOptions3 settings)
		{
			Settings = settings;
		}
	}
}
