/*
 * Holds one table's binlog snapshot: current file and position, plus parallel lists of binlog file
 * names and sizes.
 */
namespace QueryEngine
{
	internal class BinlogStatus
	{

		public string Schema;

		public string Table;

		public string BinlogFile;

		public string BinlogPos;

		public TypedList<string> BinlogFiles = new TypedList<string>();

		public TypedList<string> FileSizes = new TypedList<string>();
	}
}
