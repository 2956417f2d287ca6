/*
 * Maps procedure schema rows to ModuleDescriptor objects and back, using six column descriptors.
 * ReadRecord reads five string columns by ordinal with null defaults and turns the ExtraInfo text
 * into a name list. GetValues emits six cells in AllColumns order, and the last cell is the record
 * rendered as XML by BuildInfoXml.
 */
#region Using directives

using System.Data.Common;

#endregion

namespace QueryEngine
{
	/// <summary>Represents multiple-catalog-replicated functionality for the GetProcedures 
	/// table.</summary>
	/// <exclude/>
	internal sealed class ProcedureInfoMapper : RowMapper<ModuleDescriptor>
	{
		public static ColumnDescriptor CatalogNameColumn = new ColumnDescriptor("CatalogName", 0);
		public static ColumnDescriptor SchemaNameColumn = new ColumnDescriptor("SchemaName", 1);
		public static ColumnDescriptor ProcedureNameColumn = new ColumnDescriptor("ProcedureName", 2);
		public static ColumnDescriptor ProcedureTypeColumn = new ColumnDescriptor("ProcedureType", 3);
		public static ColumnDescriptor DescriptionColumn = new ColumnDescriptor("Description", 4);
		/// <summary>
		/// ExtraInfo uses the four-argument constructor, which gives a maximum length of 65535
		/// instead of the 2000 default.
		/// </summary>
		public static ColumnDescriptor ExtraInfoColumn = new ColumnDescriptor("ExtraInfo", 5, 16, 65535);

		public static ColumnDescriptor[] AllColumns = {
			CatalogNameColumn, 
			SchemaNameColumn, 
			ProcedureNameColumn, 
			ProcedureTypeColumn, 
			DescriptionColumn, 
			ExtraInfoColumn};

		/// <summary>
		/// Hands back the shared static array, so edits made by a caller reach every later
		/// GetFields call.
		/// </summary>
		public override ColumnDescriptor[] GetFields()
		{
			ColumnDescriptor[] retArray = AllColumns;
			return retArray;
		}


		public override CellBatch GetValues(object obIndexable)
		{
			ModuleDescriptor me = (ModuleDescriptor)obIndexable;
			CellBatch ret = new CellBatch();

			// Five getters fill columns 0 to 4 in order, then the XML cell fills column 5. Keep
			// this order aligned with AllColumns.
			ret.Add(me.GetName());
			ret.Add(me.GetTitle());
			ret.Add(me.GetCategory());
			ret.Add(me.GetOwner());
			ret.Add(me.GetComment());
			ret.Add(BuildInfoXml(me));

			return ret;
		}

		public override ModuleDescriptor ReadRecord(DbConnection2 reader)
		{
			string _CatalogName = ReadStringOrDefault(reader, CatalogNameColumn.Ordinal, null);
			string _SchemaName = ReadStringOrDefault(reader, SchemaNameColumn.Ordinal, null);
			string _ProcedureName = ReadStringOrDefault(reader, ProcedureNameColumn.Ordinal, null);
			string _ProcedureType = ReadStringOrDefault(reader, ProcedureTypeColumn.Ordinal, null);
			string _Description = ReadStringOrDefault(reader, DescriptionColumn.Ordinal, null);
			TypedList<string> _ExtraInfo = ReadInfoNames(ReadStringOrDefault(reader, ExtraInfoColumn.Ordinal, null));

			ModuleDescriptor b = new ModuleDescriptor(
				_CatalogName, 
				_SchemaName, 
				_ProcedureName, 
				_ProcedureType, 
				_Description, 
				_ExtraInfo);

			return b;
		}
	}
}
