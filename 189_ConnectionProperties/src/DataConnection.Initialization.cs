/*
 * Initialization helpers for a data connection: they classify property names, pull settings from a
 * runtime file, connect records and a profile, and set up logging, certificates, permissions and
 * pluggable services. They also resolve the catalog and schema and assemble column metadata for a
 * command. Most name checks scan a key list from DriverConfig with StringUtil2.gM and stop at the
 * first match. IsHiddenProperty parses HideProperties once into cachedNames, so later edits to
 * that property are not seen by this instance. LoadDefaultCatalogAndSchema fills catalog and
 * schema only while Mx returns null for them, then stores the resolved names in dataSourceName and
 * cachedPath.
 */
using System;
using System.IO;
using System.Globalization;

namespace ConnectionProperties
{
	internal partial class DataConnection : BaseConnection, ConnectionHandle, IIndexWriter
	{
		public virtual bool IsExcludedProperty(string name)
		{
			// A name counts as excluded if it matches any secret key; failing that, it counts only
			// when ProfileSettings exists and contains it, so a null ProfileSettings yields false.
			string[] keys = DriverConfig.GetSecretKeys();
			for (int i = 0; i < keys.Length; i++)
			{
				if (StringUtil2.gM(name, keys[i]))
				{
					return true;
				}
			}
			return this.ProfileSettings != null && this.ProfileSettings.ContainsKey(name);
		}

		public virtual bool IsExternalTokenSetting(string name, string value)
		{
			return !StringUtil2.Ak(value) && ((StringUtil2.gM("OAuthSettingsLocation", name) || StringUtil2.gM("CredentialsLocation", name)) && StringUtil2.S(value, "externalToken://", true));
		}

		public virtual bool IsInternalProperty(string name)
		{
			string[] keys = DriverConfig.GetPasswordKeys();
			for (int i = 0; i < keys.Length; i++)
			{
				if (StringUtil2.gM(name, keys[i]))
				{
					return true;
				}
			}
			return false;
		}

		public virtual bool IsDefaultHiddenProperty(string name)
		{
			string[] keys = DriverConfig.GetExcludedKeys();
			for (int i = 0; i < keys.Length; i++)
			{
				if (StringUtil2.gM(name, keys[i]))
				{
					return true;
				}
			}
			return false;
		}

		public virtual bool IsHiddenProperty(string name)
		{
			// HideProperties itself is always hidden, and this check runs before the cache is
			// touched.
			if (StringUtil2.gM("HideProperties", name))
			{
				return true;
			}
			// The cache is built once per instance; an unset property stores an empty array rather
			// than null, so the lookup is not repeated on every call.
			if (this.cachedNames == null)
			{
				string hidden = this.Mx("HideProperties");
				if (!StringUtil2.Ak(hidden))
				{
					this.cachedNames = StringUtil2.oo(hidden, ",");
				}
				else
				{
					this.cachedNames = new string[0];
				}
			}
			// gx returning -1 means not found, so any index of 0 or more marks the name hidden.
			return StringUtil2.gx(this.cachedNames, name) > -1;
		}

		public virtual bool IsReservedProperty(string name)
		{
			string[] keys = DriverConfig.GetIgnoredKeys();
			for (int i = 0; i < keys.Length; i++)
			{
				if (StringUtil2.gM(name, keys[i]))
				{
					return true;
				}
			}
			return false;
		}

		public virtual bool IsLogSetting(string name)
		{
			// Seven fixed log-related names are checked first; only after that is the configured
			// LogProperties list consulted.
			if (StringUtil2.gM("Logfile", name) || StringUtil2.gM("LogPrefix", name) || StringUtil2.gM("Verbosity", name) || StringUtil2.gM("schemacacheduration", name) || StringUtil2.gM("HideProperties", name) || StringUtil2.gM("CustomizedLog", name) || StringUtil2.gM("Other", name))
			{
				return true;
			}
			string[] keys = this.GetStringArrayOption(ConfigOption.LogProperties);
			// The null test in the loop condition lets an unset LogProperties option fall through
			// to false.
			for (int i = 0; keys != null && i < keys.Length; i++)
			{
				if (StringUtil2.gM(name, keys[i]))
				{
					return true;
				}
			}
			return false;
		}

		public virtual bool IsKeyProperty(string name)
		{
			return StringUtil2.gM("rtk", name) || StringUtil2.gM("oemkey", name);
		}

		public bool IsVisibleProperty(string name)
		{
			// Only a leading underscore counts, so null and empty names give false; "_x" gives
			// true and "x" gives false.
			return name != null && name.Length >= 1 && name[0] == '_';
		}

		/// <summary>
		/// Returns 0 when the name matches a key from the dialect's fI list and 1 otherwise, so the
		/// result is a flag rather than a position.
		/// </summary>
		public int IndexOfKey(string name)
		{
			IStringArrays dialect = this.GetDialect();
			string[] keys = dialect.fI();
			for (int i = 0; i < keys.Length; i++)
			{
				if (StringUtil2.gM(keys[i], name))
				{
					return 0;
				}
			}
			return 1;
		}

		private void LogConnectionProperties()
		{
			// Nothing is logged unless both the property bag and a log writer exist; each property
			// that is not hidden is written at level 2 with its value masked.
			if (this.PropertyBag != null && this.LogWriter != null)
			{
				IBoxedSource keys = this.PropertyBag.w();
				while (keys.HasValue())
				{
					string key = (string)keys.GetBoxed();
					if (!this.IsHiddenProperty(key))
					{
						object value = this.PropertyBag.V(key);
						// A null value is logged as an empty string.
						string text = (value == null) ? "" : StringUtil2.MS(value);
						// Values under "other" and "ssoproperties" go through MaskConnectionString
						// before the general masking below.
						if (key != null && (StringSlicer.C(key, "other") || StringSlicer.C(key, "ssoproperties")))
						{
							text = this.MaskConnectionString(text);
						}
						// Called once per property, but LoadProfile does work only while
						// ProfileSettings is null, so the profile loads at most once here.
						this.LoadProfile();
						// The profilesettings value is masked by ProfileSettings.Concat with
						// "*****"; every other value goes through gt against all secret keys.
						if (StringUtil2.gM(key, "profilesettings") && this.ProfileSettings != null)
						{
							text = this.ProfileSettings.Concat(text, "*****");
						}
						else
						{
							text = StringUtil2.gt(key, text, DriverConfig.GetAllSecretKeys());
						}
						this.YM(2, LogCategory.D, "Connection Property: {0} = {1}", new object[]
						{
							key,
							text
						});
					}
				}
			}
		}

		private void LoadDefaultCatalogAndSchema()
		{
			// With no catalog set and NoDefaultCatalog not true, the first entry returned by MJ
			// becomes the catalog; an empty or null list leaves it unset.
			if (this.Mx("catalog") == null && !this.GetBoolOptionOrDefault(ConfigOption.NoDefaultCatalog, false))
			{
				CatalogInfo[] catalogs = this.MJ();
				if (catalogs != null && catalogs.Length > 0)
				{
					this.SetConnectionProperty("catalog", catalogs[0].k());
				}
			}
			if (this.Mx("schema") == null && !this.GetBoolOptionOrDefault(ConfigOption.NoDefaultSchema, false))
			{
				// Schemas are listed for the value of qZ(), and the first one is used under the
				// same rules as the catalog.
				SchemaInfo[] schemas = this.Mq(this.qZ());
				if (schemas != null && schemas.Length > 0)
				{
					this.SetConnectionProperty("schema", schemas[0].r());
				}
			}
			// Passing true skips the fallback names, so these cached values reflect only what is
			// actually set.
			this.dataSourceName = this.ResolveCatalog(true);
			this.cachedPath = this.ResolveSchema(true);
		}

		private void InitializeLogging()
		{
			// Verbosity is resolved before the try block, so a failure there is not swallowed.
			int verbosity = this.ResolveVerbosity(true);
			// Every exception in the block below is caught and ignored, so a logging setup failure
			// never stops initialization; LogWriter may be left null.
			try
			{
				// Any writer other than the one returned by tK.i() is dropped, so a fresh writer
				// is built from the current settings.
				if (this.LogWriter != tK.i())
				{
					this.LogWriter = null;
				}
				string logFile = this.GetSettingText();
				string alternate = this.GetAlternateText();
				string prefix = this.Mx("LogPrefix");
				object customLog = this.p("CustomizedLog");
				if (StringUtil2.Ak(logFile) && this.EventSink != null)
				{
					logFile = "SINKEVENT://" + this.GetOriginalName();
				}
				if (customLog != null && !(customLog is string))
				{
					logFile = "CUSTOM://";
					customLog = new tQ(customLog);
				}
				else
				{
					customLog = null;
				}
				if (!StringUtil2.Ak(logFile))
				{
					// When an EventSink exists, logfile and verbosity are written back, with
					// verbosity parsed by gK using 3 as the default.
					if (this.EventSink != null)
					{
						this.SetConnectionProperty("logfile", logFile);
						int level = StringUtil2.gK(this.Mx("Verbosity"), 3);
						this.SetConnectionProperty("verbosity", StringUtil2.MP(level));
					}
					// "NO_ID" stands in when EE() returns null.
					wH writer = new wH(tI.k(prefix, logFile, verbosity, this.GetMaxLogFileSize(), this.GetMaxLogFileCount()), (this.EE() == null) ? "NO_ID" : this.EE());
					writer.a("Teradata");
					writer.k(this.EventSink);
					writer.u((tQ)customLog);
					writer.JK(alternate);
					writer.e((!StringUtil2.Ak(prefix)) ? prefix : null);
					this.LogWriter = writer;
				}
				// The Logfile property is updated to the target actually chosen, so later reads of
				// it match the writer.
				if (logFile != null && !logFile.Equals(this.Mx("Logfile")))
				{
					this.SetConnectionProperty("Logfile", logFile);
				}
			}
			catch (Exception)
			{
			}
		}

		private void RegisterFileUtility()
		{
			// The file utility is registered under "fileutil" and built from OAuthEncryptKey and
			// EncryptTempFiles, which defaults to false.
			bool encrypt = this.JZ("EncryptTempFiles", false);
			string key = this.Mx("OAuthEncryptKey");
			this.GetPropertyManager().qA("fileutil", new cgA(key, encrypt));
		}

		private string GetLogDirectory()
		{
			string localPath = this.GetLocalPath();
			string directory;
			// Falls back to the process's current working directory when GetLocalPath gives a
			// value that fails Ak.
			if (!StringUtil2.Ak(localPath))
			{
				directory = localPath;
			}
			else
			{
				directory = Directory.GetCurrentDirectory();
			}
			return directory;
		}

		private CultureInfo GetClientCulture()
		{
			string culture = this.Mx("ClientCulture");
			// An unset ClientCulture becomes "Invariant" before QueryCommand.Wq resolves it.
			if (StringUtil2.Ak(culture))
			{
				culture = "Invariant";
			}
			return QueryCommand.Wq(culture);
		}

		private CultureInfo GetCulture()
		{
			string culture = this.Mx("culture");
			// An unset culture falls back to the DefaultCulture option, which is resolved through
			// Wa.
			if (StringUtil2.Ak(culture))
			{
				culture = this.GetStringOption(ConfigOption.DefaultCulture);
			}
			return QueryCommand.Wa(culture);
		}

		private string GetMaxLogFileSize()
		{
			string size = this.Mx("maxlogfilesize");
			return size;
		}

		private int GetMaxLogFileCount()
		{
			// -1 is returned when maxlogfilecount is not set.
			int count = this.xO("maxlogfilecount", -1);
			return count;
		}

		private void LoadRuntimeSettings()
		{
			string path = (string)this.ConnectionProperties.t("runtimesettings");
			// A null or empty runtimesettings value skips the whole load.
			if (path != null && path.Length > 0)
			{
				ConfigFile file = new ConfigFile(path);
				// A file that fails V() aborts with a ConnectionException that names the path.
				if (!file.V())
				{
					throw Resources2.X("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[]
					{
						path
					});
				}
				string content = cgy.H(ConfigReader.iL(this), path, 2);
				// The content is trimmed by hand and its line breaks become semicolons; for
				// example "  a=1\r\nb=2\n " becomes "a=1\r\nb=2", then "a=1\nb=2", then "a=1;b=2".
				int start = 0;
				while (start < content.Length && char.IsWhiteSpace(content[start]))
				{
					start++;
				}
				int end = content.Length - 1;
				while (end > start && char.IsWhiteSpace(content[end]))
				{
					end--;
				}
				content = StringSlicer.G(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
				// The semicolon-separated text is parsed by ConfigReader.t, and each resulting
				// pair is passed to SetConnectionProperty.
				ParameterSet settings = ConfigReader.t(content);
				IBoxedSource keys = settings.w();
				while (keys.HasValue())
				{
					string key = (string)keys.GetBoxed();
					this.SetConnectionProperty(key, (string)settings.V(key));
				}
			}
		}

		private void LoadInfoProperties()
		{
			// Default values from the connect records are applied only when NoConnectDefaults is
			// not true.
			if (!this.GetBoolOptionOrDefault(ConfigOption.NoConnectDefaults, false))
			{
				ElementList<IStringList> records = this.ReadConnectRecords();
				using (RowEnumerator<IStringList> enumerator = records.e())
				{
					while (enumerator.MoveNext())
					{
						IStringList record = enumerator.Current;
						string name = record.UE("info:name");
						if (name != null)
						{
							// The record name is lowercased and then passed through gp with the
							// "\s+" pattern before the lookup.
							name = StringUtil2.gp(name.ToLower(), "\\s+", "");
							// A property that already exists wins; only missing names receive the
							// record's default, and a null default is stored as "".
							if (!this.ConnectionProperties.ContainsKey(name))
							{
								string defaultValue = record.UE("info:default");
								this.ConnectionProperties.w(name, defaultValue ?? "");
							}
						}
					}
				}
				// ConnectionInfo.k() runs once all defaults have been added.
				this.ConnectionInfo.k();
			}
		}

		internal ElementList<IStringList> ReadConnectRecords()
		{
			ElementList<IStringList> records;
			try
			{
				// A ProviderException while reading sys_connect.rsd yields an empty list instead
				// of a failure; other exceptions propagate to the caller.
				records = new cFx(this, null).a("sys_connect.rsd", true);
			}
			catch (ProviderException)
			{
				records = null;
			}
			ElementList<IStringList> result = new ElementList<IStringList>();
			if (records != null)
			{
				using (RowEnumerator<IStringList> enumerator = records.e())
				{
					while (enumerator.MoveNext())
					{
						IStringList item = enumerator.Current;
						string type = item.UE("info:type");
						// Records whose info:type matches SUMMARY are dropped; the returned list
						// is never null.
						if (!StringUtil2.gM("SUMMARY", type))
						{
							result.Add(item);
						}
					}
				}
			}
			return result;
		}

		private void Connect()
		{
			long started = Clock.a();
			try
			{
				// The session is created lazily through EV and reused by later calls.
				if (this.ActiveSession == null)
				{
					this.ActiveSession = this.EV();
				}
				this.ActiveSession.ReadToken();
			}
			catch (Exception ex)
			{
				this.YM(1, LogCategory.D, "Executed connect: Error: {0}", new object[]
				{
					StringUtil2.IY(ex)
				});
				if (this.LogWriter != null) this.LogWriter.WriteException(2, LogCategory.G, ex);
				// A ProviderException is rethrown unchanged; any other exception is logged and
				// then wrapped with the original kept as the inner exception.
				if (ex is ProviderException)
				{
					throw;
				}
				throw new ProviderException("", ExceptionHelper.u(ex), ex);
			}
			long finished = Clock.a();
			// Elapsed time is logged at level 4 only when the connect succeeds.
			this.YM(4, LogCategory.D, "Success: ({0} ms)", new object[]
			{
				finished - started
			});
		}

		private void Disconnect()
		{
			long started = Clock.a();
			ITokenReader session;
			try
			{
				// Errors here are logged and swallowed, and the method returns without writing the
				// success line.
				session = this.Mq();
				session.PeekToken();
			}
			catch (Exception ex)
			{
				this.YM(1, LogCategory.D, "Executed sys_disconnect: Error: {0}", new object[]
				{
					StringUtil2.IY(ex)
				});
				if (this.LogWriter != null) this.LogWriter.WriteException(2, LogCategory.G, ex);
				return;
			}
			long finished = Clock.a();
			this.YM(4, LogCategory.D, "Executed sys_disconnect: Success: ({0} ms)", new object[]
			{
				finished - started
			});
		}

		private void ConfigureCustomFunctions()
		{
			this.customFunctionSwitch.e(this.JZ("allowcustomfunctions", false));
		}

		private void EnsureConnection()
		{
			// A creation failure is logged only at level 1, so ActiveSession can stay null after
			// this call and callers must check it.
			if (this.ActiveSession == null)
			{
				try
				{
					this.ActiveSession = this.EV();
				}
				catch (Exception ex)
				{
					this.YM(1, LogCategory.D, StringUtil2.IY(ex));
				}
			}
		}

		private void InitializeTokenStore()
		{
			// With a static tokenStoreFactory, the store is keyed by TokenStoreContext, or by C()
			// when that property is unset; without a factory, D() supplies the holder.
			if (DataConnection.tokenStoreFactory != null)
			{
				string text = this.G("TokenStoreContext");
				if (StringUtil2.Ak(text))
				{
					text = this.C();
				}
				this.resourceHolder = DataConnection.tokenStoreFactory.u(text);
			}
			else
			{
				this.resourceHolder = this.D();
			}
			// externalRefresh becomes true only when a refresherFactory is bound and
			// OAuthRefreshContext is set; each of the two mismatched cases logs a warning.
			if (DataConnection.refresherFactory != null)
			{
				string text = this.G("OAuthRefreshContext");
				if (StringUtil2.Ak(text))
				{
					this.externalRefresh = false;
					this.YM(1, LogCategory.D, "Warning: OAuthRefreshContext was not set, ignoring external refresher.");
				}
				else
				{
					this.externalRefresh = true;
				}
			}
			else
			{
				this.externalRefresh = false;
				string text = this.G("OAuthRefreshContext");
				if (!StringUtil2.Ak(text))
				{
					this.YM(1, LogCategory.D, "Warning: OAuthRefreshContext was set but no external refresher is bound. Using internal refresher.");
				}
			}
		}

		private void LoadCertificates()
		{
			string text = this.Mx("");
			if (this.GetCertificateHelper().D(text))
			{
				string certType = this.Mx("OAuthJWTCertType");
				// When the type does not map to a BLOB name, the properties are left untouched.
				string blobType = DataConnection.MapCertificateType(certType);
				if (!StringUtil2.Ak(blobType))
				{
					// Both the type and the certificate content are rewritten, the content
					// becoming StringUtil2.Ao of the bytes from the helper's G, so the two stay
					// paired.
					this.JR("OAuthJWTCertType", blobType);
					byte[] array;
					array = this.GetCertificateHelper().G(text);
					this.JR("oauthjwtcert", StringUtil2.Ao(array));
				}
			}
			string text2 = this.Mx("SSLClientCert");
			if (this.GetCertificateHelper().D(text2))
			{
				string certType = this.Mx("SSLClientCertType");
				string blobType = DataConnection.MapCertificateType(certType);
				if (!StringUtil2.Ak(blobType))
				{
					this.JR("SSLClientCertType", blobType);
					byte[] array;
					array = this.GetCertificateHelper().G(text2);
					this.JR("SSLClientCert", StringUtil2.Ao(array));
				}
			}
			string text3 = this.Mx("SSLServerCert");
			if (this.GetCertificateHelper().D(text3))
			{
				byte[] array;
				array = this.GetCertificateHelper().G(text3);
				// The server certificate skips type mapping and is encoded with IS rather than Ao.
				this.JR("SSLServerCert", StringUtil2.IS(array));
			}
		}

		private DataConnection.wP GetCertificateHelper()
		{
			// The helper is created lazily, one per connection, and reused afterwards.
			if (this.certificateHelper == null)
			{
				this.certificateHelper = new DataConnection.wP(this);
			}
			return this.certificateHelper;
		}

		private static string MapCertificateType(string type)
		{
			// FILE and BLOB spellings both map to the BLOB name, so "PFXFILE" and "PFXBLOB" both
			// return "PFXBLOB"; a value matching none of the checks returns null.
			if (StringSlicer.C(type, "PFXFILE") || StringSlicer.C(type, "PFXBLOB"))
			{
				return "PFXBLOB";
			}
			if (StringSlicer.C(type, "JKSFILE") || StringSlicer.C(type, "JKSBLOB"))
			{
				return "JKSBLOB";
			}
			if (StringSlicer.C(type, "PEMKEY_FILE") || StringSlicer.C(type, "PEMKEY_BLOB"))
			{
				return "PEMKEY_BLOB";
			}
			if (StringSlicer.C(type, "PUBLIC_KEY_FILE") || StringSlicer.C(type, "PUBLIC_KEY_BLOB"))
			{
				return "PUBLIC_KEY_BLOB";
			}
			if (StringSlicer.C(type, "SSHPUBLIC_KEY_FILE") || StringSlicer.C(type, "SSHPUBLIC_KEY_BLOB"))
			{
				return "SSHPUBLIC_KEY_BLOB";
			}
			if (StringSlicer.C(type, "P7BFILE") || StringSlicer.C(type, "P7BBLOB"))
			{
				return "P7BBLOB";
			}
			if (StringSlicer.C(type, "PPKFILE") || StringSlicer.C(type, "PPKBLOB"))
			{
				return "PPKBLOB";
			}
			if (StringSlicer.C(type, "XMLFILE") || StringSlicer.C(type, "XMLBLOB"))
			{
				return "XMLBLOB";
			}
			if (StringSlicer.C(type, "BCFKSFILE") || StringSlicer.C(type, "BCFKSBLOB"))
			{
				return "BCFKSBLOB";
			}
			return null;
		}

		private SessionHandle CreateAuthenticator()
		{
			SessionHandle handle = null;
			try
			{
				// The first choice is an instance of the type from k().X(); creation errors are
				// logged and the method moves on to the next choice.
				Type type = this.k().X();
				if (type != null)
				{
					handle = (SessionHandle)Activator.CreateInstance(type);
				}
			}
			catch (Exception ex)
			{
				this.YM(1, LogCategory.D, StringUtil2.IY(ex));
			}
			if (handle == null)
			{
				// Next comes the QueryDialect option, used directly when it is already a
				// SessionHandle or mapped from a recognized dialect string.
				object option = this.GetRawOption(ConfigOption.QueryDialect);
				if (option is SessionHandle)
				{
					handle = (SessionHandle)option;
				}
				else if (option is string && StringUtil2.gM("MySQL", (string)option))
				{
					handle = new MySqlTypeMapping();
				}
			}
			if (handle == null)
			{
				// ResultMetadata.k() is the last resort, used when both earlier steps give null.
				handle = ResultMetadata.k();
			}
			return handle;
		}

		private void CreateServices()
		{
			// Each service sits in its own try block, so one failing type is logged at level 1 and
			// leaves only its own slot unassigned; a non-Type option throws on the cast and is
			// caught the same way.
			this.ServiceRegistry = new DataConnection.ServiceContainer();
			try
			{
				Type type = (Type)this.GetRawOption(ConfigOption.HandleHolderType);
				IHandleHolder holder = (type == null) ? null : ((IHandleHolder)Activator.CreateInstance(type));
				if (holder != null)
				{
					this.BindToProvider(holder);
					// The holder is released right after binding, and it is then stored.
					holder.Release();
				}
				this.ServiceRegistry.m = holder;
			}
			catch (Exception ex)
			{
				this.YM(1, LogCategory.D, StringUtil2.IY(ex));
			}
			try
			{
				Type type = (Type)this.GetRawOption(ConfigOption.AttributeReaderType);
				IAttributeReader reader = (type == null) ? null : ((IAttributeReader)Activator.CreateInstance(type));
				if (reader != null)
				{
					this.BindToProvider(reader);
				}
				this.ServiceRegistry.D = reader;
			}
			catch (Exception ex)
			{
				this.YM(1, LogCategory.D, StringUtil2.IY(ex));
			}
			try
			{
				Type type = (Type)this.GetRawOption(ConfigOption.ExpressionFactoryType);
				IExpressionFactory factory = (type == null) ? null : ((IExpressionFactory)Activator.CreateInstance(type));
				this.BindToProvider(factory);
				this.ServiceRegistry.L = factory;
			}
			catch (Exception ex)
			{
				this.YM(1, LogCategory.D, StringUtil2.IY(ex));
			}
			try
			{
				// Array providers and row readers are created only when the option is actually a
				// Type; otherwise their slots are not touched.
				object option = this.GetRawOption(ConfigOption.ArrayProviderType);
				if (option is Type)
				{
					Type type = (Type)option;
					IArrayProvider provider = (type == null) ? null : ((IArrayProvider)Activator.CreateInstance(type));
					this.BindToProvider(provider);
					this.ServiceRegistry.bjr = provider;
				}
			}
			catch (Exception ex)
			{
				this.YM(1, LogCategory.D, StringUtil2.IY(ex));
			}
			try
			{
				object option = this.GetRawOption(ConfigOption.RowReaderType);
				if (option is Type)
				{
					Type type = (Type)option;
					IRowReader rowReader = (type == null) ? null : ((IRowReader)Activator.CreateInstance(type));
					this.BindToProvider(rowReader);
					this.ServiceRegistry.J = rowReader;
				}
			}
			catch (Exception ex)
			{
				this.YM(1, LogCategory.D, StringUtil2.IY(ex));
			}
			try
			{
				Type type = (Type)this.GetRawOption(ConfigOption.StringArraysType);
				IStringArrays arrays = (type == null) ? null : ((IStringArrays)Activator.CreateInstance(type));
				if (arrays != null)
				{
					this.BindToProvider(arrays);
				}
				this.ServiceRegistry.bjs = arrays;
			}
			catch (Exception ex)
			{
				this.YM(1, LogCategory.D, StringUtil2.IY(ex));
			}
			try
			{
				Type type = (Type)this.GetRawOption(ConfigOption.QueryFactoryType);
				// Query factories and runners fall back to cUm and cUF when no type is configured,
				// so these two slots are filled even without configuration.
				IQueryFactory queryFactory = (type == null) ? new cUm() : ((IQueryFactory)Activator.CreateInstance(type));
				if (queryFactory != null)
				{
					this.BindToProvider(queryFactory);
				}
				this.ServiceRegistry.g = queryFactory;
			}
			catch (Exception ex)
			{
				this.YM(1, LogCategory.D, StringUtil2.IY(ex));
			}
			try
			{
				Type type = (Type)this.GetRawOption(ConfigOption.QueryRunnerType);
				IQueryRunner queryRunner = (type == null) ? new cUF() : ((IQueryRunner)Activator.CreateInstance(type));
				if (queryRunner != null)
				{
					this.BindToProvider(queryRunner);
				}
				this.ServiceRegistry.h = queryRunner;
			}
			catch (Exception ex)
			{
				this.YM(1, LogCategory.D, StringUtil2.IY(ex));
			}
		}

		private void ConfigureValueModes()
		{
			// Each mode changes only when its key is present, so an absent key keeps the current
			// mode.
			if (this.ConnectionProperties.ContainsKey("emptyvaluemode"))
			{
				this.EmptyValueMode = Qw.l((string)this.ConnectionProperties.t("emptyvaluemode"));
			}
			if (this.ConnectionProperties.ContainsKey("nullvaluemode"))
			{
				this.NullValueMode = Qw.e((string)this.ConnectionProperties.t("nullvaluemode"));
			}
		}

		private void LoadProfile()
		{
			// The profile loads once; the profile property is tried first and then the local path,
			// each only if StringUtil2.Q accepts it against ".APIP".
			if (this.ProfileSettings == null)
			{
				string text = this.Mx("profile");
				if (StringUtil2.Q(text, ".APIP", true))
				{
					this.ProfileSettings = new csx(text);
				}
				else
				{
					text = this.GetLocalPath();
					if (StringUtil2.Q(text, ".APIP", true))
					{
						this.ProfileSettings = new csx(text);
					}
				}
				// When the command builder's y() is false, the last path tested is reported to the
				// cleaner as "PROFILE=" plus that path.
				if (!this.CreateCommandBuilder().y())
				{
					ResourceCleaner cleaner = DriverConfig.u();
					if (cleaner != null)
					{
						cleaner.D(2, "PROFILE=" + text);
					}
				}
			}
		}

		private void ApplyProviderPermissions()
		{
			string text = this.Mx("ProviderPermissions");
			// Permissions start from ProviderFeatures.J and are then adjusted by the
			// comma-separated list.
			uint permissions = ProviderFeatures.J;
			if (!StringUtil2.Ak(text))
			{
				ConnectionStringParser parser = new ConnectionStringParser(text);
				parser.l(',');
				parser.C(true);
				ConnectionStringPair pair;
				while ((pair = parser.N()) != null)
				{
					string name = StringUtil2.Mo(pair.Y);
					bool grant = true;
					// A leading "-" revokes a flag. For "a,-b" the bits for a are set and those
					// for b cleared; an unknown name maps to 0 and changes nothing.
					if (name.IndexOf('-') == 0)
					{
						grant = false;
						name = StringSlicer.S(name, 1);
					}
					uint flag = ConfigReader.w(name, 0u);
					if (grant)
					{
						permissions |= flag;
					}
					else
					{
						permissions &= ~flag;
					}
				}
			}
			// readonly clears the DefaultFeatures bits after the list is applied, so no list entry
			// can grant them back.
			if (this.JZ("readonly", false))
			{
				permissions &= ~DataConnection.DefaultFeatures;
			}
			this.featureFlags = permissions;
			string logFile = this.GetSettingText();
			// When the p feature bit is off, a log target for which tI.e returns kind 1 is refused
			// with an exception.
			if ((this.featureFlags & ProviderFeatures.p) == 0u && !StringUtil2.Ak(logFile))
			{
				int logKind = tI.e(logFile);
				if (logKind == 1)
				{
					throw Resources2.X("EvdeFenConnection", "The provider does not allow the \"{0}\" operation.", new object[]
					{
						"Write to logfile"
					});
				}
			}
		}

		private string ResolveCatalog(bool skipDefault)
		{
			// CatalogPropertyName, when set, names the property that holds the catalog in place of
			// "catalog".
			string property = this.GetStringOption(ConfigOption.CatalogPropertyName);
			string catalog;
			if (StringUtil2.Ak(property))
			{
				catalog = this.Mx("catalog");
			}
			else
			{
				catalog = this.Mx(property);
			}
			// Fallbacks apply only when skipDefault is false and no catalog is set: first the
			// DefaultCatalog option, then, unless NoDefaultCatalog is set,
			// CustomizedDefaultCatalogName and finally a fixed literal.
			if (!skipDefault && catalog == null)
			{
				string fallback = this.GetStringOption(ConfigOption.DefaultCatalog);
				if (!StringUtil2.Ak(fallback))
				{
					catalog = fallback;
				}
				else if (!this.GetBoolOptionOrDefault(ConfigOption.NoDefaultCatalog, false))
				{
					string customName = this.Mx("CustomizedDefaultCatalogName");
					if (!StringUtil2.Ak(customName))
					{
						catalog = customName;
					}
					else
					{
						catalog = "EvdeFen";
					}
				}
			}
			// Any result that fails Ak becomes "", so this method never returns null.
			if (StringUtil2.Ak(catalog))
			{
				catalog = "";
			}
			// With upper-case identifiers, "main" is returned as "MAIN".
			if (this.UsesUpperCaseIdentifiers() && catalog != null)
			{
				catalog = catalog.ToUpper();
			}
			return catalog;
		}

		private string ResolveSchema(bool skipDefault)
		{
			// A non-empty profile name takes precedence over any schema property.
			string schema = this.GetProfileName();
			if (schema == null || schema.Length < 1)
			{
				string property = this.GetStringOption(ConfigOption.SchemaPropertyName);
				if (StringUtil2.Ak(property))
				{
					schema = this.Mx("schema");
				}
				else
				{
					schema = this.Mx(property);
				}
			}
			// Unlike the catalog, the schema can come back null when skipDefault is true and
			// nothing is set.
			if (!skipDefault && schema == null)
			{
				string customName = this.Mx("CustomizedDefaultSchemaName");
				if (!StringUtil2.Ak(customName))
				{
					schema = customName;
				}
				else
				{
					schema = "Teradata";
				}
			}
			if (this.UsesUpperCaseIdentifiers() && schema != null)
			{
				schema = schema.ToUpper();
			}
			return schema;
		}

		private ColumnMetadataSet BuildColumns(ConnectionProperties2<string, ColumnMetadataSet> tables)
		{
			// Columns from every table are merged in key order; a column that e(l(), vM()) reports
			// as already present throws, naming the column.
			ColumnMetadataSet result = new ColumnMetadataSet();
			IBoxedSource keys = tables.k();
			while (keys.HasValue())
			{
				string key = keys.GetBoxed().ToString();
				ColumnMetadataSet tableColumns = tables.t(key);
				for (int i = 0; i < tableColumns.w(); i++)
				{
					ColumnInfo column = tableColumns.k(i);
					if (!result.e(column.l(), column.vM()))
					{
						result.t(column);
					}
					else
					{
						throw new ExceptionHelper(Resources2.i("The column name [{0}] already exists.", new object[]
						{
							column.l()
						}));
					}
				}
			}
			return result;
		}

		private ColumnMetadataSet BuildColumnMetadata(CommandContext command, ConnectionProperties2<string, ColumnMetadataSet> tables)
		{
			// Key columns replace the whole result with a table's column set, computed columns
			// copy metadata from their source column, and every other column is typed by
			// evaluating its expression.
			ColumnMetadataSet result = new ColumnMetadataSet();
			ColumnCollection<ColumnEntry> columns = command.WL();
			using (ColumnEnumerator<ColumnEntry> enumerator = columns.N())
			{
				while (enumerator.MoveNext())
				{
					ColumnEntry column = enumerator.Current;
					if (column is KeyColumnInfo)
					{
						FilterBuilder table = column.WP();
						if (table == null)
						{
							// With no table on the column, the command's WI() table is used; if
							// that is absent or unknown, all tables are merged through
							// BuildColumns.
							string key = (command.WI() == null) ? null : command.WI().t().ToLower();
							if (key == null || !tables.ContainsKey(key))
							{
								result = this.BuildColumns(tables);
							}
							else
							{
								result = tables.t(key);
							}
						}
						else if (tables.ContainsKey(table.t().ToLower()))
						{
							result = tables.t(table.t().ToLower());
						}
					}
					else if (column is ComputedColumnInfo)
					{
						FilterBuilder table = column.WP();
						ColumnInfo source = null;
						string name = column.V();
						if (table == null)
						{
							string key = (command.WI() == null) ? null : command.WI().t().ToLower();
							if (key != null && tables.ContainsKey(key))
							{
								ColumnMetadataSet tableColumns = tables.t(key);
								if (tableColumns.B(name))
								{
									source = tableColumns.j(name);
								}
							}
						}
						else
						{
							// The table reference is first passed through command.D, and the
							// source column is then looked up by the name that command.k builds.
							string key = command.D(table.t()).ToLower();
							if (tables.ContainsKey(key))
							{
								ColumnMetadataSet tableColumns = tables.t(key);
								if (tableColumns.B(command.k(table.m(), name).V()))
								{
									source = tableColumns.j(command.k(table.m(), name).V());
								}
							}
						}
						// A computed column whose source cannot be found is left out of the
						// result.
						if (source != null)
						{
							// All fields come from the source column except the fifth argument,
							// which is taken from the command column's e().
							result.t(new ColumnInfo(source.e(), source.N(), source.k(), source.m(), column.e(), source.p(), source.H(), source.t(), source.w(), source.Ue(), source.UN(), source.Uq(), source.UJ(), source.UO(), source.Uc(), source.Uv(), source.Uk(), source.Ug(), source.Um(), ResultFactory2.u(source)));
						}
					}
					else
					{
						// The column's options supply a TypeMapping, evaluated in a SessionManager
						// over the columns it references; the type, size and flags come from that
						// mapping.
						Od options = this.GetDefaultOptions().sO(column);
						ColumnMetadataSet referenced = new DataConnection.wr(tables).j(column);
						SessionManager session = new SessionManager(this, command, referenced.t());
						TypeMapping mapping = options.sq(session);
						ColumnInfo computed = new ColumnInfo(0, null, null, null, column.e(), UII.D(mapping.J), 0, mapping.G, mapping.u, mapping.y, false, false, false, false, false, false, false, null, null, null);
						result.t(computed);
					}
				}
			}
			return result;
		}
	}
}
