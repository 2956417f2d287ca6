/*
 * Holds one result column's settings: ResultReader fills it from a schema row and reads it in
 * GetValue to choose where the value comes from.
 */
using System;
using cos160P;
namespace cos160P
{
	internal sealed class ColumnInfo2
	{
		public System.String originalName;
		public System.String baseColumnName = "";
		public System.String columnName = "";
		public System.Type dataType;
		public ColumnSource tableField;
		public ConstantSpec formulaField;
		public Hvk annotations = null;
		public System.Boolean isTrialRestricted = false;
		public System.Boolean isFormulaEnabled = true;
		public System.Boolean isFieldEnabled = true;
		public System.Boolean isHidden = false;
		/// <summary>
		/// -1 means no position in a vector row, so GetValue leaves that value's text null.
		/// </summary>
		public System.Int32 vectorIndex = -1;
		public System.Int32 sourceIndex;
		public System.Int32 targetIndex;
		internal static System.Char[] ReservedCharacters;
		public ColumnInfo2()
		{
		}
	}
}
