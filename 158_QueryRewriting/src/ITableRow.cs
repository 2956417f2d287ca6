/*
 * Column-bound field value with a table, column name, index, ordinal and state. It can be linked,
 * cloned or given a new state, and appends itself to a TextBuilder.
 */
namespace QueryRewriting {
	internal interface ITableRow : IFieldValue, IFieldSet, IValueHolder, IDataValue
	{
		MappingSpec GetTable();

		void SetTable(MappingSpec table);

		string GetColumnName();

		SchemaNode GetSchema();

		SchemaNode GetDefault();

		bool IsKey();

		void SetIndex(int index);

		int GetIndex();

		void SetColumn(int ordinal, ColumnDescriptor column);

		void SetExpression(IFieldSet expression);

		void Link(ITableRow other);

		void SetVisible(bool visible);

		ITableRow CloneRow();

		ITableRow WithState(int index, RowState state);

		int GetOrdinal();

		RowState GetState();

		TextBuilder AppendTo(TextBuilder builder);
	}
}
