/*
 * Reports readiness, per-channel data with a last flag, and per-channel exceptions.
 */
namespace QueryEngine {
	using System;

	internal interface IDatagramEvents {
		void OnReady();
		void OnDataReceived(int channel, byte[] data, bool last);
		void OnError(int channel, System.Exception error);
	}
}
