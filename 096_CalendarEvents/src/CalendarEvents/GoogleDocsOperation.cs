/*
 * Maps table-style actions on Google Documents onto list, create, rename and delete commands.
 * Execute copies the request's inputs and connection settings into a fresh attribute set and lets
 * QueryRewriter fold the Documents query into it. It then checks what each action needs and
 * renames fields to the names the commands read before passing the Handler, attributes and this
 * object to request.hC. ProcessResults reverses the renaming on a result row, turning URL ids back
 * into short ids and raw field names into column names, then calls Context.ka. The four name
 * arrays at the end pair up by position and serve both directions.
 */
using System;
namespace CalendarEvents {
internal class GoogleDocsOperation : ICommand, IOperation {
  protected internal ContactWriter Context;
  protected internal string ProcedureName;   // function name
  protected internal ICommand Handler;   // remote instruction object
  public string GetDescription() {  // returns the metadata
    XmlBuilder builder = new XmlBuilder();
    builder.XG("<rsb:info                     desc='Perform an operation on Google Documents.'>"); builder.XG("<input name='*'               desc='Inputs may vary for various operations.' />"); builder.XG("<output name='id'             desc='Id of the returned entity.' />"); builder.XG("<output name='*'              desc='Entities may be returned with many values.' />"); builder.XG("</rsb:info>"); string description = builder.ToString();
    return description;
  }
  public void Execute(ContactWriter request) {
    ProcedureName = "";

    Context = request;

    AttributeItemBase attributes = request.kS();
    attributes.CopyFrom(request.kh());

    string action = request.kJ("action");
    ConnectionSettingsCopier.CopyConnectionSettings(request, attributes);
    QueryRewriter.Rewrite(request, attributes, "Documents", new string[] { "maxresults", "query", "orderby" });
    if (action.Equals("Get")) {
      // select operation
      ProcedureName = "googleDocsListDocs";
      Handler = new DocumentsListCommand();
      if (!StringUtil2.LC(attributes.GetAttr("DocumentType"))) {
        attributes.SetAttr("doctype", attributes.GetAttr("DocumentType"));
      }
      // A Get carrying an Id is refused even though the handler is already chosen, so listing
      // works only through filters such as title or type.
      if (!StringUtil2.LC(attributes.GetAttr("Id"))) {
        throw ErrorFactory2.A("DocumentsException", "You cannot list a document by Id. If you want to download a document, please use the DownloadDocument stored procedure. If you are searching for a specific document, you can search by title.");
      }
    } else if (action.Equals("Post")) {
      // insert operation
      ProcedureName = "googleDocsCreate";
      Handler = new DocumentCreateCommand();
      // Post requires Title, which is copied to name; DocumentType, if given, goes to type here,
      // whereas Get copies it to doctype.
      if (StringUtil2.LC(attributes.GetAttr("Title"))) {
        throw ErrorFactory2.A("DocumentsException", "You must specify a title for the new document.");
      }
      attributes.SetAttr("name", attributes.GetAttr("Title"));
      if (!StringUtil2.LC(attributes.GetAttr("DocumentType"))) {
        attributes.SetAttr("type", attributes.GetAttr("DocumentType"));
      }
    } else if (action.Equals("Merge")) {
      // update operation
      if (StringUtil2.LC(attributes.GetAttr("Title"))) {
        throw ErrorFactory2.A("DocumentsException", "You must specify a title to rename the document.");
      }
      // Merge checks Title, Id and ETag in that order, so when Title and ETag are both missing the
      // Title message is the one raised.
      attributes.SetAttr("newname", attributes.GetAttr("title"));
      if (StringUtil2.LC(attributes.GetAttr("Id"))) {
        throw ErrorFactory2.A("DocumentsException", "You must specify a document Id.");
      }
      if (StringUtil2.LC(attributes.GetAttr("ETag"))) {
        throw ErrorFactory2.A("DocumentsException", "You must specify a document ETag.");
      }
      ProcedureName = "googleDocsRename";
      Handler = new DocumentRenameCommand();
    } else if (action.Equals("Delete")) {
      // delete operation
      ProcedureName = "googleDocsDelete";
      Handler = new DocumentDeleteCommand();
      // Delete throws only when both Id and Title are missing; either alone is enough, and a given
      // Title is also copied to name.
      if (StringUtil2.LC(attributes.GetAttr("Id")) && StringUtil2.LC(attributes.GetAttr("Title"))) {
        throw ErrorFactory2.A("DocumentsException", "You must specify a document Id.");
      }
      if (!StringUtil2.LC(attributes.GetAttr("Title"))) {
        attributes.SetAttr("name", attributes.GetAttr("Title"));
      }
    } else {
      throw ErrorFactory2.A("DocumentsException", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");
    }
    // Runs after every accepted action: a short Id is expanded with BuildFeedUrl, and
    // ProcessResults turns it back with ExtractIdFromUrl.
    if (!StringUtil2.LC(attributes.GetAttr("Id"))) {
      attributes.SetAttr("Id", GoogleAttributeHelper.BuildFeedUrl(attributes.GetAttr("Id"), "Id"));
    }
    // The FolderId is reduced with ExtractIdFromUrl, then replaced by a StringUtil2.Lu result
    // under the same folderid key.
    if (!StringUtil2.LC(attributes.GetAttr("FolderId"))) {
      attributes.SetAttr("folderid", GoogleAttributeHelper.ExtractIdFromUrl(attributes.GetAttr("FolderId")));
      attributes.SetAttr("folderid", StringUtil2.Lu(attributes.GetAttr("folderId")));
    }

    // Uses the same label array pair that JoinAttributes uses in ProcessResults, so editing either
    // array changes both directions.
    GoogleAttributeHelper.SplitAttributes(attributes, LabelSourceNames, LabelTargetNames);

    request.hC(Handler, attributes, this); // Execute the table operation
  }
  public void ProcessResults(AttributeItemBase dataTable) {
    bool isEmpty = StringUtil2.LC(dataTable.GetAttr("Id"));
    if (!isEmpty) {
      dataTable.SetAttr("Id", GoogleAttributeHelper.ExtractIdFromUrl(dataTable.GetAttr("Id")));
    }

    isEmpty = StringUtil2.LC(dataTable.GetAttr("parentid"));
    if (!isEmpty) {
      dataTable.SetAttr("FolderId", GoogleAttributeHelper.ExtractIdFromUrl(dataTable.GetAttr("parentid")));
    }

    isEmpty = StringUtil2.LC(dataTable.GetAttr("parentname"));
    if (!isEmpty) {
      dataTable.SetAttr("FolderName", GoogleAttributeHelper.ExtractIdFromUrl(dataTable.GetAttr("parentname")));
    }


    // Position i of RawFieldNames pairs with position i of DocumentFieldNames; for example, kind
    // pairs with DocumentType. Keep both arrays the same length and order.
    GoogleAttributeHelper.CopyAttributes(dataTable, RawFieldNames, DocumentFieldNames);
    GoogleAttributeHelper.JoinAttributes(dataTable, LabelSourceNames, LabelTargetNames);

    Context.ka();
  }
  protected internal string[] DocumentFieldNames = new string[] { "AuthorName", "AuthorEmail", "DocumentType", "LastModifiedByName", "LastModifiedByEmail" };
  protected internal string[] RawFieldNames = new string[] { "author_name", "author_email", "kind", "lastmodifiedby_name", "lastmodifiedby_email" };
  protected internal string[] LabelSourceNames = new string[] { "label" };
  protected internal string[] LabelTargetNames = new string[] { "Labels" };
}
}
