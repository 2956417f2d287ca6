/*
 * Walks a parsed SQL statement and adjusts conditions on columns that map to parameters. The
 * column name is first stripped of its prefix and must then be in both the cell mapping and the
 * parameter name list. For such a column, a LIKE condition gets its value wrapped in % signs in
 * the shared value list. A mapping name starting with @@ makes the visit return null when that
 * value is empty. All other elements go to the base Translator. The value list is the caller's own
 * list object, so these edits are seen by the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SqlDialect;

namespace SelneVio {
    
    public class ExcelModifier: Translator{

        private Hashtable _cellMapping;
        private List<String> _paramNameList;
        private List<String> _paramValueList;

        public ExcelModifier(Hashtable cellMapping, List<String> paramNameList, ref List<String> paramValues) {
            this._cellMapping = cellMapping;
            this._paramNameList = paramNameList;
            this._paramValueList = paramValues;
        }

        protected override ISQLElement Visit(ISQLElement element){

            if (element is Column) {
                var column = (Column)element;

                String tableName = column.getTableName();
                String columnName = column.getColumnName();

                columnName = ExcelAdapter.TrimParameterNamePrefix(columnName);

                if (!Stringz.isEmpty(columnName) && this._cellMapping.ContainsKey(columnName)) {

                    String facilityName = (String)this._cellMapping[columnName];
                    if (this._paramNameList.IndexOf(columnName) >= 0 && !String.IsNullOrEmpty(facilityName)) {
                        int pos = this._paramNameList.IndexOf(columnName);

                        if (column.getOp() == Op.LIKE) {
                            this._paramValueList[pos] = AddWildCardForLikeExpression(this._paramValueList[pos], column.getExpr() == null ? null : column.getExpr().getTerm().getValue(null));
                        }

                        if (facilityName.StartsWith("@@")) {
                            return Stringz.isEmpty(this._paramValueList[pos]) ? null : element;
                        }
                    }
                }
            }

            return base.Visit(element);
        }
        /// <summary>
        /// Example: abc becomes %abc%; the value is left as is when escape is %, when it is null or
        /// empty, or when it already holds a %.
        /// </summary>
        private String AddWildCardForLikeExpression(String keyword, String escape) {
            if (!"%".Equals(escape) && !String.IsNullOrEmpty(keyword) && !keyword.Contains("%")) {
                return "%" + keyword + "%";
            } else {
                return keyword;
            }
        }

    }
}
