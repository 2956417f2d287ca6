/*
 * Implements file operations (delete, create directory, read a whole file, read records split by a
 * separator, write) together with a static helper that builds connection settings. Each operation
 * class returns an XML descriptor of its inputs and outputs from tO, and does its work in LO. LO
 * fetches the "file.service" object from the context, decodes the path input through ctx.qk and
 * cdM.x, and reports outputs with ctx.tt and log lines with ctx.tL. cdX copies attributes from the
 * "_connection" object onto a settings object and works out three service URLs. It takes them from
 * an explicit host, a datacenter, persisted values, or static per-account maps that are filled
 * under a lock.
 */
using System;
using System.Text;
using System.IO;

using dNo117;
using dno7;
using cpk.cvv;
using cpk.ckz;
using cpk.cfk;
using cpk.coG;
using cpk.cvg;
using cpk.cjc;
using EvdeFen.ODBCm.NetSuite;
using dno150L;

namespace dno150L {
  /// <summary>
  /// Deletes a file, or a directory together with everything below it. The context field is
  /// assigned in LO and read by DeleteContents and DeleteEntries, so those helpers depend on LO
  /// having run first.
  /// </summary>
  class cdO : Lc {
    internal cQc context;

    public string tO() {
      string s = "<rsb:info desc='Deletes a file or directory.'>"
               + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
               + "<input name=file desc='The name of the file or directory to be deleted.' required=true/>"
               + "<output name=file desc='The name of the deleted file or directory.'/>"
               + "</rsb:info>";
      return s;
    }

    public void LO(cQc ctx) {
      // Stored before anything else so that the recursive helpers get the file service from this
      // same context.
      context = ctx;
      cAw fileService = (cAJ)ctx.qj("file.service");
      string file;
      try {
        // Any failure while decoding the input path is rethrown as cQv tagged "file:delete",
        // carrying the text from cdM.E.
        file = cdM.x(ctx.qk(ctx.qy("file")), "utf-8");
      } catch (Exception e) {
        throw new cQv("file:delete", cdM.E(e));
      }

      string type = "";
      try {
        if (!fileService.Py(file, "")) {
          cdM.x("The specified file or directory \"" + file + "\" could not be found.");
        }
        // Pf gives the entry type; only "file" and "dir" lead to a deletion below, and any other
        // value ends LO with no output.
        type = fileService.Pf(file, "");
      } catch (IOException e) {
        throw new cQv("file:delte", cdM.E(e));
      }

      if (type.Equals("file")) {
        try {
          fileService.Pr(file, "");
          ctx.tt("file", file);
          ctx.tL("File delete.", "Deleted file \"" + file + "\".");
        } catch (IOException) {
          cdM.x("The specified file \"" + file + "\" could not be deleted.");
        }
      }
      else if (type.Equals("dir")) {
        // The directory's contents are removed before the directory itself is passed to Pr.
        DeleteContents(file);

        try {
          fileService.Pr(file, "");
          ctx.tt("file", file);
          ctx.tL("Directory delete", "Deleted directory \"" + file + "\".");
        } catch (IOException) {
          cdM.x("The specified directory \"" + file + "\" could not be deleted.");
        }
      }
    }

    /// <summary>
    /// Works bottom-up through the tree: the files at this level, then each subdirectory
    /// recursively, then the emptied subdirectories. For a/x.txt and a/b/y.txt this deletes x.txt,
    /// recurses into a/b to delete y.txt, then deletes a/b. The directory list is fetched again
    /// after the recursion.
    /// </summary>
    private void DeleteContents(string file) {
      cAw fileService = (cAJ)context.qj("file.service");
      try {
        DeleteEntries(fileService.Z(file, "*", "file"));
        cAA[] ls = fileService.Z(file, "*", "dir");
        for (int i = 0; i < ls.Length; i++) {
          // K holds the entry's path, which becomes the root of the recursive call.
          DeleteContents(ls[i].K);
        }
        DeleteEntries(fileService.Z(file, "*", "dir"));
      } catch (IOException e) {
        throw new cQv("file:delete", cdM.E(e));
      }
    }

    /// <summary>
    /// Passes each listed entry to Pr, emits its path as a "file" output, and logs under the path.
    /// The j value, compared with "dir", selects the message wording.
    /// </summary>
    private void DeleteEntries(cAA[] ls) {
      cAw fileService = (cAJ)context.qj("file.service");
      for (int i = 0; i < ls.Length; i++) {
        cAA d = ls[i];
        bool flag = d.j.Equals("dir");
        try {
          fileService.Pr(d.K, "");
          context.tt("file", d.K);
          context.tL(d.K, "Deleted " + (flag ? "directory " : "file \"") + d.K + "\".");
        } catch (IOException) {
          cdM.x("The specified directory \"" + d.K + "\" could not be deleted.");
        }
      }
    }
  }

  /// <summary>
  /// Creates a directory. The force input controls the mode string that is passed to Pn.
  /// </summary>
  class cdG : Lc {
    public string tO() {
      string s = "<rsb:info desc='Creates the directory specified by the path.'>"
               + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
               + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
               + "<input name=path desc='The path of the directory to be created.' required=true/>"
               + "<output name=path desc='The directory created.'/>"
               + "<output name=cdate desc='The create date of the directory.'/>"
               + "</rsb:info>";
      return s;
    }

    public void LO(cQc ctx) {
      cAw fileService = (cAJ)ctx.qj("file.service");
      string path;
      try {
        path = cdM.x(ctx.qk(ctx.qy("path")), "utf-8");
      } catch (Exception e) {
        throw new cQv("file:MakeDir", cdM.E(e));
      }

      string mode = "";
      // When cfk.Q accepts the force input, mode becomes "f"; otherwise Pn gets an empty mode.
      if (cfk.Q(ctx.qy("force"))) {
        mode += "f";
      }

      // The check runs on the decoded path, so both a null and an empty result are caught here.
      if (path == null || path.Equals("")) {
        cdM.x("Directory could not be created because invalid path was specified.");
      }

      try {
        fileService.Pn(path, mode);
      } catch (IOException e) {
        cdM.x("Unable to create directory to \"" + path + "\". Error: " + cdM.E(e) + ".");
      }

      ctx.tt("path", path);
      // cdM.qj is called separately for the output and for the log text, so the two timestamps
      // come from different calls.
      ctx.tt("cdate", cdM.qj());
      ctx.tL("Directory creation.", "Directory \"" + path + "\" was created on " + cdM.qj() + ".");
    }
  }

  /// <summary>
  /// Reads a whole file and emits its decoded text as a single data output.
  /// </summary>
  class cdJ : Lc {
    public string tO() {
      string s = "<rsb:info desc='Reads a text file and pushes the data out.'>"
               + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
               + "<input name=file desc='The name of the file to read.' required=true/>"
               + "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"
               + "<output name=data desc='The file data.'/>"
               + "</rsb:info>";
      return s;
    }

    public void LO(cQc ctx) {
      cAG fileService = (cAJ)ctx.qj("file.service");
      string file;
      try {
        file = cdM.x(ctx.qk(ctx.qy("file")), "utf-8");
      } catch (Exception e) {
        throw new cQv("file:read", cdM.E(e));
      }

      string data = "", filename, encoding = null;
      try {
        filename = fileService.Dh(file);
        // A missing encoding input falls back to UTF-8, and the name is uppercased before use.
        encoding = (ctx.qy("encoding") ?? "UTF-8").ToUpper();
        ciX geekFile = (ciX)fileService.h(file, "r", false);
        int p;
        byte[] d0 = new byte[0], p2 = new byte[2046];
        // Reads in 2046-byte chunks until qI returns a negative count, and appends only the p
        // bytes actually read. Reads of 2046, 2046 and 908 bytes grow d0 to 2046, 4092 and then
        // 5000 bytes.
        while ((p = geekFile.qI(p2)) > -1) {
          d0 = AppendBytes(d0, p2, p);
        }
        // Decoding happens once, after all chunks are joined, so a multibyte character split
        // across two chunks still decodes as one character.
        data = cdM.i(d0, encoding);
        geekFile.DO();
      } catch (IOException e) {
        throw new cQv("file:read", cdM.E(e));
      }

      ctx.tt("data", data);
      ctx.tL("File read.", "File data for " + filename);
    }

    /// <summary>
    /// Builds a new array on every call, copying all earlier bytes and then the first count bytes
    /// of the chunk. Total copying therefore grows with the square of the file size.
    /// </summary>
    private byte[] AppendBytes(byte[] first, byte[] second, int count) {
      byte[] bytes = new byte[first.Length + count];

      for (int i = 0; i < first.Length; i++)
        bytes[i] = first[i];

      for (int i = first.Length, j = 0; j < count; i++, j++)
        bytes[i] = second[j];

      return bytes;
    }
  }

  /// <summary>
  /// Emits one data/line output pair for each separator-terminated record, and then one more for
  /// whatever remains after the last separator.
  /// </summary>
  class cdR : Lc {
    public string tO() {
      string s = "<rsb:info desc='Reads a text file and pushes the data out.'>"
               + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
               + "<input name=file desc='The name of the file to read.' required=true/>"
               + "<input name=separator desc='The separator of the file.' default='\n' />"
               + "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"
               + "<output name=line desc='The Line number of the file'/>"
               + "<output name=data desc='The file data.'/>"
               + "</rsb:info>";
      return s;
    }

    public void LO(cQc ctx) {
      cAw fileService = (cAJ)ctx.qj("file.service");
      string file;
      try {
        file = cdM.x(ctx.qk(ctx.qy("file")), "utf-8");
      } catch (Exception e) {
        throw new cQv("file:readLine", cdM.E(e));
      }

      string filename;
      string separator = "\n";
      ciX reader = null;
      string ecnoding = "";
      try {
        filename = fileService.Dh(file);
        reader = (ciX)fileService.h(file, "r", false);
        // Replaces the "\n" initial value with the separator input.
        separator = ctx.qy("separator");
        ecnoding = (ctx.qy("encoding") ?? "UTF-8").ToUpper();
        int c;
        // Records are numbered from 1.
        int li = 1;
        byte[] co = new byte[1];
        byte[] d0 = new byte[0];
        while ((c = reader.qI(co)) != -1) {
          d0 = JoinBytes(d0, co);
          int p = FindSeparator(d0, separator, ecnoding);
          if (p != -1) {
            ctx.tt("data", cdM.i(TakeBytes(d0, p), ecnoding));
            ctx.tt("line", li + "");
            ctx.tL("File read.", "File data for " + filename);
            d0 = new byte[0];
            li++;
          }
        }
        reader.DO();
        // Clearing reader after DO keeps the finally block from calling DO a second time.
        reader = null;
        // The remainder is emitted even when it is empty. A file ending in the separator therefore
        // produces a last, empty data value with the next line number.
        ctx.tt("data", cdM.i(d0, ecnoding));
        ctx.tt("line", li + "");
        ctx.tL("File read.", "File data for " + filename);
      } catch (IOException e) {
        throw new cQv("file:read", cdM.E(e));
      } finally {
        // Reached with reader set only when an exception left the loop, so the file is still
        // closed on that path.
        if (reader != null) {
          reader.DO();
        }
      }
    }

    /// <summary>
    /// Returns the index where the separator starts if the buffer ends with it, else -1. The buffer
    /// "ab\r\n" with separator "\r\n" gives 2, so the line "ab" is the first 2 bytes. The separator
    /// is encoded in the encoding the file uses.
    /// </summary>
    private int FindSeparator(byte[] bytes, string separator, string encodingName) {
      // The encoding is looked up and the separator encoded again on every call, which means once
      // per byte read.
      System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(encodingName);
      byte[] seperatorBytes = encoding.GetBytes(separator);
      int separatorIndex = -1;
      int bytesIndex = 0;

      separatorIndex = seperatorBytes.Length - 1;
      bytesIndex = bytes.Length - 1;

      // Compares the separator and the buffer backwards from their ends, and the first differing
      // byte returns -1.
      while (separatorIndex >= 0 && bytesIndex >= 0) {
        if (seperatorBytes[separatorIndex] != bytes[bytesIndex]) {
          return -1;
        }
        separatorIndex--; bytesIndex--;
      }
      // When the buffer runs out first, for example buffer "\n" against separator "\r\n",
      // separatorIndex is still 0 and the result is -1.
      if (separatorIndex == -1) {
        return bytesIndex + 1;
      } else if (bytesIndex == -1) {
        return -1;
      }
      return -1;
    }

    /// <summary>
    /// Returns first followed by all of second. Here second is always the one-byte read buffer.
    /// </summary>
    private byte[] JoinBytes(byte[] first, byte[] second) {
      byte[] bytes = new byte[first.Length + second.Length];

      for (int i = 0; i < first.Length; i++)
        bytes[i] = first[i];

      for (int i = first.Length, j = 0; i < bytes.Length; i++, j++)
        bytes[i] = second[j];

      return bytes;
    }

    /// <summary>
    /// Copies the first size bytes, that is, the record without its separator.
    /// </summary>
    private byte[] TakeBytes(byte[] b, int size) {
      byte[] bytes = new byte[size];
      for (int i = 0; i < bytes.Length; i++) {
        bytes[i] = b[i];
      }
      return bytes;
    }
  }

  /// <summary>
  /// Writes the data input to a file in the requested encoding. The open flags are built from the
  /// mode and force inputs.
  /// </summary>
  class cdB : Lc {
    public string tO() {
      string s = "<rsb:info desc='Write encoded data to a file.'>"
               + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
               + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
               + "<input name=file desc='The name of the file.' required=true/>"
               + "<input name=data desc='The data to be written to the file.' required=true/>"
               + "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>"
               + "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>"
               + "<output name=file desc='The full path of the file written to.'/>"
               + "<output name=cdate desc='The modified date of the file.'/>"
               + "</rsb:info>";
      return s;
    }

    public void LO(cQc ctx) {
      cAG fileService = (cAJ)ctx.qj("file.service");
      string file;
      try {
        file = cdM.x(ctx.qk(ctx.qy("file")), "utf-8");
      } catch (Exception e) {
        throw new cQv("file:write", cdM.E(e));
      }
      string filename;
      try {
        filename = fileService.Dh(file);
      } catch (IOException e) {
        throw new cQv("file:write", cdM.E(e));
      }
      // A missing mode input is treated as "truncate".
      string mode = ctx.qy("mode");
      if (mode == null) {
        mode = "truncate";
      }
      bool append = false;
      if (mode.Equals("truncate")) {
        append = true;
      }

      bool truncate = mode.Equals("append");
      bool force = cfk.Q(ctx.qy("force"));

      string data = ctx.qy("data");

      // A missing encoding falls back to UTF-8, and the name is uppercased before GetEncoding.
      string encoding = (ctx.qy("encoding") ?? "UTF-8").ToUpper();

      string params_p = "w";
      if (truncate) {
        params_p += "+";
      }
      if (force) {
        params_p += "f";
      }
      
      // The check uses the name returned by Dh, not the raw path, so a path whose name is "." is
      // rejected here.
      if (filename == null || filename.Equals("") || filename.Equals(".")) {
        cdM.x("The file name specified \"" + filename + "\" is not a valid file name.");
      }
      try {
        // Encoding happens before O opens the file, so an unknown encoding name raises from
        // GetEncoding before any file is touched.
        byte[] filedata = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
        ciX geekfile = (ciX)fileService.O(file, params_p, append);
        geekfile.qM(filedata);
        geekfile.DO();
      }
      catch (IOException e) {
        cdM.Q(e, "Unable to write data to \"" + file + "\". Error: " + cdM.E(e) + ".");
      }


      // The output is the decoded input path, not the name returned by Dh.
      ctx.tt("file", file);
      ctx.tt("cdate", cdM.qj());
      ctx.tL("File write.", "File \"" + file + "\" was created on " + cdM.qj() + ".");
    }
  }

  /// <summary>
  /// Static helpers shared by all connections: settings construction, a URL map filled once per
  /// account, and a lookup of the connection object.
  /// </summary>
  class cdX {
    /// <summary>
    /// Reads the "_connection" object from the language service and copies each attribute onto
    /// settings only when cwv.cb returns false for its value. Several attributes get a fallback
    /// value in the other case.
    /// </summary>
    public static void Q(cQc ctx, cPv settings) {
      cAu languageService = (cAu)ctx.qj("language.service");
      cPv connection = languageService.qu("_connection");

      cwv.OT(settings, connection);

      // sandbox stays false unless usesandbox is present. In that case cwv.T parses it with false
      // as the default, and the result is written back as a string.
      bool sandbox = false;
      if (!cwv.cb(connection.GetAttr("usesandbox"))) {
        sandbox = cwv.T(connection.GetAttr("usesandbox"), false);
        settings.SetAttr("usesandbox","" + sandbox);
      }

      string user = connection.GetAttr("user");
      string accountid = connection.GetAttr("accountid");
      if (!cwv.cb(user)) {
        settings.SetAttr("user", user);
      }
      if (!cwv.cb(connection.GetAttr("password"))) {
        settings.SetAttr("password", connection.GetAttr("password"));
      }
      if (!cwv.cb(accountid)) {
        settings.SetAttr("accountid", accountid);
      }
      // The metadata folder is taken from netsuitemetadatafolder, then location, then
      // _defaultlocation. Only the last case also sets exceptiononfilewrite to "false".
      if (!cwv.cb(connection.GetAttr("netsuitemetadatafolder"))) {
        settings.SetAttr("netsuitemetadatafolder", connection.GetAttr("netsuitemetadatafolder"));
      } else if (!cwv.cb(connection.GetAttr("location"))) {
        settings.SetAttr("netsuitemetadatafolder", connection.GetAttr("location"));
      } else {
        settings.SetAttr("netsuitemetadatafolder", connection.GetAttr("_defaultlocation"));
        settings.SetAttr("exceptiononfilewrite", "false");
      }
      if (!cwv.cb(connection.GetAttr("roleid"))) {
        settings.SetAttr("roleid", connection.GetAttr("roleid"));
      }
      // Dots become underscores, so "2016.2" is stored as "2016_2". Without a version, "2013_1" is
      // used.
      if (!cwv.cb(connection.GetAttr("version"))) {
        String version = connection.GetAttr("version");
        if (version.IndexOf('.') > 0)
          version = version.Replace('.', '_');
        settings.SetAttr("version", version);
      }
      else
        settings.SetAttr("version", "2013_1");
      if (!cwv.cb(connection.GetAttr("countwarningsaserrors"))) {
        settings.SetAttr("countwarningsaserrors", connection.GetAttr("countwarningsaserrors"));
      }
      if (!cwv.cb(connection.GetAttr("httptestfile"))) {
        settings.SetAttr("__httptestfile", connection.GetAttr("httptestfile"));
      }
      if (!cwv.cb(connection.GetAttr("Timeout"))) {
        settings.SetAttr("timeout", connection.GetAttr("Timeout"));
      } else {
        settings.SetAttr("timeout", "0");
      }
      if (!cwv.cb(connection.GetAttr("LogoutUnknownSessions"))) {
        settings.SetAttr("logoutunknownsessions", connection.GetAttr("LogoutUnknownSessions"));
      }
      if (!cwv.cb(connection.GetAttr("warningAsError"))) {
        settings.SetAttr("warningAsError", connection.GetAttr("warningAsError"));
      }

      if (!cwv.cb(connection.GetAttr("disableMandatoryCustomFieldValidation"))) {
        settings.SetAttr("disableMandatoryCustomFieldValidation", connection.GetAttr("disableMandatoryCustomFieldValidation"));
      }
      if (!cwv.cb(connection.GetAttr("ignoreReadOnlyFields"))) {
        settings.SetAttr("ignoreReadOnlyFields", connection.GetAttr("ignoreReadOnlyFields"));
      }
      if (!cwv.cb(connection.GetAttr("useaggregatepostfix"))) {
        settings.SetAttr("useaggregatepostfix", connection.GetAttr("useaggregatepostfix"));
      }
     
      String wsurl = "";
      String restUrl = "";
      String systemUrl = "";
      if (!cwv.cb(connection.GetAttr("webservicehost"))) {
        wsurl = connection.GetAttr("webservicehost");
        if (!wsurl.ToLower().StartsWith("http://") && !wsurl.ToLower().StartsWith("https://")) {
          wsurl = "https://" + wsurl;
        }
        if (ckz.a(wsurl, 8).IndexOf('/') > -1) {
          wsurl = ckz.c(wsurl, 0, ckz.a(wsurl, 8).IndexOf('/') + 8);
        }
      } else {
        if (!cwv.cb(connection.GetAttr("datacenter"))) {
          String dc = connection.GetAttr("datacenter");
          if (dc.ToLower().Equals("default")) {
            dc = "";
          } else {
            dc = cwv.cw(dc) + ".";
          }

          wsurl = "https://webservices." + dc + (sandbox?"sandbox.":"") + "netsuite.com";
          restUrl = "https://rest." + dc + (sandbox?"sandbox.":"") + "netsuite.com";
          systemUrl = "https://system." + dc + (sandbox ? "sandbox." : "") + "netsuite.com";
        } else {
          // Persisted URLs are reused only when they match the sandbox setting: for sandbox,
          // "sandbox" must appear after index 0; otherwise it must not appear at all.
          if (!cwv.cb(connection.GetAttr("_persist_webservicesurl"))) {
            if (sandbox && connection.GetAttr("_persist_webservicesurl").IndexOf("sandbox") > 0) {
              wsurl = connection.GetAttr("_persist_webservicesurl");
              restUrl = connection.GetAttr("_persist_resturl");
              systemUrl = connection.GetAttr("_persist_systemurl");
            } else if (!sandbox && connection.GetAttr("_persist_webservicesurl").IndexOf("sandbox") == -1) {
              wsurl = connection.GetAttr("_persist_webservicesurl");
              restUrl = connection.GetAttr("_persist_resturl");
              systemUrl = connection.GetAttr("_persist_systemurl");
            }
          }
          // If any of the three URLs is still blank, all three are taken from the static maps, and
          // v fills them first when the key is absent.
          if (cwv.cb(wsurl) || cwv.cb(restUrl) || cwv.cb(systemUrl)) {
            if (!a.ContainsKey(accountid + (sandbox ? "-sandbox" : ""))) { v(ctx, settings, accountid, sandbox); }
            wsurl = a.c(accountid + (sandbox ? "-sandbox" : ""));
            restUrl = g.c(accountid + (sandbox ? "-sandbox" : ""));
            systemUrl = cjn.c(accountid + (sandbox ? "-sandbox" : ""));
          }
        }
        // The resolved URLs are written both to settings and back onto the connection under
        // _persist_ keys, so a later call can take the persisted branch.
        settings.SetAttr("webservicesurl", wsurl);
        connection.SetAttr("_persist_webservicesurl", wsurl);
        settings.SetAttr("resturl", restUrl);
        connection.SetAttr("_persist_resturl", restUrl);
        settings.SetAttr("systemurl", systemUrl);
        connection.SetAttr("_persist_systemurl", systemUrl);
        if (!cwv.cb(connection.GetAttr("UseManagedSecurityAPI")))
        {
            settings.SetAttr("usemanagedsecurityapi", connection.GetAttr("UseManagedSecurityAPI"));
        }
      }
    }

    /// <summary>
    /// Fills the three maps for one account key using the values from cdz.W. Hosts without a
    /// datacenter, sandbox or not, are used when the first value comes back blank.
    /// </summary>
    public static void v(cQc ctx, cPv settings, String accountId, bool sandbox) {
     lock (G) {
      // Checked again inside the lock, so two callers that both missed the outer check do not run
      // W twice for the same key.
      if (!a.ContainsKey(accountId + (sandbox ? "-sandbox" : ""))) {
        cdz dz = new cdz();
        dz.W(ctx, settings);
        String wsurl = dz.y;
        String restUrl = dz.c;
        String systemUrl = dz.f;
        if (cwv.cb(wsurl) && !sandbox) {
          wsurl = "https://webservices.netsuite.com";
          restUrl = "https://rest.netsuite.com";
          systemUrl = "https://system.netsuite.com";
        } else if (cwv.cb(wsurl) && sandbox) {
          wsurl = "https://webservices.sandbox.netsuite.com";
          restUrl = "https://rest.sandbox.netsuite.com";
          systemUrl = "https://system.sandbox.netsuite.com";
        }

        a.c(accountId + (sandbox ? "-sandbox" : ""), wsurl);
        g.c(accountId + (sandbox ? "-sandbox" : ""), restUrl);
        cjn.c(accountId + (sandbox ? "-sandbox" : ""), systemUrl);
      }
     }
    }

    /// <summary>
    /// Keyed by account id, with "-sandbox" appended for sandbox connections. They hold the web
    /// services, REST and system URLs respectively.
    /// </summary>
    public static ckw<string, string> a = new ckw<String, String>();
    public static ckw<string, string> g = new ckw<String, String>();
    public static ckw<string, string> cjn = new ckw<String, String>();

    /// <summary>
    /// In the code shown, G is used only as the lock object in v.
    /// </summary>
    public static String G = "";

    /// <summary>
    /// Returns the connectionobject attribute of the "_connection" object that the language service
    /// provides.
    /// </summary>
    public static string F(cQc ctx) {
      cAu languageService = (cAu)ctx.qj("language.service");
      cPv connection = languageService.qu("_connection");
      string connectionObject = connection.GetAttr("connectionobject");
      return connectionObject;
    }
  }
}
