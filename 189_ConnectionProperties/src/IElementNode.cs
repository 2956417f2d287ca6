namespace ConnectionProperties
{
	interface IElementNode : IChildNode, IParent, ValueFlags, IValueNode
	{
		FilterBuilder GetNodeId();

		void SetNodeId(FilterBuilder nodeId);

		string GetName();

		IParameterValue GetFirstChild();

		IParameterValue GetLastChild();

		bool HasChildren();

		void SetDepth(int depth);

		int GetDepth();

		void SetItem(int index, ColumnInfo column);

		/// <summary>
		/// AddChild accepts any IParent, while AppendChild accepts only an IElementNode.
		/// </summary>
		void AddChild(IParent child);
		void AppendChild(IElementNode child);
		void SetVisible(bool visible);
		IElementNode Clone();
		IElementNode Filter(int mode, ElementScope scope);
		int GetChildCount();
		ElementScope GetOwner();
		SqlBuilder BuildSql(SqlBuilder builder);
    }
}
