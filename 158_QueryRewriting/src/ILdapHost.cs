namespace QueryRewriting {
	/// <summary>
	/// Void callbacks for directory-protocol traffic. They cover connection status, per-message
	/// results with a message id and result code, search entries, pages and completion, referrals,
	/// extended and intermediate responses, change events and certificates.
	/// </summary>
	internal interface ILdapHost
	{
		void OnEntryChangeEvent(string changeType, string distinguishedName, string previousName, int changeNumber, string attributes);

		void OnConnected(int code, string description);

		void OnConnectionStatus(string source, int code, string description);

		void OnDisconnected(int code, string description);

		void OnCompareResult(int code, string description);

		/// <summary>
		/// Extended responses carry a name plus a raw byte value, unlike the string-valued
		/// intermediate response.
		/// </summary>
		void OnExtendedResponse(int messageId, string distinguishedName, int resultCode, string description, string name, byte[] value);

		void OnEntryChanged(string distinguishedName, string attribute, string value);

		void OnIntermediateResponse(int messageId, string name, string value);

		void OnResult(int messageId, string distinguishedName, int resultCode, string description);

		void OnSearchComplete(int messageId, string distinguishedName, int resultCode, string description);

		/// <summary>
		/// The cancel array can be written by a handler, since arrays are passed by reference.
		/// </summary>
		void OnSearchPage(int messageId, string distinguishedName, int resultCode, string description, bool[] cancel);

		void OnSearchEntry(int messageId, string distinguishedName);

		void OnReferral(int messageId, string url);

		/// <summary>
		/// Same write-back shape as OnSearchPage, through the accept array.
		/// </summary>
		void OnCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept);

		void WriteEventLog(string message);

		void OnUnsolicitedNotification(string name, string value, string description, string server, string distinguishedName);
	}
}
