/*
 * Maps procedure-parameter schema rows to ScanSettings objects and back, using fifteen column
 * descriptors that fix each column's name and position. ReadRecord reads each column from a reader
 * by ordinal, passing a default to each read helper. It parses the ExtraInfo text twice: once into
 * a header collection to get IsRequired, and once into a name list kept on the record. GetValues
 * goes the other way and emits one cell per column in AllColumns order, with the last cell built
 * by BuildInfoXml. AppendExtraInfo writes an IsRequired element as XML text.
 */
#region Using directives

using System.Data;
using System.Data.Common;

#endregion

namespace QueryEngine
{
	/// <summary>Represents multiple-catalog-replicated functionality for the GetProcedureParameters 
	/// table.</summary>
	/// <exclude/>
	internal sealed class ParameterInfoMapper : RowMapper<ScanSettings>
	{
		/// <summary>
		/// Ordinals 0 to 14 are the positions ReadRecord reads from and the order GetValues writes
		/// in, so changing one means changing both.
		/// </summary>
		public static ColumnDescriptor OrdinalColumn = new ColumnDescriptor("Ordinal", 0);
		public static ColumnDescriptor IdColumn = new ColumnDescriptor("Id", 1);
		public static ColumnDescriptor CatalogNameColumn = new ColumnDescriptor("CatalogName", 2);
		public static ColumnDescriptor SchemaNameColumn = new ColumnDescriptor("SchemaName", 3);
		public static ColumnDescriptor ProcedureNameColumn = new ColumnDescriptor("ProcedureName", 4);
		public static ColumnDescriptor ParameterNameColumn = new ColumnDescriptor("ParameterName", 5);
		public static ColumnDescriptor ParamTypeColumn = new ColumnDescriptor("ParamType", 6);
		public static ColumnDescriptor DataTypeColumn = new ColumnDescriptor("DataType", 7);
		public static ColumnDescriptor ColumnSizeColumn = new ColumnDescriptor("ColumnSize", 8);
		public static ColumnDescriptor PrecisionColumn = new ColumnDescriptor("Precision", 9);
		public static ColumnDescriptor ScaleColumn = new ColumnDescriptor("Scale", 10);
		public static ColumnDescriptor IsNullableColumn = new ColumnDescriptor("IsNullable", 11);

		public static ColumnDescriptor DataTypeNameColumn = new ColumnDescriptor("DataTypeName", 12);
		public static ColumnDescriptor DescriptionColumn = new ColumnDescriptor("Description", 13);
		/// <summary>
		/// Unlike the other columns, ExtraInfo uses the four-argument constructor, which raises the
		/// maximum length from the default 2000 to 65535 and keeps size 16.
		/// </summary>
		public static ColumnDescriptor ExtraInfoColumn = new ColumnDescriptor("ExtraInfo", 14, 16, 65535);

		public static ColumnDescriptor[] AllColumns = {
			OrdinalColumn, 
			IdColumn, 
			CatalogNameColumn, 
			SchemaNameColumn, 
			ProcedureNameColumn, 
			ParameterNameColumn, 
			ParamTypeColumn, 
			DataTypeColumn, 
			ColumnSizeColumn, 
			PrecisionColumn, 
			ScaleColumn, 
			IsNullableColumn, 
			DataTypeNameColumn, 
			DescriptionColumn, 
			ExtraInfoColumn};

		/// <summary>
		/// Returns the shared static array itself rather than a copy, so a caller that writes into
		/// it changes what every later GetFields call returns.
		/// </summary>
		public override ColumnDescriptor[] GetFields()
		{
			ColumnDescriptor[] retArray = AllColumns;
			return retArray;
		}


		public override CellBatch GetValues(object obIndexable)
		{
			// The cast throws InvalidCastException if the object is not a ScanSettings.
			ScanSettings me = (ScanSettings)obIndexable;
			CellBatch ret = new CellBatch();

			// Cells are added one per entry of AllColumns and in the same order, fifteen in all.
			ret.Add(me.GetMode());
			ret.Add(me.GetName());
			ret.Add(me.GetText());
			ret.Add(me.GetTitle());
			ret.Add(me.GetKind());
			ret.Add(me.GetUnit());
			ret.Add(me.GetWidth());
			ret.Add(me.GetHeight());
			ret.Add(me.GetDepth());
			ret.Add(me.GetLimit());
			ret.Add(me.GetOffset());
			ret.Add(me.IsEnabled());
			ret.Add(me.GetPrefix());
			ret.Add(me.GetSuffix());
			ret.Add(BuildInfoXml(me));

			return ret;
		}

		public override ScanSettings ReadRecord(DbConnection2 reader)
		{
			int _Ordinal = ReadInt(reader, OrdinalColumn.Ordinal, 0);
			string _Id = ReadStringOrDefault(reader, IdColumn.Ordinal, null);
			string _CatalogName = ReadStringOrDefault(reader, CatalogNameColumn.Ordinal, null);
			string _SchemaName = ReadStringOrDefault(reader, SchemaNameColumn.Ordinal, null);
			string _ProcedureName = ReadStringOrDefault(reader, ProcedureNameColumn.Ordinal, null);
			string _ParameterName = ReadStringOrDefault(reader, ParameterNameColumn.Ordinal, null);
			int _ParamType = ReadInt(reader, ParamTypeColumn.Ordinal, 0);
			// The defaults passed here are 16 for data type, 255 for column size and precision, 0
			// for scale and true for nullability.
			int _DataType = ReadInt(reader, DataTypeColumn.Ordinal, 16);
			int _ColumnSize = ReadInt(reader, ColumnSizeColumn.Ordinal, 255);
			int _Precision = ReadInt(reader, PrecisionColumn.Ordinal, 255);
			int _Scale = ReadInt(reader, ScaleColumn.Ordinal, 0);
			bool _IsNullable = ReadBool(reader, IsNullableColumn.Ordinal, true);
			string _DataTypeName = ReadStringOrDefault(reader, DataTypeNameColumn.Ordinal, null);
			string _Description = ReadStringOrDefault(reader, DescriptionColumn.Ordinal, null);
			// The raw ExtraInfo text is kept in a local so it can be parsed twice below, first
			// into headers and then into a name list.
			string _rawAdvancedInfo = ReadStringOrDefault(reader, ExtraInfoColumn.Ordinal, null);
			HeaderCollection _AdvancedInfo = ReadAdvancedInfo(_rawAdvancedInfo);
			// IsRequired has no column of its own. It comes from the IsRequired entry in that
			// header collection, with false as the ParseBool default.
			bool _IsRequired = StringUtil.ParseBool((string)_AdvancedInfo.GetValue("IsRequired"), false);
			TypedList<string> _ExtraInfo = ReadInfoNames(_rawAdvancedInfo);

			ScanSettings b = new ScanSettings(
				_Ordinal, 
				_Id, 
				_CatalogName, 
				_SchemaName, 
				_ProcedureName, 
				_ParameterName, 
				_ParamType, 
				_DataType, 
				_ColumnSize, 
				_Precision, 
				_Scale, 
				_IsNullable, 
				_IsRequired, 
				_DataTypeName, 
				_Description, 
				_ExtraInfo);

			return b;
		}


		protected internal override void AppendExtraInfo(ScanSettings record, TextBuilder builder)
		{
			// Writes one AdvancedInfo element named IsRequired whose text is True or False from
			// the record's IsVisible result, for example <AdvancedInfo
			// name="IsRequired">True</AdvancedInfo>.
			builder.Append("<AdvancedInfo name=\"").Append("IsRequired").Append("\">");
			builder.Append(record.IsVisible() ? "True" : "False");
			builder.Append("</AdvancedInfo>");
		}
	}
}
