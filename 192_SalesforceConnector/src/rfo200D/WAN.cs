/*
 * Downloads files attached to a record. It finds the document ids linked to objectId and queries
 * each document's latest title, type and data. It writes each file under localPath and emits one
 * FileName/FullPath row per saved file. When an id is passed, only that one document is
 * downloaded.
 */
namespace rfo200D {
  using System;

  internal class WAN : jM {
    
    public void HM(fRY context) {
      fYC input = context.dV();
      Dz.gE(context.dH(), input, false);
      string objectId = context.eq("objectId");
      string documentId = context.eq("id");
      string localPath = context.eq("localPath");
      string[] documentIds = GetDocumentIds(context, input, objectId);
      if (Dz.CT(documentId)) {
        string[] ids = documentIds;
        for (int index = 0; index < ids.Length;index ++) {
          string id = ids[index];
          DownloadDocument(context, input, localPath, id);
        }
      } else {
        DownloadDocument(context, input, localPath, documentId);
      }
    }
    
    private static void DownloadDocument(fRY context, fYC input, string localPath, string documentId) {
      string query = Dz.hS("SELECT Title, FileType, VersionData FROM ContentVersion WHERE ContentDocumentId = '{0}'", EscapeLiteral(documentId));
      input.bu("query", query);
      fYC[] rows = context.MP(new WSU(), input);
      // A document with no ContentVersion row is skipped without output; only the first row is
      // used.
      if ((rows.Length == 0)) {
        return;
      }
      string title = rows[0].eu("title");
      string fileType = rows[0].eu("fileType");
      string versionData = rows[0].eu("versionData");
      string path = Dz.C(localPath, ToFileName(title + ("." + fileType)));
      SaveFile(context, path, versionData);
    }
    
    /// <summary>
    /// Each character that Path.GetInvalidFileNameChars lists becomes '_'. A name made only of dots
    /// also has its dots replaced: an empty title and file type give "." and become "_".
    /// </summary>
    private static string ToFileName(string name) {
      char[] invalid = System.IO.Path.GetInvalidFileNameChars();
      char[] chars = name.ToCharArray();
      for (int index = 0; (index < chars.Length); index ++) {
        if ((System.Array.IndexOf(invalid, chars[index]) >= 0)) {
          chars[index] = '_';
        }
      }
      string result = new string(chars);
      if ((result.Trim('.').Length == 0)) {
        result = result.Replace('.', '_');
      }
      return result;
    }
    
    private static void SaveFile(fRY context, string path, string data) {
      try {
        // When Dz.Q holds for the path, it is replaced by Dz.X(path, Dz.n(path)) before writing.
        if (Dz.Q(path)) {
          path = Dz.X(path, Dz.n(path));
        }
        Dz.g(context, Dz.Xu(data), path);
        context.Mr("FileName", Dz.C(path));
        context.Mr("FullPath", path);
        context.dk();
      } catch (System.IO.IOException ex) {
        throw new DS(Dz.GY(ex));
      }
    }
    
    private static string[] GetDocumentIds(fRY context, fYC input, string objectId) {
      string query = Dz.hS("SELECT ContentDocumentId FROM ContentDocumentLink WHERE Linkedentityid = '{0}'", EscapeLiteral(objectId));
      input.bu("query", query);
      fYC[] rows = context.MP(new WSU(), input);
      // The result has one id per link row, in the order the query returns them; no links gives an
      // empty array, so nothing is downloaded.
      string[] ids = new string[rows.Length];
      for (int index = 0; (index < rows.Length); index ++) {
        ids[index] = rows[index].eu("contentDocumentId");
      }
      return ids;
    }
    
    /// <summary>
    /// Backslashes are doubled before quotes are escaped; in the other order the backslash added
    /// for a quote would be doubled again. O'Brien becomes O\'Brien, and null passes through
    /// unchanged.
    /// </summary>
    private static string EscapeLiteral(string value) {
      if ((value == null)) {
        return value;
      }
      return value.Replace("\\", "\\\\").Replace("'", "\\'");
    }
    
    public string HP() {
      string result = null;
      return result;
    }
  }
}
