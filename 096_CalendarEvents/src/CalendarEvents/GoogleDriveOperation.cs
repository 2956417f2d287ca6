/*
 * Handles Google Drive files and folders: Get lists resources, Merge moves a resource to or from
 * the trash, Delete removes one by Id, and Post is refused in favour of the upload and folder
 * procedures. Execute builds attributes from the request, the connection settings and the GDrive
 * query rewrite, carries an incoming rows@next over as NextPageToken, and splits the parent and
 * child fields. It then passes Handler, attributes and this object to request.hC. ProcessResults
 * joins those fields back, returns a next-page token as rows@next, and calls Context.ka unless the
 * page cap is reached.
 */
using System;

namespace CalendarEvents {
internal class GoogleDriveOperation : ICommand, IOperation {
  protected internal ContactWriter Context;
  protected internal string ProcedureName;   // function name
  protected internal ICommand Handler;   // remote instruction object
  /// <summary>
  /// Both arrays hold the same four names in the same order, so Split and Join map each field onto
  /// itself.
  /// </summary>
  protected internal string[] ResourceFieldNames = new string[] { "ParentIds", "ParentIsRoot", "ChildIds", "ChildLinks" };
  protected internal string[] ResourceTargetNames = new string[] { "ParentIds", "ParentIsRoot", "ChildIds", "ChildLinks" };

  protected internal int PagesReturned = 0;
  protected internal int MaxPages = 0;

  public string GetDescription() {  // returns the metadata
    XmlBuilder builder = new XmlBuilder();
    builder.XG("<rsb:info                     desc='Perform an operation on Google Drive resources.'>"); builder.XG("<input name='*'               desc='Inputs may vary for various operations.' />"); builder.XG("<output name='id'             desc='Id of the returned entity.' />"); builder.XG("<output name='*'              desc='Entities may be returned with many values.' />"); builder.XG("</rsb:info>"); string description = builder.ToString();
    return description;
  }

  public void Execute(ContactWriter request) {
    ProcedureName = "";

    Context = request;

    AttributeItemBase attributes = request.kS();
    attributes.CopyFrom(Context.kh());

    string action = Context.kJ("action");
    ConnectionSettingsCopier.CopyConnectionSettings(Context, attributes);
    QueryRewriter.Rewrite(Context, attributes, "GDrive", new string[] { "maxresults", "maxitems", "query", "orderby" });

    if (!StringUtil2.LC(attributes.GetAttr("rows@next"))) {
      attributes.SetAttr("NextPageToken", attributes.GetAttr("rows@next"));
    }
    if (action.Equals("Get")) {
      // select operation
      ProcedureName = "googledriveListResources";
      Handler = new ListResources();
    } else if (action.Equals("Post")) {
      // insert operation
      throw ErrorFactory2.A("GDriveException", "To add new files or folders, you must use the CreateFolder or UploadFile stored procedure.");
		} else if (action.Equals("Merge")) {
			// update operation
			// Trash/Restore
			if (!StringUtil2.LC(request.kJ("Trashed"))) {
				// When Trashed is given, LC must hold for every other editable field, so trashing
				// or restoring cannot be combined with any other change.
				if (!(StringUtil2.LC(request.kJ("Title")) && StringUtil2.LC(request.kJ("Description")) &&
							StringUtil2.LC(request.kJ("MIMEType")) && StringUtil2.LC(request.kJ("ModifiedDate")) &&
							StringUtil2.LC(request.kJ("Starred")) && StringUtil2.LC(request.kJ("Restricted")) &&
							StringUtil2.LC(request.kJ("Hidden")) && StringUtil2.LC(request.kJ("Viewed")) &&
							StringUtil2.LC(request.kJ("ParentIds")) && StringUtil2.LC(request.kJ("ChildIds")))) {
					throw ErrorFactory2.A("GDriveException", "You cannot make additional changes when trashing or restoring a resource.");
				}
			}
			// The Nx result on Trashed, with false as its second argument, picks MoveToTrash when
			// true and RestoreFromTrash otherwise.
			if (StringUtil2.Nx(request.kJ("Trashed"), false)) {
				ProcedureName = "googledriveMoveToTrash";
				Handler = new MoveToTrash();
			} else {
				ProcedureName = "googledriveRestoreFromTrash";
				Handler = new RestoreFromTrash();
			}
    } else if (action.Equals("Delete")) {
      // delete operation
      if (!StringUtil2.LC(request.kJ("Id"))) {
        ProcedureName = "googledriveDeleteResource";
        Handler = new DeleteResource();
      } else {
        throw ErrorFactory2.A("GDriveException", "You must specify the Id of the resource you wish to delete.");
      }
    }

    GoogleAttributeHelper.SplitAttributes(attributes, ResourceFieldNames, ResourceTargetNames);

    request.hC(Handler, attributes, this); // Execute the table operation
  }
  public void ProcessResults(AttributeItemBase row) {
    // See if we have exceeded the set limit
    if (MaxPages > 0 && PagesReturned >= MaxPages) {
      return;
    }

    // Increment our record count
    PagesReturned++;

    GoogleAttributeHelper.JoinAttributes(row, ResourceFieldNames, ResourceTargetNames);

    if (!StringUtil2.LC(row.GetAttr("NextPageToken"))) {
      row.SetAttr("rows@next", row.GetAttr("NextPageToken"));
    }
    Context.ka();
  }
}
}
