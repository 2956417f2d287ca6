/*
 * Abstract row reader: Read moves to the next row, and the other members give column names, key
 * names, ordinals and values of the current row.
 */
namespace DataProvider {
		internal abstract class DataReaderBase {
				public abstract bool Read();

				public abstract string[] GetNames();

				public abstract string[] GetKeyNames();

				public abstract int GetOrdinal(string x);

				public abstract int GetFieldCount();

				public abstract bool IsNull(int i);

				public abstract string GetString(int i);

				public abstract int GetBytes(int i, byte[] bb, int i1, int i2);

				public abstract void Close();
		}
}
