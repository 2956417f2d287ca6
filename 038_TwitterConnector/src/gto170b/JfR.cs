/*
 * Uploads the media files named by the input's MediaFilePath values and writes the resulting media
 * ids back onto the input row. Ou collects and validates the paths. It then sends each mp4 through
 * a chunked INIT, APPEND and FINALIZE sequence, and every other file as one multipart post, all
 * through PostUpload to media/upload.json. Each reply is parsed with this object as the row
 * callback, so ll gathers media_id_string values while collectMediaIds is on. The request l,
 * boundary and uploadParams are shared by every post, so the body and parameters are replaced
 * before each call.
 */
using System;
using System.IO;
using System.Text;
using System.Data;

using static exageraciones.Jwz;
using static arritmia.JtP;
using static ceno.JkN;
using static oposicion.Jx;

namespace gto170b {
  internal class JfR: JRt, Ry, Rd {
    public void Ou(JJE input) {
      this.a = input;
      // mediaIds is rebuilt on each call with collection on, so ids gathered from image replies
      // and the video INIT reply keep upload order.
      mediaIds = new bfb<string>();
      collectMediaIds = true;
      bfb<string> files = new bfb<string>();
      // One request object serves every upload in this call; the upload methods only swap its body
      // and ContentType.
      this.l = new RC(this.a.Im());
      for(int j = 0; j < this.a.Ax("MediaFilePath"); j++) {
        files.Add(this.a.Kq("MediaFilePath", j));
      }
      // Validation runs before the first upload, so a bad or oversized list fails without anything
      // being posted.
      ValidateFiles(files);
      for(int j = 0; j < files.V(); j++) {
        string path = files.wK(j);
        JPO file = new JPO(path);
        if(vR.Tj("mp4", GetMediaType(file.P(), true))) {
          UploadVideo(file);
        }else{
          UploadImage(file);
        }
      }
      input.IE().IA("*");
      // Ids are numbered from 1: two uploaded images give the row MediaId#1 and MediaId#2, in the
      // order the files were listed.
      for(int j = 0; j < mediaIds.V(); j++) {
        input.IE().KZ("MediaId#" + (j + 1), mediaIds.wK(j));
      }
      input.Ig();
    }

    public string sc() {
      string info = null;
      return info;
    }

    /// <summary>
    /// Runs for each row parsed from an upload reply. While collectMediaIds is false, as during
    /// APPEND and FINALIZE, rows are ignored, so only INIT and image replies add ids.
    /// </summary>
    public void ll(JJE input) {
      if(collectMediaIds) {
        Jtq row = input.IE();
        mediaIds.Add(row.IT("media_id_string"));
      }
    }

    public void lv(bfb<Jtq> rows) {
    }

    /// <summary>
    /// Reads the whole file into a byte array sized from file.y() and posts it as a single
    /// multipart body with one part named media; a missing or unreadable file becomes a 500 error
    /// before anything is sent.
    /// </summary>
    private void UploadImage(JPO file) {
      string imageBoundary = vR.Tz("{0}", new string[] { "XUlPV_AtI1-uGU0dtt-ebGl0zL9pZudYnaI8t6v" });
      JiE stream = new JiE();
      Jiy reader = null;
      byte[] content = new byte[file.y()];
      try {
        reader = new Jiy(file);
        reader.AB(content);
      }catch(System.IO.FileNotFoundException) {
        throw Jfa.d("500", "File not found.");
      }catch(System.IO.IOException) {
        throw Jfa.d("500", "Could not read the file.");
      }
      // The part header is preceded by CRLF and the boundary line. The footer repeats the boundary
      // followed by --, which closes the multipart body.
      string headerFormat = "\r\n--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; \r\nContent-Type: {2}\r\n\r\n";
      string header = vR.Tz(headerFormat, new string[] { imageBoundary, "media", "application/octet-stream" });
      string footer = "\r\n--" + imageBoundary + "--\r\n";
      byte[] headerBytes = System.Text.Encoding.UTF8.GetBytes(header);
      byte[] footerBytes = System.Text.Encoding.UTF8.GetBytes(footer);
      stream.FR(headerBytes, 0, headerBytes.Length);
      stream.FR(content, 0, content.Length);
      stream.FR(footerBytes, 0, footerBytes.Length);
      byte[] body = stream.M();
      this.l.C(body);
      // The ContentType must carry the same boundary string as the body so the receiver can find
      // the part edges.
      this.l.S("ContentType", "multipart/form-data; boundary = " + imageBoundary);
      PostUpload(this.l);
    }

    /// <summary>
    /// The size check and the INIT post happen before any bytes are sent. Each APPEND then carries
    /// one chunk with its segment_index, and FINALIZE sends only command and media_id parameters.
    /// </summary>
    private void UploadVideo(JPO file) {
      boundary = vR.Tz("{0}", new string[] { "XUlPV_AtI1-uGU0dtt-ebGl0zL9pZudYnaI8t6v" });
      string fileName = file.P();
      JiE stream;
      Jiy reader = null;
      byte[] content = new byte[file.y()];
      long totalBytes = content.Length;
      // 15728640 / 1048576 = 15, so the message reads "15MBytes"; a file of exactly 15728640 bytes
      // still passes.
      if(totalBytes > maxVideoBytes) {
        throw Jfa.d("500", "Video file can't be longer than: " + (maxVideoBytes / 1048576) + "MBytes");
      }
      try {
        reader = new Jiy(file);
      }catch(System.IO.FileNotFoundException) {
        throw Jfa.d("500", "File not found.");
      }
      string mediaType = GetMediaType(file.P(), false);
      Jtq row = this.a.IH();
      vR.ok(this.a.Im(), row, false);
      uploadParams = new JPR();
      uploadParams.y("command", InitCommand);
      uploadParams.y("media_type", mediaType);
      uploadParams.y("total_bytes", totalBytes + "");
      // The INIT post runs while collectMediaIds is still true, so ll stores the returned id,
      // which the next lines read back as element 0.
      PostUpload(this.l);
      int segment = 0, read = 0;
      string mediaId = mediaIds.wK(0);
      long chunkLength = chunkSize;
      // The buffer is chunkSize bytes, or the whole file when smaller; e.g. a 1000-byte file gets
      // a 1000-byte buffer, and 3000000 bytes get 2097152.
      if(totalBytes <= chunkSize) {
        chunkLength = totalBytes;
      }
      byte[] buffer = new byte[chunkLength];
      try {
        while((read = reader.AB(buffer)) > 0) {
          stream = new JiE();
          uploadParams = new JPR();
          // Collection is switched off so APPEND replies add nothing to mediaIds; uploadParams is
          // left empty because command, media_id and segment_index travel in the body.
          collectMediaIds = false;
          string header = vR.Tz("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"", new string[] { boundary, "command" });
          header += vR.Tz("\r\n\r\nAPPEND\r\n--{0}\r\nContent-Disposition: form-data; name=\"{1}\"", new string[] { boundary, "media_id" });
          header += vR.Tz("\r\n\r\n{0}\r\n--{1}\r\nContent-Disposition: form-data; name=\"{2}\"", new string[] { mediaId, boundary, "segment_index" });
          header += vR.Tz("\r\n\r\n{0}\r\n--{1}\r\nContent-Disposition: form-data; name=\"{2}\"; filename=\"{3}\"; \r\nContent-Type: {4}\r\n\r\n", new string[] { segment + "", boundary, "media", fileName, "application/octet-stream" });
          string footer = "\r\n--" + boundary + "--\r\n";
          byte[] headerBytes = System.Text.Encoding.UTF8.GetBytes(header);
          byte[] footerBytes = System.Text.Encoding.UTF8.GetBytes(footer);
          stream.FR(headerBytes, 0, headerBytes.Length);
          // Only the first read bytes of the buffer are written, so a short last chunk adds no
          // leftover bytes.
          stream.FR(buffer, 0, read);
          stream.FR(footerBytes, 0, footerBytes.Length);
          byte[] body = stream.M();
          this.l.C(body);
          this.l.S("ContentType", "multipart/form-data; boundary = " + boundary);
          buffer = new byte[chunkLength];
          // Segments are numbered from 0 in read order; the first APPEND is segment 0.
          segment++;
          PostUpload(this.l);
        }
      }catch(System.Exception ex) {
        throw new vy(vR.dL(ex));
      }
      // Clearing the body and ContentType leaves FINALIZE with only the command and media_id from
      // uploadParams.
      this.l.C((byte[]) null);
      this.l.S("ContentType", null);
      uploadParams = new JPR();
      uploadParams.y("command", FinalizeCommand);
      uploadParams.y("media_id", mediaId);
      collectMediaIds = false;
      PostUpload(this.l);
    }

    /// <summary>
    /// Posts the current uploadParams and request to media/upload.json, then parses the reply with
    /// this object as callback so ll sees each row; any failure is rethrown as vy built from
    /// vR.dL(ex).
    /// </summary>
    private void PostUpload(RC request) {
      try {
        string url = uploadBaseUrl + "media/upload.json";
        o();
        L(request, "POST", url, uploadParams);
        this.G(request.r(), "/json", this);
      }catch(System.Exception ex) {
        throw new vy(vR.dL(ex));
      }
    }

    /// <summary>
    /// boundary is set by UploadVideo and reused by every APPEND body and its ContentType.
    /// </summary>
    private string uploadBaseUrl = "https://upload.twitter.com/1.1/", boundary;
    private readonly int maxVideoBytes = 15728640;
    /// <summary>
    /// 2097152 = 2 × 1048576, the most bytes one APPEND chunk carries.
    /// </summary>
    private readonly int chunkSize = 2097152;
    private bool collectMediaIds;
    private JPR uploadParams = new JPR();
    internal RC l;
    private bfb<string> mediaIds;
    public JfR() {
    }

    private static string InitCommand = "INIT", FinalizeCommand = "FINALIZE";

    /// <summary>
    /// The extension is taken from just past the last dot; no dot, or a dot only at index 0 as in
    /// ".png", gives "". With extensionOnly it is returned as is; otherwise mp4 maps to video/mp4
    /// and anything else to "image/" plus the extension, e.g. photo.PNG gives image/PNG.
    /// </summary>
    private string GetMediaType(string path, bool extensionOnly) {
      string extension = "";
      int dot = path.LastIndexOf('.');
      if(dot > 0) {
        extension = Jix.S(path, dot + 1);
      }
      if(extensionOnly) {
        return extension;
      }
      string[] formats = new string[5] {
        "mp4",
        "JPG",
        "PNG",
        "GIF",
        "WEBP"
      };
      for(int s = 0; s < formats.Length; s++) {
        if(vR.Tj(extension, "mp4")) {
          return "video/mp4";
        }
      }
      return "image/" + extension;
    }

    /// <summary>
    /// True only when the extension matches one of the five listed formats; a path with no
    /// extension gives "" and fails.
    /// </summary>
    private bool IsSupportedFormat(string path) {
      string extension = "";
      int dot = path.LastIndexOf('.');
      if(dot > 0) {
        extension = Jix.S(path, dot + 1);
      }
      string[] formats = new string[5] {
        "JPG",
        "PNG",
        "GIF",
        "WEBP",
        "mp4"
      };
      foreach(string format in formats) {
        if(vR.Tj(format, extension)) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// A single file only needs a supported format. Two to four files must each be supported and
    /// none may be mp4 or GIF; more than four fail at once. An empty list passes, and Ou then
    /// uploads nothing. E.g. two files where one is a GIF raise the mixing error.
    /// </summary>
    private void ValidateFiles(bfb<string> files) {
      string extension = "";
      if(files.V() == 1) {
        if(!IsSupportedFormat(files.wK(0))) {
          throw Jfa.d("500", "Only JPG, PNG, GIF, WEBP, MP4 format are supported!");
        }
      }else if(files.V() > 1) {
        if(files.V() > 4) {
          throw Jfa.d("500", "Provide up to four images or only one video!");
        }
        for(int j = 0; j < files.V(); j++) {
          if(!IsSupportedFormat(files.wK(j))) {
            throw Jfa.d("500", "Only JPG, PNG, GIF, WEBP, MP4 format are supported!");
          }
          extension = GetMediaType(files.wK(j), true);
          if(vR.Tj(extension, "mp4") || vR.Tj(extension, "GIF")) {
            throw Jfa.d("500", "You may include up to 4 photos or 1 animated GIF or 1 video in a Tweet!");
          }
        }
      }
    }
  }
}
