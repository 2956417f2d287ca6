/*
 * Declares storage for named tokens with read, write and per-name lock calls, a factory that
 * returns a store for a context, and a sync-transform event delegate.
 */
namespace System.Data.CData.SharePoint {
	public interface ITokenStore {
		string ReadToken(string TokenName);
		void WriteToken(string TokenName, string Token);
		void AcquireLock(string TokenName, int MaxWaitMs);
		void ReleaseLock(string TokenName);
	}
	
	public interface ITokenStoreFactory {
		ITokenStore GetStore(string context);
	}

	public delegate void SyncTransformEventHandler(object sender, SharePointConnector.SyncTransformEventArgs e);
}
