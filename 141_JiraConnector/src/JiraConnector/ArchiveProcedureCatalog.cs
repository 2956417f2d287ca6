/*
 * Emits one catalog row for each archive procedure, and only on cloud instances; on other
 * instances Configure emits nothing. It also maps those procedure names to an "update" operation.
 * Configure must run first, because it applies the connection settings and reads the schema and
 * catalog names that WriteProcedure stamps onto every row.
 */
using System;
using System.Runtime;
using System.Xml.Schema;
using System.Web;
using System.ComponentModel;
using EvdeFen.ODBCm;

namespace JiraConnector{
	/// <summary>
	/// The Procedures Table Reader is static and returns a record for each procedure available.
	/// </summary>
internal class ArchiveProcedureCatalog : JiraTableBase, ExecutableOperation {
    private string schemaName;
    private string catalogName;
    /// <summary>
    /// GetOperation checks requested names against this list; the entries match the names
    /// AddProcedures writes.
    /// </summary>
    private static string[] procedureNames = new string[] {"CreateArchivedIssuesExport",
                                              "ArchiveIssuesJQL"};
    
    public void Configure(OperationRequest request) {
      ApplyConnectionSettings(request);
      schemaName = Request.GetInput("SchemaName");
      catalogName = Connection.GetCatalogName();
      
      if (IsCloudInstance)
        this.AddProcedures();
    }
    
    private void AddProcedures() {
      WriteProcedure("CreateArchivedIssuesExport", "Retrieves details of all archived issues and emails the admin user a download link for a CSV file.");
      WriteProcedure("ArchiveIssuesJQL", "Archive issues using JQL.");
    }

    /// <summary>
    /// Each call fills the request's current row and emits it, so rows appear in call order.
    /// </summary>
    private void WriteProcedure(string procedureName, string description) {
      Request.SetValue("CatalogName", catalogName);
      Request.SetValue("SchemaName", schemaName);
      Request.SetValue("BaseSchemaName", schemaName);
      Request.SetValue("ProcedureName", procedureName);
      Request.SetValue("Description", description);
      Request.EmitRow();
    }

    /// <summary>
    /// Returns "update" for either listed name and null for any other name.
    /// </summary>
    public static string GetOperation(string procedureName) {
      if (ConnectionStringParser.Contains(procedureNames, procedureName, true))
        return "update";
      return null;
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
