namespace belmelia
{
	/// <summary>Contains a header definition.</summary>
	internal class HttpHeader
	{
		private string headerName;
		private string headerValue;
		/// <summary>Constructor.</summary>
		/// <param name="name">The header name.</param>
		/// <param name="value">The header value.</param>
		public HttpHeader(string name, string value)
		{
			headerName = name;
			headerValue = value;
		}
		/// <summary>Updates the header value.</summary>
		/// <param name="value">The new value.</param>
		public void yE(string value)
		{
			headerValue = value;
		}
		/// <summary>Gets the header definition</summary>
		/// <returns>A string with the header and value in it.</returns>
		public string b()
		{
			return headerName + ": " + headerValue;
		}
	}
}
