/*
 * Editing and query surface over a node tree: root, current and parent nodes, path-based value
 * reads and writes, removal, node creation, attributes and properties, and selection or search
 * either by path string or by an IReportWriter. The Select, SelectAll and Find families are
 * overload ladders in which each longer form adds one more argument, in the order node, item
 * adder, parent, then root, so a caller passes only what it needs. Query is the variant that
 * returns an INodeCollection instead of an array.
 */
namespace QueryEngine {
	internal interface IDocumentEditor {
		QueryEngine.IDocumentNode GetRoot();
		QueryEngine.IDocumentNode GetCurrent();
		QueryEngine.IDocumentNode GetParent();
		int GetCount(string path);
		string GetValue(string path);
		string GetValue(string path, int index);
		void SetValue(string path, string value);
		void SetValue(string path, string value, int type);
		void Remove(string path);
		QueryEngine.IDocumentNode CreateNode();
		void Clear();
		void AddValue(string path, string value);
		string GetText(string path);
		void Select(string path);
		void Select(string path, QueryEngine.IDocumentNode node);
		void Select(string path, QueryEngine.IDocumentNode node, QueryEngine.IItemAdder adder);
		void Select(string path, QueryEngine.IDocumentNode node, QueryEngine.IItemAdder adder, QueryEngine.IDocumentNode parent);
		void Select(string path, QueryEngine.IDocumentNode node, QueryEngine.IItemAdder adder, QueryEngine.IDocumentNode parent, QueryEngine.IDocumentNode root);
		void SelectAll(string path);
		void SelectAll(string path, QueryEngine.IDocumentNode node);
		void SelectAll(string path, QueryEngine.IDocumentNode node, QueryEngine.IItemAdder adder);
		void SelectAll(string path, QueryEngine.IDocumentNode node, QueryEngine.IItemAdder adder, QueryEngine.IDocumentNode parent);
		void SelectAll(string path, QueryEngine.IDocumentNode node, QueryEngine.IItemAdder adder, QueryEngine.IDocumentNode parent, QueryEngine.IDocumentNode root);
		/// <summary>
		/// Find returns an array while every Select and SelectAll overload returns void, so
		/// selection results reach the caller only through side effects such as the item adder or
		/// the current node.
		/// </summary>
		QueryEngine.IDocumentNode[] Find(string path, QueryEngine.IDocumentNode node);
		QueryEngine.IDocumentNode[] Find(string path, QueryEngine.IDocumentNode node, QueryEngine.IDocumentNode parent);
		object GetProperty(string key);
		void Select(QueryEngine.IReportWriter writer);
		void Select(QueryEngine.IReportWriter writer, QueryEngine.IDocumentNode node);
		void Select(QueryEngine.IReportWriter writer, QueryEngine.IDocumentNode node, QueryEngine.IItemAdder adder);
		void Select(QueryEngine.IReportWriter writer, QueryEngine.IDocumentNode node, QueryEngine.IItemAdder adder, QueryEngine.IDocumentNode parent);
		QueryEngine.IDocumentNode[] Find(QueryEngine.IReportWriter writer, QueryEngine.IDocumentNode node);
		QueryEngine.IDocumentNode[] Find(QueryEngine.IReportWriter writer, QueryEngine.IDocumentNode node, QueryEngine.IDocumentNode parent);
		object GetAttribute(string key);
		void SetAttribute(string key, object value);
		/// <summary>
		/// Query yields an INodeCollection, which adds a cursor and offset, count and page-size
		/// settings over the plain arrays that Find returns.
		/// </summary>
		QueryEngine.INodeCollection Query(QueryEngine.IReportWriter writer, QueryEngine.IDocumentNode node);
		QueryEngine.INodeCollection Query(string path, QueryEngine.IDocumentNode node);
	}
}
