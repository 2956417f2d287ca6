/*
 * Resolves each column of a row mapping to the name it should be written under and, for dotted
 * relationship columns, to a two-part split. Initialize must run before MapColumn because it sizes
 * resolvedNames and relationParts to X.Length, and every index passed to MapColumn must be below
 * that. MapColumn picks one of four cases per index: a non-null X entry, a relationship column,
 * the external-id column, or anything else. The static IsRelationshipColumn decides the second
 * case, using the objectName read once in the constructor.
 */
namespace SalesforceConnector {
using System;
using System.CodeDom.Compiler;
using System.Security;
    internal class ColumnMapper : RowMapperBase {
        public string[] resolvedNames;
        public string[][] relationParts;
        public string objectName;

        public ColumnMapper(RowSource source, OrderSource order, ConnectionSettings settings) : 
                base(source, order, settings, true) {
            this.objectName = order.d().B();
        }

        public override void Initialize() {
            // Both arrays are replaced here, so any names resolved by earlier MapColumn calls are
            // discarded and every slot starts as null.
            resolvedNames = new string[X.Length];
            relationParts = new string[X.Length][];
        }

        public override void MapColumn(int index) {
            string colName = this.F[index];
            if ((X[index] != null)) {
                relationParts[index] = null;
                // When DataUtils.sg is true for the GetInternalName result, the raw column name
                // from F is used instead.
                resolvedNames[index] = (DataUtils.sg(SalesforceDataLoader.GetInternalName(X[index])) == false ? SalesforceDataLoader.GetInternalName(X[index]) : colName);
            } else {
                if (ColumnMapper.IsRelationshipColumn(colName, this.objectName)) {
                    relationParts[index] = new string[2];
                    // StringHelper.J gets the start and the first dot index, and H gets the first
                    // part's length plus one to step over the dot; for Account.Name the offsets
                    // are 0, 7 and 8.
                    relationParts[index][0] = StringHelper.J(colName, 0, colName.IndexOf('.'));
                    relationParts[index][1] = StringHelper.H(colName, (relationParts[index][0].Length + 1));
                    resolvedNames[index] = colName;
                } else {
                    if (colName.ToLower().Equals("externalidcolumn")) {
                        relationParts[index] = null;
                        resolvedNames[index] = colName;
                    } else {
                        // resolvedNames[index] is not assigned here, so after a fresh Initialize
                        // it stays null.
                        relationParts[index] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for a __r relationship path, or for a name that DataUtils.FY yields as
        /// exactly two parts whose first part fails DataUtils.AM against objectName. For
        /// Owner__r.Name, "__r." is at 5, 5 + 3 equals the first dot at 8, and the length 13
        /// exceeds 9, so the first test passes. A null name returns false.
        /// </summary>
        public static bool IsRelationshipColumn(string columnName, string objectName) {
            if ((columnName == null)) {
                return false;
            }

            string[] parts = DataUtils.FY(columnName, true, '.');
            if ((((columnName.IndexOf("__r.") > 0)
                        && ((columnName.IndexOf("__r.") + 3) == columnName.IndexOf("."))
                        && (columnName.Length > (columnName.IndexOf(".") + 1)))
                    || ((parts.Length == 2)
                        && (DataUtils.AM(parts[0], objectName) == false)))) {
                return true;
            }

            return false;
        }
    }
}
