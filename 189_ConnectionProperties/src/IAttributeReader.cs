namespace ConnectionProperties
{
	interface IAttributeReader
	{
		void Begin(string name);

		AttributeInfo[] GetAttributes();

		string GetTypeName(ColumnInfo column);

		bool HasAttribute(ColumnInfo column, int attribute);

		object GetAttribute(object value, ColumnInfo column, int attribute);
    }
}
