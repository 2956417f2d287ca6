/*
 * Holds wire-protocol and connection support types: constant collection and field names, a reader
 * for the 16-byte message header, a UTF-8 string writer, a command and query runner, and the
 * connection settings with their parsed parts. ConnectionSettings.FromSettings reads every option
 * by name from a DatabaseSession. It parses the read preference tags through TagSet.Parse, builds
 * the type detector from the row scan depth, and sets the process-wide
 * ByteStreamBase.DefaultTimeoutMs. ServerVersion parses and orders dotted version numbers. TagSet
 * matches required tags against its own tags.
 */
using System;
using System.IO;

namespace ApiScript.Translation {
	internal sealed class ProtocolConstants {
		/// <summary>
		/// These fields are assigned once, in the static constructor below. They are public and not
		/// readonly, so any code can overwrite them for the whole process.
		/// </summary>
		public static string SystemProfileCollection, SystemUsersCollection, SystemJsCollection, CommandCollection, AdminDatabase;
		private static string DatabaseNameField, FullCollectionNameField;
		public static string GetNonceCommand;
		public static string[] ResponseFieldNames, ResponseFieldNamesWithN;

		/// <summary>
		/// The constructor is private, so the class is used only through its static members.
		/// </summary>
		private ProtocolConstants() {
		}

		/// <summary>
		/// Reads four consecutive 32-bit values starting at offset: message length, request id,
		/// response-to id and op code. It needs 16 bytes from offset onward; with offset 0 the
		/// values come from bytes 0-3, 4-7, 8-11 and 12-15. The byte order is whatever
		/// BinaryHelper.U uses. Because offset is a by-value parameter, the caller's offset does
		/// not advance.
		/// </summary>
		public static TimeoutSettings ReadHeader(byte[] buffer, int offset) {
			try {
				int messageLength = BinaryHelper.U(buffer, offset);
				offset = offset + 4;
				int requestId = BinaryHelper.U(buffer, offset);
				offset = offset + 4;
				int responseTo = BinaryHelper.U(buffer, offset);
				offset = offset + 4;
				int opCode = BinaryHelper.U(buffer, offset);
				TimeoutSettings header = new TimeoutSettings(messageLength, requestId, responseTo, opCode);
				return header;
			} catch (System.Exception ex) {
				throw new ServerVersionException("readHeader", StringHelper.sY(ex));
			}
		}

		/// <summary>
		/// The static constructor runs before the first use of any static member, so readers of
		/// these names and callers of ReadHeader see the assigned values.
		/// </summary>
		static ProtocolConstants() {
			SystemProfileCollection = "system.profile";
			SystemUsersCollection = "system.users";
			SystemJsCollection = "system.js";
			CommandCollection = "$cmd";
			AdminDatabase = "admin";
			DatabaseNameField = "dbname";
			FullCollectionNameField = "fullCollectionName";
			GetNonceCommand = "getnonce";
			string[] fields = new string[3];
			fields[0] = "ok";
			fields[1] = "code";
			fields[2] = "errmsg";
			ResponseFieldNames = fields;
			// A new array is allocated rather than reusing the first one, so ResponseFieldNames
			// keeps its three entries while ResponseFieldNamesWithN gets four.
			fields = new string[4];
			fields[0] = "ok";
			fields[1] = "code";
			fields[2] = "errmsg";
			fields[3] = "n";
			ResponseFieldNamesWithN = fields;
		}
	}

	internal sealed class Utf8StringWriter : WriterBase {
		public Utf8StringWriter() {
		}

		/// <summary>
		/// Writes the UTF-8 bytes of value through ux and then makes a further call, MT(0). Code
		/// that reads this output has to expect that extra write after the text of each string.
		/// </summary>
		public void WriteString(string value) {
			byte[] bytes = ToUtf8Bytes(value);
			this.ux(bytes);
			MT(0);
		}

		/// <summary>
		/// Encoding is delegated to StringUtility.K with the encoding name utf-8. Nothing here
		/// checks for a null value.
		/// </summary>
		internal static byte[] ToUtf8Bytes(string value) {
			byte[] bytes = StringUtility.K(value, "utf-8");
			return bytes;
		}
	}

	internal class CommandExecutor {
		private readonly DatabaseSession session;
		private readonly MongoConnection connection;

		/// <summary>
		/// Both references are kept without a null check. A null only shows up when RunCommand or
		/// FindDocuments uses it.
		/// </summary>
		internal CommandExecutor(DatabaseSession session, MongoConnection connection) {
			this.session = session;
			this.connection = connection;
		}

		/// <summary>
		/// Builds a CommandMessage that carries the documents and a target built by QueryShape.d
		/// from database and collection. An IdInsertPlan over this session and connection then
		/// produces the result. The result is never returned; the finally block only releases it
		/// with CD.
		/// </summary>
		public void RunCommand(string database, string collection, DocumentList<Document> documents) {
			CommandResult result = null;
			try {
				CommandMessage message = new CommandMessage(null);
				message.FY(documents);
				message.WS(QueryShape.d(null, database, collection).d());
				IdInsertPlan plan = new IdInsertPlan(this.session, this.connection, message, null);
				result = plan.BuildResult();
			} finally {
				bool isEmpty = result == null;
				if (!isEmpty) {
					try {
						result.CD();
					} catch (System.Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Authenticates the connection against database before the cursor is created, so the fetch
		/// runs after authentication for that database. Only the nodes returned by one FetchNodes
		/// call are returned.
		/// </summary>
		public ChunkList<BsonNode> FindDocuments(string database, string collection) {
			this.connection.Authenticate(database);
			SingleBatchCursor cursor = new SingleBatchCursor(this.connection, database, collection);
			ChunkList<BsonNode> nodes = cursor.FetchNodes();
			return nodes;
		}
	}

	internal class ServerEndpoint2 {
		private long suffix;
		private int prefix, middle;

		protected internal ServerEndpoint2(long suffix, int prefix, int middle) {
			this.suffix = suffix;
			this.prefix = prefix;
			this.middle = middle;
		}

		/// <summary>
		/// The parts go to StringHelper.CF in the order prefix, middle, suffix, while the
		/// constructor takes suffix first. With suffix 7, prefix 1 and middle 2, the parts are 1, 2
		/// and 7 for the pattern {0}:{1}:{2}.
		/// </summary>
		public override string ToString() {
			string pattern = FormatPattern;
			string text;
			string[] parts = new string[3];
			parts[0] = string.Concat((object)this.prefix);
			parts[1] = string.Concat((object)this.middle);
			parts[2] = string.Concat((object)this.suffix);
			text = StringHelper.CF(pattern, parts);
			return text;
		}

		/// <summary>
		/// Although declared last, this static readonly field is set by its initializer before any
		/// instance exists, so ToString can rely on it.
		/// </summary>
		private static readonly string FormatPattern = "{0}:{1}:{2}";
	}

	/// <summary>
	/// Holds every connection option. The constructor is private, so FromSettings is the only way
	/// shown to create an instance; it starts from the field initializers below and overwrites
	/// them.
	/// </summary>
	internal sealed class ConnectionSettings {
		public string Server;
		internal int SslClientCertType;
		internal string SslClientCert, SslClientCertPassword, SslClientCertSubject;
		internal string SslServerCert;
		public string FirewallServer;
		public int FirewallPort;
		public string FirewallUser;
		public string FirewallPassword;
		public string FirewallType;
		public string User;
		public string Password;
		public string EmptyKey;
		public string AuthDatabase;
		public string KerberosKdc;
		public string KerberosRealm;
		public string KerberosSpn;
		public string Database;
		public string ReadPreference;
		public TagSet[] ReadPreferenceTags;
		public ReadConcernOptions TypeDetector;
		public string Logfile;
		public string MaxLogFileSize;
		public bool UseSsh;
		public string SshAuthMode;
		public string SshServer;
		public int SshPort;
		public string SshUser;
		public string SshPassword;
		public string SshServerFingerprint;
		public int SshClientCertType;
		public string SshClientCert;
		public string SshClientCertPassword;
		public string SshClientCertSubject;
		public string CmkLocation;
		public byte[] SslCertBytes;
		/// <summary>
		/// A field initializer survives FromSettings only when the matching parse throws inside a
		/// try block, because any value the StringHelper call returns is stored over it.
		/// </summary>
		public int Port = 27017;
		public bool UseSsl = false;
		public int Timeout = 30;
		public bool SlaveOk = false;
		public bool NoCursorTimeout = false;
		public bool StrictMode = true;
		public bool GenerateId = false;
		public bool FlattenObjects = false;
		/// <summary>
		/// FromSettings always assigns this field, outside any try block, passing 0 as the second
		/// argument to StringHelper.SV. This -1 therefore never reaches a caller of FromSettings.
		/// </summary>
		public string FlattenArrays = "-1";
		public string PeriodsSeparator = ".";
		public bool ContinueOnError = true;
		public bool SingleRemove = false;
		/// <summary>
		/// FromSettings passes true, not false, as the second argument when parsing multiupdate.
		/// The false initializer remains only if that parse throws.
		/// </summary>
		public bool MultiUpdate = false;
		public bool Upsert = false;
		public bool ColumnSizeDetect = false;
		public string AttrNameDelimiter = "_";
		public int RowScanDepth = 100;
		public ServerVersion MinServerVersion = ServerVersion.Version3_0;
		public int PageSize = 4096;
		public int Verbosity = 0;
		public bool UseCount = true;
		/// <summary>
		/// FromSettings passes true as the second argument when parsing UseFindAPI. The false
		/// initializer remains only if that parse throws.
		/// </summary>
		public bool UseFindApi = false;
		public bool AllowDiskUse = false;
		public string DataModel = "Document";
		public bool OptionFlag = false;
		public string GenerateSchemaFiles = "Never";
		public bool SerializeDateTimeAsUnixTs = false;
		public JsonMode ObjectIdFormat = JsonMode.Default;
		public SqlEngineKind SqlEngine = SqlEngineKind.Default;
		public bool ConvertDateTimeToGmt = false;
		public UuidRepresentation LegacyGuidRepresentation = UuidRepresentation.Standard;
		public bool Enabled = true;
		public ServerType ServiceKind = ServerType.MongoDB;
		public CompressionKind Compression = CompressionKind.None;
		public WriteSchemeKind WriteScheme = WriteSchemeKind.Default;
		public UpdateSchemeKind UpdateScheme = UpdateSchemeKind.Default;
		public bool UseReplicaSet = false;
		public int WriteConcern = 0;
		public bool WriteConcernJournaled = true;
		public int WriteConcernTimeout = 0;
		public SchemaModeKind SchemaMode = SchemaModeKind.Default;
		public string BuiltInIndexColumn = "_index";
		public string BuiltInParentColumn = "P_id";
		public string ParentIdColumn = "parent_id";
		public string IdColumn = "_id";

		/// <summary>
		/// Every FromSettings call replaces this, either with a DataSession's own options or with
		/// options taken from SerializerOptions.W.
		/// </summary>
		public DateFormatter DocumentMapper = new DateFormatter(SerializerOptions.W);

		private ConnectionSettings() {
		}

		/// <summary>
		/// Reads each option by its property name through source.IS and converts it with
		/// StringHelper helpers. Most numeric and boolean parses sit in their own try blocks, so
		/// one bad value keeps that field's initializer without stopping the rest. Some blocks
		/// catch only ServerVersionException, so other exception types escape from there. Order
		/// matters: ColumnSizeDetect and TypeDetector read RowScanDepth after it is parsed, and
		/// UseFindApi can be switched on after its own parse.
		/// </summary>
		internal static ConnectionSettings FromSettings(DatabaseSession source) {
			ConnectionSettings settings = new ConnectionSettings();
			settings.Server = source.IS("server");
			try {
				settings.Port = StringHelper.SB(source.IS("port"), 27017);
			} catch (Exception) {
			}

			try {
				settings.Timeout = StringHelper.SB(source.IS("Timeout"), 30);
			} catch (Exception) {
			}

			try {
				settings.UseSsl = StringHelper.SM(source.IS("UseSSL"), ExecutionEngineFactory.Defaults.X(ConnectionOption.UseSsl));
			} catch (Exception) {
			}

			try {
				settings.SslClientCertType = StringHelper.kv(source.IS("SSLClientCertType"));
			} catch (Exception) {
			}

			settings.SslClientCert = source.IS("SSLClientCert");
			settings.SslClientCertPassword = source.IS("SSLClientCertPassword");
			settings.SslClientCertSubject = source.IS("SSLClientCertSubject");
			settings.KerberosKdc = StringHelper.SV(source.IS("KerberosKDC"), "");
			settings.KerberosRealm = StringHelper.SV(source.IS("KerberosRealm"), "");
			settings.KerberosSpn = StringHelper.SV(source.IS("kerberosspn"), "");
			settings.SslServerCert = source.IS("SSLServerCert");
			string typeDetection;
			string columnMapping;
			string[] mappings;
			string[] pair;
			SerializerOptions options;
			ConnectionSettings result;
			// An SPN is derived only when StringHelper.JJ is false for the realm and true for the
			// SPN, and StringHelper.L does not match the server against
			// DnsSeedListResolver.SrvPrefix. In every other case KerberosSpn keeps the value read
			// above.
			bool condition = StringHelper.JJ(settings.KerberosRealm) || !StringHelper.JJ(settings.KerberosSpn) || StringHelper.L(settings.Server, DnsSeedListResolver.SrvPrefix, true);
			if (!condition) {
				ConnectionSettings target = settings;
				string spnFormat = "mongodb/{0}@{1}}";
				string[] spnArgs = new string[2];
				spnArgs[0] = settings.Server;
				spnArgs[1] = settings.KerberosRealm;
				target.KerberosSpn = StringHelper.CF(spnFormat, spnArgs);
			}

			settings.FirewallServer = source.IS("FirewallServer");
			try {
				// This is the only port parse here with -1 as its second argument. The field has
				// no initializer, so a parse that throws leaves it at 0.
				settings.FirewallPort = StringHelper.SB(source.IS("FirewallPort"), -1);
			} catch (Exception) {
			}

			settings.FirewallUser = source.IS("FirewallUser");
			settings.FirewallPassword = source.IS("FirewallPassword");
			settings.FirewallType = source.IS("FirewallType");
			settings.User = source.IS("user");
			settings.Password = source.IS("password");
			try {
				settings.PageSize = StringHelper.SB(source.IS("PageSize"), 4096);
			} catch (Exception) {
			}

			settings.Logfile = source.IS("Logfile");
			try {
				settings.Verbosity = StringHelper.SB(source.IS("Verbosity"), 0);
			} catch (Exception) {
			}

			settings.MaxLogFileSize = source.IS("maxlogfilesize");
			settings.AuthDatabase = source.IS("authdatabase");
			settings.EmptyKey = source.IS("");
			settings.Database = source.IS("database");
			try {
				settings.SlaveOk = StringHelper.SM(source.IS("slaveok"), false);
			} catch (Exception) {
			}

			try {
				settings.NoCursorTimeout = StringHelper.SM(source.IS("NoCursorTimeout"), false);
			} catch (Exception) {
			}

			settings.ReadPreference = source.IS("readpreference");
			// TagSet.Parse can return null, so ReadPreferenceTags may be null.
			// ValidateReadPreference treats null and an empty array the same way.
			settings.ReadPreferenceTags = TagSet.Parse(source.IS("readpreferencetags"));
			try {
				settings.StrictMode = StringHelper.SM(source.IS("strictmode"), true);
			} catch (Exception) {
			}

			try {
				settings.GenerateId = StringHelper.SM(source.IS("generateid"), false);
			} catch (Exception) {
			}

			try {
				settings.FlattenObjects = StringHelper.SM(source.IS("FlattenObjects"), false);
			} catch (Exception) {
			}

			settings.FlattenArrays = StringHelper.SV(source.IS("FlattenArrays"), "0");
			settings.PeriodsSeparator = StringHelper.SV(source.IS("PeriodsSeparator"), ".");
			try {
				settings.ContinueOnError = StringHelper.SM(source.IS("continueonerror"), true);
			} catch (Exception) {
			}

			try {
				settings.SingleRemove = StringHelper.SM(source.IS("singleremove"), false);
			} catch (Exception) {
			}

			try {
				settings.MultiUpdate = StringHelper.SM(source.IS("multiupdate"), true);
			} catch (Exception) {
			}

			try {
				settings.Upsert = StringHelper.SM(source.IS("upsert"), false);
			} catch (Exception) {
			}

			try {
				settings.RowScanDepth = StringHelper.SB(source.IS("RowScanDepth"), 100);
			} catch (Exception) {
			}

			try {
				// This is parsed after RowScanDepth because its fallback argument depends on it: a
				// RowScanDepth of -1 passes true, and the default of 100 passes false.
				settings.ColumnSizeDetect = StringHelper.SM(source.IS("ColumnSizeDetect"), settings.RowScanDepth == -1 ? true : false);
			} catch (Exception) {
			}

			typeDetection = source.IS("TypeDetectionScheme");
			// Uses the RowScanDepth value just parsed. Moving this line above the RowScanDepth
			// parse would pass the initializer value 100 instead.
			settings.TypeDetector = ReadConcernOptions.Create(typeDetection, settings.RowScanDepth);
			try {
				settings.UseCount = StringHelper.SM(source.IS("UseCount"), true);
			} catch (Exception) {
			}

			try {
				settings.UseFindApi = StringHelper.SM(source.IS("UseFindAPI"), true);
			} catch (Exception) {
			}

			condition = settings.UseFindApi;
			if (!condition) {
				// When UseFindApi is still false, it is turned on if StringHelper.K matches the
				// server against any of the three host strings or RegionRegistry knows the
				// endpoint. A true value is never turned off here.
				condition = !StringHelper.K(settings.Server, "mongodb.net", true) && !StringHelper.K(settings.Server, "cosmosdb.azure.com", true) && !RegionRegistry.IsKnownEndpoint(settings.Server) && !StringHelper.K(settings.Server, "mongo.cosmos.azure.com", true);
				if (!condition) {
					settings.UseFindApi = true;
				}
			}

			condition = !StringHelper.SY("EXPLICIT", source.IS("ObjectIDFormat"));
			if (!condition) {
				settings.ObjectIdFormat = JsonMode.Explicit;
			}

			// Each comparison calls source.IS again. A missing or unmatched value leaves Standard,
			// which is also the initializer, in place.
			condition = !StringHelper.SY("Standard", source.IS("LegacyGuidRepresentation"));
			if (!condition) {
				settings.LegacyGuidRepresentation = UuidRepresentation.Standard;
			} else {
				condition = !StringHelper.SY("CSharpLegacy", source.IS("LegacyGuidRepresentation"));
				if (!condition) {
					settings.LegacyGuidRepresentation = UuidRepresentation.CSharpLegacy;
				} else {
					condition = !StringHelper.SY("JavaLegacy", source.IS("LegacyGuidRepresentation"));
					if (!condition) {
						settings.LegacyGuidRepresentation = UuidRepresentation.JavaLegacy;
					} else {
						condition = !StringHelper.SY("PythonLegacy", source.IS("LegacyGuidRepresentation"));
						if (!condition) {
							settings.LegacyGuidRepresentation = UuidRepresentation.PythonLegacy;
						}
					}
				}
			}

			condition = !StringHelper.SY("SQL", source.IS("SQLEngine"));
			if (!condition) {
				settings.SqlEngine = SqlEngineKind.Sql;
			}

			try {
				settings.SerializeDateTimeAsUnixTs = StringHelper.SM(source.IS("serializedatetimeasunixts"), false);
			} catch (Exception) {
			}

			// Writes a static value shared by every ByteStreamBase user, so each FromSettings call
			// resets it for the whole process. Timeout is given in seconds, so the default 30
			// becomes 30000 milliseconds.
			ByteStreamBase.DefaultTimeoutMs = settings.Timeout * 1000;
			settings.AttrNameDelimiter = StringHelper.SV(source.IS("AttrNameDelimiter"), "_");
			try {
				settings.AllowDiskUse = StringHelper.SM(source.IS("AllowDiskUse"), false);
			} catch (Exception) {
			}

			settings.DataModel = StringHelper.SV(source.IS("DataModel"), "Document");
			settings.GenerateSchemaFiles = StringHelper.SV(source.IS("GenerateSchemaFiles"), "Never");
			try {
				// Unlike the earlier blocks, this one catches only ServerVersionException, so any
				// other exception from this parse leaves FromSettings.
				settings.ConvertDateTimeToGmt = StringHelper.SM(source.IS("convertdatetimetogmt"), false);
			} catch (ServerVersionException) {
			}

			// All SSH fields share one try block. A ServerVersionException from the UseSSH,
			// SSHPort or SSHClientCertType parse therefore leaves every later SSH field at null or
			// 0.
			try {
				settings.UseSsh = StringHelper.SM(source.IS("UseSSH"), false);
				settings.SshAuthMode = source.IS("SSHAuthMode");
				settings.SshUser = source.IS("SSHUser");
				settings.SshPassword = source.IS("SSHPassword");
				settings.SshServer = source.IS("SSHServer");
				settings.SshPort = StringHelper.SB(source.IS("SSHPort"), 22);
				settings.SshServerFingerprint = source.IS("SSHServerFingerPrint");
				settings.SshClientCert = source.IS("SSHClientCert");
				settings.SshClientCertType = StringHelper.kv(source.IS("SSHClientCertType"));
				settings.SshClientCertSubject = source.IS("SSHClientCertSubject");
				settings.SshClientCertPassword = source.IS("SSHClientCertPassword");
			} catch (ServerVersionException) {
			}

			condition = !StringHelper.SY("RawValue", source.IS("writescheme"));
			if (!condition) {
				settings.WriteScheme = WriteSchemeKind.RawValue;
			}

			condition = !StringHelper.SY("Merge", source.IS("updatescheme"));
			if (!condition) {
				settings.UpdateScheme = UpdateSchemeKind.Merge;
			}

			// Only whether a non-empty ReplicaSet value is present matters; the replica set name
			// itself is not stored.
			condition = source.IS("ReplicaSet") == null || !(source.IS("ReplicaSet").Length > 0);
			if (!condition) {
				settings.UseReplicaSet = true;
			}

			// If the WRITECONCERN parse throws ServerVersionException, the journaled and timeout
			// parses are skipped and keep their initializers, true and 0.
			try {
				settings.WriteConcern = StringHelper.SB(source.IS("WRITECONCERN"), 0);
				settings.WriteConcernJournaled = StringHelper.SM(source.IS("WriteConcernJournaled"), true);
				settings.WriteConcernTimeout = StringHelper.SB(source.IS("WriteConcernTimeout"), 0);
			} catch (ServerVersionException) {
			}

			// The mapping is split on commas into name=column pairs. For example,
			// _index=idx,P_id=pid sets BuiltInIndexColumn to idx and BuiltInParentColumn to pid.
			// An entry that does not split into exactly two parts, or that names anything else, is
			// skipped. When a name repeats, the later pair wins.
			columnMapping = source.IS("BuiltInColumnMapping");
			condition = StringHelper.JJ(columnMapping);
			if (!condition) {
				mappings = StringHelper.qa(columnMapping, true, ",");
				for (int index = 0; index < mappings.Length; index++) {
					pair = StringHelper.qa(mappings[index], true, "=");
					condition = pair.Length == 2;
					if (!condition) {
						continue;
					}

					condition = !StringHelper.SY(pair[0], "_index");
					if (!condition) {
						settings.BuiltInIndexColumn = pair[1];
					} else {
						condition = !StringHelper.SY(pair[0], "P_id");
						if (!condition) {
							settings.BuiltInParentColumn = pair[1];
						} else {
							condition = !StringHelper.SY(pair[0], "_id");
							if (!condition) {
								settings.IdColumn = pair[1];
							}
						}
					}
				}
			}

			// A DataSession supplies its own serializer options through IF. Any other source gets
			// options from SerializerOptions.W.v(), updated with DateTimeStringFormat when JJ is
			// false for it and with the convertdatetimetogmt flag.
			condition = !(source is DataSession);
			if (!condition) {
				settings.DocumentMapper = new DateFormatter(((DataSession)source).IF());
			} else {
				options = SerializerOptions.W.v();
				condition = StringHelper.JJ(source.IS("DateTimeStringFormat"));
				if (!condition) {
					options.ee(source.IS("DateTimeStringFormat"));
				}

				try {
					// convertdatetimetogmt is parsed a second time here, this time for the
					// serializer options, separately from the ConvertDateTimeToGmt field set
					// earlier.
					options.v(StringHelper.SM(source.IS("convertdatetimetogmt"), false));
				} catch (ServerVersionException) {
				}

				settings.DocumentMapper = new DateFormatter(options);
			}

			condition = !StringHelper.SY("DocumentDB", source.IS("ServiceKind"));
			if (!condition) {
				settings.ServiceKind = ServerType.DocumentDB;
			}

			settings.CmkLocation = source.IS("CMKLocation");
			// Compression stays None unless the value matches Snappy or Zlib.
			condition = !StringHelper.SY("Snappy", source.IS("Compression"));
			if (!condition) {
				settings.Compression = CompressionKind.Snappy;
			} else {
				condition = !StringHelper.SY("Zlib", source.IS("Compression"));
				if (!condition) {
					settings.Compression = CompressionKind.Zlib;
				}
			}

			result = settings;
			return result;
		}

		/// <summary>
		/// Throws only when tags are present and StringHelper.SY matches ReadPreference against
		/// primary; every other combination returns without further checks. The message text equals
		/// a key registered in ErrorMessages, so the lookup in CreateException can find it.
		/// </summary>
		public void ValidateReadPreference() {
			bool valid = this.ReadPreferenceTags == null || !(this.ReadPreferenceTags.Length > 0);
			if (!valid) {
				valid = !StringHelper.SY("primary", this.ReadPreference);
				if (!valid) {
					string code = "";
					string message = "Invalid Property Setting for {0}, {1}";
					object[] args = new object[2];
					args[0] = "ReadPreference";
					args[1] = "the 'ReadPreferenceTags' are not compatible with the 'primary' option of 'ReadPreference'";
					throw ErrorMessages.CreateException(code, message, args);
				}
			}
		}
	}

	/// <summary>
	/// Holds a three-part version number. The shared constants include Version3_0, the default for
	/// ConnectionSettings.MinServerVersion. Order versions with CompareTo, since no equality
	/// operator is defined here.
	/// </summary>
	internal sealed class ServerVersion {
		public static ServerVersion Version2_0 = new ServerVersion("2.0.0");
		public static ServerVersion Version3_0 = new ServerVersion("3.0.0");
		public static ServerVersion Version3_4 = new ServerVersion("3.4.0");
		public static ServerVersion Version3_5 = new ServerVersion("3.5.0");
		public static ServerVersion Version3_6 = new ServerVersion("3.6.0");
		public static ServerVersion Version3_3_4 = new ServerVersion("3.3.4");
		public static ServerVersion Version4_0 = new ServerVersion("4.0.0");
		public static ServerVersion Version4_4 = new ServerVersion("4.4.0");
		public static ServerVersion Version5_0 = new ServerVersion("5.0.0");
		public static ServerVersion Version5_1 = new ServerVersion("5.1.0");

		public readonly int Major;
		public readonly int Minor;
		public readonly int Patch;

		/// <summary>
		/// Starts from 3.0.0 and overwrites the parts one at a time, so a failed parse keeps the
		/// parts already read and defaults for the rest. For example, 4.2.x gives 4.2.0, and text
		/// whose first part is not a number gives 3.0.0. Parts after the third are ignored. parts
		/// is the same array as defaults, so the writes go straight into it.
		/// </summary>
		public ServerVersion(string version) {
			int[] parts;
			string[] tokens;
			int[] defaults = new int[3];
			defaults[0] = 3;
			parts = defaults;
			try {
				tokens = StringHelper.kq(version, ".");
				parts[0] = int.Parse(tokens[0]);
				parts[1] = int.Parse(tokens[1]);
				parts[2] = int.Parse(tokens[2]);
			} catch (System.Exception) {
			}

			this.Major = parts[0];
			Minor = parts[1];
			Patch = parts[2];
		}

		/// <summary>
		/// Compares major, then minor, then patch, and returns only 1, 0 or -1. For example, 5.1.0
		/// against 5.0.9 yields 1 at the minor step, and 4.4.0 against 5.0.0 falls through every
		/// step to -1. A null other throws NullReferenceException at the first field read.
		/// </summary>
		public int CompareTo(ServerVersion other) {
			int result;
			bool notGreater = this.Major <= other.Major;
			if (!notGreater) {
				result = 1;
			} else {
				notGreater = this.Major != other.Major || !(this.Minor > other.Minor);
				if (!notGreater) {
					result = 1;
				} else {
					notGreater = this.Major != other.Major || this.Minor != other.Minor || !(this.Patch > other.Patch);
					if (!notGreater) {
						result = 1;
					} else {
						notGreater = this.Major != other.Major || this.Minor != other.Minor || !(this.Patch == other.Patch);
						if (!notGreater) {
							result = 0;
						} else {
							result = -1;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Produces Major.Minor.Patch, such as 5.1.0, which is the same dotted form the constructor
		/// parses.
		/// </summary>
		public override string ToString() {
			string text;
			object[] parts = new object[5];
			parts[0] = this.Major;
			parts[1] = ".";
			parts[2] = this.Minor;
			parts[3] = ".";
			parts[4] = this.Patch;
			text = string.Concat(parts);
			return text;
		}
	}

	/// <summary>
	/// A group of name and value tags parsed from the read preference tag property. The shared
	/// NullTag marks a set that satisfies any requirement in Matches.
	/// </summary>
	internal sealed class TagSet {
		public static TagSet Empty, NullTagSet;
		public static Tag NullTag;
		public static TagSet[] AllSets;
		public readonly Tag[] tags;

		public TagSet(Tag[] tags) {
			this.tags = tags;
		}

		/// <summary>
		/// Sets are separated by ';', tags by ',' and a name from its value by ':'. For example,
		/// dc:ny,rack:1;dc:sf yields two sets, [dc=ny, rack=1] and [dc=sf]. A set text that JJ
		/// flags becomes a set holding only NullTag. A tag text without exactly two parts is
		/// dropped, and so is a set left with no tags. Null is returned when JJ flags the whole
		/// input or when no set remains.
		/// </summary>
		public static TagSet[] Parse(string value) {
			char setSeparator = ';', tagSeparator = ',', pairSeparator = ':';
			ChunkList<TagSet> sets;
			string[] setTexts;
			ChunkList<Tag> tagList;
			string[] pairTexts;
			string[] pair;
			TagSet[] result;
			bool condition = !StringHelper.JJ(value);
			if (!condition) {
				result = null;
			} else {
				sets = new ChunkList<TagSet>();
				// A value that StringHelper.Cl with a space turns into ';' is read as a single set
				// holding only NullTag.
				condition = !StringHelper.SY(StringHelper.Cl(value, " "), ";");
				if (!condition) {
					ChunkList<TagSet> target = sets;
					Tag[] single = new Tag[1];
					single[0] = NullTag;
					target.Add(new TagSet(single));
				} else {
					setTexts = StringHelper.j(value, false, setSeparator, false, true);
					condition = setTexts == null;
					if (!condition) {
						foreach (string setText in setTexts) {
							tagList = new ChunkList<Tag>();
							condition = !StringHelper.JJ(setText);
							if (!condition) {
								tagList.Add(NullTag);
							} else {
								pairTexts = StringHelper.j(setText, false, tagSeparator, false, true);
								condition = pairTexts == null;
								if (!condition) {
									foreach (string pairText in pairTexts) {
										pair = StringHelper.j(pairText, false, pairSeparator, false, true);
										condition = pair == null || !(pair.Length == 2);
										if (!condition) {
											tagList.Add(new Tag(pair[0], pair[1]));
										}
									}
								}
							}

							condition = tagList.Fx() <= 0;
							if (!condition) {
								sets.Add(new TagSet(tagList.L()));
							}
						}
					}
				}

				condition = sets.Fx() <= 0;
				if (!condition) {
					result = sets.L();
				} else {
					result = null;
				}
			}

			return result;
		}

		/// <summary>
		/// Trims '{' and '}' with CO and CI, splits on ',' and ':', and passes both parts of each
		/// pair through StringHelper.Cl with a double quote. Unlike Parse, input with no usable
		/// pair returns the shared Empty set rather than null.
		/// </summary>
		public static TagSet ParseDocument(string text) {
			char pairSeparator = ',', valueSeparator = ':';
			text = StringHelper.CO(text, '{');
			text = StringHelper.CI(text, '}');
			ChunkList<Tag> tagList;
			string[] pairTexts;
			string[] pair;
			TagSet result;
			bool condition = !StringHelper.JJ(text);
			if (!condition) {
				result = Empty;
			} else {
				tagList = new ChunkList<Tag>();
				pairTexts = StringHelper.j(text, false, pairSeparator, false, true);
				condition = pairTexts == null;
				if (!condition) {
					foreach (string pairText in pairTexts) {
						pair = StringHelper.j(pairText, false, valueSeparator, false, true);
						condition = pair == null || !(pair.Length == 2);
						if (!condition) {
							tagList.Add(new Tag(StringHelper.Cl(pair[0], "\""), StringHelper.Cl(pair[1], "\"")));
						}
					}
				}

				condition = tagList.Fx() <= 0;
				if (!condition) {
					result = new TagSet(tagList.L());
				} else {
					result = Empty;
				}
			}

			return result;
		}

		/// <summary>
		/// Every required tag must equal one of this set's tags, with StringHelper.SY matching both
		/// name and value. An empty required array returns true and null returns false. Reaching
		/// NullTag returns true at once, without checking the tags after it. NullTag is compared by
		/// reference because Tag defines no equality, so a separately built Tag with null name and
		/// value does not count.
		/// </summary>
		public bool Matches(Tag[] required) {
			bool found;
			bool result;
			bool condition = !(required == null);
			if (!condition) {
				result = false;
			} else {
				result = true;
				foreach (Tag wanted in required) {
					condition = !(wanted == NullTag);
					if (!condition) {
						result = true;
						break;
					}

					found = false;
					foreach (Tag own in this.tags) {
						condition = !StringHelper.SY(wanted.Name, own.Name) || !StringHelper.SY(wanted.Value, own.Value);
						if (!condition) {
							found = true;
							break;
						}
					}

					condition = found;
					if (!condition) {
						result = false;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// NullTag is created before NullTagSet and AllSets because both of them hold it. AllSets
		/// holds only NullTagSet.
		/// </summary>
		static TagSet() {
			Empty = new TagSet(new Tag[0]);
			NullTag = new Tag(null, null);
			Tag[] nullTags = new Tag[1];
			nullTags[0] = NullTag;
			NullTagSet = new TagSet(nullTags);
			AllSets = new TagSet[]{NullTagSet};
		}
	}

	/// <summary>
	/// An immutable name and value pair. Both parts may be null, as they are in the shared NullTag.
	/// </summary>
	internal sealed class Tag {
		public readonly string Name, Value;

		public Tag(string name, string value) {
			this.Name = name;
			this.Value = value;
		}
	}
}
