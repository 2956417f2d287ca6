/*
 * Emits one metadata row for each input and result column of the archive procedure named in the
 * request, and only on cloud instances. Configure reads the schema, catalog and procedure names
 * into fields, and every row written later repeats them. AddParameters chooses a parameter set by
 * a case-insensitive name match. Every path ends in WriteParameter, which fills the request's
 * current row and emits it; direction 1 marks an input and 4 marks a result column.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Xml.Schema;
using System.Web;
using System.ComponentModel;
using EvdeFen.ODBCm;
using System.Transactions;

namespace JiraConnector{
	/// <summary>
	/// The Procedureparameters Table Reader is static and returns a record of details for each parameter of each stored procedure available.
	/// </summary>
internal class ArchiveProcedureParameters : JiraTableBase, ExecutableOperation {
    /// <summary>
    /// These three fields are set once in Configure and copied onto every emitted row, so Configure
    /// must run before any row is written.
    /// </summary>
    private string schemaName;
    private string catalogName;
    private string procedureName;
    
    public void Configure(OperationRequest request) {
      ApplyConnectionSettings(request);
      schemaName = Request.GetInput("SchemaName");
      
      catalogName = Connection.GetCatalogName();
      
      procedureName = Request.GetInput("ProcedureName");
      
      if (IsCloudInstance) {
        AddParameters();
      }
    }
    
    /// <summary>
    /// Any procedure name other than these two produces no rows and raises no error.
    /// </summary>
    private void AddParameters() {
      if (ConnectionStringParser.EqualsIgnoreCase(procedureName, "CreateArchivedIssuesExport")) {
        AddArchiveExportParameters();
      }
      else if (ConnectionStringParser.EqualsIgnoreCase(procedureName, "ArchiveIssuesJQL")) {
        AddArchiveJqlParameters();
      }
    }

    /// <summary>
    /// Inputs are written before result columns, so they come first in the output. None of the
    /// inputs is required, and only IgnoreTaskResult has a non-null default, the string "false".
    /// </summary>
    private void AddArchiveExportParameters() {
      AddInput("ArchivedDateAfter", "List issues archived after a specified date.", "string", false);
      AddInput("ArchivedDateBefore", "List issues archived before a specified date.", "string", false);
      AddInputWithDefault("IssueTypes", "List archived issues with specified issue type ID(s).", "string", false, null);
      AddInputWithDefault("ArchivedBy", "List archived issues archived by specified account ID(s).", "string", false, null);
      AddInputWithDefault("Projects", "List archived issues with specified project key(s).", "string", false, null);
      AddInputWithDefault("Reporters", "List archived issues with specified reporter account ID(s).", "string", false, null);
      AddInputWithDefault("IgnoreTaskResult", "Whether or not to ignore the result of the task by not waiting till it completes.", "boolean", false, "false");

      AddResultColumn("Success", "This value shows whether the operation was successful or not.", "boolean");
      AddResultColumn("Error", "The error message if the procedure failed.", "string");
    }

    /// <summary>
    /// Writes one optional JQL input followed by two integer result columns.
    /// </summary>
    private void AddArchiveJqlParameters() {
      AddInput("JQL", "The input JQL.", "String", false);

      AddResultColumn("NumberOfIssuesArchived", "This value shows the number of archived issues.", "integer");
      AddResultColumn("NumberOfSubtasksArchived", "This value shows the number of archived subtasks.", "integer");
    }

    /// <summary>
    /// Shorthand for an input whose default is null.
    /// </summary>
    private void AddInput(string name, string description, string type, bool required) {
      AddInputWithDefault(name, description, type, required, null);
    }
    
    private void AddInputWithDefault(string name, string description, string type, bool required, string defaultValue) {
      WriteParameter(1, name, type, description, required, defaultValue);
    }
    
    /// <summary>
    /// Result columns are never marked required and never carry a default.
    /// </summary>
    private void AddResultColumn(string name, string description, string type) {
      WriteParameter(4, name, type, description, false, null);
    }
    
    /// <summary>
    /// Callers here pass only 1 or 4. Any value other than 4 is written as INPUT.
    /// </summary>
    private void WriteParameter(int direction, string name, string type, string description, bool required, string defaultValue) {
      Request.SetValue("CatalogName", catalogName);
      Request.SetValue("ParameterName", name);
      // The declared type text goes through ParseType and then back through GetTypeName, so the
      // row holds the mapper's type name rather than the raw string passed in.
      Request.SetValue("DataTypeName", UrlTypeMapper.GetTypeName(UrlTypeMapper.ParseType(type)));
      Request.SetValue("BaseCatalogName", catalogName);
      Request.SetValue("BaseSchemaName", schemaName);
      // @isschema is always written as true, in the form FormatBool produces.
      Request.SetValue("@isschema", ConnectionStringParser.FormatBool(true));
      Request.SetValue("SchemaName", schemaName);
      Request.SetValue("ProcedureName", procedureName);
      Request.SetValue("Description", description);
      Request.SetValue("Direction", direction == 4 ? "RESULT_COLUMN" : "INPUT");
      Request.SetValue("IsRequired", ConnectionStringParser.FormatBool(required));
      Request.SetValue("Default", defaultValue);
      Request.EmitRow();
    }
    
    /// <summary>
    /// Always returns null.
    /// </summary>
    public string GetDefaultValue() {
      string defaultValue = null;
      return defaultValue;
    }
  }
}
