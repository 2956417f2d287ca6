namespace dgp220H
{
	internal class GssMessageProperties
	{
		/// <summary>Request Id to set in the GSS-API packet.</summary>
		private int requestId;

		/// <summary>Flag indicating that the GSSAPI message has data to be encrypted for the client in the GSSAPI packet.</summary>
		private bool hasDataToEncrypt = false;

		/// <summary>Flag indicating that the GSSAPI message is encrypted.</summary>
		private bool encrypted;

		/// <summary>Initializes this class.</summary>
		/// <param name="encrypted">Flag indicating that the GSSAPI message is encrypted.</param>
		public GssMessageProperties(bool encrypted) : this(0, encrypted)
		{
		}

		/// <summary>Initializes this class.</summary>
		/// <param name="messageId">Request Id to set in the GSS-API packet.</param>
		/// <param name="encrypted">Flag indicating that the GSSAPI message is encrypted.</param>
		public GssMessageProperties(int messageId, bool encrypted)
		{
			requestId = messageId;
			this.encrypted = encrypted;
		}

		/// <summary>Sets the Request Id to set in the GSS-API packet.</summary>
		/// <param name="messageId">Request Id to set in the GSS-API packet.</param>
		public void U(int messageId)
		{
			requestId = messageId;
		}

		/// <summary>Gets the flag indicating that the GSSAPI message is encrypted.</summary>
		public bool Y()
		{
			return encrypted;
		}

		/// <summary>Sets the flag indicating that the GSSAPI message is encrypted.</summary>
		public void w(bool value)
		{
			encrypted = value;
		}

		/// <summary>Sets the flag indicating that the GSSAPI message has data to be encrypted for the client in the GSSAPI packet.</summary>
		public void C(bool value)
		{
			hasDataToEncrypt = value;
		}
	}

}
