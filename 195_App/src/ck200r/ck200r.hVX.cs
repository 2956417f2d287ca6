/*
 * Describes an hDM.AddForeignKey alteration: columns of this table, the hOX referenced table, and
 * the columns referenced there, all stored as given.
 */
namespace ck200r
{
	internal class AddForeignKeyAlteration : TableAlteration
	{
		private readonly hOX referencedTable;
		private readonly hDQ<hDy> sourceColumns;
		private readonly hDQ<hDy> referencedColumns;
		public hDQ<hDy> GetSourceColumns()
		{
			hDQ<hDy> result = sourceColumns;
			return result;
		}
		public hOX GetReferencedTable()
		{
			hOX result = referencedTable;
			return result;
		}
		public hDQ<hDy> GetReferencedColumns()
		{
			hDQ<hDy> result = referencedColumns;
			return result;
		}
		/// <summary>
		/// The base column list is a new empty hDQ, so GetColumns never holds the key's columns.
		/// </summary>
		public AddForeignKeyAlteration(hDQ<hDy> sourceColumns, hOX referencedTable, hDQ<hDy> referencedColumns) : base(hDM.AddForeignKey, new hDQ<hDz>(), false, false, false)
		{
			this.sourceColumns = sourceColumns;
			this.referencedTable = referencedTable;
			this.referencedColumns = referencedColumns;
		}
	}
}
