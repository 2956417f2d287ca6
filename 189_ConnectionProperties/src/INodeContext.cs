namespace ConnectionProperties
{
	/// <summary>
	/// Every context also exposes GetLookup through IEncodingProvider.
	/// </summary>
	interface INodeContext : IEncodingProvider
	{
		void SetBounds(int left, int top, int right, int bottom);

		IResultSource GetSource();

		int GetLevel();

		void Initialize(IDocumentSession session, int mode, ColumnInfo[] columns);

		void SetDistinct(bool distinct);

		void SetParent(INodeContext parent);

		/// <summary>
		/// There are two Apply overloads, one taking a bool and one taking a row list. Passing a
		/// literal true or false always binds to the bool form.
		/// </summary>
		bool Apply(bool force);

		ElementList<IRowValue> Apply(ElementList<IRowValue> rows);

		ElementList<IRowValue> GetRows();

		int GetColumnCount();

		ColumnInfo[] GetColumns();

		bool CheckOrdered(bool ordered);

		bool IsGrouped();

		bool IsAggregated();

		void WriteTo(IPathWriter writer);

		IRowValue Transform(IRowValue row);

		void SetFilter(FilterBuilder filter);

		DataType GetDataType();
	}
}
