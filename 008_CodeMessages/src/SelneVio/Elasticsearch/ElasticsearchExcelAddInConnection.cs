using System;
using System.Data;
using System.Web;
using System.Runtime.CompilerServices;

using System.ComponentModel.Design.Serialization;

using CodeMessages;

namespace SelneVio.Elasticsearch {
  /// <summary>
  /// The Microsoft Excel connection for the EvdeFen Excel Add-In for Elasticsearch
  /// </summary>
  public class ElasticsearchExcelAddInConnection : ConnectionBase {
    /// <summary>
    /// Not referenced by any code in this class; changing it has no effect here.
    /// </summary>
    private const Int32 METADATA_CALL_INFO = 5;

    /// <summary>
    /// Column name the host reads from a table listing; the source column is "TABLE_NAME", so the
    /// two spellings must stay distinct.
    /// </summary>
    private const string TABLE_TABLE_NAME = "TableName";
    
    // Column constants
    private const string COL_COLUMNNAME = "ColumnName";
    /// <summary>
    /// These names serve both as output columns and, for IsKey, ColumnSize, IsReadOnly and
    /// Description, as the source column names in the raw metadata, so renaming one changes both
    /// sides.
    /// </summary>
    private const string COL_ISKEY = "IsKey";
    private const string COL_COLUMNSIZE = "ColumnSize";
    private const string COL_DATATYPE = "DataType";
    private const string COL_ISREADONLY = "IsReadOnly";
    private const string COL_DESCRIPTION = "Description";

    // Create a statement factory, which creates the proper types of statements
    //  to then execute.
    private StatementFactory _statementFactory = null;

    /// <summary>
    /// Instantiate a new Elasticsearch connection for the add-in
    /// </summary>
    public ElasticsearchExcelAddInConnection() : base() { }

    /// <summary>
    /// Get the schema for the element of the data set. The restrictions string array defines
    /// particular restrictions for each of the data sets.
    /// </summary>
    /// <param name="collection">String collection whether this is a view, table, or procedure call</param>
    /// <param name="restrictions">String array defining restrictions for all object data sets returned</param>
    /// <returns>Resulting data set based on the particular restrictions as requested</returns>
    internal DataTable GetSchema(String collection, String[] restrictions) {
      // Create a result set
      DataTable resultSet = new DataTable();
      
      // Set the result data type
      if (StringUtil.EqualsIgnoreCase(collection, "TABLES") || StringUtil.EqualsIgnoreCase(collection, "VIEWS")) {
        // Call the underlying metadata procedure
        String[] tableRestrictions = new String[4];
        // Slot 3 of the four-slot restriction array carries the table type; the other three stay
        // null, so only the type narrows the listing.
        tableRestrictions[3] = StringUtil.EqualsIgnoreCase(collection, "TABLES") ? "BASE TABLE" : "VIEW";
        // The metadata call always gets "TABLES", even for views; the restriction alone tells them
        // apart.
        DataTable resultSetType = ExecuteMetadataQuery("TABLES", tableRestrictions); 
        
        // Now rebuild the result set to be expected by the host
        resultSet.Columns.Add(TABLE_TABLE_NAME);
        
        // Execute the result set
        foreach(DataRow currentRow in resultSetType.Rows) {
          // NewRow copies the schema of resultSet, so the columns must be added before the loop
          // runs.
          DataRow newRow = resultSet.NewRow();
          
          // Reset to the proper row
          newRow[TABLE_TABLE_NAME] = currentRow["TABLE_NAME"];

          // Add it in
          resultSet.Rows.Add(newRow);
        }
      } else if (StringUtil.EqualsIgnoreCase(collection, "COLUMNS")) {
        // Call the underlying metadata procedure
        DataTable rawResultSet = ExecuteMetadataQuery(collection, restrictions);
        
        // Add in the columns
        resultSet.Columns.Add(COL_COLUMNNAME);
        // IsKey and IsReadOnly are typed Boolean; the other columns default to string, so raw
        // values are stored as their string forms.
        resultSet.Columns.Add(COL_ISKEY, Type.GetType("System.Boolean"));
        resultSet.Columns.Add(COL_COLUMNSIZE);
        resultSet.Columns.Add(COL_DATATYPE);
        resultSet.Columns.Add(COL_ISREADONLY, Type.GetType("System.Boolean"));
        resultSet.Columns.Add(COL_DESCRIPTION);

        // Cycle through the contents
        foreach(DataRow currentRow in rawResultSet.Rows) {
          // Each raw row must contain all six source columns, or the indexer throws and no partial
          // result is returned.
          DataRow newRow = resultSet.NewRow();
          
          // Reset to the proper row
          newRow[COL_COLUMNNAME] = currentRow["COLUMN_NAME"];
          // The same constant reads the raw row and writes the new one, so the raw metadata must
          // use identical names for these four columns.
          newRow[COL_ISKEY] = currentRow[COL_ISKEY];
          newRow[COL_COLUMNSIZE] = currentRow[COL_COLUMNSIZE];
          newRow[COL_DATATYPE] = currentRow["DATA_TYPE"];
          newRow[COL_ISREADONLY] = currentRow[COL_ISREADONLY];
          newRow[COL_DESCRIPTION] = currentRow[COL_DESCRIPTION];

          // Add it in
          resultSet.Rows.Add(newRow);
        }
      }  else {
        // Any other collection passes through unchanged, with the raw column names and
        // restrictions as given.
        resultSet = ExecuteMetadataQuery(collection, restrictions);
      }
      
      // An empty table, not null, comes back when the metadata query yields no rows for TABLES,
      // VIEWS or COLUMNS.
      return resultSet;
    }

    /// <summary>
    /// Creates a statement object that wraps a particular SQL statement. Statement objects
    /// can be reused and called multiple times by setting new parameter information.
    /// </summary>
    /// <param name="commandType">the type of command to be executed</param>
    /// <param name="sql">the SQL command to be executed</param>
    /// <returns>the new statement object</returns>
    internal Statement CreateStatement(Int32 commandType, String sql) {
      // Create the statement object and return it
      Statement statement = GetStatementFactory().CreateStatement(InnerConnection, commandType, sql);

      // Return the newly created statement
      return statement;
    }

    /// <summary>
    /// Executes a query called from a meta data call. At that point, no column or parameter information is
    /// available, so it will be necessary to execute the query to return a data reader rather than execute
    /// a statement which would return an underlying collection of params.
    /// </summary>
    /// <param name="query">The metadata query to be build dynamically at runtime</param>
    /// <returns>A result reader with the contents off the returned query.</returns>
    private	ResultReader ExecuteMetaQuery(String query, String paramName, String paramValue) {
      // Create a factory for calls (not a package 'call_')
      Statement statement = CreateStatement((Int32)CommandType.Text, query);
	
      // If there's no param name, assume no params
      if (!string.IsNullOrEmpty(paramName)) {
         // Only one named parameter is supported; paramValue may be null or empty and is still
         // sent.
         ItemList<ParameterValue> parameters = new ItemList<ParameterValue>();
         parameters.Add(new ParameterValue(paramName, paramValue));
         statement.SetCommandParameters(parameters);
      }
	
      // Now execute the query
      return statement.ExecuteReader(statement.ExecuteQuery());
    } // ExecuteMetaQuery

    /// <summary>
    /// Return the default statement factory, or create one for the specified connection if one exists.
    /// </summary>
    /// <returns>the newly created statement factory</returns>
    private StatementFactory GetStatementFactory() {
      // The factory is created lazily on first use and then reused for every statement on this
      // connection; it is not thread-guarded.
      if (_statementFactory == null) {
        _statementFactory = InnerConnection.CreateStatementFactory();
      }
      
      // Return the statement
      return _statementFactory;
    }

    /// <summary>
    /// Establishes the proper data source product name based on the particular API
    /// being used.
    /// </summary>
    /// <returns>the Data Source Provider Name recognized by the APIs</returns>
    override internal string GetDataSourceProductName() {
      // Reported to the host as the data source product name.
      return "EvdeFen Excel Add-In for Elasticsearch 2016";
    }

    /// <summary>
    /// Establishes the proper data source product version based on the particular API
    /// being used.
    /// </summary>
    /// <returns>the Data Source Provider Version recognized by the APIs</returns>
    override internal string GetDataSourceProductVersion() {
      // Fixed version string returned to the host; it is not read from the assembly.
      return "16.0.6257.0";
    }
  }
}
