/*
 * Builds a COPY statement that loads one batch from an S3 object, and hands the matching payload
 * to an uploader. E takes the COPY prefix from the base. BuildPayload then takes rows from the
 * front of the list up to the size limit, encodes them and passes the bytes through Q. The path,
 * optional REGION, credentials or IAM_ROLE and the CSV options complete the command, and CC
 * reports whether the path named the stage object.
 */
using System;
using System.Text;

using EvdeFen.ODBCm.Base;

namespace frp230P {
  internal sealed class TSR : TSa, TSo {
    private static char LineSeparator = '\n';
    private static string S3Prefix = "s3://";
    private static string StageSuffix = "_stg";
    private static string DateFormat = "yyyy-MM-dd HH:mm:ss.fffzzz";
    private bool staged;

    public TSR(int batch, xdq<xdq<object>> rows, TSN options, Tpy target)
      : base(batch, rows, options, target) {
    }

    /// <summary>
    /// For table orders and batch 3 this gives orders_stg_000003, or x_orders_stg_000003 when
    /// prefixed is set and CW() returns x.
    /// </summary>
    private string GetFileName(bool prefixed, string tableName, int batch) {
        string name = string.Format("{0}{1}_{2:D6}", tableName, StageSuffix, batch);
        string result;
        if (prefixed) {
        name = string.Format("{0}_{1}", CW(), name);
        }
        result = name;
        return result;
        }

        private string GetStageName(bool prefixed, string tableName){
        string name = string.Format("{0}{1}", tableName, StageSuffix);
        string result;
            if (prefixed) {
            name = string.Format("{0}_{1}", CW(), name);
            }
            result = name;
        return result;
        }

    /// <summary>
    /// Doubles single quotes so the value fits a '...' literal, so a'b becomes a''b; null stays
    /// null.
    /// </summary>
    private static string EscapeLiteral(string value) {
        return value == null ? null : value.Replace("'", "''");
    }

    protected internal override string Cg() {
        string result = base.Cg();
        return result;
        }

    protected internal override string CA() {
        string result = "COPY ";
        return result;
        }

    protected internal override string CL() {
        string result = " FROM ";
        return result;
        }

    protected internal override TTK E(int batch, xdq<xdq<object>> rows, string tableName, xSq<xSv> columns, TSN options) {
      TSB bulkOptions = (TSB)options;
      TTK command = base.E(batch, rows, tableName, columns, (TSN)bulkOptions);
      TSB.ak format = bulkOptions.w();
      string nullValue = format.J(CW());
      string delimiter = format.V();
      ILa payload = BuildPayload(rows, bulkOptions, nullValue, delimiter);
      // Computed after BuildPayload, so rows.yq() counts only the rows left over for later
      // batches.
      staged = bulkOptions.G() && batch == 1 && rows.yq() > 0;
      // NW.Ln receives a pattern for every character outside letters, digits and -_'!()*, with _
      // as the replacement; the result feeds the file and stage names.
      tableName = NW.Ln(tableName, "[^A-Za-z0-9-_'\\!\\(\\)\\*]", "_");
      string fileName = GetFileName(bulkOptions.l(), tableName, batch);
      string stageName = GetStageName(bulkOptions.l(), tableName);
      Ha properties = bulkOptions.ID();
      string bucket = bulkOptions.T();
      string folder = bulkOptions.S();
      command.tA("'").tA(TSR.S3Prefix).tA(EscapeLiteral(bucket)).tA("/");
      string region, insertMode, roleArn;
      TSu uploader;
      TTK result;
      bool noFolder = NW.CL(folder);
      if (!(noFolder)) {
        command.tA(EscapeLiteral(folder)).tA("/");
      }
      command.tA(EscapeLiteral(staged ? stageName : fileName)).tA("' ");
      region = properties.HR("AWSRegion");
      bool noRegion = NW.CL(region);
      if (!(noRegion)) {
        command.tA("REGION '").tA(TfZ.m(region)).tA("' ");
      }
      insertMode = properties.HR("InsertMode");
      // Access and secret keys are written only when NW.ub matches InsertMode against S3Staging.
      // Any other mode uses IAM_ROLE, which is written as default when the ARN is empty or is
      // itself default.
      bool useRole = !NW.ub(insertMode, "S3Staging");
      if (!(useRole)) {
        command.tA("access_key_id '").tA(EscapeLiteral(properties.HR("AWSAccessKey"))).tA("' ");
        command.tA("secret_access_key '").tA(EscapeLiteral(properties.HR("AWSSecretKey"))).tA("' ");
      } else {
        command.tA("IAM_ROLE ");
        roleArn = properties.HR("RedshiftToS3RoleARN");
        bool namedRole = !NW.CL(roleArn) && !NW.ub(roleArn, "default");
        if (!(namedRole)) {
          command.tA("default ");
        } else {
          command.tA("'").tA(EscapeLiteral(roleArn)).tA("' ");
        }
      }
      command.tA(" FORMAT CSV GZIP QUOTE '").tA(format.S()).tA("' ").tA("DELIMITER '").tA(delimiter).tA("' ").tA("DATEFORMAT AS '").tA(format.p()).tA("' ").tA("NULL AS '").tA(nullValue).tA("' ").tA(format.e());
      uploader = bulkOptions.F();
      // The stage name goes to the uploader only when staged is true and l() is false, while the
      // file upload below runs on every call.
      bool skipStage = !(staged) || bulkOptions.l();
      if (!(skipStage)) {
        uploader.LO(stageName);
      }
      uploader.Dq(this, fileName, payload, bulkOptions.G());
      result = command;
      return result;
    }

        /// <summary>
        /// Writes each row as one line and removes it from the list. Before each row, sizer.u may
        /// change the limit. If Y() passes the limit after a row that did not start at 0, I(start)
        /// cuts the buffer back and the row stays for the next batch, so the first row is always
        /// kept.
        /// </summary>
        private ILa BuildPayload(xdq<xdq<object>> rows, TSN options, string nullValue, string delimiter) {
        TTK buffer = new TTK();
            int limit = options.V();
            int rowNumber = 0;
      TeN sizer = new TeN(limit, options.Sb());
            while (rows.yq() > 0) {
              int start = buffer.Y();
              limit = sizer.u(buffer, rowNumber++);
              xdq<object> row = rows.jW(0);
              Tqu.Y(options, buffer, row, TSR.DateFormat, nullValue, delimiter);
              buffer.tA(TSR.LineSeparator);
              bool withinLimit = buffer.Y() <= limit || start == 0;
              if (!(withinLimit)) {
                buffer.I(start);
                break;
              }
              rows.RemoveAt(0);
            }
            string text = buffer.ToString();
            ILa payload = new TTB(Q(System.Text.Encoding.GetEncoding(options.Sb()).GetBytes(text)));
            return payload;
        }

    protected internal override TvR Px(Tvv kind, bool first, bool second){
            TvR result = base.Px(kind, first, second);
            return result;
        }

    protected internal static byte[] Q(byte[] data) {
      RcK compressor = new RcK();
      TTN output = new TTN();
      compressor.r(4);
      compressor.J(0);
      compressor.o((System.IO.Stream)(ILa)output);
      compressor.S(data, 0, data.Length);
      compressor.Q();
      byte[] compressed = output.S();
      byte[] result = compressed;
      return result;
    }

    public bool CC() {
        bool result = staged;
        return result;
    }
}
}
