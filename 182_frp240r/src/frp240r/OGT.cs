/*
 * Builds a COPY statement that loads one batch of rows from an S3 location, and hands the encoded
 * rows for that batch to a stager. Z is reached from the Olz constructor through BuildStatement,
 * so bucket, folder and usePrefix are already set before OGT's own empty constructor body runs. Z
 * takes the column-list header from OGd.Z and adds the location, region, credentials and format
 * options. BuildChunk then takes rows into a byte chunk passed through V. The stager gets this
 * object together with the chunk, and vv, vA and ve return the values Z stored.
 */
using System;
using System.IO;

namespace frp240r {
        internal sealed class OGT : OGd, OGJ {
                private static char RowSeparator = '\n';
                private static string S3Scheme = "s3://";
                private static string StagingSuffix = "_stg";
                private static string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffzzz";
                private bool usePrefix;
                private string bucket;
                private string folder;

                public OGT(int batch, JMJ<JMJ<object>> rows, OGV owner, OSW source) : base(batch, rows, owner, source) { }

                private string GetChunkName(bool prefixed, string table, int batch) {
                        // Chunk names are the table, the staging suffix and the batch padded to
                        // six digits: table "orders", batch 7 gives "orders_stg_000007". With
                        // prefixed set, vo() and an underscore go in front.
                        string name = string.Format("{0}{1}_{2:D6}", table, StagingSuffix, batch);
                        if (prefixed) {
                                name = string.Format("{0}_{1}", vo(), name);
                        }
                        return name;
                }

                /// <summary>
                /// Gives the chunk name without its batch number, so every chunk name for the same
                /// table and prefix setting starts with it. A COPY pointed at it therefore takes in
                /// all of those chunks.
                /// </summary>
                private string GetStagingPrefix(bool prefixed, string table) {
                        string name = string.Format("{0}{1}", table, StagingSuffix);
                        if (prefixed) {
                                name = string.Format("{0}_{1}", vo(), name);
                        }
                        return name;
                }

                /// <summary>
                /// Doubles single quotes so a value can sit inside a quoted literal: "O'Neil"
                /// becomes "O''Neil". A null value stays null.
                /// </summary>
                private static string Literal(string value) {
                        return value == null ? null : value.Replace("'", "''");
                }

                protected internal override string vU() {
                        return base.vU();
                }

                protected internal override string vH() {
                        return "COPY ";
                }

                protected internal override string vD() {
                        return " FROM ";
                }

                protected internal override OKc Z(int batch, JMJ<JMJ<object>> rows, string table, JFY<JbG> columns, OGV owner) {
                        OGH settings = (OGH)owner;
                        this.bucket = settings.Ar();
                        this.folder = settings.AG();
                        // base.Z runs before table is reassigned below, so the COPY header keeps
                        // the quoted name it was given. Only the chunk and prefix names use the
                        // value from cJ.HA.
                        OKc text = base.Z(batch, rows, table, columns, settings);
                        OGH.uB format = settings.AJ();
                        string nullValue = format.s(vo());
                        string delimiter = format.I();
                        OTV data = this.BuildChunk(rows, settings, nullValue, delimiter);
                        // This is evaluated after BuildChunk has taken its rows, so rows.Ty() sees
                        // only what that chunk left behind. Only batch 1 can switch the COPY to
                        // the shared prefix.
                        usePrefix = settings.pF() && batch == 1 && rows.Ty() > 0;
                        table = cJ.HA(table, "[^A-Za-z0-9-_'\\!\\(\\)\\*]", "_");
                        string chunkName = GetChunkName(settings.AK(), table, batch);
                        string prefix = GetStagingPrefix(settings.AK(), table);
                        qO connection = settings.ep();
                        text.NH("'").NH(S3Scheme).NH(Literal(this.bucket)).NH("/");
                        if (!cJ.vm(this.folder)) {
                                text.NH(Literal(this.folder)).NH("/");
                        }
                        text.NH(Literal(usePrefix ? prefix : chunkName)).NH("' ");
                        string region = connection.Fy("AWSRegion");
                        if (!cJ.vm(region)) {
                                text.NH("REGION '").NH(YYG.R(region)).NH("' ");
                        }
                        string insertMode = connection.Fy("InsertMode");
                        // One branch emits access key, secret key and an optional session token
                        // read from the connection. The other emits IAM_ROLE with either a quoted
                        // role value or the word default, which is used when the role is empty by
                        // cJ.vm or matches "default".
                        if (cJ.DE(insertMode, "S3Staging")) {
                                text.NH("access_key_id '").NH(Literal(connection.Fy("AWSAccessKey"))).NH("' ");
                                text.NH("secret_access_key '").NH(Literal(connection.Fy("AWSSecretKey"))).NH("' ");
                                string sessionToken = connection.Fy("AwsSessionToken");
                                if (!cJ.vm(sessionToken)) {
                                        text.NH("session_token '").NH(Literal(sessionToken)).NH("' ");
                                }
                        } else {
                                text.NH("IAM_ROLE ");
                                string role = connection.Fy("RedshiftToS3RoleARN");
                                if (!cJ.vm(role) && !cJ.DE(role, "default")) {
                                        text.NH("'").NH(Literal(role)).NH("' ");
                                } else {
                                        text.NH("default ");
                                }
                        }
                        text.NH(" FORMAT CSV GZIP QUOTE '").NH(format.a()).NH("' ").NH("DELIMITER '").NH(delimiter).NH("' ").NH("DATEFORMAT AS '").NH(format.g()).NH("' ").NH("NULL AS '").NH(nullValue).NH("' ").NH(format.x());
                        OGY stager = (OGY)settings.pJ();
                        // FU is only called when the prefix is in use and AK() is false, and it
                        // runs before Gv hands over this batch's chunk.
                        if (usePrefix && !settings.AK()) {
                                stager.FU(this, prefix, true);
                        }
                        stager.Gv(this, chunkName, data, settings.pF());
                        return text;
                }

                /// <summary>
                /// Formats rows one at a time from index 0 via ObG.t, each followed by a newline.
                /// Before each row, limit is refreshed from sizer.h with a running row index.
                /// </summary>
                private OTV BuildChunk(JMJ<JMJ<object>> rows, OGV settings, string nullValue, string delimiter) {
                        OKc text = new OKc();
                        int limit = settings.AU();
                        int index = 0;
                        Ydd sizer = new Ydd(limit, settings.AD());
                        while (rows.Ty() > 0) {
                                int mark = text.O();
                                limit = sizer.h(text, index++);
                                JMJ<object> row = rows.XC(0);
                                ObG.t(settings, text, row, DateTimeFormat, nullValue, delimiter);
                                text.NH(RowSeparator);
                                // When a row pushes text.O() past limit, j(mark) is applied and
                                // the loop stops before RemoveAt. The row therefore stays in rows
                                // for a later batch. Because of the mark > 0 test, a row taken
                                // when mark is 0 is never rolled back, so the loop cannot stop
                                // without keeping at least one row.
                                if (text.O() > limit && mark > 0) {
                                        text.j(mark);
                                        break;
                                }
                                rows.RemoveAt(0);
                        }
                        string content = text.ToString();
                        // The chunk is encoded with the encoding named by settings.AD(), the same
                        // value given to the sizer, before V processes the bytes.
                        return new OKE(V(System.Text.Encoding.GetEncoding(settings.AD()).GetBytes(content)));
                }

                protected internal override YJS FC(YTX type, bool first, bool second) {
                        return base.FC(type, first, second);
                }

                /// <summary>
                /// Feeds the whole array through one VPO instance writing into an OKr, calls W(),
                /// and returns output.DT(). The values 4 and 0 are passed through unchanged before
                /// the stream is attached.
                /// </summary>
                protected internal static byte[] V(byte[] data) {
                        VPO compressor = new VPO();
                        OKr output = new OKr();
                        compressor.t(4);
                        compressor.V(0);
                        compressor.L((Stream)(OTV)output);
                        compressor.bm(data, 0, data.Length);
                        compressor.W();
                        return output.DT();
                }

                public bool vv() {
                        return usePrefix;
                }

                public string vA() {
                        return this.bucket;
                }

                public string ve() {
                        return this.folder;
                }

                public bool vp() {
                        return true;
                }
        }
}
