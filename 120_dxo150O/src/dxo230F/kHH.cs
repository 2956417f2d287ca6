/*
 * Uploads a file to the Files API as multipart/form-data and emits a row for each entry parsed
 * from the response. The content comes from the first source present: Filename, read from disk
 * with Name defaulting from the path, then a FileStream, then FileData converted by AQ.Mf. When
 * ContentType is empty it is looked up from Name's extension through GetMimeType. kHs wraps the
 * content with the multipart header and the closing boundary, the response is parsed with a column
 * mapping, and me adds a success column to each row.
 */
using System;
using dxo230F;

namespace dxo230F {

internal class kHH : kHj, xZ, us
{

  public string UJ()
  {
    string returnThis = "";
    return returnThis;
  }

  public void ki(CGt context)
  {
    l(context);
    bool check;
    // Uploading is refused unless the Files API mode is active.
    check = f == kHj.Px.FilesAPI;
    if (check) {
    } else {
      throw new yw("Xero", "File uploading is only supported in the Files API.");
    }
    string name = AQ.HP(context.Yf("Name"), "");
    string contentType = AQ.HP(context.Yf("ContentType"), "");
    string fileName = AQ.HP(context.Yf("Filename"), "");
    // Filename takes precedence over FileStream and FileData.
    check = !AQ.hL(fileName);
    CuN content;
    if (check) {
      ry connection = (ry) context.YJ("connection");
      connection.K(GB.X, "UploadFile");
      content = (CuN) vvd.Xh(context, fileName, 2);
      check = !AQ.hL(name);
      if (check) {
      } else {
        try {
          // Name falls back to a value derived from the file path by AQ.M; any failure is
          // rewrapped in yw with the cause.
          name = AQ.M(fileName);
        } catch (System.Exception error) {
          throw new yw("Xero", "Could not get value for Name parameter: " + AQ.pR(error), error);
        }
      }
    } else {
      check = context.YJ("stream:FileStream") != null;
      if (check) {
        content = (CuN) context.YJ("stream:FileStream");
        check = !AQ.hL(name);
        if (check) {
        } else {
          throw new yw("Xero", "Name must be set when using FileStream to provide data.");
        }
      } else {
        string fileData = AQ.HP(context.Yf("FileData"), "");
        check = !AQ.hL(fileData);
        if (check) {
        } else {
          throw new yw("Xero", 
            "One of the following parameters must be set to execute UploadFile procedure: FileData, FileName, or FileStream");
        }
        byte[] bytes = AQ.hL(fileData) ? (new byte[0]) : AQ.Mf(fileData);
        // The converted bytes are wrapped in kkw so they feed kHs like the other sources.
        content = new kkw(bytes);
        check = !AQ.hL(name);
        if (check) {
        } else {
          throw new yw("Xero", 
            "Name must be set when using FileStream to provide data.");
        }
      }
    }
    check = !AQ.hL(contentType);
    if (check) {
    } else {
      // The lowered result of AQ.j(name) is matched against GetMimeType's extensions; for example,
      // .pdf gives application/pdf.
      contentType = GetMimeType(AQ.j(name).ToLower());
    }
    String url = "https://api.xero.com/files.xro/1.0/Files";
    ktM settings = context.pd();
    settings.TR(context.ps());
    this.H(settings);
    ki httpRequest = new ki(settings, OH.ts(context));
    httpRequest.Gu(url);
    httpRequest.D(x());
    D(httpRequest, "UploadFile", true);
    // A FixedMimeDelimiter setting pins the boundary; otherwise the boundary is built from the
    // current tick count, so it varies from call to call.
    string boundary = context.Yf("FixedMimeDelimiter");
    check = !AQ.hL(boundary);
    if (check) {
    } else {
      boundary = "EvdeFen.Xero" + Convert.ToString(DateTime.Now.Ticks) +
        ".EvdeFen.Xero";
    }
    // The same boundary string goes into both this header and kHs; the body parts are delimited by
    // it.
    httpRequest.Af("multipart/form-data;boundary=" + boundary);
    System.IO.Stream uploadStream = new kHs(content, boundary, name, contentType);
    httpRequest.P(uploadStream);
    kj httpCall = new kj(httpRequest);
    kL responseBody = new kL();
    httpCall.c(responseBody);
    try {
      httpCall.r();
    } catch (yw requestError) {
      A = true;
      E(context, requestError, responseBody, httpCall.N());
    } finally {
      kHr.G(context, httpCall.N());
      httpCall.O();
    }
    NQ parser = new NQ(context);
    // Maps response paths to output columns; for example, /User/FullName becomes User_FullName and
    // /Id becomes FileId.
    kCB mapping = new kCB();
    mapping.v("/Id", "FileId");
    mapping.v("/Name", "Name");
    mapping.v("/FolderId", "FolderId");
    mapping.v("/MimeType", "MimeType");
    mapping.v("/Size", "Size");
    mapping.v("/User/Id", "User_Id");
    mapping.v("/User/Name", "User_Name");
    mapping.v("/User/FirstName", "User_FirstName");
    mapping.v("/User/LastName", "User_LastName");
    mapping.v("/User/FullName", "User_FullName");
    mapping.v("/UpdatedDateUtc", "Updated");
    mapping.v("/CreatedDateUtc", "Created");
    parser.mW(mapping);
    parser.a((xZ) this);
    parser.K(responseBody.M());
  }

  /// <summary>
  /// Adds a success column set to true: the name is registered with the current column count as its
  /// index, then the value is appended at that position.
  /// </summary>
  public void me(CGt context)
  {
    ktM row = context.pk();
    row.pY().Add("success", row.pY().Count);
    row.pT().Add("true");
    context.pf();
  }

  /// <summary>
  /// Matches only lowercase extensions with a leading dot; empty or unknown extensions fall back to
  /// application/octet-stream.
  /// </summary>
  private string GetMimeType(string extension)
  {
    if (AQ.hL(extension)) {
      return "application/octet-stream";
    }
    switch (extension) {
      case ".bmp":
        return "image/bmp";
      case ".csv":
        return "text/csv";
      case ".doc":
        return "application/msword";
      case ".docx":
        return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
      case ".eml":
        return "message/rfc822";
      case ".gif":
        return "image/gif";
      case ".jpeg":
      case ".jpg":
        return "image/jpeg";
      case ".keynote":
        return "application/x-iwork-keynote-sffkey";
      case ".msg":
        return "application/vnd.ms-outlook";
      case ".numbers":
        return "application/x-iwork-numbers-sffnumbers";
      case ".odf":
        return "application/vnd.oasis.opendocument.formula";
      case ".ods":
        return "application/vnd.oasis.opendocument.spreadsheet";
      case ".odt":
        return "application/vnd.oasis.opendocument.text";
      case ".pages":
        return "application/x-iwork-pages-sffpages";
      case ".pdf":
        return "application/pdf";
      case ".png":
        return "image/png";
      case ".ppt":
        return "application/vnd.ms-powerpoint";
      case ".pptx":
        return "application/vnd.openxmlformats-officedocument.presentationml.presentation";
      case ".rar":
        return "application/x-rar-compressed";
      case ".rtf":
        return "application/rtf";
      case ".tif":
      case ".tiff":
        return "image/tiff";
      case ".txt":
        return "text/plain";
      case ".xls":
        return "application/vnd.ms-excel";
      case ".xlsx":
        return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
      case ".zip":
        return "application/zip";
      default:
        return "application/octet-stream";
    }
  }
}
}
