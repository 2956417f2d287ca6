namespace GmailConnector
{
  using System;

  /// <summary>
  /// Common procedures for Mailboxes and Folders.
  /// </summary>
  internal class GmailMailboxesConnector : IOperation, IOperationProvider
  {
    /// <summary>The initialized request context instance.</summary>
    protected internal IRequestContext Context;

    /// <summary>This procedure invoked.</summary>
    protected internal string ProcedureName;

    /// <summary>Internal procedure instance.</summary>
    protected internal IOperation Operation;

    /// <summary>
    /// TargetNames and SourceNames are matched by position, so both arrays must keep the same
    /// length and order. Index 0 maps mailbox to Id.
    /// </summary>
    protected internal string[] TargetNames = new string[3] { "Id", "MessagesCount", "RecentMessagesCount" };
    protected internal string[] SourceNames = new string[3] { "mailbox", "messages", "recent" };

    /// <summary>
    /// Gets information about the procedure.
    /// </summary>
    /// <returns>String representing information about the procedure.</returns>
    public string GetDescription()
    {
      DescriptionBuilder description = new DescriptionBuilder();
      description.Dt("<mirorel:info                     desc='Perform an operation on Gmail Mailboxes.'>");
      description.Dt("<input name='*'               desc='Inputs may vary for various operations.' />");
      description.Dt("<output name='id'             desc='Id of the returned entity.' />");
      description.Dt("<output name='*'              desc='Entities may be returned with many values.' />");
      description.Dt("</mirorel:info>");
      string result = description.ToString();
      return result;
    }

    /// <summary>Opens the procedure.</summary>
    /// <param name="context">Instance of the request context.</param>
    public void PrepareRequest(IRequestContext context)
    {
      this.ProcedureName = string.Empty;
      this.Context = context;
      // Connection attributes are merged into the request attributes before anything else, so the
      // credential checks below see both sets.
      AttributeRow attributes = context.tR();
      attributes.CopyFrom(context.lA());

      string action = context.tE("action");

      // Handle all credentials and ssl properties.
      ConnectionSetup.m(context, attributes);

      // Check validity of credentials.
      if (StringUtil.Bh(attributes.GetAttr("Email")))
      {
        throw GmailErrorMessages.CreateException("Mailboxes", "You must specify the User connection property to connect to Gmail.", new object[0]);
      }

      // Either a password or an OAuth access token is enough; an error is raised only when both
      // are empty.
      if (StringUtil.Bh(attributes.GetAttr("password")) && StringUtil.Bh(attributes.GetAttr("OAuthAccessToken")))
      {
        throw GmailErrorMessages.CreateException("Mailboxes", "You must specify the Password property for the corresponding User, or obtain an OAuthAccessToken from the GetOAuthAccessToken stored procedure.", new object[0]);
      }

      // Determine the procedure to execute.
      if (action.Equals("Get"))
      {
        // Ensure that the any Orderby on the Get query is a column of the instance class,
        // or user-specified by the ColumnList property.
        IRequestContext requestContext = context;
        AttributeRow queryAttributes = attributes;
        string tableName = "Mailboxes";
        string[] limitAttributes = new string[] { "orderby" };

        QueryLimits.ApplyQueryLimits(requestContext, queryAttributes, tableName, limitAttributes);

        // A Get with an Id fetches one mailbox's info. Without an Id it lists mailboxes, using the
        // Mailbox filter or the "*" wildcard.
        if (!StringUtil.Bh(context.tE("Id")))
        {
          this.ProcedureName = "gmailMailGetMailboxInfo";
          this.Operation = new GetMailboxInfoOperation();
          attributes.SetAttr("mailbox", context.tE("Id"));
        }
        else
        {
          this.ProcedureName = "gmailMailListMailboxes";
          this.Operation = new ListMailboxes();
          if (!StringUtil.Bh(context.tE("Mailbox")))
          {
            attributes.SetAttr("searchcriteria", context.tE("Mailbox"));
          }
          else
          {
            attributes.SetAttr("searchcriteria", "*");
          }

          attributes.SetAttr("outputMailboxOnly", "true");
        }
      }
      else if (action.Equals("Post"))
      {
        this.ProcedureName = "gmailMailCreateMailbox";
        this.Operation = new CreateMailboxOperation();
      }
      else if (action.Equals("Merge"))
      {
        this.ProcedureName = "gmailMailRenameMailbox";
        this.Operation = new RenameMailbox();
        // Both names are checked only after Operation has been assigned. A failed check throws
        // before GC is called, so nothing is sent.
        if (StringUtil.Bh(context.tE("Mailbox")))
        {
          throw GmailErrorMessages.CreateException("Mailboxes", "You must specify the name of the existing mailbox.", new object[0]);
        }

        if (StringUtil.Bh(context.tE("NewName")))
        {
          throw GmailErrorMessages.CreateException("Mailboxes", "You must specify a NewName for the mailbox.", new object[0]);
        }
      }
      else if (action.Equals("Delete"))
      {
        this.ProcedureName = "gmailMailDeleteMailbox";
        this.Operation = new DeleteMailboxOperation();
        // If Mailbox is empty, Delete falls back to the Id attribute, which is the mailbox name
        // mapped from "mailbox".
        if (StringUtil.Bh(context.tE("Mailbox")))
        {
          attributes.SetAttr("mailbox", attributes.GetAttr("Id"));
        }
      }
      else
      {
        throw GmailErrorMessages.CreateException("Mailboxes", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]);
      }

      // this is passed as the callback, so ProcessResponse later runs with the ProcedureName set
      // above.
      context.GC(this.Operation, attributes, this);
    }

    /// <summary>
    ///   Callback from the procedures.
    /// </summary>
    /// <param name="response">
    ///   A populated TOutputsData instance returned from the Procedures.
    /// </param>
    public void ProcessResponse(AttributeRow response)
    {
      // If success, this procedure return nothing.. Add Mailbox searchfilter to the response.
      if (this.ProcedureName.Equals("gmailMailCreateMailbox") && !StringUtil.Bh(response.GetAttr("success")) && response.GetAttr("success").ToLower().Equals("true"))
      {
        response.SetAttr("Mailbox", this.Context.tE("Mailbox"));
      }

      // Convert and map attribute names from response.
      GmailMailboxesConnector.CopyAttributes(response, this.SourceNames, this.TargetNames);

      // Send the processed data back to the listening agent.
      this.Context.tf();
    }

    /// <summary>
    ///   Maps attribute names from the procedure to the rsbcommand network definition.
    /// </summary>
    /// <param name="attributes">Unmapped outbound data.</param>
    /// <param name="sourceNames">List of From strings to map.</param>
    /// <param name="targetNames">List of To strings to map.</param>
    public static void CopyAttributes(AttributeRow attributes, string[] sourceNames, string[] targetNames)
    {
      int index = 0;
      while (index < sourceNames.Length)
      {
        // Empty source values are not copied. A pair whose names differ only by case is skipped,
        // since copying would write the attribute onto itself.
        if (!StringUtil.Bh(attributes.GetAttr(sourceNames[index])) && !sourceNames[index].ToLower().Equals(targetNames[index].ToLower()))
        {
          attributes.SetAttr(targetNames[index], attributes.GetAttr(sourceNames[index]));
        }

        index++;
      }
    }
  }
}
