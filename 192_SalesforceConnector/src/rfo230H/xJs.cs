/*
 * Attaches a file to a record through three dependent requests. It creates a ContentVersion from
 * fileContent and fileName, queries that version's ContentDocumentId, then creates a
 * ContentDocumentLink tying the document to objectid with ShareType I. Each request is built on a
 * new record filled by CopyInputs from the same input, and each step throws when no row comes
 * back. Pc writes the document id only when the link request returns an id that passes the final
 * check.
 */
using System;

namespace rfo230H
{
  class xJs : VI
  {
    public void Pc(AVM context)
    {
      string versionId = CreateContentVersion(context, context.iX());
      string documentId = GetContentDocumentId(context, context.iX(), versionId);

      bool linked = CreateDocumentLink(context, context.iX(), documentId);

      if (linked) 
      {
        context.HU("Id", documentId);
        context.iU();
      }
    }

    /// <summary>
    /// Reads objectid from the original input, not from the request, and the result depends on the
    /// id returned for the new link.
    /// </summary>
    private static bool CreateDocumentLink(AVM context, xRV input, string documentId)
    {
      xRV request = CopyInputs(context, input);
      string objectId = input.wK("objectid");
      request.lK("objectname", "ContentDocumentLink");
      request.lK("new:ContentDocumentId", documentId);
      request.lK("new:LinkedEntityId", objectId);
      request.lK("new:ShareType", "I");
      xRV[] rows = context.Hi(new xJQ(), request);

      if (rows.Length == 0)
      {
        throw new uJ("Unexpected error. Could not create the documentLink. Please make sure you specified correct inputs, otherwise contact our support team.");
      }

      string linkId = rows[0].wK("id");

      return !Ec.DA((object)linkId);
    }

    /// <summary>
    /// The version id is quote-escaped before it is placed in the query, and only the first
    /// returned row is read.
    /// </summary>
    private static string GetContentDocumentId(AVM context, xRV input, string versionId)
    {
      xRV request = CopyInputs(context, input);
      request.lK("query", Ec.fW("SELECT ContentDocumentId FROM ContentVersion WHERE (Id = '{0}')", new object[]{EscapeLiteral(versionId)}));
      xRV[] rows = context.Hi(new xVA(), request);

      if (rows.Length == 0)
      {
        throw new uJ("Unexpected error. Could not get the contentDocumentId. Please make sure you specified correct inputs, otherwise contact our support team.");
      }

      string documentId = rows[0].wK("contentdocumentid");

      return documentId;
    }

    /// <summary>
    /// A fullpath input must be present even though the content is sent from fileContent; without
    /// it, the xVn.Y error is thrown.
    /// </summary>
    private static string CreateContentVersion(AVM context, xRV input)
    {
      if (Ec.DA((object)input.wK("fullpath")))
      {
        throw xVn.Y("500", "", new object[0]);
      }

      ft connection = (ft)context.wA("connection");
      connection.S(Zu.Q, "UploadFile");

      xRV request = CopyInputs(context, input);
      request.lK("new:VersionData", input.wK("fileContent"));
      request.lK("new:PathOnClient", input.wK("fileName"));
      request.lK("objectname", "ContentVersion");

      xRV[] rows = context.Hi(new xJQ(), request);

      if (rows.Length == 0)
      {
        throw new uJ("Unexpected error. Could not create the contentVersion. Please make sure you specified correct inputs, otherwise contact our support team.");
      }

      string versionId = rows[0].wK("id");

      return versionId;
    }

    /// <summary>
    /// A new record from context.ir() is filled from the input by Ec.QY, so each request starts
    /// from the same inputs.
    /// </summary>
    private static xRV CopyInputs(AVM context, xRV input)
    {
      xRV copy = context.ir();
      Ec.QY(input, copy, false);
      xRV result = copy;

      return result;
    }

    /// <summary>
    /// Doubles single quotes so the id can sit inside the quoted literal; null is returned
    /// unchanged.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
      return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Always returns null.
    /// </summary>
    public string gy()
    { 
      string value = null;

      return value;
    }
  }
}
