/*
 * Uploads a local file into a document library. Exec validates the library input and sets it on
 * the client, takes the target name from the file path when name is not given, adds the file, runs
 * the procedure and pushes a success row. ReportBatchResult is the only change event with a body.
 * It decodes the returned bytes into the first success flag using the context Exec saved, so Exec
 * must run first.
 */
using System;
using MelmeTro;

using EvdeFen.AmazonADO;


namespace EvdeFen.AmazonADO {
  class OP_ADDDOCUMENT : RSBOperation, IChangingPaged {
    /// <summary>
    /// Saved by Exec for ReportBatchResult, which receives no context of its own.
    /// </summary>
    RSBContext _ctx;

    public void Exec(RSBContext ctx) {
      _ctx = ctx;
      AmazonAdoClient native = new AmazonAdoClient(this);
      BridgeInternals.LoadConnectionProps(ctx, native);
      BridgeInternals.ValidateRequiredParameter("library", ctx);
      if (KnowledgeConvert.UsePlatformHttpClient()) {
        KnowledgeConvert.SetDebugHttpLogger(ctx, null);
        native.Config("UsePlatformHTTPClient=true");
      }

      try {
        native.SetLibrary(ctx.GetInput("library"));
      } catch (Exception e) {
        BridgeInternals.ErrorInfo(ctx, native, e);
        // A failure to set the library is wrapped and thrown, unlike later failures, which go to
        // ErrorCatcher.
        throw new ProviderException(e);
      }

      //Source File details
      string fileName = ctx.GetInput("file");
      string name = ctx.GetInput("name");
      string comment = BridgeInternals.GetInputWithValue("comment", ctx, "");

      //Local file doesn't exist            
      if (String.IsNullOrEmpty(fileName)) {
        throw CommonException.Create("SharePoint Exception", "The local filename is invalid.");
      }
      //Local file exists
      if (String.IsNullOrEmpty(name)) {
        // The file service derives the name from the path. An IOException is wrapped as a
        // ProviderException.
        RSBFileService fs = ((RSBFileService)(ctx.GetService("file.service")));
        try {
          name = fs.GetFileName(fileName);
        } catch (System.IO.IOException e) {
          throw new ProviderException(e);
        }
      }

      try {
        native.AddFile(fileName);
        native.PrepareProcedure(name, comment);


        // The success row is pushed only when adding the file and running the procedure did not
        // throw.
        BridgeInternals.UpdateRecordsUpdated(ctx, native);
        ctx.SetOutput("result", "true");
        ctx.PushItem("Successfully added the document to document library " + ctx.GetInput("library"), null);

      } catch (Exception ex) {
        BridgeInternals.ErrorInfo(ctx, native, ex);
        BridgeInternals.ErrorCatcher(ctx, ex);
      }
    }

    public string Info() {
      string ts = "";
      return ts;
    }

    public void ReportChanges(string webUrl, string library, string item, string field, string oldValue, string newValue, string user, bool isNew) {
    }                                                                                                                      // unsupported event

    public void ReportLinkTable(string webUrl, string library, string item, long includedMemberCount, string linkedLibrary, string linkedItem) {
    }                                                                                                                      // unsupported event

    public void ReportMembershipKey(int groupID, string memberLogin, string memberName) {
    }                                                                                       // unsupported event

    public void ReportBatchResult(byte[] result, string webUrl, string library, string item, bool[] isSuccessful) {
      try {
        // Only the first flag is decoded. A decode error leaves it unchanged.
        isSuccessful[0] = AwsUtils.DecodeApiResponse(_ctx, result, isSuccessful[0]);
      } catch (Exception) {
      }
    }
  }
}
