/*
 * Runs a saved query and emits one output row per result row, with each column named after the
 * query's original field name. Execute applies the connection settings, then sets the workspace,
 * query name and user group and loads the query info. After that it applies the limit, the
 * selection criteria and the variant before executeQuery. HasError is cleared before getQueryInfo
 * and before executeQuery, so in the catch block it reflects an error reported through
 * ReadFieldIndexed during those steps. A failure whose message contains NO_DATA_SELECTED ends the
 * call with no rows, any other failure is rethrown, and Builder.disconnect runs in every case.
 */
using System;


namespace SapConnector {
  internal class ExecuteQueryOperation : RfcConnectionBase, IRfcFunction {
    public string GetDescription() {
      string retValue = "<rsb:info desc='Get columns and data from a table.'>" + RfcDocConstants.CommonParams +
        "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
        "<input name='UserGroup' desc='The user group to return queries for.' required='true' />" +
        "<input name='Queryname' desc='The name of the query.' required='true'/>" +
        "<input name='Variant' desc='Variant value for the query.'/>" +
        "<input name='Workspace' desc='The workspace to use when executing the query.' values='Global,Local' default='Global'/>" +
        "<input name='Limit' desc='The maximum number of results to return.' default='100'/>" +
        "<input name='ParamIndex#' desc='The index for the entered parameter.' />" +
        "<input name='ParamUpperLimit#' desc='The upper limit for the entered parameter.'/>" +
        "<input name='ParamLowerLimit#' desc='The lower limit for the entered parameter.'/>" +
        "<input name='ParamRangeOption#' desc='The range option to use for the entered parameter.' values='EQ,NE,GT,LT,GE,LE,BT,NB,CP,NP'/>" +
        "<input name='ParamName#' desc='The name for the entered parameter.'/>" +
        "<output name='*' desc='The output column names will vary for each query.'/>" +
        "</rsb:info>";
      return retValue;
    }

    public void Execute(ITableConnection setParams) {
      try {
        ApplyConnectionSettings(setParams);

        String userGroup = setParams.GetFieldType("UserGroup");
        
        // An empty value or "global" selects workspace 1 and "local" selects 0, compared
        // case-insensitively. Any other value leaves the workspace unset here.
        if(CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("Workspace"))){
          Builder.setQueryWorkspace(1);
        }else if( setParams.GetFieldType("Workspace").ToLower().Equals( "global" ) ){
          Builder.setQueryWorkspace(1);
        }else if( setParams.GetFieldType("Workspace").ToLower().Equals( "local" ) ){
          Builder.setQueryWorkspace(0);
        }
        
        Builder.setQueryName( setParams.GetFieldType("Queryname") );
        Builder.setQueryGroup( userGroup );
        this.HasError=false;
        Builder.getQueryInfo();
        
        // Clears any error flagged during getQueryInfo that did not raise an exception, so a later
        // catch reports only errors from the steps below.
        this.HasError=false;
        

        // Without a Limit value, setMaxQueryResults is not called.
        if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("Limit"))){
          Builder.setMaxQueryResults( CommonHelpers.ParseInteger( setParams.GetFieldType("Limit") ) );
        }


        // Add the selection criteria
        if(!(setParams.GetFieldCount("ParamIndex") == setParams.GetFieldCount("ParamUpperLimit")
            && setParams.GetFieldCount("ParamUpperLimit") == setParams.GetFieldCount("ParamLowerLimit")
            && setParams.GetFieldCount("ParamLowerLimit") == setParams.GetFieldCount("ParamRangeOption")
            && setParams.GetFieldCount("ParamLowerLimit") == setParams.GetFieldCount("ParamName"))){
          throw MessageCatalog.CreateException("Execute Query",
              "An error occurred while reading the selection criteria.", new object[0]);
        }
        
        for(int index=0;index<setParams.GetFieldCount("ParamIndex");index++){
          int ptrRow = CommonHelpers.ParseInteger(setParams.GetFieldValue("ParamIndex", index));
          String upperLimit = setParams.GetFieldValue("ParamUpperLimit", index);
          String lowerLimit = setParams.GetFieldValue("ParamLowerLimit", index);
          String rangeOption = setParams.GetFieldValue("ParamRangeOption", index);

          int rangeOptionValue=0;
          // ParamIndex must lie between 0 and getNoOfQueryParameters, inclusive.
          if(!(ptrRow >= 0 && ptrRow <= Builder.getNoOfQueryParameters())){
            throw MessageCatalog.CreateException(
            "Execute Query",
            "The specified parameter {0} is not recognized as a valid selection criteria.",
            new object[] { setParams.GetFieldType("ParamName") });
          }

          // Convert the text range option to its numeric value
          if( rangeOption.Equals("EQ") ){
            rangeOptionValue = 0;
          }else if( rangeOption.Equals("NE") ){
            rangeOptionValue = 1;
          }else if( rangeOption.Equals("GT") ){
            rangeOptionValue = 2;
          }else if( rangeOption.Equals("LT") ){
            rangeOptionValue = 3;
          }else if( rangeOption.Equals("GE") ){
            rangeOptionValue = 4;
          }else if( rangeOption.Equals("LE") ){
            rangeOptionValue = 5;
          }else if( rangeOption.Equals("BT") ){
            rangeOptionValue = 6;
          }else if( rangeOption.Equals("NB") ){
            rangeOptionValue = 7;
          }else if( rangeOption.Equals("CP") ){
            rangeOptionValue = 8;
          }else if( rangeOption.Equals("NP") ){
            rangeOptionValue = 9;
          }

          // The first call selects the parameter by index and the second sets the limits and
          // option on that selection, so the two calls must stay in this order.
          Builder.setParameter(ptrRow);
          Builder.setParameter(upperLimit, lowerLimit, rangeOptionValue, 0);
        }

        // The variant is XML-unescaped before it is passed on, so an entity such as &amp; becomes
        // its character.
        if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("Variant"))) Builder.setQueryVariant( CommonHelpers.UnescapeXmlEntities( setParams.GetFieldType("Variant") ) );

        
        this.HasError=false;
        Builder.executeQuery();
        
        this.HasError=false;
        // Logging requires a non-empty LogFile and a Verbosity of at least 3.
        if(this.LogFile!=null && this.LogFile.Length > 0 && this.Verbosity >= 3) {
          TraceWriter.getFile(this.LogFile).println( 3, "Executed query " + setParams.GetFieldType("Queryname") + ", found " + Builder.getTotalDataRows() + " results.");
        }


        // Builder.setRow selects each result row before its columns are read by index.
        for(int rowm=0;rowm<Builder.getTotalDataRows();rowm++){
          Builder.setRow( rowm );
          for(int m=0;m<Builder.getNoOfColumns();m++){
            String fieldName = "";

            if(!CommonHelpers.IsNullOrEmpty(this.Charset)){
              fieldName = CommonHelpers.GetStringWithEncoding( Builder.getColumn( m ), this.Charset );
              // The output field name is the trimmed QueryFieldsOriginalName entry for column m,
              // converted by ToSimpleSlug. The value is decoded with Charset when it is set, and
              // with BytesToString otherwise.
              setParams.SetFieldValue( CommonHelpers.ToSimpleSlug(Builder.Config("QueryFieldsOriginalName[" + m + "]").Trim()), fieldName);
            }else{
              fieldName = CommonHelpers.BytesToString( Builder.getColumn( m ) );
              setParams.SetFieldValue( CommonHelpers.ToSimpleSlug(Builder.Config("QueryFieldsOriginalName[" + m + "]").Trim()), fieldName);
            }
            // Column values are logged only for the first row, where rowm is 0.
            if(rowm == 0 && this.LogFile!=null && this.LogFile.Length > 0 && this.Verbosity >= 3 ){
              TraceWriter.getFile(this.LogFile).println( 3, "Found result value \"" + fieldName + "\", for SAP Query column [" + Builder.Config("QueryFieldsOriginalName[" + m + "]").Trim() + "]." );
            }
          }
          // Ends the output row after all of its columns are set.
          setParams.ClearParameters();
        }
      }catch(System.Exception e){
        String error = e.Message;

        // A message containing NO_DATA_SELECTED is treated as an empty result and swallowed.
        if(error.IndexOf("NO_DATA_SELECTED") == -1){
          // With an RFCUrl and a flagged error, the recorded ErrorCode and ErrorMessage replace
          // the exception text. Otherwise the message is rewrapped as a ConnectorException, and
          // this includes exceptions raised by the checks above.
          if(this.HasError && !CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("RFCUrl"))){
            throw MessageCatalog.CreateException("Execute Query", "ERROR: {0}. Message: {1}", new object[] { ErrorCode, ErrorMessage });
          }
          throw new ConnectorException(error);
        }
      }finally{
        Builder.disconnect();
      }
    }
  }//ExecuteQueryOperation

}// namespace
