/*
 * Four get/set pairs for a label, a column mode, a column descriptor and a list of names. Each
 * setter takes the type its getter returns.
 */
namespace QueryRewriting {
	internal interface IColumnSet
	{
		string GetLabel();

		DataTypeConverter.ColumnMode GetMode();

		ColumnDescriptor GetColumns();

		ValueList<string> GetNames();

		void SetLabel(string label);

		void SetMode(DataTypeConverter.ColumnMode mode);

		void SetColumns(ColumnDescriptor columns);

		void SetNames(ValueList<string> names);
	}
}
