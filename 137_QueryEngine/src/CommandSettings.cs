/*
 * Callback set in which every method takes a name string first, with separate methods for errors,
 * flags, data chunks, status, names, closing, packets, messages and headers.
 */
namespace QueryEngine {
	internal interface CommandSettings {
		void OnErrorInfo(string name, int code, string message);
		void OnFlagsReceived(string name, int index, bool[] flags);
		void OnDataReceived(string name, byte[] data, bool last);
		void OnStatusReceived(string name, int code, string message);
		void OnNameReceived(string name, int index, string value);
		void OnClosed(string name);
		/// <summary>
		/// accept is an array, so a handler that writes to an element changes what the caller reads
		/// afterward.
		/// </summary>
		void OnPacketReceived(string name, byte[] data, string subject, string issuer, string status, bool[] accept);
		void OnMessageReceived(string name, string value, string status, int[] codes, string[] names, string[] values, string[] descriptions);
		void OnHeaderReceived(string name, string value);
	}

}
