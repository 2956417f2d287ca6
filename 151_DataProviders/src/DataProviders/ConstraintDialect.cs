using System;

namespace DataProviders {
	internal sealed class ConstraintDialect : SqlDialect {
		private FormatOptions formatOptions;
		private Mid table;

		public ConstraintDialect(FormatOptions options) {
			if (options == null) {
				formatOptions = FormatOptions.cdr.e();
			}
			else {
				formatOptions = options.e();
			}
		}

		///<summary>
		///<para>Sets the table being acted upon in a create/alter table query.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public void SetTable(Mid table) {
			this.table = table;
		}

        ///<summary>
        ///<para>Builds the primary key constraint for the key columns.</para>
        ///<para>For internal use only.</para>
        ///</summary>
        /// <exclude/>
        public override string GetPrimaryKeyClause(ExprList<FieldInfo2> columns) {
			SqlStringBuilder builder = new SqlStringBuilder();
			ExprEnumerator<FieldInfo2> enumerator = columns.Y();
			try {
				while (enumerator.MoveNext()) {
					FieldInfo2 column = enumerator.Current;
					if (column.P) {
						if (builder.O() > 0) {
							builder.SL(", ");
						}

						builder.SL(formatOptions.r(column.k));
					}
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			string result = null;
			if (builder.O() > 0) {
				SqlStringBuilder clause = new SqlStringBuilder();
				clause.SL("CONSTRAINT pk_");
				string text = table?.Render() + "_" + builder.ToString();
				clause.SL(KeywordValidator.wF(text).Substring(0, 8));
				clause.SL("_").SL(KeywordValidator.W().Substring(0, 8));
				clause.SL(" PRIMARY KEY(").SL(builder.ToString()).SL(")");
				result = clause.ToString();
			}

			return result;
		}
	}
}
