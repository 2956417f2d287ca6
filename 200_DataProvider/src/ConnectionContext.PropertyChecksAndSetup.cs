/*
 * Classifies connection property names and runs the setup steps of a connection. The predicate
 * methods test a name against key lists from DriverConfig, the HideProperties option or per-driver
 * settings, and LogConnectionProperties uses them to log each shown property with its value
 * masked. The setup methods read connection options and fill shared fields: identity (the log
 * writer), authProvider, auditLog, activeConnection, overrideSettings, lastSequence,
 * cachedLocation and cachedIdentity, and they also write back into connectionProperties. Order
 * matters in places: property logging needs identity from ConfigureLogWriter, and
 * ResolveDefaultNames writes catalog and schema before caching them. The last two methods turn
 * per-table column collections into the column list for a row's nodes.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;


namespace DataProvider
{
	internal partial class ConnectionContext : IDatabaseEx, IDatabase, IOptionWriter
	{
		/// <summary>
		/// Returns true as soon as StringUtil.tA matches f against one of the keys from
		/// DriverConfig.GetPasswordKeys(); an empty key list gives false.
		/// </summary>
		public virtual bool IsRequiredConnectionProperty(string f)
		{
			string[] i = DriverConfig.GetPasswordKeys();
			int w = 0;
			while(w < i.Length)
			{
				if (StringUtil.tA(f, i[w]))
				{
					return true;
				}
				w++;
			}
			return false;
		}
		/// <summary>
		/// Same linear scan as the method above, but against DriverConfig.GetHiddenKeys().
		/// </summary>
		public virtual bool IsOptionalConnectionProperty(string f)
		{
			string[] i = DriverConfig.GetHiddenKeys();
			int w = 0;
			while(w < i.Length)
			{
				if (StringUtil.tA(f, i[w]))
				{
					return true;
				}
				w++;
			}
			return false;
		}
		/// <summary>
		/// The HideProperties name itself always counts as hidden. Other names are checked against
		/// hiddenProperties, which is built once from the HideProperties option (passed to
		/// StringUtil.UX with "," as separator) and cached. A blank option caches an empty array,
		/// so the option is not read again. Because of the cache, later changes to HideProperties
		/// on this instance have no effect.
		/// </summary>
		public virtual bool IsHiddenProperty(string f)
		{
			bool ab;
			if (!(false || StringUtil.tA("HideProperties", f)))
			{
				if (this.hiddenProperties == null)
				{
					string i = this.GetConnectionOption("HideProperties");
					if (!StringUtil.vO(i))
					{
						this.hiddenProperties = StringUtil.UX(i, ",");
					}
					else
					{
						this.hiddenProperties = new string[0];
					}
				}
				// A StringUtil.tJ result above -1 counts as hidden.
				ab = StringUtil.tJ(this.hiddenProperties, f) > -1;
			}
			else
			{
				ab = true;
			}
			return ab;
		}
		/// <summary>
		/// Same linear scan as the method above, but against DriverConfig.GetReservedKeys().
		/// </summary>
		public virtual bool IsInternalProperty(string f)
		{
			string[] i = DriverConfig.GetReservedKeys();
			int w = 0;
			while(w < i.Length)
			{
				if (StringUtil.tA(f, i[w]))
				{
					return true;
				}
				w++;
			}
			return false;
		}
		public virtual bool IsReservedProperty2(string f)
		{
			bool ab;
			// These seven fixed names return true at once. Any other name is matched against
			// string-array setting 18, and a null array counts as no match.
			if (!(((false || StringUtil.tA("Logfile", f)) || StringUtil.tA("LogPrefix", f)) || StringUtil.tA("Verbosity", f) || StringUtil.tA("schemacacheduration", f) || StringUtil.tA("HideProperties", f) || StringUtil.tA("CustomizedLog", f) || StringUtil.tA("Other", f)))
			{
				string[] i = this.GetStringArraySetting((ConnectionOption)18);
				int w = 0;
				while(i != null && w < i.Length)
				{
					if (StringUtil.tA(f, i[w]))
					{
						return true;
					}
					w++;
				}
				ab = false;
			}
			else
			{
				ab = true;
			}
			return ab;
		}
		public virtual bool IsSensitiveProperty(string f)
		{
			bool i;
			// Only "rtk" and "oemkey", as judged by StringUtil.tA, count as sensitive.
			if (!(false || StringUtil.tA("rtk", f) || StringUtil.tA("oemkey", f)))
			{
				i = false;
			}
			else
			{
				i = true;
			}
			return i;
		}
		/// <summary>
		/// Returns true only for a non-null, non-empty name whose first character is '_'. Example:
		/// "_x" gives true, while "x", "" and null give false.
		/// </summary>
		public bool IsPublicProperty(string f)
		{
			bool i;
			if (!(((f == null || f.Length < 1) || f[0] != '_')))
			{
				i = true;
			}
			else
			{
				i = false;
			}
			return i;
		}
		/// <summary>
		/// The result is a flag, not a position: 0 when f matches one of the service locator's
		/// table types, otherwise 1.
		/// </summary>
		public int FindPropertyIndex(string f)
		{
			IStringSource i = this.GetServiceLocator();
			string[] w = i.GetTableTypes();
			int ab = 0;
			while(ab < w.Length)
			{
				if (StringUtil.tA(w[ab], f))
				{
					return 0;
				}
				ab++;
			}
			return 1;
		}
		/// <summary>
		/// Logs every non-hidden key of connectionParams at level 2, and does nothing unless both
		/// connectionParams and the log writer exist. Values are masked in stages before they are
		/// written.
		/// </summary>
		private void LogConnectionProperties()
		{
			if (!(this.connectionParams == null || this.identity == null))
			{
				ConnectionStringEnumerator f = this.connectionParams.W();
				while(f.ie())
				{
					string i = (string)f.ib();
					if (!this.IsHiddenProperty(i))
					{
						object w = this.connectionParams.Y(i);
						// A null value is logged as an empty string.
						string ab = w == null ? "" : StringUtil.SY(w);
						// For keys that StringSlicer.I matches against "other" or "ssoproperties",
						// the value first goes through GetMaskedConnectionStringFor.
						if (!(i == null || (!StringSlicer.I(i, "other") && !StringSlicer.I(i, "ssoproperties"))))
						{
							ab = this.GetMaskedConnectionStringFor(ab);
						}
						// Called inside the loop so that authProvider can exist before the
						// profilesettings check. It only does work while authProvider is still
						// null.
						this.InitializeProfile();
						if (StringUtil.tA(i, "profilesettings") && this.authProvider != null)
						{
							// profilesettings is masked by the profile provider with "*****".
							// Every other key goes through StringUtil.Ug with all sensitive keys
							// from DriverConfig.
							ab = this.authProvider.RG(ab, "*****");
						}
						else
						{
							ab = StringUtil.Ug(i, ab, DriverConfig.GetAllSensitiveKeys());
						}
						this.WriteLog(2, LogEntry.InfoConnectionLog, "Connection Property: {0} = {1}", new object[]
						{
							i,
							ab
						});
					}
				}
			}
		}
		/// <summary>
		/// Fills catalog and schema only when the option is absent and settings 158/159 do not
		/// block the lookup. Each takes the first entry of its lookup, and an empty or null lookup
		/// leaves the option unset.
		/// </summary>
		private void ResolveDefaultNames()
		{
			if (this.GetConnectionOption("catalog") == null)
			{
				if (!this.GetBoolSetting((ConnectionOption)158, false))
				{
					ProviderEntry[] f = this.GetColumnDescriptors();
					if (f != null && f.Length != 0)
					{
						this.SetConnectionProperty("catalog", f[0].GetName());
					}
				}
			}
			if (this.GetConnectionOption("schema") == null)
			{
				if (!this.GetBoolSetting((ConnectionOption)159, false))
				{
					FieldGroup[] i = this.GetTableColumns(this.GetServerName());
					if (i != null && i.Length != 0)
					{
						this.SetConnectionProperty("schema", i[0].GetAlias());
					}
				}
			}
			// Passing true skips the fallback defaults, so the cached catalog may be "" and the
			// cached schema may be null when nothing was set or found.
			this.cachedLocation = this.ResolveCatalogName(true);
			this.cachedIdentity = this.ResolveSchemaName(true);
		}
		private void ConfigureLogWriter()
		{
			// Verbosity is resolved before the try block, so a failure there is not swallowed.
			int f = this.ResolveVerbosity(true);
			// Any exception inside this block is caught and discarded. In that case identity may
			// remain null, because it is cleared first below.
			try
			{
				// An existing writer survives only if it is the very object returned by Wm.U();
				// any other writer is replaced.
				if ((object)this.identity != (object)Wm.U())
				{
					this.identity = null;
				}
				string text = this.GetServerName2();
				string text2 = this.GetDatabaseName2();
				string text3 = this.GetConnectionOption("LogPrefix");
				object obj = this.ResolvePropertyValue("CustomizedLog");
				if (StringUtil.vO(text) && this.credentials != null)
				{
					text = "SINKEVENT://" + this.GetInstanceId();
				}
				if (obj != null && !(obj is string))
				{
					text = "CUSTOM://";
					obj = new CustomLogSink(obj);
				}
				else
				{
					obj = null;
				}
				if (!StringUtil.vO(text))
				{
					// When a listener is present, the chosen target and a verbosity (StringUtil.tk
					// with 3 as fallback argument) are written back as properties.
					if (this.credentials != null)
					{
						this.SetConnectionProperty("logfile", text);
						int num = StringUtil.tk(this.GetConnectionOption("Verbosity"), 3);
						this.SetConnectionProperty("verbosity", StringUtil.vx(num));
					}
					// "NO_ID" stands in when no user connection id is available. The line prefix
					// is passed both to Logger2 and to the writer.
					EmbeddedScriptBase writer = new EmbeddedScriptBase(Logger2.GetOrCreate(text3, text, f, this.GetMaxLogFileSize(), this.GetMaxLogFileCount()), (this.GetUserConnectionId() != null) ? this.GetUserConnectionId() : "NO_ID");
					writer.SetSourceName("AmazonS3");
					writer.SetListener(this.credentials);
					writer.SetCustomHandler((CustomLogSink)obj);
					writer.SetFilters(text2);
					writer.SetLinePrefix(StringUtil.vO(text3) ? null : text3);
					this.identity = writer;
				}
				if (text != null && !text.Equals(this.GetConnectionOption("Logfile")))
				{
					this.SetConnectionProperty("Logfile", text);
				}
			}
			catch (System.Exception)
			{
			}
		}
		private void RegisterFileUtility()
		{
			// EncryptTempFiles defaults to false. The stored settings are registered under the
			// "fileutil" key of the row cache.
			bool f = this.GetBoolValue("EncryptTempFiles", false);
			string i = this.GetConnectionOption("OAuthEncryptKey");
			this.GetRowCache2().RN("fileutil", new FileProtectionSettings(i, f));
		}
		/// <summary>
		/// Falls back to the process's current directory when StringUtil.vO rejects the configured
		/// location.
		/// </summary>
		private string GetBaseDirectory()
		{
			string location = this.GetLocation2();
			string currentDirectory;
			if (StringUtil.vO(location))
			{
				currentDirectory = Directory.GetCurrentDirectory();
			}
			else
			{
				currentDirectory = location;
			}
			return currentDirectory;
		}
		private CultureInfo GetClientCulture()
		{
			string f = this.GetConnectionOption("ClientCulture");
			// A blank ClientCulture becomes the name "Invariant" before the lookup.
			if (StringUtil.vO(f))
			{
				f = "Invariant";
			}
			return ValueConverter3.GetCultureOrCurrent(f);
		}
		private System.Globalization.CultureInfo GetCulture()
		{
			// The culture option wins, then string setting 31. The lookup falls back to the
			// invariant culture, unlike GetClientCulture, which falls back to the current culture.
			string f = this.GetConnectionOption("culture");
			if (StringUtil.vO(f))
			{
				f = this.GetStringSetting((ConnectionOption)31);
			}
			return ValueConverter3.GetCultureOrInvariant(f);
		}
		private string GetMaxLogFileSize()
		{
			// Returned as a raw string; Logger2.GetOrCreate receives it unparsed.
			string f = this.GetConnectionOption("maxlogfilesize");
			return f;
		}
		private int GetMaxLogFileCount()
		{
			// -1 when maxlogfilecount is not set.
			int f = this.GetIntValue("maxlogfilecount", -1);
			return f;
		}
		/// <summary>
		/// Applies a settings file named by the runtimesettings property, one key=value per line. A
		/// missing file throws ConnectionException, and a blank property does nothing.
		/// </summary>
		private void LoadRuntimeSettings()
		{
			string f = (string)this.connectionProperties.j("runtimesettings");
			if (f == null || f.Length <= 0)
			{
				return;
			}
			PathSeparators file = new PathSeparators(f);
			if (!file.o())
			{
				string text = "ConnectionException";
				string text2 = "Loading runtime settings failed. The file specified does not exist. File: {0}.";
				object[] array = new object[1];
				array[0] = f;
				throw ErrorFactory5.d(text, text2, array);
			}
			string text3 = SecureFile.ReadAllTextWithSettings(ConnectionHelper.GetFileUtilityFromConnection(this), f, 2);
			// Finds the first and last non-whitespace characters, then joins the lines with ';' so
			// the file parses as one connection string. Example: "a=1\r\nb=2\n" is trimmed to
			// "a=1\r\nb=2", becomes "a=1\nb=2" and then "a=1;b=2".
			int num = 0;
			while (num < text3.Length && char.IsWhiteSpace(text3[num]))
			{
				num++;
			}
			int num2 = text3.Length - 1;
			while (num2 > num && char.IsWhiteSpace(text3[num2]))
			{
				num2--;
			}
			text3 = StringSlicer.g(text3, num, num2 + 1).Replace("\r\n", "\n").Replace("\n", ";");
			CookieJar settings = ConnectionHelper.ParseConnectionString(text3);
			ConnectionStringEnumerator enumerator = settings.W();
			while (enumerator.ie())
			{
				string text4 = (string)enumerator.ib();
				// File entries overwrite any existing properties of the same name, and a later
				// entry in the file overwrites an earlier one.
				this.SetConnectionProperty(text4, (string)settings.Y(text4));
			}
		}
		private void LoadInfoDefaults()
		{
			// Runs only when setting 64 is true. For each non-summary info record it seeds
			// connectionProperties with the record's default, but never overwrites a key that
			// already exists.
			if (!this.GetBoolSetting((ConnectionOption)64, false))
			{
				return;
			}
			RecordList2<AttributeCollection2> records = this.GetConnectInfoWithoutSummary();
			ItemEnumerator<AttributeCollection2> enumerator = records.CreateEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					AttributeCollection2 record = enumerator.Current;
					string text = record.Lf("info:name");
					if (text != null)
					{
						// The record name is lowercased and passed through StringUtil.tX with
						// pattern "\s+" and replacement "" to form the property key.
						text = StringUtil.tX(text.ToLower(), "\\s+", "");
						if (!this.connectionProperties.ContainsKey(text))
						{
							string text2 = record.Lf("info:default");
							// A missing default is stored as "", so the key still counts as
							// present on later checks.
							this.connectionProperties.I(text, (text2 == null) ? "" : text2);
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			// The schema loader is reset after the properties change.
			this.SchemaLoader.Reset();
		}
		/// <summary>
		/// Loads sys_connect.rsd and drops records whose info:type is SUMMARY. A DetailedException
		/// while loading yields an empty list, never null, but other exception types propagate.
		/// </summary>
		internal RecordList2<AttributeCollection2> GetConnectInfoWithoutSummary()
		{
			RecordList2<AttributeCollection2> records;
			try
			{
				CachedSchemaProvider provider = new CachedSchemaProvider(this, null);
				records = provider.U("sys_connect.rsd", true);
			}
			catch (DetailedException)
			{
				records = null;
			}
			RecordList2<AttributeCollection2> result = new RecordList2<AttributeCollection2>();
			if (records != null)
			{
				ItemEnumerator<AttributeCollection2> enumerator = records.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						AttributeCollection2 record = enumerator.Current;
						string a = record.Lf("info:type");
						if (!StringUtil.tA("SUMMARY", a))
						{
							result.Add(record);
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Creates the protocol only if there is none yet, but calls Initialize on every call. On
		/// failure the error is logged at level 1 and passed to the log writer. A DetailedException
		/// is rethrown as is, and any other exception is wrapped in one, so callers see a single
		/// exception type.
		/// </summary>
		private void Connect()
		{
			long ticks = Clock.r();
			try
			{
				if (this.activeConnection == null)
				{
					this.activeConnection = this.CreateProtocol();
				}
				this.activeConnection.Initialize();
			}
			catch (System.Exception ex)
			{
				this.WriteLog(1, LogEntry.InfoConnectionLog, "Executed connect: Error: {0}", new object[]
				{
					StringUtil.xB(ex)
				});
				if (this.identity != null) this.identity.bV(2, LogEntry.InfoLog, ex);
				if (ex is DetailedException)
				{
					throw;
				}
				throw new DetailedException("", ExceptionFormatter.T(ex), ex);
			}
			// The elapsed time is the difference of two Clock.r readings and is logged with a "ms"
			// label.
			long num = Clock.r();
			this.WriteLog(4, LogEntry.InfoConnectionLog, "Success: ({0} ms)", new object[]
			{
				num - ticks
			});
		}
		/// <summary>
		/// Unlike Connect, a failure to close is logged and swallowed. In that case the success
		/// timing line is not written.
		/// </summary>
		private void Disconnect()
		{
			long ticks = Clock.r();
			try
			{
				IStatementBuilder builder = this.GetHeaderInfo();
				builder.Close();
			}
			catch (System.Exception ex)
			{
				this.WriteLog(1, LogEntry.InfoConnectionLog, "Executed sys_disconnect: Error: {0}", new object[]
				{
					StringUtil.xB(ex)
				});
				if (this.identity != null) this.identity.bV(2, LogEntry.InfoLog, ex);
				return;
			}
			long num = Clock.r();
			this.WriteLog(4, LogEntry.InfoConnectionLog, "Executed sys_disconnect: Success: ({0} ms)", new object[]
			{
				num - ticks
			});
		}
		private void ApplyCustomFunctions()
		{
			// Custom functions stay off unless allowcustomfunctions is set.
			this.batchQueue.SetGlobalLookup(this.GetBoolValue("allowcustomfunctions", false));
		}
		/// <summary>
		/// Only creates the protocol when it is missing and never calls Initialize. A failure is
		/// logged instead of thrown, which leaves activeConnection null.
		/// </summary>
		private void ConnectQuietly()
		{
			if (this.activeConnection == null)
			{
				try
				{
					this.activeConnection = this.CreateProtocol();
				}
				catch (System.Exception ex)
				{
					this.WriteLog(1, LogEntry.InfoConnectionLog, StringUtil.xB(ex), new object[0]);
				}
			}
		}
		private void InitializeTokenStores()
		{
			// With a shared static sink, the audit store is chosen by TokenStoreContext, falling
			// back to ResolveCredentials(). Without the sink the store is built locally.
			if (ConnectionContext.globalLogSink != null)
			{
				string text = this.GetPropertyString("TokenStoreContext");
				if (StringUtil.vO(text))
				{
					text = this.ResolveCredentials();
				}
				this.auditLog = ConnectionContext.globalLogSink.GetStore(text);
			}
			else
			{
				this.auditLog = this.BuildCredentialSource();
			}
			// hasDefaultFactory ends up true only when the static bit is set and
			// OAuthRefreshContext is non-blank. Each mismatch between the two logs a warning.
			if (ConnectionContext.bit != null)
			{
				string text = this.GetPropertyString("OAuthRefreshContext");
				if (StringUtil.vO(text))
				{
					this.hasDefaultFactory = false;
					this.WriteLog(1, LogEntry.InfoConnectionLog, "Warning: OAuthRefreshContext was not set, ignoring external refresher.", new object[0]);
				}
				else
				{
					this.hasDefaultFactory = true;
				}
			}
			else
			{
				this.hasDefaultFactory = false;
				string text = this.GetPropertyString("OAuthRefreshContext");
				if (!StringUtil.vO(text))
				{
					this.WriteLog(1, LogEntry.InfoConnectionLog, "Warning: OAuthRefreshContext was set but no external refresher is bound. Using internal refresher.", new object[0]);
				}
			}
		}
		/// <summary>
		/// For each of three certificate options whose value IsS3Url accepts, downloads the content
		/// and stores it back as the option value.
		/// </summary>
		private void EncodeCertificates()
		{
			string text = this.GetConnectionOption("oauthjwtcert");
			if (this.GetCertificateHelper().IsS3Url(text))
			{
				string value = this.GetConnectionOption("OAuthJWTCertType");
				string text2 = ConnectionContext.GetCertificateBlobType(value);
				// An unknown certificate type leaves both the type and the value untouched. A
				// known type is switched to its BLOB form first, so the downloaded data and its
				// type agree.
				if (!StringUtil.vO(text2))
				{
					this.SetConnectionOption("OAuthJWTCertType", text2);
					byte[] data = this.GetCertificateHelper().Download(text);
					this.SetConnectionOption("oauthjwtcert", StringUtil.IB(data));
				}
			}
			string text3 = this.GetConnectionOption("SSLClientCert");
			if (this.GetCertificateHelper().IsS3Url(text3))
			{
				string value2 = this.GetConnectionOption("SSLClientCertType");
				string text4 = ConnectionContext.GetCertificateBlobType(value2);
				if (!StringUtil.vO(text4))
				{
					this.SetConnectionOption("SSLClientCertType", text4);
					byte[] data2 = this.GetCertificateHelper().Download(text3);
					this.SetConnectionOption("SSLClientCert", StringUtil.IB(data2));
				}
			}
			string text5 = this.GetConnectionOption("SSLServerCert");
			// The server certificate has no type option; its data is stored with StringUtil.xk
			// rather than StringUtil.IB.
			if (this.GetCertificateHelper().IsS3Url(text5))
			{
				byte[] data3 = this.GetCertificateHelper().Download(text5);
				this.SetConnectionOption("SSLServerCert", StringUtil.xk(data3));
			}
		}
		/// <summary>
		/// Created on first use and then reused for the life of this instance.
		/// </summary>
		private ConnectionContext.CertificateHelper GetCertificateHelper()
		{
			if (this.certificateHelper == null)
			{
				this.certificateHelper = new ConnectionContext.CertificateHelper(this);
			}
			return this.certificateHelper;
		}
		/// <summary>
		/// Maps a FILE or BLOB type name to its BLOB form, for example "PFXFILE" to "PFXBLOB". Any
		/// other value, including null, gives null.
		/// </summary>
		private static string GetCertificateBlobType(string f)
		{
			string i;
			if (StringSlicer.I(f, "PFXFILE") || StringSlicer.I(f, "PFXBLOB"))
			{
				i = "PFXBLOB";
			}
			else if (StringSlicer.I(f, "JKSFILE") || StringSlicer.I(f, "JKSBLOB"))
			{
				i = "JKSBLOB";
			}
			else if (StringSlicer.I(f, "PEMKEY_FILE") || StringSlicer.I(f, "PEMKEY_BLOB"))
			{
				i = "PEMKEY_BLOB";
			}
			else if (StringSlicer.I(f, "PUBLIC_KEY_FILE") || StringSlicer.I(f, "PUBLIC_KEY_BLOB"))
			{
				i = "PUBLIC_KEY_BLOB";
			}
			else if (StringSlicer.I(f, "SSHPUBLIC_KEY_FILE") || StringSlicer.I(f, "SSHPUBLIC_KEY_BLOB"))
			{
				i = "SSHPUBLIC_KEY_BLOB";
			}
			else if (StringSlicer.I(f, "P7BFILE") || StringSlicer.I(f, "P7BBLOB"))
			{
				i = "P7BBLOB";
			}
			else if (StringSlicer.I(f, "PPKFILE") || StringSlicer.I(f, "PPKBLOB"))
			{
				i = "PPKBLOB";
			}
			else if (StringSlicer.I(f, "XMLFILE") || StringSlicer.I(f, "XMLBLOB"))
			{
				i = "XMLBLOB";
			}
			else if (StringSlicer.I(f, "BCFKSFILE") || StringSlicer.I(f, "BCFKSBLOB"))
			{
				i = "BCFKSBLOB";
			}
			else
			{
				i = null;
			}
			return i;
		}
		/// <summary>
		/// Tries three sources in order: a type from settings, created with a parameterless
		/// constructor; raw setting 53 as either a SqlDialect instance or the string "MySQL"; and
		/// finally the default environment. A failure to create the instance is logged, and the
		/// method then falls through to the next source.
		/// </summary>
		private SqlDialect CreateAuthenticator()
		{
			SqlDialect result = null;
			try
			{
				System.Type type = this.GetSettings().d();
				if (type != null)
				{
					result = (SqlDialect)System.Activator.CreateInstance(type);
				}
			}
			catch (System.Exception ex)
			{
				this.WriteLog(1, LogEntry.InfoConnectionLog, StringUtil.xB(ex), new object[0]);
			}
			if (result == null)
			{
				object obj = this.GetRawSetting((ConnectionOption)53);
				if (obj is SqlDialect)
				{
					result = (SqlDialect)obj;
				}
				else if (obj is string && StringUtil.tA("MySQL", (string)obj))
				{
					result = new MySqlAuthenticator();
				}
			}
			if (result == null)
			{
				result = ParsedStatement.GetDefaultEnvironment();
			}
			return result;
		}
		private void InitializeServices()
		{
			// Each service comes from a Type held in a raw setting and sits in its own try block,
			// so one failing service is logged and does not stop the others. A failed slot keeps
			// whatever value the new ServiceFactories gave it.
			this.overrideSettings = new ConnectionContext.ServiceFactories();
			try
			{
				System.Type type = (System.Type)this.GetRawSetting((ConnectionOption)97);
				ISchemaLoader schemaLoader = (type == null) ? null : ((ISchemaLoader)System.Activator.CreateInstance(type));
				if (schemaLoader != null)
				{
					this.AttachReader(schemaLoader);
					// The schema loader is attached and then executed immediately, before any
					// other service is created.
					schemaLoader.Execute();
				}
				this.overrideSettings.PrimaryHandler = schemaLoader;
			}
			catch (System.Exception ex)
			{
				this.WriteLog(1, LogEntry.InfoConnectionLog, StringUtil.xB(ex), new object[0]);
			}
			try
			{
				System.Type type = (System.Type)this.GetRawSetting((ConnectionOption)50);
				IColumnMapper columnMapper = (type == null) ? null : ((IColumnMapper)System.Activator.CreateInstance(type));
				if (columnMapper != null)
				{
					this.AttachReader(columnMapper);
				}
				this.overrideSettings.SecondaryHandler = columnMapper;
			}
			catch (System.Exception ex)
			{
				this.WriteLog(1, LogEntry.InfoConnectionLog, StringUtil.xB(ex), new object[0]);
			}
			try
			{
				System.Type type = (System.Type)this.GetRawSetting((ConnectionOption)63);
				INodeFactory nodeFactory = (type == null) ? null : ((INodeFactory)System.Activator.CreateInstance(type));
				this.AttachReader(nodeFactory);
				this.overrideSettings.Resolver = nodeFactory;
			}
			catch (System.Exception ex)
			{
				this.WriteLog(1, LogEntry.InfoConnectionLog, StringUtil.xB(ex), new object[0]);
			}
			try
			{
				// Settings 59 and 42 are used only when they hold a Type; any other value leaves
				// those slots unassigned.
				object setting = this.GetRawSetting((ConnectionOption)59);
				if (setting is System.Type)
				{
					System.Type type = (System.Type)setting;
					IColumnList columnList = (type == null) ? null : ((IColumnList)System.Activator.CreateInstance(type));
					this.AttachReader(columnList);
					this.overrideSettings.Transport = columnList;
				}
			}
			catch (System.Exception ex)
			{
				this.WriteLog(1, LogEntry.InfoConnectionLog, StringUtil.xB(ex), new object[0]);
			}
			try
			{
				object setting2 = this.GetRawSetting((ConnectionOption)42);
				if (setting2 is System.Type)
				{
					System.Type type = (System.Type)setting2;
					ITextLookup textLookup = (type == null) ? null : ((ITextLookup)System.Activator.CreateInstance(type));
					this.AttachReader(textLookup);
					this.overrideSettings.Reader = textLookup;
				}
			}
			catch (System.Exception ex)
			{
				this.WriteLog(1, LogEntry.InfoConnectionLog, StringUtil.xB(ex), new object[0]);
			}
			try
			{
				System.Type type = (System.Type)this.GetRawSetting((ConnectionOption)41);
				IStringSource stringSource = (type == null) ? null : ((IStringSource)System.Activator.CreateInstance(type));
				if (stringSource != null)
				{
					this.AttachReader(stringSource);
				}
				this.overrideSettings.Writer = stringSource;
			}
			catch (System.Exception ex)
			{
				this.WriteLog(1, LogEntry.InfoConnectionLog, StringUtil.xB(ex), new object[0]);
			}
			try
			{
				System.Type type = (System.Type)this.GetRawSetting((ConnectionOption)169);
				// With no configured type, settings 169 and 170 fall back to SelectListBuilder and
				// ColumnEntryBuilder, so these two slots are filled even without configuration.
				IBlockLoader blockLoader = (type == null) ? new SelectListBuilder() : ((IBlockLoader)System.Activator.CreateInstance(type));
				if (blockLoader != null)
				{
					this.AttachReader(blockLoader);
				}
				this.overrideSettings.Logger = blockLoader;
			}
			catch (System.Exception ex)
			{
				this.WriteLog(1, LogEntry.InfoConnectionLog, StringUtil.xB(ex), new object[0]);
			}
			try
			{
				System.Type type = (System.Type)this.GetRawSetting((ConnectionOption)170);
				IBlockReader blockReader = (type == null) ? new ColumnEntryBuilder() : ((IBlockReader)System.Activator.CreateInstance(type));
				if (blockReader != null)
				{
					this.AttachReader(blockReader);
				}
				this.overrideSettings.Monitor = blockReader;
			}
			catch (System.Exception ex)
			{
				this.WriteLog(1, LogEntry.InfoConnectionLog, StringUtil.xB(ex), new object[0]);
			}
		}
		/// <summary>
		/// Each mode is parsed only when its key is present; otherwise the field keeps its current
		/// value.
		/// </summary>
		private void InitializeValueModes()
		{
			if (this.connectionProperties.ContainsKey("emptyvaluemode"))
			{
				this.emptyValueMode = ValueMode.q((string)this.connectionProperties.j("emptyvaluemode"));
			}
			if (this.connectionProperties.ContainsKey("nullvaluemode"))
			{
				this.nullValueMode = ValueMode.l((string)this.connectionProperties.j("nullvaluemode"));
			}
		}
		/// <summary>
		/// Does work only while authProvider is null. It uses the profile option when StringUtil.tr
		/// accepts it with ".APIP", and otherwise tries the location value. The reporter then
		/// receives PROFILE= followed by whichever of the two values was tried last, unless
		/// GetBatchInfo().Qy() is true.
		/// </summary>
		private void InitializeProfile()
		{
			if (this.authProvider == null)
			{
				string text = this.GetConnectionOption("profile");
				if (StringUtil.tr(text, ".APIP", true))
				{
					this.authProvider = new ProfileFileSettings(text);
				}
				else
				{
					text = this.GetLocation2();
					if (StringUtil.tr(text, ".APIP", true))
					{
						this.authProvider = new ProfileFileSettings(text);
					}
				}
				if (!this.GetBatchInfo().Qy())
				{
					VersionCheckReporter reporter = DriverConfig.GetProductInfo();
					if (reporter != null)
					{
						reporter.ApplyConfig(2, "PROFILE=" + text);
					}
				}
			}
		}
		/// <summary>
		/// Starts from all flags and reads ProviderPermissions as comma-separated names. A plain
		/// name ORs in its bits, and a name with a leading '-' clears them. Example: "-x" clears
		/// the bits that MapIsolationLevel gives for "x", and unknown names map to 0. readonly then
		/// clears DefaultFlags.
		/// </summary>
		private void ValidateProviderPermissions()
		{
			string text = this.GetConnectionOption("ProviderPermissions");
			uint num = ScriptingOptions.AllFlags;
			if (!StringUtil.vO(text))
			{
				ConnectionStringParser parser = new ConnectionStringParser(text);
				parser.SetSeparator(',');
				parser.SetAllowQuotedKeys(true);
				SettingEntry entry;
				while ((entry = parser.ReadPair()) != null)
				{
					string text2 = StringUtil.vS(entry.Name);
					bool flag = true;
					if (text2.IndexOf('-') == 0)
					{
						flag = false;
						text2 = StringSlicer.j(text2, 1);
					}
					uint permission = ConnectionHelper.MapIsolationLevel(text2, 0u);
					if (flag)
					{
						num |= permission;
					}
					else
					{
						num &= ~permission;
					}
				}
			}
			if (this.GetBoolValue("readonly", false))
			{
				num &= ~ConnectionContext.DefaultFlags;
			}
			this.lastSequence = num;
			string text3 = this.GetServerName2();
			// Throws when the logging-to-file flag ended up cleared while a non-blank log target
			// has sink type 1 according to Logger2.GetSinkType.
			if ((this.lastSequence & ScriptingOptions.LoggingToFileFlag) == 0u && !StringUtil.vO(text3) && Logger2.GetSinkType(text3) == 1)
			{
				string text4 = "EvdeFenConnection";
				string text5 = "The provider does not allow the \"{0}\" operation.";
				object[] array = new object[1];
				array[0] = "Write to logfile";
				throw ErrorFactory5.d(text4, text5, array);
			}
		}
		/// <summary>
		/// The option name comes from setting 28, or defaults to "catalog". Only when f is false
		/// and no value exists does it fall back, in order, to setting 52,
		/// CustomizedDefaultCatalogName and a fixed name; setting 158 skips the last two.
		/// </summary>
		private string ResolveCatalogName(bool f)
		{
			string text = this.GetStringSetting((ConnectionOption)28);
			string text3;
			if (StringUtil.vO(text))
			{
				text3 = this.GetConnectionOption("catalog");
			}
			else
			{
				text3 = this.GetConnectionOption(text);
			}
			if (!(f || text3 != null))
			{
				string a = this.GetStringSetting((ConnectionOption)52);
				if (!StringUtil.vO(a))
				{
					text3 = a;
				}
				else if (!this.GetBoolSetting((ConnectionOption)158, false))
				{
					string a2 = this.GetConnectionOption("CustomizedDefaultCatalogName");
					if (!StringUtil.vO(a2))
					{
						text3 = a2;
					}
					else
					{
						text3 = "EvdeFen";
					}
				}
			}
			// Blank results are normalised to "" before any upper-casing.
			if (StringUtil.vO(text3))
			{
				text3 = "";
			}
			if (this.IsUpperCaseIdentifiers() && text3 != null)
			{
				text3 = text3.ToUpper();
			}
			return text3;
		}
		/// <summary>
		/// A schema from the profile wins. Otherwise the option name comes from setting 128, or
		/// defaults to "schema". Fallbacks apply only when f is false, and unlike the catalog there
		/// is no blank-to-"" step, so null can be returned.
		/// </summary>
		private string ResolveSchemaName(bool f)
		{
			string text = this.GetSchemaFromProfile();
			if (text == null || text.Length <= 0)
			{
				string text2 = this.GetStringSetting((ConnectionOption)128);
				if (StringUtil.vO(text2))
				{
					text = this.GetConnectionOption("schema");
				}
				else
				{
					text = this.GetConnectionOption(text2);
				}
			}
			if (!(f || text != null))
			{
				string text3 = this.GetConnectionOption("CustomizedDefaultSchemaName");
				if (!StringUtil.vO(text3))
				{
					text = text3;
				}
				else
				{
					text = "AmazonS3";
				}
			}
			if (this.IsUpperCaseIdentifiers() && text != null)
			{
				text = text.ToUpper();
			}
			return text;
		}
		/// <summary>
		/// Merges every table's columns into one collection. A second column with the same
		/// GetPassword/GetUnitName pair throws "already exists", so tables sharing a column name
		/// cannot be merged.
		/// </summary>
		private ColumnInfoCollection BuildColumnMap(ConnectionProperties<string, ColumnInfoCollection> f)
		{
			ColumnInfoCollection columns = new ColumnInfoCollection();
			ConnectionStringEnumerator enumerator = f.Y();
			while (enumerator.ie())
			{
				string key = enumerator.ib().ToString();
				ColumnInfoCollection tableColumns = f.j(key);
				for (int i = 0; i < tableColumns.U(); i++)
				{
					ConnectionSettings5 column = tableColumns.GetRow(i);
					if (!columns.ContainsRow(column.GetPassword(), column.GetUnitName()))
					{
						columns.r(column);
					}
					else
					{
						throw new ExceptionFormatter(ErrorFactory5.q("The column name [{0}] already exists.", new object[]
						{
							column.GetPassword()
						}));
					}
				}
			}
			return columns;
		}
		/// <summary>
		/// Builds output columns node by node. A wildcard replaces the collection built so far
		/// rather than appending to it. A column reference is copied from its table under the
		/// node's own name, and any other node becomes a computed column.
		/// </summary>
		private ColumnInfoCollection BuildSchemaRows(ColumnSchemaRow f, ConnectionProperties<string, ColumnInfoCollection> i)
		{
			ColumnInfoCollection columns = new ColumnInfoCollection();
			ItemList2<SqlNode> nodes = f.Ga();
			ItemListEnumerator<SqlNode> enumerator = nodes.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					SqlNode node = enumerator.Current;
					if (node is WildcardSource)
					{
						QualifiedName table = node.Gk();
						if (table == null)
						{
							// A wildcard without a table uses the row's own table, or merges all
							// tables when that table is unknown, which can throw on duplicate
							// names.
							string key = (f.GX() != null) ? f.GX().GetDisplayName().ToLower() : null;
							if (key == null || !i.ContainsKey(key))
							{
								columns = this.BuildColumnMap(i);
							}
							else
							{
								columns = i.j(key);
							}
						}
						else if (i.ContainsKey(table.GetDisplayName().ToLower()))
						{
							columns = i.j(table.GetDisplayName().ToLower());
						}
					}
					else if (node is ColumnExpression)
					{
						QualifiedName table = node.Gk();
						ConnectionSettings5 column = null;
						string x = node.q();
						if (table == null)
						{
							string key2 = (f.GX() != null) ? f.GX().GetDisplayName().ToLower() : null;
							if (key2 != null && i.ContainsKey(key2))
							{
								ColumnInfoCollection tableColumns = i.j(key2);
								if (tableColumns.q(x))
								{
									column = tableColumns.GetRowByName(x);
								}
							}
						}
						else
						{
							string key3 = f.H(table.GetDisplayName()).ToLower();
							if (i.ContainsKey(key3))
							{
								ColumnInfoCollection tableColumns = i.j(key3);
								if (tableColumns.q(f.m(table.GetName(), x).q()))
								{
									column = tableColumns.GetRowByName(f.m(table.GetName(), x).q());
								}
							}
						}
						// A column reference that cannot be resolved is skipped silently instead
						// of raising an error.
						if (column != null)
						{
							columns.r(new ConnectionSettings5(column.GetId(), column.GetHost(), column.GetDatabase(), column.GetUsername(), node.l(), column.GetPort(), column.GetTimeout(), column.GetRetryCount(), column.GetRetryDelay(), column.GetPoolSize(), column.AllowNulls(), column.IsPooled(), column.UseCache(), column.TrackChanges(), column.ForceEncryption(), column.AllowBatch(), column.LogQueries(), column.GetCharset(), column.GetCollation(), OptionListHelpers.Flatten(column)));
						}
					}
					else
					{
						IResultFactory resultFactory = this.GetTypeMap().we(node);
						ColumnInfoCollection referenced = new ConnectionContext.ColumnMapper(i).Collect(node);
						DefaultEngineContext context = new DefaultEngineContext(this, f, referenced.ToArray());
						ColumnDescriptor2 descriptor = resultFactory.GetColumn(context);
						// The computed column's type comes from the descriptor through
						// TypeCodeMapper, with id 0, null names and all flags false.
						ConnectionSettings5 computed = new ConnectionSettings5(0, null, null, null, node.l(), TypeCodeMapper.MapFromStandard(descriptor.cjl), 0, descriptor.t, descriptor.U, descriptor.r, false, false, false, false, false, false, false, null, null, null);
						columns.r(computed);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return columns;
		}
	}
}
