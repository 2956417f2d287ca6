/*
 * Uploads or updates a file attachment through a REST call, then trims the response. Execute reads
 * the request's values and picks the file content from a file location, a streamed content value
 * or a content column. It builds the target URI, fills in any required ids and sends the payload.
 * The payload goes by PATCH for "updateattachment" and by POST otherwise. CollectRows runs once
 * the response is received and strips every matched context column except "@context.key".
 */
using System;
using System.Data.Odbc;
namespace App.Buffers {
/// <summary>Executes the http request for Live mode.</summary>
internal class AttachmentUploadHandler : GeneratorBase, IItemHandler {
  /// <summary>Execute the http request.</summary>
  /// <param name="p_oStatement">Contains query information.</param>
  /// <param name="p_oResponse">Contains headers, status, and other response info.</param>
  /// <param name="p_oConnection">Current connection.</param>
  public void Execute(IRequestContext p_oStatement, IRequestTarget p_oResponse, RequestContext p_oConnection) {
    IRowSource oEventArgs = p_oConnection.GetRequest();
    string sProcName = oEventArgs.Hu("procName");
    string sUri = oEventArgs.Hu("urlPath");
    string sOperationName = oEventArgs.Hu("operationname");

    string sFileLocationColumnName = oEventArgs.Hu("FileLocation");
    string sContentColumn = oEventArgs.Hu("ContentColumn");
    // Depending on the check of ContentColumn, the content is read from the column it names or
    // from the "filecontents" column.
    string sContentColumnValue = !StringHelper.Uh(sContentColumn) ? oEventArgs.Hu(sContentColumn) : oEventArgs.Hu("filecontents");
    byte[] arrioContent = null;
    // Encoding defaults to true and is turned off only in the content-column branch below.
    Boolean bEncodeRequiredContent = StringHelper.sV(oEventArgs.Hu("encodeFileContent"), true);

    if (StringHelper.Uh(sContentColumnValue)) {
      nXE oFileContent = (nXE)oEventArgs.Hp("stream:content");
      // With a FileLocation column, its loaded content replaces any streamed content.
      if (!(StringHelper.Uh(sFileLocationColumnName))) {
        p_oStatement.n(un.bjp, "Upload");
        oFileContent = (nXE)YMP.R(oEventArgs, sFileLocationColumnName, 2);
      } else if (oFileContent != null) {
        // Streamed content needs a FileName, which from here on stands in sFileLocationColumnName
        // and is passed to the payload builder.
        sFileLocationColumnName = oEventArgs.Hu("FileName");
        if (StringHelper.Uh(sFileLocationColumnName)) {
          throw ErrorFactory.CreateError("500", "Column {0} is required to execute this Stored Procedure.", new object[] { "Content AND FileName." });
        }
      } else if (StringHelper.si(sOperationName, "upload") && StringHelper.Uh(oEventArgs.Hu("FileUrl")) && StringHelper.Uh(oEventArgs.Hu("Url")) && StringHelper.Uh(oEventArgs.Hu("Uri")) && StringHelper.Uh(oEventArgs.Hu("UploadedText"))) {
        // An upload with no FileLocation, no streamed content and none of the URL or text
        // alternatives fails here.
        throw ErrorFactory.CreateError("500", "Column {0} is required to execute this Stored Procedure.", new object[] { "FileLocation OR (Content AND FileName) OR FileUrl OR Url OR URI OR UploadedText OR (FileContents AND FileName)." });
      }

      // Content is converted to bytes only when some source produced it; otherwise arrioContent
      // stays null.
      if (oFileContent != null) {
        arrioContent = StringHelper.o(oFileContent);
      }
    } else if (!StringHelper.si(sProcName, "UploadReceivablesInvoicesNote")) {
      // Content comes from a column value, so FileName is required and the content goes unencoded;
      // UploadReceivablesInvoicesNote skips this and keeps the defaults.
      sFileLocationColumnName = oEventArgs.Hu("FileName");
      bEncodeRequiredContent = false;
      if (StringHelper.Uh(sFileLocationColumnName)) {
        throw ErrorFactory.CreateError("500", "Column {0} is required to execute this Stored Procedure.", new object[] { "FileContent AND FileName." });
      }
    }

    string sRequiredId = oEventArgs.Hu("requiredId");
    if(!(StringHelper.Uh(sRequiredId))) {
      StringBuilderWrapper poId = new StringBuilderWrapper();
      // Each comma-separated column named in requiredId adds its value and a colon, so "A,B" gives
      // "a:b:" before the trailing colon is dropped.
      foreach(string sRequiredColumn in StringHelper.ye(sRequiredId, ",")) {
        poId.sT(oEventArgs.Hu(sRequiredColumn)).sT(":");
      }

      if(poId.S() > 0) { // this removes extra tacked on colon
        poId.v(poId.S() - 1);
        // The joined ids are split back on ':' and passed with sUri to build the final URI.
        sUri = StringHelper.yZ(sUri, StringHelper.ye(poId.ToString(), ":"));
      }
    }

    IHttpUrl oSliceRequest = RestDataService.CreateRestClient(p_oStatement, sUri, true);
    oSliceRequest.x("application/vnd.oracle.adf.resourceitem+json");

    FieldMetadata[] arrParameters = QueryFactory.m(oEventArgs, sProcName);
    ResourceDescriptor poConnPath = RestDataService.CreateSqlQuery(oEventArgs, (IItemHandler)this, "/json/", false);
    HttpRequestSender oConn = new HttpRequestSender(oSliceRequest, poConnPath);
    oConn.SetListener(new DefaultErrorHandler());
    oConn.SetBody(RestPayloadBuilder.BuildFileUploadPayload(arrParameters, oEventArgs, sFileLocationColumnName, arrioContent, bEncodeRequiredContent));
    // The operation name alone chooses the HTTP method.
    if (StringHelper.si(sOperationName, "updateattachment")) {
      oConn.Patch();
    } else {
      oConn.Post();
    }
  }

  /// <summary>This is called after the http response is fully received. We extract
  /// the data from the response and make a call to execute the fragment.</summary>
  /// <param name="p_oEventArgs">Wrapper for the Response object.</param>
  public void CollectRows(IRowSource p_oEventArgs) {
    // Of the columns matching "*context.*", only "@context.key" is kept in the row.
    string[] arrResult = p_oEventArgs.fG().sE("*context.*");
    foreach (string sColumn in arrResult) {
        if(!StringHelper.si(sColumn, "@context.key")) {
            p_oEventArgs.fG().fN().Remove(sColumn);
        }
    }
    p_oEventArgs.fX();
  }
}
}
