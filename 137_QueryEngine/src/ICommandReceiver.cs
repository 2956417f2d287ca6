/*
 * Receives command bytes, reply bytes and coded errors.
 */
namespace QueryEngine {
	internal interface ICommandReceiver {
		void OnCommand(byte[] data);
		void OnReply(byte[] data);
		void OnError(int code, string message);
	}
}
