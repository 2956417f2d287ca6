/*
 * Per-request session contract with an id, request parts, an output sink and headers. It also
 * covers user and role checks, settings, named items, and row sets opened for a sender.
 */
namespace QueryRewriting {
	internal interface ISessionContext
	{
		string GetId();

		IPathParts GetPathParts();

		IByteSink GetOutput();

		IHeaderStore GetHeaders();

		string GetUser();

		bool IsAuthenticated();

		bool IsInRole(string role);

		string GetSetting(string name);

		object GetItem(string name);

		void SetItem(string name, object value);

		IRowSet2 OpenRowSet(string name, IRowSender sender);
	}
}
