using System;

namespace QueryRewriting
{
	internal partial class TableFieldWriter
		: RfcSoapConnection
	{
		/// <summary>
		/// Events go to W and are dropped when W is null.
		/// </summary>
		public override void OnLogMessage(int code, string message)
		{
			if (W != null)
			{
				W.W(code, message);
			}
		}

		public override void OnTableEnd(string tableName)
		{
			if (W != null)
			{
				W.zw(tableName);
			}
		}

		public override void OnFunctionOutput(byte[] data, string name, string type, string tableName, bool[] flags)
		{
			if (W != null)
			{
				W.dz(data, name, type, tableName, flags);
			}
		}

		public override void WriteLog(string message)
		{
			if (W != null)
			{
				W.t(message);
			}
		}

		private void ClearState()
		{
			eor.W();
			B.W();
			V.W();
			K.A();
			K.t(false);
			J.X();
			v = 0;
			y = 0;
			eos = 0;
		}

		public override int ResetAndDisconnect()
		{
			ClearState();
			return base.ResetAndDisconnect();
		}

		/// <summary>
		/// Selects the first table named DFIES_TAB, leaving it as the current table. It throws 831
		/// if no such table exists, or 432 if the index is outside 0 to row count minus 1.
		/// </summary>
		private void ReadTableField(int index, string fieldName, Segment builder)
		{
			for (int i = 0; i < GetTableCount(); i++)
			{
				SelectTable(i);
				if (this.c(base.GetCurrentTableName(), "DFIES_TAB") == 0)
				{
					break;
				}
			}
			if (this.c(base.GetCurrentTableName(), "DFIES_TAB") != 0)
			{
				throw new DataException(831, "Table parameter DFIES_TAB missing, call QueryTableFields before attempting this operation.");
			}
			if (index < 0 || index >= GetCurrentRowCount())
			{
				throw new DataException(432, "Index out of range.");
			}
			TableParameterBuilder fcv = GetCurrentTable();
			RowSet fci = fcv.GetRow(index);
			builder.J(fci.GetTextByName(fieldName));
		}

		protected internal override string GetConfigValue(AttributeExpression attribute)
		{
			string result;
			// TableFieldDecimal has to be checked before the general "TableField" prefix, or it
			// would be read as a field named "Decimal".
			if (attribute.NameEquals("TableFieldDecimal"))
			{
				int index = attribute.GetIndex();
				result = "" + J.t(index);
			}
			else if (attribute.NameEquals("CustomReadTableFunction"))
			{
				if (attribute.IsBare())
				{
					result = p.R();
				}
				else
				{
					p.J(attribute.GetValue());
					result = "";
				}
			}
			else if (attribute.GetName().StartsWith("TableField"))
			{
				// Removes the 10-character "TableField" prefix, so TableFieldLENG reads the column
				// LENG.
				string fieldName = attribute.GetName().Substring(10);
				int index2 = attribute.GetIndex();
				Segment builder = new Segment();
				ReadTableField(index2, fieldName, builder);
				result = builder.R();
			}
			else
			{
				result = base.GetConfigValue(attribute);
			}
			return result;
		}
	}
}
