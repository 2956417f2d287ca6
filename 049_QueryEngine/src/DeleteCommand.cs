/*
 * Validates mail-operation requests and then runs each one on an ImapRequestHandler, with one
 * command class per operation. The module also holds an error-message catalog and an empty
 * certificate-checker subclass. Each Execute runs ValidateParameters on the request context first,
 * then checks its inputs one by one and throws TimeParseException at the first required value that
 * is missing or optional value that is outside its allowed set. Only after every check passes does
 * it build an ImapRequestHandler over the same context and make one call on it. Some commands
 * first switch the handler into Gmail mode or choose the call from an operation type.
 * ErrorMessages4 supplies the localizable text for ListMessagesCommand's startid error through a
 * shared instance.
 */
using QueryEngine;
using System;
using System.Collections.Generic;

namespace QueryEngine
{
  /// <summary>
  /// Checks a delete-message request and passes it to DeleteMessage on the handler. mailbox and id
  /// are required; uidmode and purge are optional booleans.
  /// </summary>
  class DeleteCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "delete";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);

      // Optional boolean inputs pass only when empty or when they equal TRUE or FALSE, ignoring
      // case. "true" and "False" pass, while "1" or "yes" throws before any handler is created.
      bool HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("uidmode")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "TRUE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "FALSE");
      if (HV == false)
        throw new TimeParseException("UidMode should be set to one of these values: TRUE,FALSE");

      // Required inputs only have to be non-empty. Their format is not checked, so any id string
      // gets past this point.
      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));      
      if (HV == false)
        throw new TimeParseException("mailbox is required");

      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("id"));      
      if (HV == false)
        throw new TimeParseException("id is required");

      // purge is only checked for form here and its value is not read in this method. The handler
      // is given the whole context instead.
      HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("purge")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("purge"), "TRUE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("purge"), "FALSE");
      if (HV == false)
        throw new TimeParseException("purge should be set to one of these values: TRUE,FALSE");

      // The handler is built over the same RequestContext2, so every input checked above is still
      // in it.
      ImapRequestHandler returnSupport = new ImapRequestHandler(returnClass);
      returnSupport.DeleteMessage();

    }

    public String GetDescription()
    {
      // Returns an empty description. Of the commands here, only RemoveFlagsCommand builds
      // description text.
      String sbGciCommand = "";
      return sbGciCommand;
    }
  }

  /// <summary>
  /// Requires a non-empty mailbox and then calls DeleteMailbox on the handler.
  /// </summary>
  class DeleteMailboxCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "deletemailbox";

    public void Execute(RequestContext2 returnClass)
    {
      // ValidateParameters runs before the per-input checks, so its own failures are reported
      // first.
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));
      if (HV == false)
        throw new TimeParseException("mailbox is required");


       returnSupport = new ImapRequestHandler(returnClass);
       returnSupport.DeleteMailbox();

    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }
  }

  /// <summary>
  /// Requires both mailbox and user before it calls ChangeAcl on the handler.
  /// </summary>
  class DeleteMailboxAclCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "deletemailboxacl";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));
      if (HV == false)
        throw new TimeParseException("mailbox is required");

      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("user"));
      if (HV == false)
        throw new TimeParseException("user is required");

      returnSupport = new ImapRequestHandler(returnClass);
      returnSupport.ChangeAcl();

    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }
  }

  /// <summary>
  /// Makes no per-input checks beyond ValidateParameters. It calls DisconnectAll and publishes the
  /// string that call returns.
  /// </summary>
  class GetStatusCommand : ImapConnectorBase, ICommand
  {

    public String GetDescription()
    {      
      String sbGciCommand = "";
      return sbGciCommand;

    }

    

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport = new ImapRequestHandler(returnClass);

      String status = returnSupport.DisconnectAll();

      // The value is added under the output name Status before PushOutput runs, so it is part of
      // what gets pushed.
      returnClass.AddOutput("Status", status);
      returnClass.PushOutput();
    }

  }

  /// <summary>
  /// Checks uidmode, mailbox and id, and may turn on Gmail mode on the handler before fetching the
  /// message with GetMessage.
  /// </summary>
  class GetMessageCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "get";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);

      bool HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("uidmode")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "TRUE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "FALSE");
      if (HV == false)
        throw new TimeParseException("UidMode should be set to one of these values: TRUE,FALSE");

      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));
      if (HV == false)
        throw new TimeParseException("mailbox is required");


      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("id"));
      if (HV == false)
        throw new TimeParseException("id is required");

      ImapRequestHandler returnSupport = new ImapRequestHandler(returnClass);

      // ParseBool is given false as its fallback, so an absent isgmailspecial leaves HV true and
      // Gmail mode off. A value that parses as true, such as "TRUE", makes HV false and turns
      // Gmail mode on.
      HV = !StringUtil.ParseBool(returnClass.GetInput("isgmailspecial"), false);      

      // Gmail mode is set on the handler before GetMessage is called, so the fetch runs with the
      // mode already in place.
      if (HV == false)
        returnSupport.SetGmailMode(true);

      returnSupport.GetMessage();
      
    }


    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }
  }

  /// <summary>
  /// Requires mailbox and then asks the handler for the mailbox's access list through ListAcl.
  /// </summary>
  class GetMailboxAclCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "getmailboxacl";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));      
      if (HV == false)
        throw new TimeParseException("mailbox is required");

      returnSupport = new ImapRequestHandler(returnClass);
      returnSupport.ListAcl();
    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }
  }

  /// <summary>
  /// Requires mailbox before passing the context to the handler's ReportErrors.
  /// </summary>
  class GetMailboxInfoCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "getmailboxinfo";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));
      if (HV == false)
        throw new TimeParseException("mailbox is required");

      returnSupport = new ImapRequestHandler(returnClass);
      returnSupport.ReportErrors();
     
    }

    public String GetDescription()
    {
      String sbGciCommand = "";

      return sbGciCommand;
    }
  }

  /// <summary>
  /// Requires mailbox and id. Unlike GetMessageCommand, it checks no uidmode and sets no Gmail mode
  /// before calling GetMessagePart.
  /// </summary>
  class GetPartCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "getpart";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));
      if (HV == false)
        throw new TimeParseException("mailbox is required");

      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("id"));
      if (HV == false)
        throw new TimeParseException("id is required");

      returnSupport = new ImapRequestHandler(returnClass);
      returnSupport.GetMessagePart();

    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }

  }

  /// <summary>
  /// Catalog of message texts keyed by the English text itself. Translate returns the stored text
  /// only for the Japanese culture.
  /// </summary>
  class ErrorMessages4 : ErrorCatalogBase
  {


    /// <summary>
    /// Filled once in the constructor and afterwards only read, through GetItem in Translate.
    /// </summary>
    private SynchronizedTable<String, String> messages = null;

    protected internal ErrorMessages4()
    {
      messages = new SynchronizedTable<String, String>();

      // Each key is the exact text a caller passes as key, so a caller's string must match a key
      // as it is stored here to be found.
      messages.Swap("'startid' is only valid when 'uidmode' is FALSE.", "'startid' is only valid when 'uidmode' is FALSE.");
      messages.Swap("'sortcriteria' is only valid when 'uidmode' is TRUE.", "'sortcriteria' is only valid when 'uidmode' is TRUE.");
      messages.Swap("The operation {0} has not been mapped.", "The operation {0} has not been mapped.");
      messages.Swap("You must specify the protocol to be used, either IMAP or POP.", "You must specify the protocol to be used, either IMAP or POP.");
      messages.Swap("Invalid flag {0} included in the search criteria.", "Invalid flag {0} included in the search criteria.");
      // A stored value can differ from its key, as it does here. Translate returns the value, not
      // the key.
      messages.Swap("The operator {0} is not supported for the column {1}", "'{0} is not supported for the column {1}");
      messages.Swap("Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.", "Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.");
      messages.Swap("You must specify a new mailbox name.", "You must specify a new mailbox name.");
      messages.Swap("Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");
      messages.Swap("To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.", "To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.");
      messages.Swap("You must specify a MessageBody.", "You must specify a MessageBody.");
      messages.Swap("Attachments and AttachmentData must contain the same number of items when specifying attachment data.", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
      messages.Swap("You cannot update multiple Labels, Flags, or Mailboxes at the same time.", "You cannot update multiple Labels, Flags, or Mailboxes at the same time.");
      messages.Swap("This feature is limited to use with Google only.", "This feature is limited to use with Google only.");
      messages.Swap("You must specify both the the Message Id of the message you want to move.", "You must specify both the the Message Id of the message you want to move.");
      messages.Swap("You cannot update this column.", "You cannot update this column.");
      messages.Swap("You must specify the Id of the mail item to delete.", "You must specify the Id of the mail item to delete.");
      messages.Swap("To send an email, you must specify the ToEmail and Subject.", "To send an email, you must specify the ToEmail and Subject.");
      messages.Swap("Gmail does not support ordering results.", "Gmail does not support ordering results.");
      // Here too the value differs from its key, so the key text, not this value, is what callers
      // must pass.
      messages.Swap("You cannot ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.", "You can not ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.");
      messages.Swap("ORDER BY is not supported for the {0} table", "ORDER BY is not supported for the {0} table");

    }

    /// <summary>
    /// Returns s unchanged unless category equals Localization.JapaneseCulture and the table holds
    /// a non-empty entry for s. For example, a Japanese category with a key that is not in the
    /// table still returns s. category must be non-null, because Equals is called on it.
    /// </summary>
    public String Translate(String category, String s)
    {
      string ret = s;

      bool HV = category.Equals(Localization.JapaneseCulture);
      if (HV == true)
      {
        // A missing or empty entry leaves ret as the original s, so an unknown key falls back to
        // its own text.
        String s1 = messages.GetItem(s);
        HV = StringUtil.IsNullOrEmpty(s1);
        if (HV == false)
          ret = s1;
      }
      return ret;
    }

    /// <summary>
    /// Single shared catalog that CreateException passes to Localization.CreateError. Its table is
    /// filled when the type is initialized.
    /// </summary>
    public static ErrorMessages4 Instance = new ErrorMessages4();

    /// <summary>
    /// Hands this catalog, the category, the key and the format arguments to
    /// Localization.CreateError, and returns the SinkException it builds without throwing it. The
    /// caller must throw it.
    /// </summary>
    public static SinkException CreateException(String category, String key, params Object[] args)
    {
      SinkException ex = Localization.CreateError(ErrorMessages4.Instance, category, key, args);
      return ex;
    }

  }

  /// <summary>
  /// Requires search criteria and checks two optional booleans, subscribedonly and
  /// outputMailboxOnly, before calling ListMailboxes.
  /// </summary>
  class ListMailboxesCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "listmailboxes";

    public void Execute(RequestContext2 returnClass)
    {

      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      // The input name comes from ImapConnectorBase.SearchCriteriaInput, the same constant that
      // ListMessagesCommand and SearchCommand read.
      bool HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput(ImapConnectorBase.SearchCriteriaInput));
      if (HV == false)
        throw new TimeParseException("SearchCriteria is required");
      // subscribedonly and outputMailboxOnly follow the same rule as other optional booleans:
      // empty, TRUE or FALSE in any case.
      HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("subscribedonly")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("subscribedonly"), "TRUE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("subscribedonly"), "FALSE");
      if (HV == false)
        throw new TimeParseException("subscribedonly should be set to one of these values: TRUE,FALSE");

      HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("outputMailboxOnly")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("outputMailboxOnly"), "TRUE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("outputMailboxOnly"), "FALSE");
      if (HV == false)
        throw new TimeParseException("outputMailboxOnly should be set to one of these values: TRUE,FALSE");

      returnSupport = new ImapRequestHandler(returnClass);
      returnSupport.ListMailboxes();
      

    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }

  }

  /// <summary>
  /// Checks a message-listing request, applies the rule that UID mode excludes startid, may turn on
  /// Gmail mode, and then calls ListMessages.
  /// </summary>
  class ListMessagesCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "listmessages";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;


      bool HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("uidmode")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "TRUE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "FALSE");
      if (HV == false)
        throw new TimeParseException("UidMode should be set to one of these values: TRUE,FALSE");


      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));
      if (HV == false)
        throw new TimeParseException("mailbox is required");

      // Converted only after the check above, so ToBool here receives an empty value or a TRUE or
      // FALSE spelling.
      bool uidMode = NumberParser.ToBool(returnClass.GetInput("uidmode"));      

      // In UID mode a startid is rejected. uidmode TRUE with startid 5 throws, while uidmode FALSE
      // skips this check entirely.
      HV = !uidMode;
      if (HV == false)
      {
        HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("startid"));

        // Uses ErrorMessages4 so the text can be localized. The key must match the catalog entry
        // exactly, and the empty argument array means no {0} placeholders are filled.
        if (HV == false)
          throw ErrorMessages4.CreateException("List Messages", "'startid' is only valid when 'uidmode' is FALSE.", new Object[]{});
      }

      

      returnSupport = new ImapRequestHandler(returnClass);

      // Same rule as in GetMessageCommand: only an isgmailspecial value that parses as true turns
      // on Gmail mode.
      HV = !StringUtil.ParseBool(returnClass.GetInput("isgmailspecial"), false);

      if (HV == false)
        returnSupport.SetGmailMode(true);


      returnSupport.ListMessages(StringUtil.ParseBool(returnClass.GetInput(ImapConnectorBase.SearchCriteriaInput), true));

    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }

  }

  /// <summary>
  /// Requires mailbox, id and destination, with uidmode optional, before calling MoveMessages on
  /// the handler.
  /// </summary>
  class MoveMessageCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "move";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("uidmode")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "TRUE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "FALSE");
      if (HV == false)
        throw new TimeParseException("UidMode should be set to one of these values: TRUE,FALSE");

      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));      
      if (HV == false)
        throw new TimeParseException("mailbox is required");

      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("id"));      
      if (HV == false)
        throw new TimeParseException("id is required");

      // destination only has to be non-empty; whether that mailbox exists is not checked here.
      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("destination"));
      if (HV == false)
        throw new TimeParseException("destination is required");

      returnSupport = new ImapRequestHandler(returnClass);
      returnSupport.MoveMessages();


    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }

  }

  /// <summary>
  /// Requires only a mailbox before calling PurgeMailbox.
  /// </summary>
  class PurgeCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "purge";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));
      if (HV == false)
        throw new TimeParseException("mailbox is required");

      returnSupport = new ImapRequestHandler(returnClass);
      returnSupport.PurgeMailbox();

    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }
  }

  /// <summary>
  /// Checks uidmode, mailbox and three optional enumerated message properties, then stores the
  /// message through PutMessage.
  /// </summary>
  class PutMessageCommand : ImapConnectorBase, ICommand
  {


    private static String CommandName = "put";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);

      bool HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("uidmode")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "TRUE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "FALSE");
      if (HV == false)
        throw new TimeParseException("UidMode should be set to one of these values: TRUE,FALSE");


      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));
      if (HV == false)
        throw new TimeParseException("mailbox is required");


      // Enumerated inputs compare the whole value, ignoring case, against the listed words. "high"
      // passes, while "medium" or "HIGH,LOW" throws. Empty is allowed.
      HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("importance")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("importance"), "UNSPECICIFIED") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("importance"), "LOW") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("importance"), "NORMAL") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("importance"), "HIGH");
      if (HV == false)
        throw new TimeParseException("importance should be set to one of these values: UNSPECICIFIED, LOW, NORMAL, HIGH ");


      // priority accepts UNSPECICIFIED, NONURGENT, NORMAL or URGENT as spelled here, with empty
      // also allowed.
      HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("priority")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("priority"), "UNSPECICIFIED") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("priority"), "NONURGENT") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("priority"), "NORMAL") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("priority"), "URGENT");
      if (HV == false)
        throw new TimeParseException("priority should be set to one of these values: UNSPECICIFIED, NONURGENT, NORMAL, URGENT");


      // sensitivity follows the same whole-value, case-insensitive match against its own four
      // words.
      HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("sensitivity")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("sensitivity"), "UNSPECICIFIED") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("sensitivity"), "PERSONAL") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("sensitivity"), "PRIVATE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("sensitivity"), "COMPANYCONFIDENTIAL");
      if (HV == false)
        throw new TimeParseException("sensitivity should be set to one of these values: UNSPECICIFIED, PERSONAL, PRIVATE, COMPANYCONFIDENTIAL");

      // Nothing checked above is passed as an argument; PutMessage gets only the handler built
      // over the context.
      ImapRequestHandler returnSupport = new ImapRequestHandler(returnClass);      
      returnSupport.PutMessage();      
      
    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }

  }

  /// <summary>
  /// Checks uidmode, id and a single flags value, then calls RemoveFlags. mailbox is not checked
  /// here, though the description gives Inbox as its default.
  /// </summary>
  class RemoveFlagsCommand : ImapConnectorBase, ICommand
  {
    private static String CommandName = "removeflags";


    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("uidmode")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "TRUE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "FALSE");
      if (HV == false)
        throw new TimeParseException("UidMode should be set to one of these values: TRUE,FALSE");

      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("id"));
      if (HV == false)
        throw new TimeParseException("id is required");



      // The whole flags string must equal one flag. "\seen" passes, but "\Seen \Draft" with two
      // flags throws. Empty also passes this check.
      HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("flags")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("flags"), "\\Seen") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("flags"), "\\Deleted") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("flags"), "\\Draft");
      if (HV == false)
        throw new TimeParseException("flags should be set to one of these values: \\Seen, \\Deleted, \\Draft");

      returnSupport = new ImapRequestHandler(returnClass);      
      returnSupport.RemoveFlags();      
    }

    public String GetDescription()
    { 
      // Builds the description: an info element that opens with the shared IMAP, UID-mode and
      // protocol schema fragments, followed by the input and output declarations, then the closing
      // tag.
      TextBuilder sbGciCommand = new TextBuilder();

      sbGciCommand.Append("<rsb:info desc='Remove the specified flags from the messages specified by message set.'>");
      sbGciCommand.Append(ImapConnectorBase.ImapSchemaXml);
      sbGciCommand.Append(ImapConnectorBase.UidModeSchemaXml);
      sbGciCommand.Append(ProtocolHelper.GetProtocolSchema("imap"));
      sbGciCommand.Append("<ns prefix='ssl' name='http://www.schemas.example/ns?ssl/' />");
      
      // Each input line gives a name and description, plus a default or a required mark, which
      // clients can read from the description.
      sbGciCommand.Append("<input name=mailbox         desc='The IMAP mailbox where the message is located.' default='Inbox'/>");
      sbGciCommand.Append("<input name=id              desc='The message ID to operate on.' required=true />");
      sbGciCommand.Append("<input name=flags           desc='Remove the specified flags from the message specified by message set. (e.g., \\Seen, \\Deleted, \\Draft)' required=true />");
      // Declares one output, success, for the result of the operation.
      sbGciCommand.Append("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
      sbGciCommand.Append("</rsb:info>");

      String ret = sbGciCommand.ToString();
      return ret;

    }


  }

  /// <summary>
  /// Requires both the current mailbox and newname before calling RenameMailbox.
  /// </summary>
  class RenameMailboxCommand : ImapConnectorBase, ICommand
  {


    private static String CommandName = "renamemailbox";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));
      if (HV == false)
        throw new TimeParseException("mailbox is required");


      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("newname"));
      if (HV == false)
        throw new TimeParseException("newname is required");

      returnSupport = new ImapRequestHandler(returnClass);
      returnSupport.RenameMailbox();
     
    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }
  }

  /// <summary>
  /// Requires mailbox and search criteria, with uidmode optional, and may turn on Gmail mode before
  /// calling ListMailboxTree.
  /// </summary>
  class SearchCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "search";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("uidmode")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "TRUE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "FALSE");
      if (HV == false)
        throw new TimeParseException("UidMode should be set to one of these values: TRUE,FALSE");

      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));      
      if (HV == false)
        throw new TimeParseException("mailbox is required");


      // The search criteria only have to be non-empty; their syntax is not checked here.
      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput(ImapConnectorBase.SearchCriteriaInput));
      if (HV == false)
        throw new TimeParseException("searchcriteria is required");

      returnSupport = new ImapRequestHandler(returnClass);


      // Only an isgmailspecial value that parses as true turns on Gmail mode; absent or false
      // leaves the handler as built.
      HV = !StringUtil.ParseBool(returnClass.GetInput("isgmailspecial"), false);

      if (HV == false)
        returnSupport.SetGmailMode(true);

      returnSupport.ListMailboxTree();
     
    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }
  }

  /// <summary>
  /// Checks a flag-change request and then chooses a single call on the handler from OperationType.
  /// </summary>
  class SetFlagsCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "setflags";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("uidmode")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "TRUE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "FALSE");
      if (HV == false)
        throw new TimeParseException("UidMode should be set to one of these values: TRUE,FALSE");

      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));      
      if (HV == false)
        throw new TimeParseException("mailbox is required");

      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("id"));      
      if (HV == false)
        throw new TimeParseException("id is required");


      // Same single-flag rule as RemoveFlagsCommand: one flag name, matched ignoring case, or
      // empty.
      HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("flags")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("flags"), "\\Seen") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("flags"), "\\Deleted") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("flags"), "\\Draft");
      if (HV == false)
        throw new TimeParseException("flags should be set to one of these values: \\Seen, \\Deleted, \\Draft");

      // OperationType must be ADD, REPLACE or REMOVE in any case, or empty.
      HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("OperationType")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("OperationType"), "ADD") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("OperationType"), "REPLACE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("OperationType"), "REMOVE");
      if (HV == false)
        throw new TimeParseException("OperationType should be set to one of these values: ADD, REPLACE, REMOVE");

      returnSupport = new ImapRequestHandler(returnClass);
      // Lowercased once here, so "Replace" and "REPLACE" both reach the replace branch. The later
      // ToLower calls receive an already-lowercase string.
      String operation = returnClass.GetInput("operationtype").ToLower();

      // Branches are tested in the order add, replace, remove. add calls ReportSslDetails, replace
      // calls SetFlags and remove calls RemoveFlags. Any other value, such as an empty string,
      // calls nothing.
      HV = !operation.ToLower().Equals("add");
      if (HV == false)
      {
        returnSupport.ReportSslDetails();
      }
      else
      {
         HV = !operation.ToLower().Equals("replace");
         if (HV == false)
         {
           returnSupport.SetFlags();
         }
         else
         {
           HV = !operation.ToLower().Equals("remove");
           if (HV == false)
              returnSupport.RemoveFlags();
         }
      }

     
    }

    public String GetDescription()
    {
      String sbGciCommand = "";

      return sbGciCommand;
    }
  }

  /// <summary>
  /// Works like SetFlagsCommand but for labels: it requires id and labels and maps add, replace and
  /// remove to AddLabels, SetLabels and RemoveLabels.
  /// </summary>
  class SetLabelsCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "setlabels";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      
      bool HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("uidmode")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "TRUE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("uidmode"), "FALSE");
      if (HV == false)
        throw new TimeParseException("UidMode should be set to one of these values: TRUE,FALSE");

      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("id"));      
      if (HV == false)
        throw new TimeParseException("id is required");

      // labels only has to be non-empty; its contents are not split or checked here.
      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("labels"));      
      if (HV == false)
        throw new TimeParseException("labels is required");

      HV = StringUtil.IsNullOrEmpty(returnClass.GetInput("OperationType")) || StringUtil.EqualsIgnoreCase(returnClass.GetInput("OperationType"), "ADD") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("OperationType"), "REPLACE") || StringUtil.EqualsIgnoreCase(returnClass.GetInput("OperationType"), "REMOVE");
      if (HV == false)
        throw new TimeParseException("OperationType should be set to one of these values: ADD, REPLACE, REMOVE");

      returnSupport = new ImapRequestHandler(returnClass);


      // Lowercased, so the match ignores case; for example, "Remove" reaches RemoveLabels. A value
      // matching none of the three branches calls nothing.
      String operation = returnClass.GetInput("operationtype").ToLower();

      HV = !operation.ToLower().Equals("add");
      if (HV == false)
      {
        returnSupport.AddLabels();
      }
      else
      {
        HV = !operation.ToLower().Equals("replace");
        if (HV == false)
        {
          returnSupport.SetLabels();
        }
        else
        {
          HV = !operation.ToLower().Equals("remove");
          if (HV == false)
            returnSupport.RemoveLabels();
        }
      }

      
    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }
  }

  /// <summary>
  /// Requires mailbox and user, then calls SetMailboxAcl on the handler.
  /// </summary>
  class SetMailboxAclCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "setmailboxacl";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));      
      if (HV == false)
        throw new TimeParseException("mailbox is required");

      HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("user"));      
      if (HV == false)
        throw new TimeParseException("user is required");

      returnSupport = new ImapRequestHandler(returnClass);
      returnSupport.SetMailboxAcl();      
    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }
  }

  /// <summary>
  /// Requires a mailbox before calling SubscribeMailbox.
  /// </summary>
  class SubscribeCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "subscribe";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));
      if (HV == false)
        throw new TimeParseException("mailbox is required");

      returnSupport = new ImapRequestHandler(returnClass);
      returnSupport.SubscribeMailbox();
    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }
  }

  /// <summary>
  /// Requires a mailbox before calling UnsubscribeMailbox, which mirrors SubscribeCommand.
  /// </summary>
  class UnsubscribeCommand : ImapConnectorBase, ICommand
  {

    private static String CommandName = "unsubscribe";

    public void Execute(RequestContext2 returnClass)
    {
      ImapConnectorBase.ValidateParameters(returnClass);
      ImapRequestHandler returnSupport;

      bool HV = !StringUtil.IsNullOrEmpty(returnClass.GetInput("mailbox"));
      if (HV == false)
        throw new TimeParseException("mailbox is required");

      returnSupport = new ImapRequestHandler(returnClass);
      returnSupport.UnsubscribeMailbox();
    }

    public String GetDescription()
    {
      String sbGciCommand = "";
      return sbGciCommand;
    }
  }


  /// <summary>
  /// Declares no members of its own, so all of its behaviour comes from SslCertificateChecker.
  /// </summary>
  class NullCommand : SslCertificateChecker
  {
    
	}
}
