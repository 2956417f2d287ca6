/*
 * Turns one source row, whose keys are role names and whose values are role URLs, into one new row
 * per role, then replays those rows as output. Begin must run first. It keeps the request used to
 * create the rows and reads ProjectId and ProjectKey, which AddRoleRows copies onto every row.
 * WriteRows emits the collected rows in insertion order.
 */
using System;
using System.Data;
using EvdeFen.ODBCm;
using System.Security;

namespace JiraConnector {
internal class ProjectRoleRowWriter : RowWriter {
    private OperationRequest request;
    /// <summary>
    /// Rows accumulate across AddRoleRows calls and are not cleared by any code here, so WriteRows
    /// emits everything added so far.
    /// </summary>
    private BatchList<ResultRow> rows = new BatchList<ResultRow>();
    
    private string projectId = null;
    private string projectKey = null;
    
    public ProjectRoleRowWriter() : base(true, true) {
    }
    
    public override void Begin(OperationRequest p) {
      request = p;
      
      projectId = p.GetInput("ProjectId");
      projectKey = p.GetInput("ProjectKey");
    }

    public override void WriteRows(OperationRequest p) {
      foreach (ResultRow row in rows){
        p.GetOutput().SetColumnNames(row.GetColumnNames());
  		  p.GetOutput().SetValues(row.GetValues());

        p.EmitRow();
      }
    }

    /// <summary>
    /// Every key except ProjectId and ProjectKey, compared ignoring case, is treated as a role
    /// name, and duplicate names are removed before any rows are built.
    /// </summary>
    public override void AddRoleRows(ResultRow source) {
      BatchList<string> roleNames = new BatchList<string>();
      foreach (string key in source.GetKeys()){
        if (!ConnectionStringParser.EqualsIgnoreCase(key, "ProjectId") && !ConnectionStringParser.EqualsIgnoreCase(key, "ProjectKey")){
          roleNames.Add(key);
        }
      }
      //  Make sure the records are unique.
      SessionStore.RemoveDuplicates<string>(roleNames, false);
      
      //  Get the records we are ADDING
      foreach (string roleName in roleNames){
        ResultRow row = request.NewRow();
        row.MarkNew(true);
        row.Set("RoleName", roleName);
        // RoleId is the text after the last slash in the role's value; for example, a value ending
        // in "/role/42" gives "42". If the value has no slash, LastIndexOf returns -1 and the
        // whole value is kept.
        row.Set("RoleId", source.GetValue(roleName).Substring(source.GetValue(roleName).LastIndexOf('/') + 1));
        row.Set("ProjectId", projectId);
        row.Set("ProjectKey", projectKey);
        
        rows.Add(row);
      }
    }
  
  }
}
