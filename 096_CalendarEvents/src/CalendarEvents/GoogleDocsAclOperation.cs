/*
 * Turns the action read from the request (Get, Post, Merge or Delete) into an access-control
 * command for Documents, checking ids first. It hands that Handler, the prepared attributes and
 * this object to request.hC. The attributes start as request.kS() filled from request.kh() plus
 * the connection settings, and Id and DocumentId are then rewritten into the names the commands
 * read. ProcessResults undoes that mapping on a row and calls Context.ka. Execute stores Context,
 * so it has to run before ProcessResults uses it.
 */
using System;
namespace CalendarEvents {
internal class GoogleDocsAclOperation : ICommand, IOperation {
  protected internal ContactWriter Context;
  protected internal string ProcedureName;   // function name
  protected internal ICommand Handler;   // remote instruction object
  public string GetDescription() {  // returns the metadata
    XmlBuilder builder = new XmlBuilder();
    builder.XG("<rsb:info                     desc='Perform an operation on Documents action control groups.'>"); builder.XG("<input name='*'               desc='Inputs may vary for various operations.' />"); builder.XG("<output name='id'             desc='Id of the returned entity.' />"); builder.XG("<output name='*'              desc='Entities may be returned with many values.' />"); builder.XG("</rsb:info>"); string description = builder.ToString();
    return description;
  }
  public void Execute(ContactWriter request) {
    ProcedureName = "";

    this.Context = request;

    AttributeItemBase attributes = request.kS();
    attributes.CopyFrom(request.kh());
    // Compared with case-sensitive string Equals, so only these four exact spellings pass; any
    // other value reaches the final throw.
    string action = request.kJ("action");
    ConnectionSettingsCopier.CopyConnectionSettings(request, attributes);
    // Get and Post require DocumentId, while Merge and Delete require Id.
    if (action.Equals("Get")) {
      if (StringUtil2.LC(attributes.GetAttr("DocumentId"))) {
        throw ErrorFactory2.A("DocumentsACLException", "You must specify a document Id for the document or folder you are trying to get access control lists for.");
      }
      ProcedureName = "googleDocsACLList";
      Handler = new AclListCommand();
    } else if (action.Equals("Post")) {
      if (StringUtil2.LC(attributes.GetAttr("DocumentId"))) {
        throw ErrorFactory2.A("DocumentsACLException", "You must specify a document Id for the document or folder you are trying to get access control lists for.");
      }
      ProcedureName = "googleDocsACLAdd";
      Handler = new AclAddCommand();
    } else if (action.Equals("Merge")) {
      if (StringUtil2.LC(attributes.GetAttr("Id"))) {
        throw ErrorFactory2.A("DocumentsACLException", "You must specify a document Id for the document or folder you are trying to add an access control list for.");
      }
      ProcedureName = "googleDocsACLUpdate";
      Handler = new AclUpdateCommand();
    } else if (action.Equals("Delete")) {
      if (StringUtil2.LC(attributes.GetAttr("Id"))) {
        throw ErrorFactory2.A("DocumentsACLException", "You must specify a document Id for the document or folder you are trying to add an access control list for.");
      }
      ProcedureName = "googleDocsACLDelete";
      Handler = new AclDeleteCommand();
    } else {
      throw ErrorFactory2.A("DocumentsACLException", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");
    }
    // Id is copied into aclid, not moved; ProcessResults copies aclid back into Id on the result
    // row.
    if (!StringUtil2.LC(attributes.GetAttr("Id"))) {
      attributes.SetAttr("aclid", attributes.GetAttr("Id"));
    }
    if (!StringUtil2.LC(attributes.GetAttr("DocumentId"))) {
      // The DocumentId is expanded with BuildFeedUrl and stored under id; ProcessResults shortens
      // it again with ExtractIdFromUrl.
      string documentUrl = GoogleAttributeHelper.BuildFeedUrl(attributes.GetAttr("DocumentId"), "Id");
      attributes.SetAttr("id", documentUrl);
    }

    request.hC(Handler, attributes, this); // Execute the table operation
  }
  public void ProcessResults(AttributeItemBase row) {
    bool isEmpty = StringUtil2.LC(row.GetAttr("aclid"));
    if (!isEmpty) {
      row.SetAttr("Id", row.GetAttr("aclid"));
    }

    // DocumentId is read from the request through Context, not from the row, so every row handled
    // after one Execute gets the same shortened document id.
    isEmpty = StringUtil2.LC(this.Context.kJ("DocumentId"));
    if (!isEmpty) {
      row.SetAttr("DocumentId", GoogleAttributeHelper.ExtractIdFromUrl(this.Context.kJ("DocumentId")));
    }


    this.Context.ka();
  }
}
}
