/*
 * Declares the public contract for a workspace object: get/set pairs for size, open flag, options
 * and state, plus a connection handle, a name, tags, string values looked up by key and a layout.
 */
namespace QueryRewriting
{
	public interface CacheRequest : IDisposableNode
	{
		IConnectionHost GetWorkspaceHandle();

		string GetWorkspaceName();

		int GetWorkspaceSize();

		void SetWorkspaceSize(int size);

		bool IsWorkspaceOpen();

		void SetWorkspaceOpen(bool open);

		ConnectionSource GetWorkspaceOptions();

		void SetWorkspaceOptions(ConnectionSource options);

		BindParameterList GetWorkspaceState();

		void SetWorkspaceState(BindParameterList state);

		/// <summary>
		/// ReleaseNode is also inherited from IDisposableNode; a single public method on an
		/// implementing class satisfies both declarations.
		/// </summary>
		void ReleaseNode();

		string[] GetWorkspaceTags();

		string GetWorkspaceValue(string key);

		void SetWorkspaceValue(string key, string value);

		WorkspaceLayout GetWorkspaceLayout();
	}
}
