/*
 * Invokes a named RFC function with caller-supplied scalar parameters and table cells, then
 * flattens the resulting tables into output rows. Execute runs BaseCommandSetup and then calls cs
 * in a fixed order: setFunctionName, invokeRFCFunction, the param:* and InputTable* assignments,
 * and getdata, with cs.disconnect in a finally block. Output is written only after that block, one
 * row per table row, listing each column's index, name and decoded value, followed by the export
 * parameters. An RfcException is reported with the stored error number and message when an RFCUrl
 * was given, and is otherwise rethrown.
 */
using System;


namespace SapConnector {
  internal class CallFunctionOperation : RfcFunctionOperationBase, IRfcFunction {
    public string GetDescription() {
      string retValue = "<rsb:info desc='Calls the specified RFC function.'>" + RfcDocConstants.CommonParams +
        "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
        "<input name='Function' desc='The RFC function to invoke.' required='true'/>" +
        "<input name='Filter' desc='Use this attribute for filtering the tables in the output.' default=''/>" +
        "<input name=param:* desc='The parameters to pass to the function.' default=''/>" +
        "<input name='InputTableName#'   desc='The name of a table for a given input if inserting on a table parameter.' default=''/>" +
        "<input name='InputTableColumn#' desc='The name of a column on a table for a given input if inserting on a table parameter.' default=''/>" +
        "<input name='InputTableValue#'  desc='The value to insert into a given table if inserting on a table.' default=''/>" +
        "<input name='InputTableRow#'    desc='The row number to insert a value to a given table on.' default=''/>" +
        "<output name='Table' desc='The table name of the current output.'/>" +
        "<output name='Row' desc='The row index of the current output.'/>" +
        "<output name='Column' desc='The column index of the current output.'/>" +
        "<output name='Name' desc='The name of the current output column.'/>" +
        "<output name='Value' desc='The value of the current output item in the table.'/>" +
        "<output name='Name' desc='The name of the output parameter. This represents a single value and not a value in a table.'/>" +
        "<output name='Value' desc='The value of the output parameter. This represents a single value and not a value in a table.'/>" +
        "</rsb:info>";
      return retValue;
    }

    public void Execute(ITableConnection setParams) {
      try {
        BaseCommandSetup(setParams);

        // Set the function name
        cs.setFunctionName(setParams.GetFieldType("Function"));

        // Call and exec
        cs.invokeRFCFunction();

        // Each param:* input names a function parameter by its suffix. The suffix is compared as
        // given against the lowercased parameter name, so "param:rowcount" matches a parameter
        // named ROWCOUNT, and every matching index receives the value.
        string[] param = setParams.GetTableList().GetNames("param:*");
        if(param != null && param.Length > 0){
          for(int m=0;m<param.Length;m++){
            // Skips the "param:" prefix, which is the length of "param" plus one for the colon.
            string name = param[m].Substring( "param".Length + 1 );
            string value = setParams.GetFieldType( param[m] );
            for(int p=0;p<cs.getFunctionCount();p++){
              if(cs.getFunctionName(p).ToLower().Equals(name)){
                cs.setFunctionValue(p, value);
              }
            }
          }
        }

        if(setParams.GetFieldCount("InputTableName") > 0) {

          // The four InputTable* lists are read in parallel by index, so a mismatch in their
          // counts is rejected before any value is written.
          if(!(setParams.GetFieldCount("InputTableName") == setParams.GetFieldCount("InputTableColumn")
                && setParams.GetFieldCount("InputTableName") == setParams.GetFieldCount("InputTableValue")
                && setParams.GetFieldCount("InputTableName") == setParams.GetFieldCount("InputTableRow"))){
            throw MessageCatalog.CreateException("Function Call", "An equal number of input values for the table names, table columns, table values, and table rows must be specified.", new object[0]);
          }

        for(int i=0;i<setParams.GetFieldCount("InputTableName");i++){
            String tableName = setParams.GetFieldValue("InputTableName", i).ToUpper();
            String tableColumn = setParams.GetFieldValue("InputTableColumn", i).ToUpper();
            String tableValue = setParams.GetFieldValue("InputTableValue", i);
            int tableRow = CommonHelpers.ParseInteger(setParams.GetFieldValue("InputTableRow", i));

            // Only the first table whose name equals the uppercased InputTableName is used. Names
            // that match no table or column are ignored without error.
            for(int h=0;h<cs.getTableCount();h++){
              cs.setActiveTable(h);
              if(tableName.Equals(cs.getTableParameterName())){
                for(int p=0;p<cs.getColumnCount();p++){
                  if(tableColumn.Equals(cs.getColumnName(p))){
                    // Grows the table so the target row exists; rows are zero-based, so row 2 on a
                    // one-row table sets the row count to 3.
                    if(cs.getTableRowCount() < tableRow+1){
                      cs.setTableRowCount(tableRow+1);
                    }
                    cs.setTableRow(tableRow);
                    cs.setColumnValue(p, tableValue);
                    break;
                  }
                }
                // Stops searching after the matching table whether or not a column matched, which
                // leaves that table active.
                break;
              }
            }
          }
        }

        cs.getdata();

      }catch(RfcException e){
        // The catalog message replaces the original exception only when lastIsException is set and
        // the connection uses an RFCUrl.
        if(this.lastIsException && !CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("RFCUrl"))){
          throw MessageCatalog.CreateException("Function Call", "ERROR: {0}. Message: {1}", new object[] { lastErrorno, lastErrormsg });
        }
        throw e;
      }finally{
        cs.disconnect();
      }

      // Output tables
      string filter = setParams.GetFieldType("Filter");
      // An empty Filter passes every table; otherwise the table parameter name must match the
      // pattern.
      for(int i=0;i<cs.getTableCount();i++){
        cs.setActiveTable(i);
        if(filter.Length == 0 || PatternMatcher.Matches( cs.getTableParameterName(),filter) ) {
          for(int j=0;j<cs.getTableRowCount();j++){
            cs.setTableRow(j);
            setParams.SetFieldValue("Table", cs.getTableParameterName());
            setParams.SetFieldValue("Row", "" + j);

            for(int k=0;k<cs.getColumnCount();k++){
              // Column#, Name# and Value# repeat once per column within the same output row, so a
              // row with three columns carries three of each.
              setParams.SetFieldValue("Column#","" + k);
              setParams.SetFieldValue("Name#", cs.getColumnName(k));

              // When a codepage is configured, raw column bytes are decoded with that encoding;
              // otherwise BytesToString is used.
              if(!CommonHelpers.IsNullOrEmpty(this.codepage)){
                setParams.SetFieldValue("Value#", CommonHelpers.GetStringWithEncoding( cs.getColumnValue(k), this.codepage) );
              }else{
                setParams.SetFieldValue("Value#", CommonHelpers.BytesToString(cs.getColumnValue(k)) );
              }
            }

            // Export parameters are appended to every table row. They therefore appear only when
            // at least one selected table has rows.
            for(int k=0;k<cs.getExportCount();k++){
              setParams.SetFieldValue("Name#", cs.getExportColumnName(k));
              setParams.SetFieldValue("Value#", cs.getExportColumnValue(k));
            }
            // Ends the current output row before the next table row starts.
            setParams.ClearParameters();
          }
        }
      }
    }
  }//CallFunctionOperation

}// namespace
