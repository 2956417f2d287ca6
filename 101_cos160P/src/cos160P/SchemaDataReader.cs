/*
 * Adapts an IDataReader to DataReaderBase. The constructor takes the schema table given, or the
 * reader's own, and turns each schema row into a column description. GetValue uses that
 * description to convert each value by its SystemDataType attribute unless SetConversion switched
 * conversion off. MoveNext advances the reader and remembers whether a row is current. Close
 * closes the reader and then calls the owner.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace cos160P {
	sealed class SchemaDataReader : DataReaderBase {
		private IDataReader dr;
		private List<HOT> columnList;
		private ReaderOwner c;


		internal SchemaDataReader(ReaderOwner c, IDataReader dr)
			: this(c, dr, null) {
		}

		/// <summary>
		/// dataExist is false until MoveNext first succeeds.
		/// </summary>
		bool dataExist = false;
		bool do_TypeConvert = true;
		/// <summary>
		/// The constructor always replaces this table, either with the one passed in or with the
		/// reader's schema table.
		/// </summary>
		System.Data.DataTable dt = new System.Data.DataTable();
		internal SchemaDataReader(ReaderOwner c, IDataReader dr, System.Data.DataTable dt) {
			this.dr = dr;
			this.c = c;

			if (dt == null) {
				this.dt = dr.GetSchemaTable();
			} else {
				this.dt = dt;
			}
			// GetValue looks up columnList[i], so the list follows the schema rows' order.
			columnList = CreateColumnList(this.dt);
		}



		private List<HOT> CreateColumnList(DataTable dt) {
			// A null schema yields no columns, so GetResultCount returns 0.
			if (dt == null) {
				return new List<HOT>();
			} else {
				List<HOT> list_columnProp = new List<HOT>();
				foreach (DataRow schemaRowInfo in dt.Rows) {
					list_columnProp.Add( TableName_createColumnProp(schemaRowInfo));
				}
				return list_columnProp;
			}
		}

		/// <summary>
		/// Builds one column description from a schema row. A DBNull BaseTableName becomes "", and
		/// a DBNull IsKey counts as false.
		/// </summary>
		private HOT TableName_createColumnProp(DataRow schemaRowInfo) {
			//列名
			string columnName = (string)schemaRowInfo["ColumnName"];

			//テーブル名
			string tableName = (schemaRowInfo["BaseTableName"] == System.DBNull.Value) ? "" : (string)schemaRowInfo["BaseTableName"];

			//キー？
			bool isKey = (schemaRowInfo["IsKey"] != System.DBNull.Value && (bool)schemaRowInfo["IsKey"]);

			//列N
			int columnOrdinal = (int)schemaRowInfo["ColumnOrdinal"];

			string nettype = ParameterResolver.f((Type)schemaRowInfo["DataType"]);

			//読取専用
			bool readOnly = (this.dt.Columns.Contains("IsReadOnly") && BoolParser.o(("" + schemaRowInfo["IsReadOnly"]).ToLowerInvariant()));

			string additionalTableInfo = "";
			HOT cProperty = SchemaHelper.BuildColumnRow("EvdeFen", "MSProject", tableName, columnName, columnOrdinal, nettype, isKey, readOnly, additionalTableInfo);
			// The flag is kept as lowercase text, "false" when the schema lacks the column. A
			// DBNull value becomes "".
			cProperty.SetAttr("IsExpression",this.dt.Columns.Contains("IsExpression") ? ("" + schemaRowInfo["IsExpression"]).ToLowerInvariant() : "false");
			return cProperty;
		}


		/// <summary>
		/// カラム情報の取得
		/// </summary>
		public override List<HOT> GetColumnList() {
			return columnList;
		}

		public void SetConversion(bool flg) {
			do_TypeConvert = flg;
		}

		/// <summary>
		/// 抽出結果から値を取得
		/// </summary>
		public override object GetValue(int i) {
			// The raw value at ordinal i is converted with column i's description.
			object result = dr.GetValue(i);

			HOT colDef = columnList[i];
			result = TypeConvert(result, colDef);

			return result;
		}

		/// <summary>
		/// DBNull becomes null, and the two marker strings become bools even with conversion off.
		/// Otherwise values go to the column's type, but only IConvertible values are changed.
		/// </summary>
		private object TypeConvert(object source, HOT colDef) {
			if (source == System.DBNull.Value) {
				return null;
			} else {
				string ssource = source as string;
				if (ssource != null && ssource == "__0_false__") {
					return false;
				} else if (ssource != null && ssource == "__1_true__") {
					return true;
				} else if (do_TypeConvert == false) { 
					return source;

				} else {
					if (source != null) {
						string realDataType = colDef.GetAttr("SystemDataType");

						if(typeof(bool) == ParameterResolver.X(realDataType))
						{
							if(ssource != null) {
								// The comparison is case-sensitive, so for example "True" or "yes"
								// gives false.
								if(ssource == "true" || ssource == "1" || ssource == "__1_true__") {
									source = true;
								}else{
									source = false;
								}
							}else{
								// For a non-string value, for example the number 0 gives false and
								// any other number gives true.
								source = System.Convert.ToBoolean(source);
							}
						} else {
						// 型を変換するためには、変換元であるsourceがIConvertibleの実装クラスのインスタンスである必要がある。
						// 変換元のものがIConvertibleの実装クラスのインスタンスであるかチェック
							if (source is IConvertible) {
								// IConvertibleを使用して、指定タイプへ変換を実行
								source = System.Convert.ChangeType(source, ParameterResolver.X(realDataType));
							}
						}
					}
					return source;

				}

			}
		}

		/// <summary>
		/// 現在のレコードを読み込んでいるか
		/// </summary>
		public override bool HasCurrent() {
			// Reflects only the last MoveNext, so it is false after the reader is exhausted.
			return dataExist;
		}

		/// <summary>
		/// 次のレコードを読み込む
		/// </summary>
		public override bool MoveNext() {
			dataExist = dr.Read();
			return dataExist;
		}

		/// <summary>
		/// 抽出結果を終了
		/// </summary>
		public override void Close() {
			dr.Close();
			// The owner is called after the reader closes; an exception from dr.Close skips this
			// call.
			c.y();
		}

		/// <summary>
		/// データを取得したかを返す
		/// </summary>
		public override bool GetHasRows() {
			bool hasRow;
			// Only DbDataReader exposes HasRows, so any other IDataReader reports false even when
			// rows exist.
			if (dr is System.Data.Common.DbDataReader) {
				hasRow = ((System.Data.Common.DbDataReader)dr).HasRows;
			} else {
				hasRow = false;
			}
			return hasRow;
		}

		public override DataTable GetScriptSchema() {
			return dt;
		}

		public override int GetResultCount() {
			return columnList.Count; // 結果として返ってくる行数ではない
		}
	}
}
