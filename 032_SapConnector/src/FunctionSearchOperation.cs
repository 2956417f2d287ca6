/*
 * Lists RFC functions by invoking RFC_FUNCTION_SEARCH with the filter input as FUNCNAME, then
 * writing one output row per row of the first result table. The known columns FUNCNAME and
 * GROUPNAME become Name and Group, and every other column is written under its own trimmed name.
 * cs.disconnect runs in the finally block, before any output is written.
 */
using System;


namespace SapConnector {
  internal class FunctionSearchOperation : RfcFunctionOperationBase, IRfcFunction {
    public string GetDescription() {
      string retValue = "<rsb:info desc='Lists available RFC functions.'>" + RfcDocConstants.CommonParams +
        "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
        "<input name='Filter' desc='Use this attribute for filtering out the output (for example &apos;RFC*&apos; will list only the RFC functions on the server).' default='RFC*'/>" +
        "<output name='Name' desc='The name of the function in the current entry.'/>" +
        "<output name='Group' desc='The group name for the function.'/>" +
        "<output name=sap:* desc='The attribute names will be determined by SAP.'/>" +
        "</rsb:info>";
      return retValue;
    }

    public void Execute(ITableConnection setParams) {
      try {
        BaseCommandSetup(setParams);

        cs.setFunctionName("RFC_FUNCTION_SEARCH");
        cs.invokeRFCFunction();
        // The filter is read under the lowercase key "filter". It is set after invokeRFCFunction
        // and before getdata.
        cs.setInputValue("FUNCNAME", setParams.GetFieldType("filter") );
        cs.getdata();
      }catch(RfcException e){
        if(this.lastIsException && !CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("RFCUrl"))){
          throw MessageCatalog.CreateException("Function Search", "ERROR: {0}. Message: {1}", new object[] { lastErrorno, lastErrormsg });
        }
        throw e;
      }finally{
        cs.disconnect();
      }

      // Only the table at index 0 is read.
      cs.setActiveTable(0);
      String funcname = "";
      String tableName = "";
      String value = "";
      for(int row = 0;row<cs.getTableRowCount();row++){
        cs.setTableRow(row);
        for(int col = 0;col<cs.getColumnCount();col++){
          // Column names and values are trimmed, so a value such as "RFC_PING   " is written as
          // "RFC_PING".
          tableName = cs.getColumnName(col).Trim();

          // When a codepage is configured, the column bytes are decoded with it; otherwise
          // BytesToString is used.
          if(!CommonHelpers.IsNullOrEmpty(this.codepage)){
            value = CommonHelpers.GetStringWithEncoding(cs.getColumnValue(col), this.codepage).Trim();
          }else{
            value = CommonHelpers.BytesToString(cs.getColumnValue(col)).Trim();
          }

          if(tableName.Equals("FUNCNAME")){
            funcname = value;
            setParams.SetFieldValue("Name", value);
          }else if(tableName.Equals("GROUPNAME")){
            setParams.SetFieldValue("Group", value);
          }else{
            setParams.SetFieldValue(tableName, value);
          }
        }
        // funcname is declared outside the row loop, so a row without a FUNCNAME column is keyed
        // by the previous row's name.
        setParams.SetParameter(funcname, null);
      }
    }
  }//FunctionSearchOperation

}// namespace
