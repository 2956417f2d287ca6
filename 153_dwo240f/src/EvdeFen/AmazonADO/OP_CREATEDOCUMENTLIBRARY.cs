/*
 * Creates a document library. Exec validates library and name, marks the client as a document
 * library and runs the procedure, passing errors to ErrorCatcher. It then replaces the output with
 * one row holding only Success true.
 */
using System;
using MelmeTro;

using EvdeFen.AmazonADO;


namespace EvdeFen.AmazonADO {
  class OP_CREATEDOCUMENTLIBRARY : RSBOperation {

    public void Exec(RSBContext ctx) {
      AmazonAdoClient native = new AmazonAdoClient(this);
      BridgeInternals.LoadConnectionProps(ctx, native);
      BridgeInternals.ValidateRequiredParameter("library", ctx);
      BridgeInternals.ValidateRequiredParameter("name", ctx);
      if (KnowledgeConvert.UsePlatformHttpClient()) {
        KnowledgeConvert.SetDebugHttpLogger(ctx, null);
        native.Config("UsePlatformHTTPClient=true");
      }

      try {
        native.SetLibrary(ctx.GetInput("library"));
        String name = ctx.GetInput("name");
        native.SetIsDocumentLibrary(true);
        native.PrepareProcedure(name);
      } catch (Exception e) {
        BridgeInternals.ErrorInfo(ctx, native, e);
        BridgeInternals.ErrorCatcher(ctx, e);
      }

      // Resetting the key index and clearing all attributes leaves Success as the only value in
      // the row.
      ctx.GetOutputItem().SetKeyIndex(new BaseRecord());
      ctx.GetOutputItem().ClearAttrs("*");
      ctx.SetOutput("Success", "true");
      ctx.PushItem();
    }

    public string Info() {
      string ts = "";
      return ts;
    }
  }

}
