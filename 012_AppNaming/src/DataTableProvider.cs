/*
 * Hands out DataTable objects: either the column schema of an open data reader, or whatever V
 * returns for a query and column list.
 */
using System.Data;
using System.Resources;
using App.Naming.wQ;

namespace App.Naming
{
	internal abstract class DataTableProvider : Vu
	{
		protected internal void SetSource(PQ source)
		{
			this.w = source;
		}

		/// <summary>
		/// The context and parameters go unused in this base version.
		/// </summary>
		internal virtual System.Data.DataTable ReadSchema(hk context, System.Data.IDataReader reader, nCn<Pd> parameters)
		{
			System.Data.DataTable dataTable = reader.GetSchemaTable();
			return dataTable;
		}

		public virtual System.Data.DataTable QueryTable(string query, string[] columns)
		{
			System.Data.DataTable dataTable = e().V(query, columns);
			return dataTable;
		}
	}
}
