/*
 * Describes an RFC function's interface without calling getdata. After setFunctionName and
 * invokeRFCFunction, it writes the request parameters, then the response parameters, then every
 * table column, each as its own output row. Request parameters whose type is Table or Structure
 * are recorded, so that columns of those tables are labelled REQUESTCOLUMN and columns of all
 * other tables RESPONSECOLUMN. cs.disconnect runs in the finally block, before any output is
 * written.
 */
using System;


namespace SapConnector {
  internal class FunctionInfoOperation : RfcFunctionOperationBase, IRfcFunction {
    public string GetDescription() {
      string retValue = "<rsb:info desc='Retrieves information about the request and response parameters for the specified RFC function.'>" + RfcDocConstants.CommonParams +
        "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
        "<input name='Function' desc='The RFC function to retrieve information.' required='true'/>" +
        "<output name='ParamType' desc='The type of function parameter.' values='REQUEST,RESPONSE,RESPONSECOLUMN'/>" +
        "<output name='ParamName' desc='The function parameter name.'/>" +
        "<output name='ColType'   desc='The type of column.'/>" +
        "<output name='ColLength' desc='The length of the column in bytes.'/>" +
        "<output name='TableName' desc='The name of the table if applicable.'/>" +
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
      }catch(RfcException e){
        if(this.lastIsException && !CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("RFCUrl"))){
          throw MessageCatalog.CreateException("Function Info", "ERROR: {0}. Message: {1}", new object[] { lastErrorno, lastErrormsg });
        }
        throw e;
      }finally{
        cs.disconnect();
      }

      // Holds the names of request parameters of type Table or Structure, which are consulted when
      // the table columns are classified below.
      ColumnIndex TABLES = new ColumnIndex();

      for(int i =0;i<cs.getFunctionCount();i++){
        String ParamName = cs.getFunctionName(i);

        setParams.SetFieldValue("ParamType", "REQUEST");
        setParams.SetFieldValue("ParamName", ParamName);
        setParams.SetFieldValue("ColLength", "" +cs.getFunctionLength(i));

        // ColType is used here only to classify the parameter and is not written to the request
        // row.
        string ColType = GetColType( cs.getFunction(i) );

        if(ColType.Equals("Table") || ColType.Equals("Structure")) {
          TABLES.Add( ParamName );
        }
        // Request and response rows are closed with SetParameter keyed by the parameter name,
        // while column rows are closed with ClearParameters.
        setParams.SetParameter(ParamName, null);
      }

      //Response
      for(int i =0;i<cs.getExportCount();i++){
        String ParamName = cs.getExportColumnName(i);
        setParams.SetFieldValue("ParamType", "RESPONSE");
        setParams.SetFieldValue("ParamName", ParamName);
        setParams.SetFieldValue("ColLength", "" + cs.getExportLength(i));
        setParams.SetParameter(ParamName, null);
      }

      // Each table is activated in turn, so that getColumnCount and the column getters refer to
      // it.
      for(int i =0;i<cs.getTableCount();i++){
        cs.setActiveTable(i);
        String tableName = cs.getTableParameterName();
        for(int t =0;t<cs.getColumnCount();t++){
          String ParamName = cs.getColumnName(t);
          int ColType = cs.getColumnType(t);
          int ColLength = cs.getColumnLength(t);

          setParams.SetFieldValue("TableName", tableName);
          // A table whose name was recorded as a Table or Structure request parameter yields
          // REQUESTCOLUMN rows; every other table yields RESPONSECOLUMN rows.
          setParams.SetFieldValue("ParamType", TABLES.Contains(tableName) ? "REQUESTCOLUMN" : "RESPONSECOLUMN" );
          setParams.SetFieldValue("ParamName", ParamName);
          setParams.SetFieldValue("ColType", GetColType(ColType) );
          setParams.SetFieldValue("ColLength", "" + ColLength);
          setParams.ClearParameters();
        }
      }
    }
  }//FunctionInfoOperation

}// namespace
