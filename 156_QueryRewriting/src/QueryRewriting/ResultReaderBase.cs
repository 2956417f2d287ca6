namespace QueryRewriting
{
	internal abstract class ResultReaderBase {
		public abstract bool Advance();    // advance to next row in resultset
		public abstract string[] GetFieldNames();    // get the column names
		public abstract string[] GetKeyNames();   // get selected column headings

		public abstract int GetOrdinal(string field); // get COLUMN index for the columnname, returns -1 on invalid column
		public abstract int GetFieldCount();  // get field count in the row
		public abstract bool IsNull(int i);    // test for null value
		public abstract string GetStringValue(int i); //get column value at index

		// direct binary data access
		public abstract int GetBytes(int i, byte[] buff, int offset, int length);
		public abstract void Close(); // close the resultset
	}
}
