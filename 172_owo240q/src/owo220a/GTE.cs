/*
 * Reads a stage's file format and location from Snowflake, turns server escape sequences and date
 * patterns into client forms, and prepares the stage for a bulk load. LoadStage resolves a name
 * into a GTB in three steps: a SHOW STAGES query, a lookup joined with that result, and DESCRIBE
 * STAGE, whose rows StageFileFormat.FromDescribeResult parses. PrepareUpload then fills the GTB
 * with location and credentials and returns a fresh folder name. For internal stages that data
 * comes from the reply to a PUT request; for external stages it comes from connection settings.
 * CopyInto loads the target table from that folder, RemoveFile deletes a staged file, and Create
 * picks the concrete StageClient from the provider code in GTB.N.
 */
using System;
using System.Text;

namespace owo220a {
  //File Format Properties
  internal class StageFileFormat {

    public String Type {
      get; set;
    }

    /// <summary>
    /// Delimiters are stored after Unescape, so the two characters backslash and n in the describe
    /// output become a real newline.
    /// </summary>
    public String RecordDelimiter {
      get; set;
    }

    public String FieldDelimiter {
      get; set;
    }

    /// <summary>
    /// Date, time and timestamp patterns hold the output of ConvertDateFormat, not the server's own
    /// pattern text; CreateDefault sets already converted .NET patterns directly.
    /// </summary>
    public String DateFormat {
      get; set;
    }

    public String TimeFormat {
      get; set;
    }

    public String TimestampFormat {
      get; set;
    }

    public String BinaryFormat {
      get; set;
    }

    public String Encoding {
      get; set;
    }

    public bool Purge {
      get; set;
    }

    public String Url {
      get; set;
    }

    /// <summary>
    /// Region is never read from the describe rows; the caller passes it in, and FromDescribeResult
    /// sets it again after a named format replaces the object.
    /// </summary>
    public String Region {
      get; set;
    }

    /// <summary>
    /// Only one null marker is kept: the first item of a bracketed list, or the two characters
    /// backslash and N when there is no usable list.
    /// </summary>
    public String NullIf {
      get; set;
    }

    /// <summary>
    /// Reads every remaining row of reader, taking the property name from column 1 and its value
    /// from column 3; rows with other names are skipped. connection is used only when a FORMAT_NAME
    /// row's value fails the IF.Uq test.
    /// </summary>
    public static StageFileFormat FromDescribeResult(BT reader, String region, dG connection) {
      String formatName = null;
      StageFileFormat format = new StageFileFormat();
      format.Region = region;
      while (reader.Xu()) {
        String property = (string)reader.mB(1, 16);
        String value = (string)reader.mB(3, 16);
        // Such a FORMAT_NAME row ends the loop at once, so any rows after it are left unread.
        if (IF.Uj(property, "FORMAT_NAME")) {
          if (!IF.Uq(value)) {
            formatName = value;
            break;
          }
        } else if (IF.Uj(property, "TYPE")) {
          format.Type = value;
        } else if (IF.Uj(property, "RECORD_DELIMITER")) {
          format.RecordDelimiter = Unescape(value);
        } else if (IF.Uj(property, "FIELD_DELIMITER")) {
          format.FieldDelimiter = Unescape(value);
        } else if (IF.Uj(property, "DATE_FORMAT")) {
          // AUTO has no pattern of its own, so a fixed default takes its place before conversion.
          if (IF.Uj(value, "AUTO")) {
            value = "YYYY-MM-DD";
          }
          format.DateFormat = ConvertDateFormat(value);
        } else if (IF.Uj(property, "TIME_FORMAT")) {
          if (IF.Uj(value, "AUTO")) {
            value = "HH24:MI:SS";
          }
          format.TimeFormat = ConvertDateFormat(value);
        } else if (IF.Uj(property, "TIMESTAMP_FORMAT")) {
          if (IF.Uj(value, "AUTO")) {
            // The AUTO timestamp default carries FF3, which ConvertDateFormat turns into three f
            // letters.
            value = "YYYY-MM-DD HH24:MI:SS.FF3 TZH:TZM";
          }
          format.TimestampFormat = ConvertDateFormat(value);
        } else if (IF.Uj(property, "BINARY_FORMAT")) {
          format.BinaryFormat = value;
        } else if (IF.Uj(property, "ENCODING")) {
          format.Encoding = value;
        } else if (IF.Uj(property, "PURGE")) {
          format.Purge = IF.Us(value, false);
        } else if (IF.Uj(property, "NULL_IF")) {
          // A bracketed value is read as a list and only its first item is kept, after Unescape.
          // An unbracketed value, or a list with no items, falls back to backslash N.
          if (value[0] == '[' && value[value.Length - 1] == ']') {
            String list = VCm.t(value, 1, value.Length - 1);
            String[] items = IF.Uc(list, true, ",");
            if (items != null && items.Length > 0) {
              format.NullIf = Unescape(items[0]);
            } else {
              format.NullIf = "\\N";
            }
          } else {
            format.NullIf = "\\N";
          }
        } else if (IF.Uj(property, "URL")) {
          // The value is parsed as JSON and only the element at path $.[0] becomes Url; when that
          // path is missing, Url stays unset.
          VG json = new VG();
          json.l("StringProcessingOptions=3");
          json.s(value);
          json.U(true);
          json.l();
          if (json.h("$.[0]")) {
            json.x("$.[0]");
            format.Url = json.j();
          }
        }
      }
      // A named format replaces every property read above, because FromNamedFormat builds a fresh
      // object; Region is copied back because FromNamedFormat never sets it.
      if (!IF.Uq(formatName)) {
        format = FromNamedFormat(formatName, connection);
        format.Region = region;
      }
      return format;
    }

    /// <summary>
    /// Fallback format for a stage that is not described, as in LoadStage without a custom stage.
    /// Its patterns are already in .NET form and do not go through ConvertDateFormat.
    /// </summary>
    public static StageFileFormat CreateDefault() {
      StageFileFormat format = new StageFileFormat();
      format.Type = "CSV";
      format.RecordDelimiter = "\n";
      format.FieldDelimiter = ",";
      format.DateFormat = "yyyy-MM-dd";
      format.TimeFormat = "HH:mm:ss";
      format.TimestampFormat = "yyyy-MM-dd HH:mm:ss.fff zzz";
      format.BinaryFormat = "HEX";
      format.Encoding = "UTF8";
      format.Purge = true;
      format.NullIf = "NULL";
      return format;
    }

    /// <summary>
    /// Runs DESC FILE FORMAT for the name and parses its rows like FromDescribeResult, except that
    /// property and value sit in columns 0 and 2 and there is no FORMAT_NAME step.
    /// </summary>
    private static StageFileFormat FromNamedFormat(String formatName, dG connection) {
      formatName = IF.sj(formatName);
      formatName = IF.UY(formatName, "\"", "");
      VCR query = new VCR();
      query.AT("DESC FILE FORMAT ").AT(formatName);
      StageFileFormat format = new StageFileFormat();
      BT reader = GdW.j(query.ToString(), connection);
      while (reader.Xu()) {
        String property = (string)reader.mB(0, 16);
        String value = (string)reader.mB(2, 16);
        if (IF.Uj(property, "TYPE")) {
          format.Type = value;
        } else if (IF.Uj(property, "RECORD_DELIMITER")) {
          format.RecordDelimiter = Unescape(value);
        } else if (IF.Uj(property, "FIELD_DELIMITER")) {
          format.FieldDelimiter = Unescape(value);
        } else if (IF.Uj(property, "DATE_FORMAT")) {
          // AUTO is replaced by the same fixed patterns as in FromDescribeResult before
          // conversion.
          if (IF.Uj(value, "AUTO")) {
            value = "YYYY-MM-DD";
          }
          format.DateFormat = ConvertDateFormat(value);
        } else if (IF.Uj(property, "TIME_FORMAT")) {
          if (IF.Uj(value, "AUTO")) {
            value = "HH24:MI:SS";
          }
          format.TimeFormat = ConvertDateFormat(value);
        } else if (IF.Uj(property, "TIMESTAMP_FORMAT")) {
          if (IF.Uj(value, "AUTO")) {
            value = "YYYY-MM-DD HH24:MI:SS.FF3 TZH:TZM";
          }
          format.TimestampFormat = ConvertDateFormat(value);
        } else if (IF.Uj(property, "BINARY_FORMAT")) {
          format.BinaryFormat = value;
        } else if (IF.Uj(property, "ENCODING")) {
          format.Encoding = value;
        } else if (IF.Uj(property, "PURGE")) {
          format.Purge = IF.Us(value, false);
        } else if (IF.Uj(property, "NULL_IF")) {
          if (value[0] == '[' && value[value.Length - 1] == ']') {
            String list = VCm.t(value, 1, value.Length - 1);
            String[] items = IF.Uc(list, true, ",");
            if (items != null && items.Length > 0) {
              format.NullIf = Unescape(items[0]);
            } else {
              format.NullIf = "\\N";
            }
          } else {
            format.NullIf = "\\N";
          }
        } else if (IF.Uj(property, "URL")) {
          VG json = new VG();
          json.l("StringProcessingOptions=3");
          json.s(value);
          json.U(true);
          json.l();
          if (json.h("$.[0]")) {
            json.x("$.[0]");
            format.Url = json.j();
          }
        }
      }
      return format;
    }

    /// <summary>
    /// Rewrites a server pattern using the pairs in GTj.dcr, applied in array order, each to the
    /// result of the one before. Fractional seconds are handled separately below because their
    /// digit count varies.
    /// </summary>
    private static String ConvertDateFormat(String format) {
      String result = format;
      for (int index = 0; index < GTj.dcr.Length;index++) {
        result = IF.UY(result, GTj.dcr[index].u, GTj.dcr[index].L());
      }
      // Fractional seconds are written as FF followed by a digit count. For example, FF3 becomes
      // fff. The check skips FF at position 0. FF without a following digit, including FF at the
      // very end, is left as it is.
      int digits = -1;
      int position = result.IndexOf("FF");
      if (position > 0 && position + 2 < result.Length && char.IsDigit(result[position + 2])) {
        char precision = result[position + 2];
        if (char.IsDigit(precision)) {
          digits = precision - '0';
        }
        VCR fraction = new VCR();
        for (int index = 0;index < digits;index++) {
          fraction.AT("f");
        }
        // Only the first FF found is examined, and the run of f letters is as long as the single
        // digit after it, so FF6 gives ffffff and FF0 gives an empty run that removes the token.
        result = IF.UY(result, "FF" + precision, fraction.ToString());
      }
      String converted = result;
      return converted;
    }

    /// <summary>
    /// Turns backslash escapes into the characters they stand for and copies every other character
    /// as is. It handles up to three octal digits, a backslash, b, f, n, r, t, both quote marks,
    /// and u followed by four hex digits. For example, backslash 1 0 1 becomes code 65, the letter
    /// A.
    /// </summary>
    private static String Unescape(String text) {
        VCR builder = new VCR(text.Length);
        for (int index = 0; index < text.Length;index++) {
            char current = text[index];
            if (current == '\\') {
                // A backslash at the very end is read as an escaped backslash, so one backslash is
                // emitted and the loop ends.
                char next = (index == text.Length - 1 ? '\\' : text[index + 1]);
                // Octal reading stops after three digits or at the first non-octal character, so
                // backslash 1 2 x gives the character with code 10 followed by x.
                if (next >= '0' && next <= '7') {
                    String octal = "" + next;
                    index++;
                    if (index < text.Length - 1 && (text[index + 1] >= '0' && text[index + 1] <= '7')) {
                        octal = octal + text[index + 1];
                        index++;
                      if (index < text.Length - 1 && (text[index + 1] >= '0' && text[index + 1] <= '7')) {
                        octal = octal + text[index + 1];
                        index++;
                      }
                    }
                    builder.AT(System.Convert.ToChar(System.Convert.ToInt32(octal, 8)));
                  continue;
                } else if (next == '\\') {
                    current = '\\';
                } else if (next == 'b') {
                    current = '\b';
                } else if (next == 'f') {
                    current = '\f';
                } else if (next == 'n') {
                    current = '\n';
                } else if (next == 'r') {
                    current = '\r';
                } else if (next == 't') {
                    current = '\t';
                } else if (next == '\"') {
                    current = '\"';
                } else if (next == '\'') {
                    current = '\'';
                } else if (next == 'u') {
                    // When fewer than four characters follow the u, the letter u is emitted and
                    // the backslash is dropped, so backslash u 1 2 becomes u12.
                    if (index >= text.Length - 5) {
                        current = 'u';
                    } else {
                        // Exactly the four characters after u are read as hex; index += 5 plus the
                        // loop step moves past all six characters of the escape.
                        int code = System.Convert.ToInt32("" + text[index + 2] + text[index + 3] + text[index + 4] + text[index + 5], 16);
                        builder.AT(System.Convert.ToChar(code));
                        index += 5;
                        continue;
                    }
                }
                // Skips the escape letter. For a letter not listed above, current is still the
                // backslash, so the backslash is kept and the letter dropped.
                index++;
            }
            builder.AT(current);
        }
        return builder.ToString();
    }
  }

//Snowflake Stage
  abstract class StageClient {

    /// <summary>
    /// Column names set by the static constructor; these arrays fit the columns parameter of
    /// SetValue.
    /// </summary>
    protected internal static String[] UploadResultColumns;

    protected internal static String[] FileResultColumns;

    /// <summary>
    /// Only read in this class, through GetLastError.
    /// </summary>
    protected internal Exception LastError {
      get; set;
    }

    /// <summary>
    /// Created on the first AddHandler call, so it stays null until a handler is added.
    /// </summary>
    protected internal XEA<GTo> Handlers {
      get; set;
    }

    public abstract int UploadFiles(String source, String[] files);

    public abstract BT ExecuteGet(GLj statement);

    public abstract BT ExecutePut(GLo statement);

    public Exception GetLastError() {
        Exception error = LastError;
        return error;
    }

    public void AddHandler(String name, Um handler) {
        if (Handlers == null)
        {
          Handlers = new XEA<GTo>();
        }
        Handlers.Add(new GTo(name, handler));
    }

    /// <summary>
    /// Checks the same five extensions that GetCompressionType maps to names, so both lists need to
    /// change together.
    /// </summary>
    protected internal bool IsCompressed(String fileName) {
      String extension = IF.p(fileName);
      if (IF.g(extension, "GZ", true) ||
        IF.g(extension, "BR", true) ||
        IF.g(extension, "BZ2", true) ||
        IF.g(extension, "ZST", true) ||
        IF.g(extension, "ZZ", true)) {
        return true;
      } else {
        return false;
      }
    }

    /// <summary>
    /// Writes value at the position column has in columns, and ignores a column that is not found.
    /// values is indexed in parallel with columns and must be at least as long.
    /// </summary>
    public static void SetValue(String column, String value, String[] columns, String[] values) {
      int index = IF.Ue(columns, column);
      if (index >= 0) {
        values[index] = value;
      }
    }

    /// <summary>
    /// When the customstage setting fails the IF.Uq test, that named stage is loaded instead.
    /// Otherwise the stage gets the default CSV format and a provider taken from the account
    /// region, with no stage lookup.
    /// </summary>
    public static GTB LoadStage(dG connection)
    {
        String customStage = connection.XH("customstage");
        if (!IF.Uq(customStage)) {
            return LoadStage(customStage, connection);
        }
        GTB stage = new GTB();
        stage.N = GetCloudProvider(connection);
        stage.j = StageFileFormat.CreateDefault();
        return stage;
    }

    public static GTB LoadStage(String name, dG connection)
    {
        // A leading @ is dropped so that @name and name resolve the same way.
        if (name.StartsWith("@"))
        {
            name = VCm.t(name, 1);
        }
        // Names starting with ~ or % become internal stages (b = 1) without any lookup or
        // describe, so j is not set here.
        if (name.StartsWith("~") || name.StartsWith("%"))
        {
            GTB internalStage = new GTB(name);
            internalStage.b = 1;
            internalStage.N = GetCloudProvider(connection);
            return internalStage;
        }
        Xjm stageName = XTA.r(new XjR(name));
        int count = 0;
        String url = null;
        BT reader = null;
        String stageType = null;
        String region = null;
        bool encrypted = false;
        GTB stage = new GTB(name);
        try
        {
            // GdW.v runs SHOW STAGES and its result is passed to BuildStageInfoQuery for
            // RESULT_SCAN, which joins that output with the STAGES view. Each row overwrites the
            // four locals, so their values are used only after exactly one row is confirmed below.
            String queryId = GdW.v(BuildShowStagesQuery(stageName), connection);
            reader = GdW.j(BuildStageInfoQuery(stageName, queryId, connection), connection);
            while (reader.Xu())
            {
                count++;
                stageType = (string)reader.mB(0, 16);
                region = (string)reader.mB(1, 16);
                encrypted = IF.Us((string)reader.mB(2, 16), false);
                url = (string)reader.mB(3, 16);
            }
        }
        finally
        {
            if (reader != null)
            {
                reader.XQ();
            }
        }
        // Zero rows means no stage matched and more than one means the name fits several stages;
        // both cases throw before the describe step.
        if (count == 0)
        {
            String[] args = new String[1];
            args[0] = name;
            throw new Ad("CoreException", IF.sf("The stage '{0}' doesn't exists.", args));
        }
        if (count != 1)
        {
            String[] args = new String[1];
            args[0] = name;
            throw new Ad("CoreException", IF.sf("The ambiguous stages '{0}' was found.", args));
        }
        // A stage type containing external in any letter case becomes b = 2; every other type
        // becomes b = 1.
        if (stageType.ToLower().Contains("external"))
        {
            stage.b = 2;
        }
        else
        {
            stage.b = 1;
        }
        try
        {
            // Reset so that, if the describe query throws, the finally block does not close the
            // first reader a second time.
            reader = null;
            String describeQuery = BuildDescribeStageQuery(stageName);
            reader = GdW.j(describeQuery, connection);
            stage.j = StageFileFormat.FromDescribeResult(reader, region, connection);
            // External stages need a URL from the describe output, because PrepareExternalStage
            // and RemoveFile both read stage.j.Url.
            if (IF.Uq(stage.j.Url) && stage.b == 2)
            {
                throw new Ad("CoreException", "The url of stage was missed.");
            }
            // Stages with an encryption key are rejected only after the format is parsed; the
            // finally block still closes the reader.
            if (encrypted)
            {
                throw new Ad("CoreException", "The encryption stage was not supported.");
            }
            // External stages take the provider from the lookup URL: 2 for s3, 3 for gcs and 1 for
            // azure. A URL matching none of these leaves N unchanged. Internal stages ask the
            // account region instead.
            if (stage.b == 2)
            {
                if (IF.q(url, "s3", true))
                {
                    stage.N = 2;
                }
                else if (IF.q(url, "gcs", true))
                {
                    stage.N = 3;
                }
                else if (IF.q(url, "azure", true))
                {
                    stage.N = 1;
                }
            }
            else
            {
                stage.N = GetCloudProvider(connection);
            }
        }
        finally
        {
            if (reader != null)
            {
                reader.XQ();
            }
        }
        return stage;
    }

    /// <summary>
    /// Provider 3, the code this file gives to GCS and GCP, gets GTp. Every other value, including
    /// 0, goes to GTL along with mode.
    /// </summary>
    public static StageClient Create(int mode, GTB stage, dG connection)
    {
        if (stage.N == 3)
        {
            return new GTp(stage, connection);
        }
        return new GTL(mode, stage, connection);
    }

    /// <summary>
    /// Sets up hmp with k(4) and g(0), pipes input through it into output, and hands fileName to o
    /// before D runs; the bytes held by output are returned.
    /// </summary>
    protected internal static byte[] Compress(String fileName, VFW input) {
        hmp compressor = new hmp();
        VCZ output = new VCZ();
        compressor.k(4);
        compressor.g(0);
        compressor.y((System.IO.Stream)(VFW)output);
        compressor.F((System.IO.Stream)input);
        compressor.o(fileName);
        compressor.D();
        byte[] data = output.U();
        return data;
    }

    /// <summary>
    /// Creates a temporary CSV stage whose date, time and timestamp patterns equal the AUTO
    /// defaults in StageFileFormat and whose NULL_IF is NULL, as in CreateDefault. The name is a
    /// new GUID with its hyphens turned into underscores, prefixed with SYSTEM$BIND_.
    /// </summary>
    protected internal static String CreateTemporaryStage(dG connection)
    {
        String stageName = (System.Guid.NewGuid()).ToString();
        stageName = IF.UY(stageName, "-", "_");
        stageName = "SYSTEM$BIND_" + stageName;
        String template = "CREATE TEMPORARY STAGE \"{0}\" file_format=( type=csv date_format='YYYY-MM-DD' time_format='HH24:MI:SS'"
         + " timestamp_format='YYYY-MM-DD HH24:MI:SS.FF3 TZH:TZM' field_optionally_enclosed_by='\\\"' NULL_IF='NULL')";
        String[] args = new String[1];
        args[0] = stageName;
        String command = IF.sf(template, args);
        GdW.j(command, connection);
        return stageName;
    }

    /// <summary>
    /// Fills in bucket or container, path and credentials from the stage URL. The
    /// credentials come from connection settings, not from the server. Any other scheme returns the
    /// stage unchanged.
    /// </summary>
    protected internal static GTB PrepareExternalStage(String folder, GTB stage, dG connection)
    {
        // LoadStage has already thrown for an external stage without a Url.
        String url = stage.j.Url;
        if (url.StartsWith("s3://", StringComparison.OrdinalIgnoreCase))
        {
            String bucket = VCm.t(url, 5, url.IndexOf("/", 5));
            String path = VCm.t(url, url.IndexOf("/", 5) + 1);
            stage.B = bucket;
            stage.C = stage.j.Region;
            if (!IF.Uq(folder)) {
                stage.u = path + "/" + folder;
            }
            stage.b = 2;
            stage.J.cu("AWS_ID", connection.XH("externalstageawsaccesskey"));
            stage.J.cu("AWS_SECRET_KEY", connection.XH("externalstageawssecretkey"));
        }
        else if (url.StartsWith("azure://", StringComparison.OrdinalIgnoreCase))
        {
            String path = null;
            String host = VCm.t(url, "azure://".Length);
            String account = VCm.t(host, 0, host.IndexOf("."));
            String container = VCm.t(host, host.IndexOf("/") + 1);
            if (container.IndexOf("/") > 0)
            {
                if (container.IndexOf("/") > 0)
                {
                    path = VCm.t(container, container.IndexOf("/"));
                }
                container = VCm.t(container, 0, container.IndexOf("/"));
            }
            if (!IF.Uq(folder))
            {
                path = path + "/" + folder;
            }
            stage.d = account;
            stage.x = "blob.core.windows.net";
            stage.b = 2;
            stage.J.cu("AZURE_SAS_TOKEN", connection.XH("externalstageazuresastoken"));
            stage.B = container + path;
        }
        else if (url.StartsWith("gcs://", StringComparison.OrdinalIgnoreCase))
        {
            stage.b = 2;
            // A GCS stage needs a signed URL from the connection settings; without one this
            // throws.
            stage.H = connection.XH("externalstagegcpsignedurl");
            if (IF.Uq(stage.H))
            {
                throw new Ad("CoreException", "The signed Google Storage Url hasn't specified.");
            }
        }
        return stage;
    }

    /// <summary>
    /// Builds a PUT command but sends it to the query-request endpoint with a JSON content type
    /// instead of running it as SQL. The server's answer holds the upload location and credentials,
    /// which ParseUploadResponse copies into stage.
    /// </summary>
    protected internal static void PrepareInternalStage(String folder, GTB stage, dG connection)
    {
        String url = connection.XH("url");
        // A trailing slash lets the endpoint path be appended directly; the url setting must not
        // be empty here.
        if (url[url.Length - 1] != '/')
        {
            url += "/";
        }
        String tempDirectory = IF.D();
        stage.I = "@" + QuoteStageName(stage.p) + "/" + folder;
        String[] args = new String[2];
        args[0] = IF.UY(tempDirectory, "\\", "\\\\");
        args[1] = stage.I;
        String command = IF.sf("PUT 'file://{0}*' '{1}' overwrite=true auto_compress=false source_compression=gzip", args);
        command = IF.Ug(command, false);
        VCR requestUrl = new VCR();
        requestUrl.AT(url).AT("queries/v1/query-request").AT("?");
        // Each call gets a new GUID as its requestId.
        requestUrl.AT("requestId=").AT((System.Guid.NewGuid()).ToString());
        String body = GdW.a(GdW.a(command, null, GdW.I(connection)));
        String response = GdW.j(requestUrl.ToString(), body, "application/json", connection);
        ParseUploadResponse(response, stage);
    }

    protected internal static GFo CopyInto(String stageName, String folder, String[] columns, XoI statement, dG connection)
    {
        VCR query = new VCR();
        GLE generator = new GLE();
        Xjm table = statement.WZ();
        Xjm stage = XTA.r(new XjR(stageName));
        String columnList = null;
        XpG<XpY> insertColumns = statement.dO();
        int index;
        if (insertColumns.o() > 0)
        {
            columnList = generator.jW(insertColumns);
        }
        else
        {
            VCR builder = new VCR();
            ms tableColumns = connection.a(table.p(), table.I(), table.b());
            for (index = 0; index < tableColumns.k(); index++)
            {
                builder.AT(generator.U().j(tableColumns.x(index)));
                if (index + 1 < tableColumns.k())
                {
                    builder.AT(", ");
                }
            }
            columnList = builder.ToString();
        }
        VCR values = new VCR();
        for (index = 0; index < columns.Length; index++)
        {
            values.AT("$").AT(index + 1);
            if (index + 1 < columns.Length)
            {
                values.AT(", ");
            }
        }
        query.AT("COPY INTO ").AT(generator.jD(table)).AT("(").AT(columnList).AT(") ")
        .AT("FROM ").AT("(").AT("SELECT ").AT(values).AT(" ").AT("FROM ").AT("@").AT(generator.jD(new Xjm(stage.p(), stage.I(), stage.b()))).AT("/").AT(folder).AT(")");
        GFo result = (GFo)GdW.S(query.ToString(), null, connection, null, null, null);
        return result;
    }

    /// <summary>
    /// Each call makes a new GUID folder, so every upload goes to its own subdirectory. The
    /// returned name is the folder that CopyInto and RemoveFile take.
    /// </summary>
    protected internal static String PrepareUpload(GTB stage, dG connection)
    {
        String folder = System.Guid.NewGuid().ToString();
        // For b = 3 a temporary stage is created first and its name replaces p, so the internal
        // path below uploads into it.
        if (stage.b == 3)
        {
            stage.p = CreateTemporaryStage(connection);
        }
        if (stage.b == 1 || stage.b == 3)
        {
            PrepareInternalStage(folder, stage, connection);
        } else {
            PrepareExternalStage(folder, stage, connection);
        }
        return folder;
    }

    /// <summary>
    /// Copies the JSON reply to the PUT request into stage. Encryption material goes to dci;
    /// location and type go to B, u, f and N; region, account, endpoint and credentials follow.
    /// When success is not read as true, it throws with the server's message.
    /// </summary>
    protected internal static void ParseUploadResponse(String response, GTB stage)
    {
        VG json = new VG();
        json.s(response);
        json.l("StringProcessingOptions=3");
        json.U(true);
        json.l();
        json.x("/json/success");
        if (!IF.Us(json.j(), false))
        {
            json.x("/json/message");
            throw new Ad("CoreException", json.j());
        }
        json.x("/json/data/encryptionMaterial");
        // Value 0 is read as one object of key/value pairs and 1 as an array of such objects, one
        // dictionary each; any other value leaves dci unset. A pair is stored only when both key
        // and value fail the IF.Uq test.
        int materialType = json.s();
        if (materialType == 0)
        {
            stage.dci = new VBG<string,string>[1];
            stage.dci[0] = new VBG<String, String>();
            for (int index = 0;index < json.D();index++)
            {
                String key = json.a(index);
                String value = IF.Uz(json.j(index), true);
                if (!IF.Uq(key) && !IF.Uq(value)) {
                    stage.dci[0].cu(key, value);
                }
            }
        } else if (materialType == 1) {
            int count = json.D();
            stage.dci = new VBG<String, String>[count];
            for (int index = 0;index < count;index++)
            {
                // Array elements in these paths are numbered from 1, hence index + 1.
                json.x("/json/data/encryptionMaterial/[" + (index + 1) + "]");
                stage.dci[index] = new VBG<String, String>();
                for (int inner = 0;inner < json.D();inner++)
                {
                    String key = json.a(inner);
                    String value = IF.Uz(json.j(inner), true);
                    if (!IF.Uq(key) && !IF.Uq(value)) {
                        stage.dci[index].cu(key, value);
                    }
                }
            }
        }
        json.x("/json/data/stageInfo/location");
        stage.B = IF.Uz(json.j(), true);
        json.x("/json/data/stageInfo/locationType");
        stage.f = IF.Uz(json.j(), true);
        if (IF.Uj(stage.f, "Azure")) {
            stage.N = 1;
        } else if (IF.Uj(stage.f, "S3")) {
            stage.N = 2;
        } else if (IF.Uj(stage.f, "GCS")) {
            stage.N = 3;
        }
        json.x("/json/data/stageInfo/region");
        stage.C = IF.Uz(json.j(), true);
        json.x("/json/data/stageInfo/storageAccount");
        stage.d = IF.Uz(json.j(), true);
        json.x("/json/data/stageInfo/endPoint");
        stage.x = IF.Uz(json.j(), true);
        json.x("/json/data/stageInfo/creds");
        for (int index = 0;index < json.D();index++)
        {
            String key = json.a(index);
            String value = IF.Uz(json.j(index), true);
            if (!IF.Uq(key) && !IF.Uq(value)) {
                stage.J.cu(key, value);
            }
        }
        // For S3 the location is split at its first slash into bucket and key prefix, and the
        // prefix gets a trailing slash: data/stage/tmp gives B data and u stage/tmp/, while data
        // alone gives an empty u. Azure keeps the whole location in u; any other type leaves u as
        // it was.
        String location = stage.B;
        if (IF.Uj(stage.f, "AZURE")) {
            stage.u = location;
        } else if (IF.Uj(stage.f, "S3")) {
            if (location.Contains("/")) {
                stage.u = VCm.t(location, location.IndexOf("/") + 1);
                stage.B = VCm.t(location, 0, location.IndexOf("/"));
                if (!stage.u.EndsWith("/")) {
                    stage.u = stage.u + "/";
                }
            } else {
                stage.u = "";
                stage.B = location;
            }
        }
        // The remaining nodes are read only when json.h finds their path, so missing nodes leave
        // the fields as they were.
        if (json.h("/json/data/clientShowEncryptionParameter")) {
            json.x("/json/data/clientShowEncryptionParameter");
            stage.E = IF.Us(json.j(), false);
        }
        if (json.h("/json/data/stageInfo/isClientSideEncrypted")) {
            json.x("/json/data/stageInfo/isClientSideEncrypted");
            stage.dcg = IF.Us(json.j(), false);
        }
        if (json.h("/json/data/stageInfo/presignedUrl")) {
            json.x("/json/data/stageInfo/presignedUrl");
            stage.H = json.j();
        }
        if (json.h("/json/data/presignedUrls")) {
            json.x("/json/data/presignedUrls");
            int count = json.D();
            stage.m = new String[count];
            for (int index = 0;index < count;index++)
            {
                json.x("/json/data/presignedUrls/[" + (index + 1) + "]");
                stage.m[index] = json.j();
            }
        }
        if (json.h("/json/data/src_locations")) {
            json.x("/json/data/src_locations");
            int count = json.D();
            stage.dch = new String[count];
            for (int index = 0;index < count;index++)
            {
                json.x("/json/data/src_locations/[" + (index + 1) + "]");
                stage.dch[index] = json.j();
            }
        }
    }

    /// <summary>
    /// Picks the narrowest scope the parsed name allows: ACCOUNT when neither p() nor I() is
    /// present, SCHEMA with only I(), DATABASE with only p(), and SCHEMA p.I with both.
    /// BuildStageInfoQuery compares p(), I() and b() with STAGE_CATALOG, STAGE_SCHEMA and
    /// STAGE_NAME.
    /// </summary>
    protected internal static String BuildShowStagesQuery(Xjm stageName)
    {
        VCR query = new VCR();
        query.AT("SHOW STAGES IN ");
        GLE generator = new GLE();
        if (IF.Uq(stageName.p()))
        {
            if (IF.Uq(stageName.I()))
            {
                query.AT("ACCOUNT");
            }
            else
            {
                query.AT("SCHEMA ").AT(generator.U().j(stageName.I()));
            }
        }
        else
        {
            if (IF.Uq(stageName.I()))
            {
                query.AT("DATABASE ").AT(generator.U().j(stageName.p()));
            }
            else
            {
                query.AT("SCHEMA ").AT(generator.U().j(stageName.p())).AT(".").AT(generator.U().j(stageName.I()));
            }
        }
        String result = query.ToString();
        return result;
    }

    /// <summary>
    /// Qualifies the name as far as p() allows. With p() present all three parts are joined even
    /// when I() is absent; otherwise the text is I().b(), or b() alone.
    /// </summary>
    protected internal static String BuildDescribeStageQuery(Xjm stageName) {
        GLE generator = new GLE();
        VCR query = new VCR();
        query.AT("DESCRIBE STAGE ");
        if (!IF.Uq(stageName.p())) {
            query.AT(generator.U().j(stageName.p())).AT(".").AT(generator.U().j(stageName.I())).AT(".").AT(generator.U().j(stageName.b()));
        } else if (!IF.Uq(stageName.I())) {
            query.AT(generator.U().j(stageName.I())).AT(".").AT(generator.U().j(stageName.b()));
        } else {
            query.AT(generator.U().j(stageName.b()));
        }
        String result = query.ToString();
        return result;
    }

    /// <summary>
    /// Asks for CURRENT_REGION and keeps the part after the dot when the value has exactly two
    /// parts, otherwise the whole value. For example, PUBLIC.AWS_US_WEST_2 gives AWS_US_WEST_2,
    /// which is checked against AWS and yields 2. No row returns 0, and an unmatched value throws.
    /// </summary>
    protected internal static int GetCloudProvider(dG connection)
    {
        int provider = 0;
        String query = "SELECT CURRENT_REGION() AS REGION";
        BT reader = GdW.j(query, connection);
        if (reader.Xu())
        {
            String cloud = null;
            String region = (string)reader.mB(0, 16);
            String[] parts = IF.Uc(region, true, ".");
            if (parts.Length == 2)
            {
                cloud = parts[1];
            } else {
                cloud = region;
            }
            if (IF.q(cloud, "AWS", true))
            {
                provider = 2;
            }
            else if (IF.q(cloud, "AZURE", true))
            {
                provider = 1;
            }
            else if (IF.q(cloud, "GCP", true))
            {
                provider = 3;
            }
            else
            {
                throw new Ad("CoreException", "Unknown region from Snowflake.");
            }
        }
        int result = provider;
        return result;
    }

    /// <summary>
    /// Joins the STAGES view of the session database with the SHOW STAGES output on catalog, schema
    /// and name. It selects type, region, encryption flag and url in the order LoadStage reads
    /// columns 0 to 3. STAGE_NAME is always in the WHERE clause; catalog and schema are added only
    /// when present, each passed through EscapeLiteral.
    /// </summary>
    protected internal static String BuildStageInfoQuery(Xjm stageName, String queryId, dG connection)
    {
        VCR query = new VCR();
        String database = connection.XH("_persist_sessiondatabase");
        query.AT("SELECT \"STAGES\".\"STAGE_TYPE\",               \"STAGES\".\"STAGE_REGION\",               \"SHOWS\".\"has_encryption_key\",               \"SHOWS\".\"url\"        FROM ")
        .AT(GdW.g(database, "STAGES", "STAGES")).AT(" ");
        query.AT("LEFT OUTER JOIN TABLE(RESULT_SCAN('").AT(queryId).AT("')) AS \"SHOWS\" ");
        query.AT("ON \"STAGES\".\"STAGE_CATALOG\" = \"SHOWS\".\"database_name\" ");
        query.AT("AND \"STAGES\".\"STAGE_SCHEMA\" = \"SHOWS\".\"schema_name\" ");
        query.AT("AND \"STAGES\".\"STAGE_NAME\" = \"SHOWS\".\"name\" ");
        VCR condition = new VCR();
        if (!IF.Uq(stageName.p()))
        {
            condition.AT("\"STAGE_CATALOG\" = '").AT(EscapeLiteral(stageName.p())).AT("' ");
        }
        if (!IF.Uq(stageName.I()))
        {
            // AND is added only when an earlier condition is already in the builder.
            if (condition.F() > 0)
            {
                condition.AT("AND ");
            }
            condition.AT("\"STAGE_SCHEMA\" = '").AT(EscapeLiteral(stageName.I())).AT("' ");
        }
        if (condition.F() > 0)
        {
            condition.AT("AND ");
        }
        condition.AT("\"STAGE_NAME\" = '").AT(EscapeLiteral(stageName.b())).AT("'");
        query.AT("WHERE ").AT(condition);
        String result = query.ToString();
        return result;
    }

    /// <summary>
    /// Doubles backslashes and single quotes so a name can sit inside a quoted SQL literal;
    /// my'stage becomes my''stage. Null returns null.
    /// </summary>
    private static String EscapeLiteral(String value) {
      if (value == null) {
        return null;
      }
      return value.Replace("\\", "\\\\").Replace("'", "''");
    }

    protected internal static void RemoveFile(String filePath, GTB stage, dG connection) {
      VCR command = new VCR();
      if (stage.b == 2) {
        String relativePath = VCm.t(filePath, stage.j.Url.Length);
        if (relativePath.StartsWith("/")) {
          relativePath = VCm.t(relativePath, 1);
        }
        command.AT("REMOVE @").AT(QuoteStageName(stage.p));
        // A slash is added only when the quoted name does not already end in one.
        if (command.w(command.F() - 1) != '/') {
          command.AT("/");
        }
        command.AT(relativePath);
      } else {
        // Internal stages: the command runs only when the lowercased path contains the lowercased
        // name part b(); otherwise nothing is run. The path is cut by that name's length from the
        // start, so st/f/x.csv with name st gives f/x.csv.
        String lowerPath = filePath.ToLower();
        Xjm stageName = XTA.r(new XjR(stage.p));
        if (lowerPath.Contains(stageName.b().ToLower())) {
          String relativePath = VCm.t(filePath, stageName.b().Length);
          if (relativePath.StartsWith("/")) {
            relativePath = VCm.t(relativePath, 1);
          }
          command.AT("REMOVE @").AT(QuoteStageName(stage.p));
          if (command.w(command.F() - 1) != '/') {
            command.AT("/");
          }
          command.AT(relativePath);
        } else {
          return;
        }
      }
      GdW.j(command.ToString(), connection);
    }

    /// <summary>
    /// Maps the five compressed extensions to compression names and gives NONE for anything else;
    /// data.csv.gz gives GZIP.
    /// </summary>
    protected internal static String GetCompressionType(String fileName) {
      String extension = IF.p(fileName);
      if (IF.g(extension, "GZ", true)) {
        return "GZIP";
      }
      if (IF.g(extension, "BR", true)) {
        return "BROTLI";
      }
      if (IF.g(extension, "BZ2", true)) {
        return "BZIP2";
      }
      if (IF.g(extension, "ZST", true)) {
        return "ZSTD";
      }
      if (IF.g(extension, "ZZ", true)) {
        return "DEFLATE";
      }
      return "NONE";
    }

    /// <summary>
    /// Parses the name and rebuilds it from its three parts, so generator.jD gives the qualified
    /// form used in PUT and REMOVE targets.
    /// </summary>
    private static String QuoteStageName(String name) {
      GLE generator = new GLE();
      Xjm parsed = XTA.r(new XjR(name));
      Xjm stageName = new Xjm(parsed.p(), parsed.I(), parsed.b());
      String quoted = generator.jD(stageName);
      return quoted;
    }
    /// <summary>
    /// Fills both column arrays once for the type: nine names for upload results and five for
    /// per-file results.
    /// </summary>
    static StageClient() {
      String[] columns = {"Source", "Target", "SourceSize", "TargetSize", "SourceCompression", "TargetCompression", "Status", "Encryption", "Message"};
      UploadResultColumns = columns;
      columns = new String[]{"File", "Size", "Status", "Encryption", "Message"};
      FileResultColumns = columns;
    }
  }
}
