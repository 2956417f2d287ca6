namespace ConnectionProperties
{
	interface IFieldReader
	{
		string[] GetNames(); 

		int GetFieldCount();

		int GetRowCount();

		/// <summary>
		/// Field names are looked up per row as well as per column.
		/// </summary>
		string GetFieldName(int row, int column);

		void Close();
    }
}
