/*
 * Moves data in bulk through staging areas. It turns a named, custom or temporary stage into an
 * NeY descriptor, then fills in that descriptor's storage location and credentials. For internal
 * and temporary stages it gets these by sending a PUT request to the server; for external stages
 * it parses the stage URL. It also builds the COPY INTO and REMOVE statements for staged files and
 * maps file extensions to compression names. G works on a descriptor from S or u and returns the
 * path that the COPY and REMOVE helpers take. Provider codes in s mean 1 Azure, 2 S3/AWS and 3
 * GCS/GCP, and stage kinds in eoy mean 1 internal, 2 external and 3 a temporary stage that G
 * creates.
 */
using System;

namespace owo240q
{
    internal abstract class Nez
    {
        /// <summary>
        /// Fixed list of nine names, set once by the static constructor.
        /// </summary>
        protected internal static string[] epd;
        /// <summary>
        /// Fixed list of five names, set once by the static constructor.
        /// </summary>
        protected internal static string[] J;
        private static char SingleQuote;
        private static char DoubleQuote;
        /// <summary>
        /// Exception held for callers; L returns it as is.
        /// </summary>
        protected internal Exception n;
        /// <summary>
        /// Name/value entries added through Y, one per call, duplicates included.
        /// </summary>
        protected internal epX<Nme> q;
        static Nez()
        {
            epd = new[] { "Source", "Target", "SourceSize", "TargetSize", "SourceCompression", "TargetCompression", "Status", "Encryption", "Message" };
            J = new[] { "File", "Size", "Status", "Encryption", "Message" };
            SingleQuote = '\'';
            DoubleQuote = '"';
        }

        public Nez()
        {
            q = new epX<Nme>();
        }

        public Exception L()
        {
            return n;
        }

        public void Y(string name, pa value)
        {
            q.Add(new Nme(name, value));
        }

        /// <summary>
        /// True for the same five extensions that v(string) maps to a compression name; these two
        /// methods must be kept in step.
        /// </summary>
        protected internal bool f(string fileName)
        {
            string extension = JQ.R(fileName);
            return (JQ.Yx(extension, "GZ", true) || JQ.Yx(extension, "BR", true) || JQ.Yx(extension, "BZ2", true) || JQ.Yx(extension, "ZST", true) || JQ.Yx(extension, "ZZ", true));
        }

        /// <summary>
        /// Treats names and values as parallel arrays: the value is written at the index where name
        /// is found. If the name is absent, nothing changes.
        /// </summary>
        public static void a(string name, string value, string[] names, string[] values)
        {
            int index = JQ.IW(names, name);
            if (index < 0)
            {
                return;
            }
            values[index] = value;
        }

        public abstract int dt(string path, ezh statement, string[] parameters);

        public abstract Xf OH(RYi request);

        public abstract Xf On(RYW request);

        public abstract void yj();

        /// <summary>
        /// A non-empty "customstage" setting is resolved as a named stage through u. Otherwise a
        /// bare descriptor is built whose provider code comes from the session region probe w and
        /// whose properties come from the connection.
        /// </summary>
        public static NeY S(vc connection, ezh statement)
        {
            string customStage = connection.dd("customstage");
            NeY stage;
            if (!(JQ.Wx(customStage)))
            {
                return u(customStage, connection);
            }
            stage = new NeY();
            stage.s = w(connection);
            stage.h = NeL.OH(connection);
            return stage;
        }

        /// <summary>
        /// Resolves a stage name by running SHOW STAGES, then joining its result with the stages
        /// view to read type, region, encryption flag and URL. Exactly one matching row is
        /// required. A second query, DESCRIBE STAGE, fills the properties.
        /// </summary>
        public static NeY u(string stageName, vc connection)
        {
            NeY internalStage;
            // A leading "@" is stripped, so "@MY_STAGE" and "MY_STAGE" resolve the same way.
            if (stageName.StartsWith("@"))
            {
                stageName = Rui.J(stageName, 1);
            }
            // Names starting with "~" or "%" are taken as internal stages right away, with no
            // catalog lookup.
            if (stageName.StartsWith("~") || stageName.StartsWith("%"))
            {
                internalStage = new NeY(stageName);
                internalStage.eoy = 1;
                internalStage.s = w(connection);
                return internalStage;
            }
            mBp stageTable = meY.c(new mBa(stageName));
            int count = 0;
            string url = null;
            Xf reader = null;
            string stageType = null;
            string region = null;
            bool encrypted = false;
            NeY result = new NeY(stageName);
            try
            {
                string showQueryId = NBJ.i(h(stageTable), connection);
                reader = NBJ.P(f(stageTable, showQueryId, connection), connection);
                // Each row overwrites the captured values. This is harmless only because any count
                // other than one is rejected below.
                while (reader.WO())
                {
                    stageType = (string)reader.Ay(0, 16);
                    region = (string)reader.Ay(1, 16);
                    encrypted = JQ.AO((string)reader.Ay(2, 16), false);
                    url = (string)reader.Ay(3, 16);
                    count++;
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Wy();
                }
            }
            string[] args;
            if (count == 0)
            {
                string category, format;
                category = "CoreException";
                format = "The stage '{0}' doesn't exists.";
                args = new[] { stageName };
                throw new fL(category, JQ.Wg(format, args));
            }
            if (count != 1)
            {
                string category, format;
                category = "CoreException";
                format = "The ambiguous stages '{0}' was found.";
                args = new[] { stageName };
                throw new fL(category, JQ.Wg(format, args));
            }
            // The kind comes from the stage type text: any type containing "external", in any
            // case, becomes 2. Everything else becomes 1.
            if (stageType.ToLower().Contains("external"))
            {
                result.eoy = 2;
            }
            else
            {
                result.eoy = 1;
            }
            try
            {
                // Clears the reference to the first reader, which is already closed, so this
                // finally block closes only the DESCRIBE reader.
                reader = null;
                string describeSql = T(stageTable);
                reader = NBJ.P(describeSql, connection);
                result.h = NeL.m(reader, region, connection);
                // An external stage cannot work without a URL. An internal stage may have none.
                if (JQ.Wx(result.h.y) && (result.eoy == 2))
                {
                    throw new fL("CoreException", "The url of stage was missed.");
                }
                if (encrypted)
                {
                    throw new fL("CoreException", "The encryption stage was not supported.");
                }
                // Internal stages take the provider of the session region. External ones take it
                // from the URL prefix: "s3" gives 2, "gcs" 3, "azure" 1. Any other prefix leaves s
                // unchanged.
                if (result.eoy != 2)
                {
                    result.s = w(connection);
                }
                else if (JQ.YY(url, "s3", true))
                {
                    result.s = 2;
                }
                else if (JQ.YY(url, "gcs", true))
                {
                    result.s = 3;
                }
                else if (JQ.YY(url, "azure", true))
                {
                    result.s = 1;
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Wy();
                }
            }
            return result;
        }

        /// <summary>
        /// Always returns an NmB, whatever the mode.
        /// </summary>
        public static Nez m(int mode, NeY stage, vc connection)
        {
            Nez loader = new NmB(mode, stage, connection);
            return loader;
        }

        /// <summary>
        /// Drives an OWe writer into an in-memory Ruh in a fixed order: two settings, then the
        /// output, the input and the key. P is called last, before the output's bytes are read.
        /// </summary>
        protected internal static byte[] b(string key, Rmi input)
        {
            OWe writer = new OWe();
            Ruh output = new Ruh();
            writer.a(4);
            writer.J(0);
            writer.f(output);
            writer.N(input);
            writer.G(key);
            writer.P();
            byte[] bytes = output.b();
            return bytes;
        }

        /// <summary>
        /// Creates a temporary stage with a CSV file format and returns its quoted name. A fixed
        /// name is used in offline test mode; otherwise a GUID with dashes replaced by underscores
        /// is used. For example, "a1b2-c3" becomes "BIND_a1b2_c3".
        /// </summary>
        protected internal static string c(ezh statement, vc connection)
        {
            string database = null;
            string schema = null;
            string stageName;
            if (!(JQ.Wx(connection.dd("_persist_sessiondatabase"))))
            {
                database = connection.dd("_persist_sessiondatabase");
            }
            if (!(JQ.Wx(connection.dd("_persist_sessionschema"))))
            {
                schema = connection.dd("_persist_sessionschema");
            }
            if (NBJ.v(connection))
            {
                stageName = "offlineTests";
            }
            else
            {
                System.Guid id = Guid.NewGuid();
                stageName = JQ.Yf(id.ToString(), "-", "_");
            }
            // If the session lacks a database or a schema, the missing part comes from the
            // statement's target table and the name is fully qualified. When both are set, the
            // name is left unqualified, so the session's current context applies.
            if (JQ.Wx(database) || JQ.Wx(schema))
            {
                mBp table = statement.S().kH();
                if (JQ.Wx(database))
                {
                    database = table.P();
                }
                if (JQ.Wx(schema))
                {
                    schema = table.i();
                }
                string[] args;
                string format;
                format = "\"{0}\".\"{1}\".\"BIND_{2}\"";
                // Any double quote inside each part is doubled, so the part stays inside its
                // quoted identifier.
                args = new[] { h(database, DoubleQuote), h(schema, DoubleQuote), h(stageName, DoubleQuote) };
                stageName = JQ.Wg(format, args);
            }
            else
            {
                string[] args;
                string format;
                format = "\"BIND_{0}\"";
                args = new[] { h(stageName, DoubleQuote) };
                stageName = JQ.Wg(format, args);
            }
            string nullIf = connection.dd("DefaultNullIf");
            // Only a null setting falls back to the built-in marker. An empty string is passed
            // through as the NULL_IF value.
            if (nullIf == null)
            {
                nullIf = "!@#NIL#@!";
            }
            string[] createArgs;
            string createFormat;
            createFormat = "CREATE TEMPORARY STAGE {0} file_format=( type=csv date_format='YYYY-MM-DD' time_format='HH24:MI:SS' timestamp_format='YYYY-MM-DD HH24:MI:SS.FF3 TZH:TZM' field_optionally_enclosed_by='\\\"' NULL_IF='{1}')";
            createArgs = new[] { stageName, nullIf };
            string sql = JQ.Wg(createFormat, createArgs);
            NBJ.P(sql, connection);
            string result = stageName;
            return result;
        }

        /// <summary>
        /// Fills an external stage descriptor from its URL and from connection settings, without
        /// calling the server. The scheme is matched ignoring case.
        /// </summary>
        protected internal static NeY R(string path, NeY stage, vc connection)
        {
            string url = stage.h.y;
            if (JQ.YY(url, "s3://", true))
            {
                string bucket = Rui.J(url, 5, url.IndexOf("/", 5));
                string prefix = Rui.J(url, url.IndexOf("/", 5) + 1);
                stage.n = bucket;
                stage.P = stage.h.w;
                if (!(JQ.Wx(path)))
                {
                    // Adds a separator only when needed. For example, prefix "data" with path "p1"
                    // gives "data/p1", and prefix "data/" gives the same result.
                    if (prefix.EndsWith("/"))
                    {
                        stage.l = (prefix + path);
                    }
                    else
                    {
                        stage.l = (((prefix + "/") + path));
                    }
                }
                stage.eoy = 2;
                stage.T.P("AWS_ID", connection.dd("externalstageawsaccesskey"));
                stage.T.P("AWS_SECRET_KEY", connection.dd("externalstageawssecretkey"));
            }
            else if (JQ.YY(url, "azure://", true))
            {
                string subPath = "";
                string prefix = Rui.J(url, "azure://".Length);
                string account = Rui.J(prefix, 0, prefix.IndexOf("."));
                string container = Rui.J(prefix, prefix.IndexOf("/") + 1);
                if (container.IndexOf("/") > 0)
                {
                    subPath = Rui.J(container, container.IndexOf("/"));
                    container = Rui.J(container, 0, container.IndexOf("/"));
                }
                if (!(JQ.Wx(path)))
                {
                    if (subPath.EndsWith("/"))
                    {
                        subPath = (subPath + path);
                    }
                    else
                    {
                        subPath = (((subPath + "/") + path));
                    }
                }
                stage.x = account;
                stage.J = "blob.core.windows.net";
                stage.eoy = 2;
                stage.T.P("AZURE_SAS_TOKEN", connection.dd("externalstageazuresastoken"));
                stage.n = (container + subPath);
            }
            else if (JQ.YY(url, "gcs://", true))
            {
                // GCS uploads rely on a signed URL from the connection settings, and there is no
                // fallback when it is empty.
                stage.eoy = 2;
                stage.u = connection.dd("externalstagegcpsignedurl");
                if (JQ.Wx(stage.u))
                {
                    throw new fL("CoreException", "The signed Google Storage Url hasn't specified.");
                }
            }
            return stage;
        }

        /// <summary>
        /// Asks the server where to upload. It sends a PUT command for the stage location to the
        /// query-request endpoint and passes the JSON reply to v(string, NeY), which fills the
        /// descriptor.
        /// </summary>
        protected internal static void N(string path, NeY stage, vc connection)
        {
            string baseUrl = connection.dd("url");
            if (baseUrl[baseUrl.Length - 1] != '/')
            {
                baseUrl += "/";
            }
            stage.r = (((("@" + QualifyStageName(stage.K)) + "/") + path));
            string location = stage.r;
            // For GCS the command targets the stage root, not the per-call path.
            if (stage.s == 3)
            {
                location = ("@" + QualifyStageName(stage.K));
            }
            string command = JQ.WC(@"PUT 'file://dummy' '{0}' overwrite=true auto_compress=false source_compression=gzip", location);
            command = JQ.IB(command, false);
            Ruv requestUrl;
            requestUrl = new Ruv();
            requestUrl.xe(baseUrl).xe("queries/v1/query-request").xe("?");
            requestUrl.xe("requestId=").xe(System.Guid.NewGuid().ToString());
            string body = NBJ.o(NBJ.Y(command, (Ruu)null, NBJ.v(connection)));
            string response;
            response = NBJ.Y(requestUrl.ToString(), body, "application/json", connection);
            v(response, stage);
        }

        /// <summary>
        /// Builds and runs COPY INTO the target table from staged files under path. Each field is
        /// selected by position.
        /// </summary>
        protected internal static NeJ u(string stageName, string path, string[] fields, eLv table, vc connection)
        {
            Ruv sql = new Ruv();
            RYk builder = new RYk();
            mBp target = table.kH();
            mBp stageTable = meY.c(new mBa(stageName));
            string columnList = null;
            eYi<eYf> columns = table.kn();
            // Uses the statement's explicit column list. Without one, it lists every column the
            // connection reports for the target table, in that order.
            if (columns.R() > 0)
            {
                columnList = builder.Av(columns);
            }
            else
            {
                Ruv list = new Ruv();
                Ys schemaColumns = connection.z(target.P(), target.i(), target.v());
                for (int index = 0; index < schemaColumns.v(); index++)
                {
                    list.xe(builder.v().P(schemaColumns.f(index)));
                    if (index + 1 < schemaColumns.v())
                    {
                        list.xe(", ");
                    }
                }
                columnList = list.ToString();
            }
            Ruv selections = new Ruv();
            // One positional reference per field. For example, three fields give "$1, $2, $3".
            for (int index = 0; index < fields.Length; index++)
            {
                selections.xe("$").xe(index + 1);
                if (index + 1 < fields.Length)
                {
                    selections.xe(", ");
                }
            }
            // The stage reference sits inside single quotes, so single quotes in the stage name
            // and the path are doubled.
            sql.xe("COPY INTO " + builder.Am(target) + "(" + columnList + ") " + "FROM " + "(" + "SELECT " + selections + " " + "FROM " + "'@" + h(builder.Am(mBp.q(stageTable.P(), stageTable.i(), stageTable.v()).v()), SingleQuote) + "/" + h(path, SingleQuote) + "')");
            NeJ result;
            result = (NeJ)NBJ.N(sql.ToString(), connection, (Ruu)null, (Ruu)null, (string)null);
            return result;
        }

        /// <summary>
        /// Picks a unique path for one transfer, using a GUID or the fixed offline-test name, and
        /// prepares the stage for it. Temporary stages (kind 3) are created first. Internal and
        /// temporary stages get their location from the server through N, and external ones by
        /// parsing through R. The same path must then be given to the COPY helper.
        /// </summary>
        protected internal static string G(ezh statement, NeY stage, vc connection)
        {
            string path, result;
            if (NBJ.v(connection))
            {
                path = "offlineTests";
            }
            else
            {
                path = System.Guid.NewGuid().ToString();
            }
            if (stage.eoy == 3)
            {
                stage.K = c(statement, connection);
            }
            if ((stage.eoy == 1) || (stage.eoy == 3))
            {
                N(path, stage, connection);
            }
            else
            {
                R(path, stage, connection);
            }
            result = path;
            return result;
        }

        /// <summary>
        /// Parses the server's upload reply into the descriptor. It reads encryption material,
        /// stage location and type, region, account, endpoint and credentials. It then reads
        /// optional flags and presigned URLs only when those nodes exist.
        /// </summary>
        protected internal static void v(string response, NeY stage)
        {
            mp json = new mp();
            json.D(response);
            json.S("StringProcessingOptions=3");
            json.R(true);
            json.x();
            json.e("/json/success");
            // A reply whose success flag is false or missing stops processing, and the server's
            // message is raised as the error.
            if (!(JQ.AO(json.J(), false)))
            {
                json.e("/json/message");
                throw new fL("CoreException", json.J());
            }
            json.e("/json/data/encryptionMaterial");
            int type = json.o();
            // Encryption material comes as one object (type 0), giving a single map, or as a list
            // (type 1), giving one map per element. Pairs with an empty name or value are skipped.
            if (type == 0)
            {
                stage.a = new msi<string, string>[1];
                stage.a[0] = new msi<string, string>();
                for (int index = 0; index < json.w(); index++)
                {
                    string name = json.y(index); string value = JQ.Ij(json.O(index), true); if (!(JQ.Wx(name) || JQ.Wx(value))) { stage.a[0].P(name, value); }
                }
            }
            else if (type == 1)
            {
                int count = json.w();
                stage.a = new msi<string, string>[count];
                for (int index = 0; index < count; index++)
                {
                    // List items are addressed from 1, so element index 0 is read from "[1]".
                    json.e("/json/data/encryptionMaterial/[" + (index + 1) + "]");
                    stage.a[index] = new msi<string, string>();
                    for (int item = 0; item < json.w(); item++)
                    {
                        string name = json.y(item); string value = JQ.Ij(json.O(item), true); if (!(JQ.Wx(name) || JQ.Wx(value))) { stage.a[index].P(name, value); }
                    }
                }
            }
            json.e("/json/data/stageInfo/location");
            stage.n = JQ.Ij(json.J(), true);
            json.e("/json/data/stageInfo/locationType");
            stage.m = JQ.Ij(json.J(), true);
            // Sets the same provider codes as w and u: Azure 1, S3 2, GCS 3.
            if (JQ.IM(stage.m, "Azure"))
            {
                stage.s = 1;
            }
            else if (JQ.IM(stage.m, "S3"))
            {
                stage.s = 2;
            }
            else if (JQ.IM(stage.m, "GCS"))
            {
                stage.s = 3;
            }
            json.e("/json/data/stageInfo/region");
            stage.P = JQ.Ij(json.J(), true);
            json.e("/json/data/stageInfo/storageAccount");
            stage.x = JQ.Ij(json.J(), true);
            json.e("/json/data/stageInfo/endPoint");
            stage.J = JQ.Ij(json.J(), true);
            json.e("/json/data/stageInfo/creds");
            for (int index = 0; index < json.w(); index++)
            {
                string name = json.y(index); string value = JQ.Ij(json.O(index), true); if (!(JQ.Wx(name) || JQ.Wx(value))) { stage.T.P(name, value); }
            }
            string location = stage.n;
            if (JQ.IM(stage.m, "AZURE"))
            {
                stage.l = location;
            }
            else if (JQ.IM(stage.m, "S3"))
            {
                // S3 locations are split at the first slash. For example, "bucket/a/b" gives
                // bucket "bucket" and prefix "a/b/", while a bare "bucket" gives an empty prefix.
                if (location.Contains("/"))
                {
                    stage.l = Rui.J(location, (location.IndexOf("/") + 1));
                    stage.n = Rui.J(location, 0, location.IndexOf("/"));
                    if (!(stage.l.EndsWith("/")))
                    {
                        stage.l += "/";
                    }
                }
                else
                {
                    stage.l = "";
                    stage.n = location;
                }
            }
            if (json.P("/json/data/clientShowEncryptionParameter"))
            {
                json.e("/json/data/clientShowEncryptionParameter");
                stage.b = JQ.AO(json.J(), false);
            }
            if (json.P("/json/data/stageInfo/isClientSideEncrypted"))
            {
                json.e("/json/data/stageInfo/isClientSideEncrypted");
                stage.eox = JQ.AO(json.J(), false);
            }
            if (json.P("/json/data/stageInfo/presignedUrl"))
            {
                json.e("/json/data/stageInfo/presignedUrl");
                stage.u = json.J();
            }
            if (json.P("/json/data/presignedUrls"))
            {
                json.e("/json/data/presignedUrls");
                int count = json.w();
                stage.eoz = new string[count];
                for (int index = 0; index < count; index++)
                {
                    json.e("/json/data/presignedUrls/[" + (index + 1) + "]");
                    stage.eoz[index] = json.J();
                }
            }
            if (json.P("/json/data/src_locations"))
            {
                json.e("/json/data/src_locations");
                int count = json.w();
                stage.epb = new string[count];
                for (int index = 0; index < count; index++)
                {
                    json.e("/json/data/src_locations/[" + (index + 1) + "]");
                    stage.epb[index] = json.J();
                }
            }
        }

        /// <summary>
        /// Builds the SHOW STAGES scope from the parts present: neither gives ACCOUNT, schema alone
        /// gives SCHEMA s, database alone gives DATABASE d, and both give SCHEMA d.s. Its query id
        /// feeds the join in f.
        /// </summary>
        protected internal static string h(mBp stage)
        {
            Ruv sql = new Ruv();
            sql.xe("SHOW STAGES IN ");
            RYk builder = new RYk();
            if (JQ.Wx(stage.P()))
            {
                if (JQ.Wx(stage.i()))
                {
                    sql.xe("ACCOUNT");
                }
                else
                {
                    sql.xe("SCHEMA ").xe(builder.v().P(stage.i()));
                }
            }
            else if (JQ.Wx(stage.i()))
            {
                sql.xe("DATABASE ").xe(builder.v().P(stage.P()));
            }
            else
            {
                sql.xe("SCHEMA ").xe(builder.v().P(stage.P())).xe(".").xe(builder.v().P(stage.i()));
            }
            string result = sql.ToString();
            return result;
        }

        /// <summary>
        /// Qualifies the DESCRIBE target with as many parts as are set. When a database is present
        /// all three parts are written, even if the schema is empty.
        /// </summary>
        protected internal static string T(mBp stage)
        {
            RYk builder = new RYk();
            Ruv sql = new Ruv();
            sql.xe("DESCRIBE STAGE ");
            if (!(JQ.Wx(stage.P())))
            {
                sql.xe(builder.v().P(stage.P())).xe(".").xe(builder.v().P(stage.i())).xe(".").xe(builder.v().P(stage.v()));
                string result = sql.ToString();
                return result;
            }
            if (!(JQ.Wx(stage.i())))
            {
                sql.xe(builder.v().P(stage.i())).xe(".").xe(builder.v().P(stage.v()));
                string result = sql.ToString();
                return result;
            }
            sql.xe(builder.v().P(stage.v()));
            string text = sql.ToString();
            return text;
        }

        /// <summary>
        /// Gets the provider code from the session region. A two-part value such as
        /// "X.AWS_US_WEST_2" uses its second part, so AWS gives 2, AZURE 1 and GCP 3. No row gives
        /// 0, and any other region throws.
        /// </summary>
        protected internal static int w(vc connection)
        {
            int provider = 0;
            string sql = "SELECT CURRENT_REGION() AS REGION";
            Xf reader = NBJ.P(sql, connection);
            if (reader.WO())
            {
                string cloud = null;
                string region = (string)reader.Ay(0, 16);
                string[] parts = JQ.Yg(region, true, ".");
                if (parts.Length == 2)
                {
                    cloud = parts[1];
                }
                else
                {
                    cloud = region;
                }
                if (JQ.YY(cloud, "AWS", true))
                {
                    provider = 2;
                }
                else if (JQ.YY(cloud, "AZURE", true))
                {
                    provider = 1;
                }
                else if (JQ.YY(cloud, "GCP", true))
                {
                    provider = 3;
                }
                else
                {
                    throw new fL("CoreException", "Unknown region from Snowflake.");
                }
            }
            return provider;
        }

        /// <summary>
        /// Joins the stages view of the session database with the SHOW STAGES result named by
        /// queryId, matching on database, schema and name. It then filters on whichever name parts
        /// are set.
        /// </summary>
        protected internal static string f(mBp stage, string queryId, vc connection)
        {
            Ruv sql = new Ruv();
            string database = connection.dd("_persist_sessiondatabase");
            sql.xe("SELECT \"STAGES\".\"STAGE_TYPE\",               \"STAGES\".\"STAGE_REGION\",               \"SHOWS\".\"has_encryption_key\",               \"SHOWS\".\"url\"        FROM " + NBJ.G(database, "STAGES", "STAGES") + " ").xe("LEFT OUTER JOIN TABLE(RESULT_SCAN('").xe(queryId).xe("')) AS \"SHOWS\" ").xe("ON \"STAGES\".\"STAGE_CATALOG\" = \"SHOWS\".\"database_name\" ").xe("AND \"STAGES\".\"STAGE_SCHEMA\" = \"SHOWS\".\"schema_name\" ").xe("AND \"STAGES\".\"STAGE_NAME\" = \"SHOWS\".\"name\" ");
            Ruv filter = new Ruv();
            if (!(JQ.Wx(stage.P())))
            {
                // Each literal has its backslashes doubled first and its single quotes doubled
                // second. For example, O'x becomes O''x.
                filter.xe("\"STAGE_CATALOG\" = '").xe(h(h(stage.P(), '\\'), SingleQuote)).xe("' ");
            }
            if (!(JQ.Wx(stage.i())))
            {
                if (filter.a() > 0)
                {
                    filter.xe("AND ");
                }
                filter.xe("\"STAGE_SCHEMA\" = '").xe(h(h(stage.i(), '\\'), SingleQuote)).xe("' ");
            }
            if (filter.a() > 0)
            {
                filter.xe("AND ");
            }
            filter.xe("\"STAGE_NAME\" = '").xe(h(h(stage.v(), '\\'), SingleQuote)).xe("'");
            sql.xe("WHERE ").xe(filter);
            string result = sql.ToString();
            return result;
        }

        /// <summary>
        /// Deletes one staged file with REMOVE. For external stages the stage URL's length is cut
        /// from the front of file. For other stages this is done with the stage's object name, but
        /// only when file contains that name, ignoring case; otherwise nothing is removed.
        /// </summary>
        protected internal static void u(string file, NeY stage, vc connection)
        {
            Ruv location = new Ruv();
            string relative;
            if (stage.eoy == 2)
            {
                relative = Rui.J(file, stage.h.y.Length);
                if (relative.StartsWith("/"))
                {
                    relative = Rui.J(relative, 1);
                }
                // Example: stage MYSTAGE and file "mystage/a.csv" give "@<qualified
                // MYSTAGE>/a.csv". A separating slash is added only if one is missing.
                location.xe(QualifyStageName(stage.K));
                if (location.R(location.a() - 1) != '/')
                {
                    location.xe("/");
                }
                location.xe(relative);
            }
            else
            {
                string lowered = file.ToLower();
                mBp stageTable = meY.c(new mBa(stage.K));
                if (!(lowered.Contains(stageTable.v().ToLower())))
                {
                    return;
                }
                relative = Rui.J(file, stageTable.v().Length);
                if (relative.StartsWith("/"))
                {
                    relative = Rui.J(relative, 1);
                }
                location.xe(QualifyStageName(stage.K));
                if (location.R(location.a() - 1) != '/')
                {
                    location.xe("/");
                }
                location.xe(relative);
            }
            NBJ.P(JQ.WC("REMOVE '@{0}'", h(location.ToString(), SingleQuote)), connection);
        }

        /// <summary>
        /// Maps an extension, ignoring case, to the compression keyword used in load options.
        /// Unknown or absent extensions give "NONE".
        /// </summary>
        protected internal static string v(string fileName)
        {
            string extension = JQ.R(fileName);
            if (JQ.Yx(extension, "GZ", true))
            {
                return "GZIP";
            }
            if (JQ.Yx(extension, "BR", true))
            {
                return "BROTLI";
            }
            if (JQ.Yx(extension, "BZ2", true))
            {
                return "BZIP2";
            }
            if (JQ.Yx(extension, "ZST", true))
            {
                return "ZSTD";
            }
            if (JQ.Yx(extension, "ZZ", true))
            {
                return "DEFLATE";
            }
            return "NONE";
        }

        /// <summary>
        /// Parses the name and rebuilds it from its database, schema and object parts, so it comes
        /// back in the builder's quoted form.
        /// </summary>
        private static string QualifyStageName(string stageName)
        {
            RYk builder = new RYk();
            mBp parsed = meY.c(new mBa(stageName));
            mBp name = mBp.q(parsed.P(), parsed.i(), parsed.v()).v();
            return builder.Am(name);
        }

        /// <summary>
        /// Doubles every occurrence of quote, so "it's" with a single quote gives "it''s". Null or
        /// empty input gives "".
        /// </summary>
        public static string h(string value, char quote)
        {
            if (JQ.Wx(value))
            {
                return "";
            }
            Ruv builder = new Ruv();
            for (int index = 0; index < value.Length; index++)
            {
                char c = value[index];
                if (c == quote)
                {
                    builder.xe(quote);
                }
                builder.xe(c);
            }
            return builder.ToString();
        }
    }
}
