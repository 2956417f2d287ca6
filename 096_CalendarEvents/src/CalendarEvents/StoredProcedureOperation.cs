/*
 * Base class for stored procedures. Execute reads the Operation name, picks the matching command
 * class from a fixed list, copies the connection settings, lets the MapDocumentAttributes hook
 * adjust the attributes, and passes Handler, attributes and this object to request.hC.
 * ProcessResults runs the MapLocationAttributes hook on the given row and then calls Context.ka.
 * Both hooks are empty here and are overridden by subclasses such as DocumentExportOperation and
 * LocationMapOperation.
 */
namespace CalendarEvents {
internal class StoredProcedureOperation : ICommand, IOperation {
  protected internal ContactWriter Context;
  protected internal string OperationName;   // Stored Procedure name
  protected internal ICommand Handler;   // remote instruction object
  public string GetDescription() {  // returns the metadata
    XmlBuilder builder = new XmlBuilder();
    builder.XG("<rsb:info                     desc='Performs the desired stored procedure, after first setting up the connection.'>"); builder.XG("<input name='*'               desc='Inputs may vary for various operations.' />"); builder.XG("<output name='id'             desc='Id of the returned entity.' />"); builder.XG("<output name='*'              desc='Entities may be returned with many values.' />"); builder.XG("</rsb:info>"); string description = builder.ToString();
    return description;
  }
  public void Execute(ContactWriter request) {
    OperationName = "";

    Context = request;

    AttributeItemBase attributes = request.kS();
    attributes.CopyFrom(request.kh());
    OperationName = request.kJ("Operation");

    // Names are tested in order with OptionMatcher.g, and the first that holds picks the Handler,
    // so supporting a new name means adding a branch here.
    if (OptionMatcher.g(OperationName, "googleauthGetOAuthAccessToken")) {
      Handler = new OAuthAuthenticate();
    } else if (OptionMatcher.g(OperationName, "googlecalColorGet")) {
      Handler = new GetColorDefinitions();
    } else if (OptionMatcher.g(OperationName, "googleDataDelete")) {
      Handler = new DataDeleteCommand();
    } else if (OptionMatcher.g(OperationName, "googledriveDownloadFile")) {
      Handler = new DownloadFile();
    } else if (OptionMatcher.g(OperationName, "googleDistance")) {
      Handler = new DistanceCommand();
    } else if (OptionMatcher.g(OperationName, "googleGeocode")) {
      Handler = new GeocodeCommand();
    } else if (OptionMatcher.g(OperationName, "googleauthGetOAuthAuthorizationURL")) {
      Handler = new AppAuthHelper();
    } else if (OptionMatcher.g(OperationName, "googleTalkBuddies")) {
      Handler = new TalkBuddiesCommand();
    } else if (OptionMatcher.g(OperationName, "googleSearchWeb")) {
      Handler = new SearchWebCommand();
    } else if (OptionMatcher.g(OperationName, "googleDataSearch")) {
      Handler = new DataSearchCommand();
    } else if (OptionMatcher.g(OperationName, "googleTalkSend")) {
      Handler = new TalkSendCommand();
    } else if (OptionMatcher.g(OperationName, "googleContactList")) {
      Handler = new ContactListAction();
    } else if (OptionMatcher.g(OperationName, "googleDataUpdate")) {
      Handler = new DataUpdateCommand();
    } else if (OptionMatcher.g(OperationName, "googledriveUploadFile")) {
      Handler = new UploadFile();
    } else {
      // An unknown name throws before the connection settings are copied or any hook runs; the
      // name is placed into the message through {0}.
      throw ErrorFactory2.A("StoredProceduresException", "The operation '{0}' defined in the script cannot be found.", OperationName);
    }
    ConnectionSettingsCopier.CopyConnectionSettings(request, attributes);

    // Runs after the settings copy, so an override sees, and may change, the connection values as
    // well as the inputs.
    this.MapDocumentAttributes(attributes);

    request.hC(Handler, attributes, this); // Execute the Stored Procedure
  }
  public void ProcessResults(AttributeItemBase dataTable) {
    this.MapLocationAttributes(dataTable);

    Context.ka();
  }
  /// <summary>
  /// Empty by default, so a plain stored procedure passes result rows through unchanged.
  /// </summary>
  protected internal virtual void MapLocationAttributes(AttributeItemBase dataTable) {
  }
  protected internal virtual void MapDocumentAttributes(AttributeItemBase dataTable) {
  }
}
}
