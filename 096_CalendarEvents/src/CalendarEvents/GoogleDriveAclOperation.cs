/*
 * Handles Google Drive permissions. Execute maps Get, Post, Merge and Delete onto list, add,
 * update and delete permission commands after checking the request values each needs, then passes
 * the Handler, the prepared attributes and this object to request.hC. A paging token round-trips:
 * an incoming rows@next becomes NextPageToken before dispatch, and a row's NextPageToken is copied
 * back to rows@next in ProcessResults. PagesReturned and MaxPages cap how many ProcessResults
 * calls reach Context.ka.
 */
using System;

namespace CalendarEvents {
internal class GoogleDriveAclOperation : ICommand, IOperation {
  protected internal ContactWriter Context;
  protected internal string ProcedureName;   // function name
  protected internal ICommand Handler;   // remote instruction object

  /// <summary>
  /// These counters persist across ProcessResults calls on one instance; with MaxPages at 0, its
  /// starting value, no cap applies.
  /// </summary>
  protected internal int PagesReturned = 0;
  protected internal int MaxPages = 0;

  public string GetDescription() {  // returns the metadata
    XmlBuilder builder = new XmlBuilder();
    builder.XG("<rsb:info                     desc='Perform an operation on Google Drive resources.'>"); builder.XG("<input name='*'               desc='Inputs may vary for various operations.' />"); builder.XG("<output name='id'             desc='Id of the returned entity.' />"); builder.XG("<output name='*'              desc='Entities may be returned with many values.' />"); builder.XG("</rsb:info>"); string description = builder.ToString();
    return description;
  }

  public void Execute(ContactWriter request) {
    this.ProcedureName = "";

    Context = request;

    AttributeItemBase attributes = request.kS();
    attributes.CopyFrom(Context.kh());

    string action = Context.kJ("action");
    ConnectionSettingsCopier.CopyConnectionSettings(Context, attributes);
    QueryRewriter.Rewrite(Context, attributes, "GDriveACL", new string[] { "maxresults", "maxitems", "orderby" });

    if (!StringUtil2.LC(attributes.GetAttr("rows@next"))) {
      attributes.SetAttr("NextPageToken", attributes.GetAttr("rows@next"));
    }
    if (action.Equals("Get")) {
      // select operation
      this.ProcedureName = "googledriveListPermissions";
      this.Handler = new ListPermissions();
    } else if (action.Equals("Post")) {
      // insert operation
      if (StringUtil2.LC(request.kJ("ResourceId")) || StringUtil2.LC(request.kJ("Role")) ||
            StringUtil2.LC(request.kJ("Type")) || StringUtil2.LC(request.kJ("Value"))) {
          // Post throws when LC holds for any of ResourceId, Role, Type or Value, which are read
          // through request.kJ rather than from the copied attributes.
          throw ErrorFactory2.A("GDriveACLException", "To add a new permission, you must specify the ResourceId, Role, Type, and Value.");
      }
      this.ProcedureName = "googledriveAddPermission";
      this.Handler = new AddPermissionCommand();
    } else if (action.Equals("Merge")) {
      // update operation
      if (StringUtil2.LC(request.kJ("ResourceId")) || StringUtil2.LC(request.kJ("PermissionId")) ||
            StringUtil2.LC(request.kJ("Type"))) {
          // This first Merge check constructs ServiceException directly instead of going through
          // ErrorFactory2.A.
          throw new ServiceException("GDriveACLException", "To update a permission, you must specify the ResourceId, PermissionId, and Type.");
      }

      // Throws unless LC holds for both Role and Value.
      if (!(StringUtil2.LC(request.kJ("Role")) && StringUtil2.LC(request.kJ("Value")))) {
          throw ErrorFactory2.A("GDriveACLException", "To add a new permission, you must specify the ResourceId, Role, Type, and Value.");
      }
      this.ProcedureName = "googledriveUpdatePermission";
      this.Handler = new UpdatePermission();
    } else if (action.Equals("Delete")) {
      // delete operation
      if (!StringUtil2.LC(request.kJ("ResourceId")) && !StringUtil2.LC(request.kJ("PermissionId"))) {
        // Delete proceeds only when LC is false for both ResourceId and PermissionId; otherwise it
        // throws.
        this.ProcedureName = "googledriveDeletePermission";
        this.Handler = new DeletePermission();
      } else {
        throw ErrorFactory2.A("GDriveACLException", "You must specify the ResourceId and the PermissionId of the permission you wish to delete.");
      }
    }
    request.hC(this.Handler, attributes, this); // Execute the table operation
  }
  public void ProcessResults(AttributeItemBase row) {
    // See if we have exceeded the set limit
    if (this.MaxPages > 0 && PagesReturned >= this.MaxPages) {
      return;
    }

    // Increment our record count
    PagesReturned++;

    if (!StringUtil2.LC(row.GetAttr("NextPageToken"))) {
      row.SetAttr("rows@next", row.GetAttr("NextPageToken"));
    }
    Context.ka();
  }
}
}
