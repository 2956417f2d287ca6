/*
 * Describes the columns of one sheet. The sheet's column list comes from SkS.U, and one record per
 * column is written to the request. The records follow a fixed RowId record marked as key and
 * read-only. Names given in headernames, split on commas, replace the sheet's names by position.
 */
namespace rxo220u {
    internal class SkG : SkS, fV {

        public string yg() {
            string result = "";
            return result;
        }

        public void HQ(cef request) {
            if (!SkS.m(request)) {
                throw Skh.Y("GetHeaderException", "This Excel file version is not supported.", new object[0]);
            }
            string sheet = request.kc("sheet");
            if (pO.YF(sheet)) {
                throw Skh.Y("GetHeaderException", "You must specify a sheet", new object[0]);
            }
            cud<SZY> sheetColumns = SkS.U(request, sheet);
            string[] columnNames = new string[sheetColumns.w()];
            string[] internalNames = new string[sheetColumns.w()];
            string[] dataTypes = new string[sheetColumns.w()];
            string[] headerNames = new string[0];
            string headerNamesValue = request.kc("headernames");
            if (!pO.YF(headerNamesValue)) {
                headerNames = pO.bE(headerNamesValue, ",");
            }
            for (int index = 0; index < sheetColumns.w(); index++) {
                SZY column = sheetColumns.A(index);
                if (index < headerNames.Length) {
                    columnNames[index] = headerNames[index];
                } else {
                    columnNames[index] = column.I;
                }
                internalNames[index] = column.dpf;
                // This check runs after the override, so an override entry for which pO.YF holds
                // also falls back to the internal name.
                if (pO.YF(columnNames[index])) {
                    columnNames[index] = internalNames[index];
                }
                dataTypes[index] = column.W;
            }
            // RowId is put at index 0 so SkS.T sees it together with the column names. Only
            // entries 1 onward are copied back. For columns {A,B}, T receives {RowId,A,B}, and its
            // entries 1 and 2 become the two column names.
            string[] allNames = new string[columnNames.Length + 1];
            allNames[0] = "RowId";
            cuW.n(columnNames, 0, allNames, 1, columnNames.Length);
            allNames = SkS.T(allNames);
            cuW.n(allNames, 1, columnNames, 0, columnNames.Length);
            // The RowId record is finished with FL before any column record, so it always comes
            // first.
            request.aa("ColumnName", "RowId");
            request.aa("InternalColumnName", "RowId");
            request.aa("DataTypeName", "int");
            request.aa("IsKey", "true");
            request.aa("IsReadOnly", "true");
            request.aa("Description", "The auto generated primary key of the table");
            request.FL();
            for (int index = 0; index < columnNames.Length; index++) {
                request.aa("ColumnName", columnNames[index]);
                request.aa("InternalColumnName", internalNames[index]);
                request.aa("DataTypeName", dataTypes[index]);
                request.aa("IsKey", "false");
                request.aa("IsReadOnly", "false");
                request.aa("Description", "The column is auto generated and mapped to a column in the worksheet");
                request.FL();
            }
        }

    }

}
