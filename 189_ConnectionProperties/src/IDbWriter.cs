using System.Data;
using System.Data.Common;

namespace ConnectionProperties
{
	interface IDbWriter
	{
		/// <summary>
		/// Takes an ADO.NET DbTransaction.
		/// </summary>
		void Enlist(DbTransaction transaction);

		void Write(FilterBuilder nodeId);

		void WriteAll(ColumnInfo[] columns);

		string GetConnectionString();

		void FillTable(DataTable table);

		void Commit();
    }
}
