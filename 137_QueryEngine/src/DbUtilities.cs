/*
 * Provides static helpers shared by the query engine's connection, metadata and execution code;
 * the only state is a type-name table that the static constructor fills once. Connection options
 * are copied in two directions: onto an IDocumentNode as attributes, or onto an HttpRequest. Both
 * paths parse custom headers, cookies and intconfig-prefixed keys by the same rules. Filter trees
 * are searched breadth-first for comparisons on a named column, and matching comparisons are bound
 * into column and value operands. Table metadata is fetched, checked for existence and rendered as
 * an aligned XML script, where per-attribute widths are gathered over all columns before any line
 * is written.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace QueryEngine
{

	internal partial class DbUtilities
	{
		/// <summary>
		/// Maps lower-case type names, including xs:-prefixed forms, to CLR types. Keys use the
		/// default ordinal comparer, so a lookup with different casing such as "Int" finds no
		/// entry.
		/// </summary>
		private static Dictionary<String, Type> typeNames;

		/// <summary>
		/// Dictionary.Add throws on a duplicate key. Listing a name twice would make the type
		/// initializer fail, and every later use of DbUtilities would then throw
		/// TypeInitializationException.
		/// </summary>
		static DbUtilities()
		{
			typeNames = new Dictionary<String, Type>();
			typeNames.Add("string", typeof(String));
			typeNames.Add("int", typeof(Int32));
			typeNames.Add("int16", typeof(Int32));
			typeNames.Add("xs:int", typeof(Int32));
			typeNames.Add("integer", typeof(Int32));
			typeNames.Add("xs:integer", typeof(Int32));
			typeNames.Add("int32", typeof(Int32));
			typeNames.Add("long", typeof(Int64));
			typeNames.Add("xs:long", typeof(Int64));
			typeNames.Add("int64", typeof(Int64));
			typeNames.Add("bool", typeof(Boolean));
			typeNames.Add("xs:bool", typeof(Boolean));
			typeNames.Add("boolean", typeof(Boolean));
			typeNames.Add("xs:boolean", typeof(Boolean));
			typeNames.Add("datetime", typeof(DateTime));
			typeNames.Add("xs:datetime", typeof(DateTime));
			typeNames.Add("date", typeof(DateTime));
			typeNames.Add("xs:date", typeof(DateTime));
			typeNames.Add("decimal", typeof(Decimal));
			typeNames.Add("xs:decimal", typeof(Decimal));
			typeNames.Add("numeric", typeof(Decimal));
			typeNames.Add("xs:numeric", typeof(Decimal));
			typeNames.Add("time", typeof(TimeSpan));
			typeNames.Add("xs:time", typeof(TimeSpan));
			typeNames.Add("double", typeof(Double));
			typeNames.Add("xs:double", typeof(Double));
			typeNames.Add("object", typeof(Object));
			typeNames.Add("type", typeof(Type));
		}

		public static DbType ToDbType(Type type)
		{
			DbType result;

			// TimeSpan is tested before the switch because Type.GetTypeCode reports it as Object,
			// which would otherwise map to DbType.Object.
			if (type == typeof(TimeSpan)) {
				result = System.Data.DbType.Time;
			} else {
				// Each listed primitive code maps to the DbType of the same name, and DBNull maps
				// to Object. A null type gives TypeCode.Empty, and codes without a case, such as
				// Char, land in the throwing default. So typeof(char) raises a SystemException
				// with a localized message.
				switch (Type.GetTypeCode(type)) {
					case TypeCode.SByte: {
											 result = System.Data.DbType.SByte;
											 break;
										 }
					case TypeCode.UInt16: {
											  result = System.Data.DbType.UInt16;
											  break;
										  }
					case TypeCode.UInt32: {
											  result = System.Data.DbType.UInt32;
											  break;
										  }
					case TypeCode.UInt64: {
											  result = System.Data.DbType.UInt64;
											  break;
										  }
					case TypeCode.Object: {
											  result = System.Data.DbType.Object;
											  break;
										  }
					case TypeCode.DBNull: {
											  result = System.Data.DbType.Object;
											  break;
										  }
					case TypeCode.Boolean: {
											   result = System.Data.DbType.Boolean;
											   break;
										   }
					case TypeCode.Byte: {
											result = System.Data.DbType.Byte;
											break;
										}
					case TypeCode.Int16: {
											 result = System.Data.DbType.Int16;
											 break;
										 }
					case TypeCode.Int32: {
											 result = System.Data.DbType.Int32;
											 break;
										 }
					case TypeCode.Int64: {
											 result = System.Data.DbType.Int64;
											 break;
										 }
					case TypeCode.Single: {
											  result = System.Data.DbType.Single;
											  break;
										  }
					case TypeCode.Double: {
											  result = System.Data.DbType.Double;
											  break;
										  }
					case TypeCode.Decimal: {
											   result = System.Data.DbType.Decimal;
											   break;
										   }
					case TypeCode.DateTime: {
												result = System.Data.DbType.DateTime;
												break;
											}
					case TypeCode.String: {
											  result = System.Data.DbType.String;
											  break;
										  }
					case TypeCode.Empty:
					default: {
								 throw new SystemException(ErrorFactory2.Localize("Invalid data type"));
							 }
				}
			}
			return result;
		}

		public static String ToTypeAlias(DbType dbType)
		{
			String alias;

			// Maps a DbType to a short alias, and several types share one: SByte, Int16 and Int32
			// give "int", while Byte, UInt16 and UInt32 give "uint". Any DbType without a case,
			// such as String, Guid or Date, gives "string", so the method never fails.
			switch (dbType) {
				case DbType.SByte: {
									   alias = "int";
									   break;
								   }
				case DbType.UInt16: {
										alias = "uint";
										break;
									}
				case DbType.UInt32: {
										alias = "uint";
										break;
									}
				case DbType.UInt64: {
										alias = "ulong";
										break;
									}
				case DbType.Boolean: {
										 alias = "boolean";
										 break;
									 }
				case DbType.Byte: {
									  alias = "uint";
									  break;
								  }
				case DbType.Int16: {
									   alias = "int";
									   break;
								   }
				case DbType.Int32: {
									   alias = "int";
									   break;
								   }
				case DbType.Int64: {
									   alias = "long";
									   break;
								   }
				case DbType.Single: {
										alias = "float";
										break;
									}
				case DbType.Double: {
										alias = "double";
										break;
									}
				case DbType.Decimal: {
										 alias = "decimal";
										 break;
									 }
				case DbType.DateTime: {
										  alias = "datetime";
										  break;
									  }
				case DbType.Time: {
									  alias = "time";
									  break;
								  }
				default: {
							 alias = "string";
							 break;
						 }
			}
			return alias;
		}

		/// <summary>
		/// Determines whether the specified value is true.
		/// </summary>
		/// <param name="value">The expression.</param>
		/// <returns></returns>
		public static Boolean IsTrue(String value)
		{
			Boolean result;

			// Null or empty input is false before any trimming. Otherwise the value is trimmed and
			// lower-cased, so " YES " gives true. Only 1, y, yes and true count as true; any other
			// text, such as "2" or "on", gives false, just like the explicit false words.
			if (value == null || value.Length <= 0) {
				result = false;
			} else {
				value = value.Trim().ToLower();
				if (value.Equals("1") || value.Equals("y") || value.Equals("yes") || value.Equals("true")) {
					result = true;
				} else {
					if (value.Equals("0") || value.Equals("n") || value.Equals("no") || value.Equals("false")) {
						result = false;
					} else {
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Parses a settings string into attribute/value pairs.
		/// </summary>
		/// <param name="settings">A String containing the settings.</param>
		/// <returns>Returns the attribute value pairs.</returns>
		public static ConnectionContext3 ParseSettings(String settings)
		{
			// Plain parsing: an entry keyed "other" is stored as an ordinary key and its value is
			// not parsed further.
			ConnectionContext3 result = ParseSettingsWithDefault(settings, false);
			return result;
		}

		public static ConnectionContext3 ParseSettingsWithDefault(String settings, Boolean expandOther)
		{
			// Builds a key/value context from the tokenizer's pairs, using SchemaName as the key
			// and TableName as the value. The first occurrence of a key wins, and later duplicates
			// are ignored.
			ConnectionContext3 result = new ConnectionContext3();
			SettingsTokenizer sslTokenizer = new SettingsTokenizer(settings);
			QualifiedObjectName nextToken;
			while ((nextToken = sslTokenizer.Next()) != null) {
				// With expandOther set, an "other" entry (any case) with a non-empty value is
				// parsed as a settings string of its own. Its keys are merged only where still
				// absent, so a key set before it beats the nested value, while a nested key beats
				// the same key given later. The nested parse uses ParseSettings, so an "other"
				// inside it is not expanded again.
				if (expandOther && (StringUtil.EqualsIgnoreCase("other", nextToken.SchemaName) && (!StringUtil.IsNullOrEmpty(nextToken.TableName)))) {
					ConnectionContext3 sslProperties = ParseSettings(nextToken.TableName);
					KeyEnumerator sslKeys = sslProperties.GetKeyEnumerator();
					while (sslKeys.HasMoreElements()) {
						String sslKey = (String)sslKeys.NextElement();
						if ((!result.ContainsKey(sslKey))) {
							result.Put(sslKey, sslProperties.Get(sslKey));
						}
					}
				} else {
					// Tokens with a null key are dropped. A key with no value is stored as an
					// empty string rather than null, so ContainsKey reports it as present for
					// later duplicates.
					if (((null != nextToken.SchemaName) && (!result.ContainsKey(nextToken.SchemaName)))) {
						result.Put(nextToken.SchemaName, ((nextToken.TableName == null) ? "" : nextToken.TableName));
					}
				}
			}
			return result;
		}

		public static void AddConnectionOptions(IDocumentNode node, IResultSource source)
		{
			// Copies connection options onto the node, mostly renaming option names to the node's
			// attribute names. Nearly every option is copied only when non-empty, so an unset
			// option leaves any existing attribute alone. Where two steps write the same
			// attribute, the later write wins. For example, usehttpkeepalive starts as "true" here
			// and is replaced further down only when UseHTTPKeepAlive has a value.
			node.SetAttribute("usehttpkeepalive", "true");

			// UserConnection property
			node.SetAttribute("connectionid", source.GetOptionString("_userconnection"));

			// If we are a connection pooled connection
			if (source is ISessionContext) {
				// Only session contexts get a pool key, built from the session's own connection
				// string; other sources never set connectionpoolkey.
				node.SetAttribute("connectionpoolkey", ((ISessionContext)source).GetSelf().BuildConnectionString());
			}

			if (source.GetRawSetting(ConnectionOption.HttpInBufferSize) == null) {
			} else {
				// The raw setting is unboxed with an int cast, so it must hold an Int32; a boxed
				// long or a string throws InvalidCastException here.
				node.SetAttribute("HttpInBufferSize", (((int)source.GetRawSetting(ConnectionOption.HttpInBufferSize))) + "");
			}
			// Set PageSize.
			if ((StringUtil.IsNullOrEmpty(node.GetAttribute("PageSize")) && (!StringUtil.IsNullOrEmpty(source.GetOptionString("PageSize"))))) {
				// A PageSize already on the node takes precedence; the option only fills an empty
				// slot.
				node.SetAttribute("PageSize", source.GetOptionString("PageSize"));
			}
			//SSLCert
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("SSLCert"))) {
				node.SetAttribute("SSLCert", source.GetOptionString("SSLCert"));
			}

			//SSLServerCert
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("SSLServerCert"))) {
				// SSLServerCert writes the same SSLCert attribute after the SSLCert option does,
				// so when both are set, the server certificate value is the one kept.
				node.SetAttribute("SSLCert", source.GetOptionString("SSLServerCert"));
			}


			//Logfile
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("Logfile"))) {
				node.SetAttribute("Logfile", source.GetOptionString("Logfile"));
			}

			//Verbosity
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("Verbosity"))) {
				node.SetAttribute("Verbosity", source.GetOptionString("Verbosity"));
			}

			//charset
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("charset"))) {
				node.SetAttribute("charset", source.GetOptionString("charset"));
			}

			// FirewallServer
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("FirewallServer"))) {
				// Firewall and proxy options are renamed to snake_case attributes. Of these, only
				// FirewallType, ProxyAutoDetect and ProxyAuthScheme are also upper-cased.
				node.SetAttribute("firewall_server", source.GetOptionString("FirewallServer"));
			}

			// FirewallType
			String fwType;

			fwType = source.GetOptionString("FirewallType");
			// A FirewallType of none, in any case, counts as unset, so "None" adds no attribute
			// while "socks5" is written as "SOCKS5".
			if (!StringUtil.IsNullOrEmpty(fwType) && !(fwType.ToUpper()).Equals("NONE")) {
				node.SetAttribute("firewall_type", fwType.ToUpper());
			}

			// FirewallUser
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("FirewallUser"))) {
				node.SetAttribute("firewall_user", source.GetOptionString("FirewallUser"));
			}

			// FirewallPassword
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("FirewallPassword"))) {
				node.SetAttribute("firewall_password", source.GetOptionString("FirewallPassword"));
			}

			// FirewallPort
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("FirewallPort"))) {
				node.SetAttribute("firewall_port", source.GetOptionString("FirewallPort"));
			}

			// Proxy Auto Detect
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("ProxyAutoDetect"))) {
				node.SetAttribute("proxy_auto", source.GetOptionString("ProxyAutoDetect").ToUpper());
			}

			// Proxy Auth Scheme
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("ProxyAuthScheme"))) {
				node.SetAttribute("proxy_authscheme", source.GetOptionString("ProxyAuthScheme").ToUpper());
			}

			// ProxySSLType 
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("ProxySSLType"))) {
				node.SetAttribute("proxy_ssltype", source.GetOptionString("ProxySSLType"));
			}

			// ProxyServer
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("ProxyServer"))) {
				node.SetAttribute("proxy_server", source.GetOptionString("ProxyServer"));
			}

			// ProxyUser
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("ProxyUser"))) {
				node.SetAttribute("proxy_user", source.GetOptionString("ProxyUser"));
			}

			// ProxyPassword
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("ProxyPassword"))) {
				node.SetAttribute("proxy_password", source.GetOptionString("ProxyPassword"));
			}

			// ProxyPort
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("ProxyPort"))) {
				node.SetAttribute("proxy_port", source.GetOptionString("ProxyPort"));
			}

			// ProxyExceptions
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("ProxyExceptions"))) {
				node.SetAttribute("proxy_exceptions", source.GetOptionString("ProxyExceptions"));
			}
			// Timeout 
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("Timeout"))) {
				node.SetAttribute("timeout", source.GetOptionString("Timeout"));
			}

			// HTTPTestFile
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("HTTPTestFile"))) {
				// Test-file options go to double-underscore attributes; HasHttpTestFile checks the
				// same two option names.
				node.SetAttribute("__httptestfile", source.GetOptionString("HTTPTestFile"));
			}

			// GenerateHTTPTestFile
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("GenerateHTTPTestFile"))) {
				node.SetAttribute("__genhttptestfile", source.GetOptionString("GenerateHTTPTestFile"));
			}

			// GenerateHTTPTestFileParams
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("GenerateHTTPTestFileParams"))) {
				node.SetAttribute("__genhttptestfileparams", source.GetOptionString("GenerateHTTPTestFileParams"));
			}

			// UsePlatformHTTP 
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("UseHTTPLight"))) {
				// The UseHTTPLight option is written under the UsePlatformHTTP attribute name.
				node.SetAttribute("UsePlatformHTTP", source.GetOptionString("UseHTTPLight"));
			}

			// Security API selection
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("UseManagedSecurityAPI"))) {
				node.SetAttribute("usemanagedsecurityapi", source.GetOptionString("UseManagedSecurityAPI"));
			}
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("UseInternalSecurityAPI"))) {
				node.SetAttribute("useinternalsecurityapi", source.GetOptionString("UseInternalSecurityAPI"));
			}

			// UseNTLMv1 
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("UseNTLMv1"))) {
				node.SetAttribute("usentlmv1", source.GetOptionString("UseNTLMv1"));
			}

			// UseHTTPKeepAlive
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("UseHTTPKeepAlive"))) {
				node.SetAttribute("usehttpkeepalive", source.GetOptionString("UseHTTPKeepAlive"));
			}

			// RecordToFile 
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("RecordToFile"))) {
				node.SetAttribute("recordtofile", source.GetOptionString("RecordToFile"));
			}

			// kerberosspn
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("kerberosspn"))) {
				node.SetAttribute("kerberosspn", source.GetOptionString("kerberosspn"));
			}
			// Kerberos Ticket Cache
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("KerberosTicketCache"))) {
				node.SetAttribute("KerberosTicketCache", source.GetOptionString("KerberosTicketCache"));
			} else {
				// With no explicit ticket cache, the KRB5CCNAME environment variable is used, but
				// only when it is set and names a path that exists. An unset variable gives null
				// here because the default passed is null.
				String ticketCache = GetEnvironmentOrDefault("KRB5CCNAME", null, source.GetLogger());
				if (!(StringUtil.IsNullOrEmpty(ticketCache) || (!StringUtil.PathExists(ticketCache)))) {
					node.SetAttribute("KerberosTicketCache", ticketCache);
				}
			}

			// kerberostoken
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("kerberostoken"))) {
				node.SetAttribute("kerberostoken", source.GetOptionString("kerberostoken"));
			}

			// kerberoskeytabfile
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("kerberoskeytabfile"))) {
				node.SetAttribute("kerberoskeytabfile", source.GetOptionString("kerberoskeytabfile"));
			}

			// KerberosKDC
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("KerberosKDC"))) {
				node.SetAttribute("KerberosKDC", source.GetOptionString("KerberosKDC"));
			}
			// KerberosKDCPort
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("KerberosKDCPort"))) {
				node.SetAttribute("KerberosKDCPort", source.GetOptionString("KerberosKDCPort"));
			}

			// KerberosRealm
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("KerberosRealm"))) {
				node.SetAttribute("KerberosRealm", source.GetOptionString("KerberosRealm"));
			}

			// KerberosServiceKDC
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("KerberosServiceKDC"))) {
				node.SetAttribute("KerberosServiceKDC", source.GetOptionString("KerberosServiceKDC"));
			}

			// KerberosServiceKDCPort
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("KerberosServiceKDCPort"))) {
				node.SetAttribute("KerberosServiceKDCPort", source.GetOptionString("KerberosServiceKDCPort"));
			}

			// KerberosServiceRealm
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("KerberosServiceRealm"))) {
				node.SetAttribute("KerberosServiceRealm", source.GetOptionString("KerberosServiceRealm"));
			}

			// KerberosIntermediateRealms
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("KerberosIntermediateRealms"))) {
				node.SetAttribute("KerberosIntermediateRealms", source.GetOptionString("KerberosIntermediateRealms"));
			}

			// KerberosIntermediateKDCHosts
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("KerberosIntermediateKDCHosts"))) {
				node.SetAttribute("KerberosIntermediateKDCHosts", source.GetOptionString("KerberosIntermediateKDCHosts"));
			}

			// KerberosIntermediateKDCPorts
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("KerberosIntermediateKDCPorts"))) {
				node.SetAttribute("KerberosIntermediateKDCPorts", source.GetOptionString("KerberosIntermediateKDCPorts"));
			}

			// KerberosUseTCP
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("KerberosUseTCP"))) {
				node.SetAttribute("KerberosUseTCP", source.GetOptionString("KerberosUseTCP"));
			}

			// OAuthTokenLeaseTime
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("OAuthTokenLeaseTime"))) {
				node.SetAttribute("OAuthTokenLeaseTime", source.GetOptionString("OAuthTokenLeaseTime"));
			}

			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("webservertimeout"))) {
				node.SetAttribute("webservertimeout", source.GetOptionString("webservertimeout"));
			}
			// SSLClientCertType
			if (StringUtil.IsNullOrEmpty(source.GetOptionString("SSLClientCertType"))) {
			} else {
				node.SetAttribute("SSLClientCertType", source.GetOptionString("SSLClientCertType"));
			}

			// SSLClientCert
			if (StringUtil.IsNullOrEmpty(source.GetOptionString("SSLClientCert"))) {
			} else {
				node.SetAttribute("SSLClientCert", source.GetOptionString("SSLClientCert"));
			}

			// SSLClientCertPassword
			if (StringUtil.IsNullOrEmpty(source.GetOptionString("SSLClientCertPassword"))) {
			} else {
				node.SetAttribute("SSLClientCertPassword", source.GetOptionString("SSLClientCertPassword"));
			}

			// SSLClientCertSubject
			if (StringUtil.IsNullOrEmpty(source.GetOptionString("SSLClientCertSubject"))) {
			} else {
				node.SetAttribute("SSLClientCertSubject", source.GetOptionString("SSLClientCertSubject"));
			}


			// SupportEnhancedSQL
			if (StringUtil.IsNullOrEmpty(source.GetOptionString("SupportEnhancedSQL"))) {
			} else {
				node.SetAttribute("SupportEnhancedSQL", source.GetOptionString("SupportEnhancedSQL"));
			}

			// ReturnCatalog
			if (StringUtil.IsNullOrEmpty(source.GetOptionString("ReturnCatalog"))) {
			} else {
				node.SetAttribute("ReturnCatalog", source.GetOptionString("ReturnCatalog"));
			}

			// ReturnSchema
			if (StringUtil.IsNullOrEmpty(source.GetOptionString("ReturnSchema"))) {
			} else {
				node.SetAttribute("ReturnSchema", source.GetOptionString("ReturnSchema"));
			}
			// cookies
			if (StringUtil.IsNullOrEmpty(source.GetOptionString("cookies"))) {
			} else {
				// AddCookies splits the cookie string into indexed cookiename and cookievalue
				// attribute pairs.
				AddCookies(source.GetOptionString("cookies"), node);
			}
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("oauthpasswordgrantmode"))) {
				String grantMode = source.GetOptionString("oauthpasswordgrantmode");
				// The comparison ignores case. Any non-empty grant mode other than Basic selects
				// sending credentials in post data.
				if (StringUtil.EqualsIgnoreCase(grantMode, "Basic")) {
					node.SetAttribute("other_options", "useBasicAuthToGetToken");
				} else {
					node.SetAttribute("other_options", "sendAuthViaPostData");
				}
			}
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("OEMOAuthSuccess"))) {
				node.SetAttribute("OEMOAuthSuccess", source.GetOptionString("OEMOAuthSuccess"));
			}
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("OEMOAuthFailure"))) {
				node.SetAttribute("OEMOAuthFailure", source.GetOptionString("OEMOAuthFailure"));
			}
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString("UserAgent"))) {
				node.SetAttribute("UserAgent", source.GetOptionString("UserAgent"));
			}

			// Each cached option name starting with the lower-case prefix intconfig becomes an
			// internalconfig# attribute of the form name=value. The prefix test is case-sensitive,
			// and the slice drops nine characters, the length of "IntConfig". So
			// intconfigmaxretries with value 3 yields maxretries=3. An empty remainder or value
			// throws a CdcException after earlier attributes were already set.
			using (ColumnEnumerator<String> configKeys = source.GetCachedNames().CreateEnumerator()) {
				while (configKeys.MoveNext()) {
					String nextKey = configKeys.Current;
					if (nextKey != null && nextKey.StartsWith("intconfig")) {
						String nextConfigName = LikeMatcher.Slice(nextKey, "IntConfig".Length);
						String nextConfigValue = source.GetOptionString(nextKey);
						if (!(StringUtil.IsNullOrEmpty(nextConfigName) || StringUtil.IsNullOrEmpty(nextConfigValue))) {
							node.SetAttribute("internalconfig#", nextConfigName + "=" + nextConfigValue);
						} else {
							throw new CdcException("Connection Exception", "Internal config name and value cannot be empty.");
						}
					}
				}
			}

            if (!StringUtil.IsNullOrEmpty(source.GetOptionString("RetryStatusCodes")))
            {
                node.SetAttribute("RetryStatusCodes", source.GetOptionString("RetryStatusCodes"));
            }                
            if (!StringUtil.IsNullOrEmpty(source.GetOptionString("KeyNotFoundStatusCodes")))
            {
                node.SetAttribute("KeyNotFoundStatusCodes", source.GetOptionString("KeyNotFoundStatusCodes"));
            }
            // PlatformErrors
            if (!StringUtil.IsNullOrEmpty(source.GetOptionString("PlatformErrors")))
            {
                node.SetAttribute("PlatformErrors", source.GetOptionString("PlatformErrors"));
            }

            // CustomHeaders&CustomURLParams - Custom HTTP Headers to be inserted into requests
            if (!StringUtil.IsNullOrEmpty(source.GetOptionString("customheaders")))
            {
                // The option may spell line breaks as the literal four characters backslash, r,
                // backslash, n. These become real newlines before splitting, and any carriage
                // returns left in a line are removed.
                String[] headers = StringUtil.Split(StringUtil.Replace(source.GetOptionString("customheaders"), "\\r\\n", "\n"), '\n');
                for (Int32 headerIndex = 0; headerIndex < headers.Length; headerIndex++)
                {
                    headers[headerIndex] = (headers[headerIndex].Replace("\r", ""));
                    Int32 offset = headers[headerIndex].IndexOf(':');
                    // A header needs at least one name character before the colon and at least one
                    // character after it. "X-Id: 7" gives name X-Id and value 7, while ":7" and
                    // "X-Id:" are skipped. Only one space after the colon is dropped, so "X-Id:
                    // 7" keeps the value " 7".
                    if (offset > 0 && headers[headerIndex].Length > offset + 1)
                    {
                        String name = headers[headerIndex].Substring(0, offset);
                        // Skip a single space after the delimiter.
                        if (headers[headerIndex][offset + 1] == ' ')
                        {
                            offset++;
                        }
                        String headerValue = headers[headerIndex].Substring(offset + 1);
                        // The name and value attributes are written back to back for each header,
                        // keeping each pair adjacent.
                        node.SetAttribute("header:name#", name);
                        node.SetAttribute("header:value#", headerValue);
                    }
                }
            }

            if (!StringUtil.IsNullOrEmpty(source.GetOptionString("customurlparams")))
            {
                node.SetAttribute("customurlparams", source.GetOptionString("customurlparams"));
            }

            // The list holds the secret keys followed by the password keys, comma-joined. It is
            // set even when both lists are empty.
            SqlBuilder sensitiveURLParams = new SqlBuilder();
            foreach (String str in ProviderInfo.GetSecretKeys())
            {
                if (sensitiveURLParams.GetLength() > 0)
                {
                    sensitiveURLParams.Append(",");
                }
                sensitiveURLParams.Append(str);
            }
            foreach (String str in ProviderInfo.GetPasswordKeys())
            {
                if (sensitiveURLParams.GetLength() > 0)
                {
                    sensitiveURLParams.Append(",");
                }
                sensitiveURLParams.Append(str);
            }
            node.SetAttribute("sensitiveurlparams", sensitiveURLParams.ToString());

            // EvdeFenApp - hosted application connection
            String applicationName = source.GetOptionString("EvdeFenApp");
			// Only the four listed application names, compared case-insensitively, mark the node
			// as a hosted application; the name is stored as the option gave it.
			if ((StringUtil.EqualsIgnoreCase(applicationName, "CloudHub") || StringUtil.EqualsIgnoreCase(applicationName, "DataSync") || StringUtil.EqualsIgnoreCase(applicationName, "ArcESB") || StringUtil.EqualsIgnoreCase(applicationName, "APIServer"))) {
                node.SetAttribute("IsEvdeFenApp", "true");
                node.SetAttribute("EvdeFenApp", applicationName);
            }
		}

		/// <summary>
		/// perform pre-execution options checking here
		/// </summary>
		/// <param name="connection"></param>
		/// <returns></returns>
		public static Boolean HasHttpTestFile(IResultSource connection)
		{
			// True when either replaying a test file or generating one is configured.
			return ((!StringUtil.IsNullOrEmpty(connection.GetOptionString("HTTPTestFile"))) || (!StringUtil.IsNullOrEmpty(connection.GetOptionString("GenerateHTTPTestFile"))));
		}

		/// <summary>
		/// parse cookie jar into attr:value pairs passed into native lib
		/// </summary>
		/// <param name="cookieString"></param>
		/// <param name="cmdProperties"></param>
		/// <returns></returns>
		public static void AddCookies(String cookieString, IDocumentNode cmdProperties)
		{
			// Splits on ';' and trims each piece, ignoring pieces without '='. The name is the
			// text before the first '=', and the value is the text after it, or empty when '=' is
			// last. The piece's position in the split array is the index, so skipped pieces leave
			// gaps: "x; a=1; b=" sets a=1 at index 1 and b with an empty value at index 2.
			String[] cookies = StringUtil.Split(cookieString, ';');
			for (int cookieIndex = 0; cookieIndex < cookies.Length; cookieIndex++) {
				String nextCookie = cookies[cookieIndex].Trim();
				if (nextCookie.IndexOf('=') > -1) {
					String nextCookieName = LikeMatcher.Slice(nextCookie, 0, nextCookie.IndexOf('='));
					String nextCookieValue = "";
					if (nextCookie.IndexOf('=') < (nextCookie.Length - 1)) {
						nextCookieValue = LikeMatcher.Slice(nextCookie, nextCookie.IndexOf('=') + 1);
					}
					SetCookie(cmdProperties, nextCookieName, nextCookieValue, cookieIndex);
				}
			}
		}

		/// <summary>
		/// Utility method used to handle this multiple tag business.
		/// </summary>
		/// <param name="cmdProperties"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <param name="elementIndex"></param>
		private static void SetCookie(IDocumentNode cmdProperties, String key, String value, int elementIndex)
		{
			// AddCookies always passes its non-negative loop index, so it reaches the indexed
			// branch. A negative index writes to the #-suffixed attribute names instead.
			if (elementIndex > -1) {
				cmdProperties.SetAttributeAt("cookiename", key, elementIndex);
				cmdProperties.SetAttributeAt("cookievalue", value, elementIndex);
			} else {
				cmdProperties.SetAttribute("cookiename#", key);
				cmdProperties.SetAttribute("cookievalue#", value);
			}
		}

		/// <summary>
		/// Escape characters if needed for cookie processing.
		/// </summary>
		/// <param name="attribute"></param>
		/// <returns></returns>
		public static String QuoteIfNeeded(String attribute)
		{
			// Only values containing '=' or ';' are quoted, with inner double quotes doubled:
			// a=b"c becomes "a=b""c". Null, empty and other values come back unchanged.
			if ((attribute != null) && (attribute.Length > 0) && ((attribute.IndexOf('=') > -1) || (attribute.IndexOf(';') > -1))) {
				SqlBuilder escaped = new SqlBuilder();
				escaped.Append('"');
				escaped.Append(attribute.Replace("\"", "\"\""));
				escaped.Append('"');
				return escaped.ToString();
			}
			return attribute;
		}

		internal static Expr[] FindChildrenOfType(CaptureFilter filter, String columnName)
		{
			// A null filter gives null, while a filter with no matches gives an empty array.
			if (null == filter) {
				return null;
			}


			// Walks the tree breadth-first, taking nodes from the front of the bag and appending
			// both children of each binary node. Comparison nodes are leaves in this walk: their
			// operands are not searched further.
			JsonColumnList<Expr> exprBag = new JsonColumnList<Expr>();
			exprBag.Add(filter);
			ItemList<Expr> exprBack = new ItemList<Expr>();
			while ((exprBag.GetCount() > 0)) {
				Expr expr = exprBag.TakeAt(0);
				if ((expr is ComparisonNode)) {
					ComparisonNode comp = (ComparisonNode)expr;
					// A comparison matches when its left side is a column whose Expression.Equals
					// accepts columnName. The right side is collected for any operator, so both x
					// = 1 and x > 5 contribute.
					if (((comp.GetLeft() is ColumnExpression) && ((Expression)comp.GetLeft()).Equals(columnName))) {
						if ((comp.GetOperator() == CompareOp.In)) {
							// For IN, each list item is collected on its own; the right side is
							// cast to ExprList, so a different node there throws
							// InvalidCastException.
							Expr[] listItems = ((ExprList)comp.GetRight()).GetItems();
							for (int itemIndex = 0; (itemIndex < listItems.Length); itemIndex++) {
								exprBack.Add(listItems[itemIndex]);
							}
						} else {
							exprBack.Add(comp.GetRight());
						}
					}
				} else {
					if ((expr is BinaryNode)) {
						BinaryNode opExpr = (BinaryNode)expr;
						exprBag.Add(opExpr.GetLeft());
						exprBag.Add(opExpr.GetRight());
					}
				}
			}
			return exprBack.ToArray();
		}

		public static Expr FindFirstMatch(CaptureFilter filter, String columnName, Boolean likeOnly)
		{
			// Uses the same breadth-first walk as FindChildrenOfType but returns the right side of
			// the first match. With likeOnly set, only LIKE comparisons count; without it, any
			// operator does. A match nearer the root wins over a deeper one, and null means no
			// filter or no match.
			if (null == filter) {
				return null;
			}
			JsonColumnList<Expr> exprBag = new JsonColumnList<Expr>();
			exprBag.Add(filter);
			while ((exprBag.GetCount() > 0)) {
				Expr expr = exprBag.TakeAt(0);
				if ((expr is ComparisonNode)) {
					ComparisonNode comp = (ComparisonNode)expr;
					if (((comp.GetLeft() is ColumnExpression) && (((Expression)comp.GetLeft()).Equals(columnName) && ((likeOnly && (comp.GetOperator() == CompareOp.Like)) || (!likeOnly))))) {
						return comp.GetRight();
					}
				} else {
					if ((expr is BinaryNode)) {
						BinaryNode opExpr = (BinaryNode)expr;
						exprBag.Add(opExpr.GetLeft());
						exprBag.Add(opExpr.GetRight());
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the parameter whose name matches the given value, ignoring a leading '@'.
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static IParameterItem FindMatchingParameter(ExecutionContext parameters, BoolConstant value)
		{
			// Returns the first parameter whose name equals the value's name. One leading '@' is
			// skipped on the searched name only, and only when more characters follow, so a bare
			// "@" is compared whole. The stored name is compared from offset 0, so "@id" finds a
			// parameter stored as "id".
			Int32 tabelCount = parameters.GetCount();
			for (Int32 paramIndex = 0; (paramIndex < tabelCount); paramIndex++) {
				IParameterItem tableItem = parameters.GetAt(paramIndex);
				String testName = value.GetName();
				if (((testName.Length > 1) && ('@' == testName[0]))) {
					if (StringUtil.NameEquals(testName, 1, tableItem.GetName(), 0)) {
						return tableItem;
					}
				} else {
					if (StringUtil.NameEquals(testName, 0, tableItem.GetName(), 0)) {
						return tableItem;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Given a list of actual parameters, bind the statement's parameters to these.
		/// </summary>
		/// <param name="statement"></param>
		/// <param name="parameters"></param>
		/// <param name="alias"></param>
		public static void BindStatementParameters(CommandParameter statement, ExecutionContext parameters, Alias alias)
		{
			// A null statement, body or parameter list means there is nothing to bind, so the
			// method returns without changes.
			if (null == statement) {
				return;
			}
			if (statement.GetBody() == null) {
				return;
			}


			NodeList<BoolConstant> options = statement.GetBody().GetParameters();
			if (options == null) {
				return;
			}
			using (IExpressionEnumerator<BoolConstant> optionEnumerator = options.GetEnumerator()) {
				while (optionEnumerator.MoveNext()) {
					BoolConstant option = optionEnumerator.Current;

					// Only entries flagged as parameters are bound; other entries keep their
					// current values.
					if (!option.IsParameter()) {
						continue;
					}
					// The lookup ignores a leading '@' on both names. An unmatched parameter
					// aborts binding with a localized error, and parameters bound before it stay
					// set.
					IParameterItem actualColumn = FindParameterByName(parameters, option.GetName());
					if (null == actualColumn) {
						throw new CdcException("EvdeFenStatement", ErrorFactory2.Localize("Unable to bind the parameter: {0}.", option.GetName()));
					}
					// The new value carries the actual parameter's value and data type, together
					// with the caller's alias.
					option.SetValue(new MarkerStyle(actualColumn.GetValue(), actualColumn.GetDataType(), alias));
				}
			}
		}

		public static void LogPageResult(DataConnection connection, String nextPageToken, Int64 resultCount, Int64 startTime)
		{
			SqlBuilder pmsg = new SqlBuilder();
			// Elapsed time is ByteCopy.CurrentMillis() minus startTime, so startTime must come
			// from the same clock: a start of 1000 and a current value of 1250 logs 250 ms.
			pmsg.Append(MessageFormatter.Format("Page successful: {0} results ({1} ms)", (resultCount), (ByteCopy.CurrentMillis() - startTime)));

			// Indicate that we have the NextPageToken
			if (null != nextPageToken) {
				// The page token is shortened with Abbreviate before logging; a null token adds
				// nothing.
				pmsg.Append(" ").Append(MessageFormatter.Format("NextPage: [{0}]", StringUtil.Abbreviate(nextPageToken)));
			}

			// Log to SysLogger.
			connection.WriteLog(pmsg.ToString(), (2), "EXEC", "Page  ");
		}

		public static void LogQueryParsed(ISessionContext session, String query, Int32 behavior)
		{
			// Nothing is built or written when the session has no logger. The session is cast to
			// IResultSource to reach the logger, so the object must implement both interfaces.
			if (null != ((IResultSource)session).GetLogger()) {
				SqlBuilder pmsg = new SqlBuilder();
				pmsg.Append(MessageFormatter.Format("Executing query: [{0}]", query));
				// Append on the Mode
				if (PageOps.IsSchemaOnly(behavior)) {
					pmsg.Append(" ").Append(MessageFormatter.Format("Mode: [Schema Only]"));
				} else {
					if (PageOps.IsKeyInfo(behavior)) {
						pmsg.Append(" ").Append(MessageFormatter.Format("Mode: [Key Info]"));
					} else {
						if (PageOps.IsSingleRow(behavior)) {
							pmsg.Append(" ").Append(MessageFormatter.Format("Mode: [Single Row]"));
						}
					}
				}

				// Log to SysLogger.
				session.WriteLog(pmsg.ToString(), (2), "EXEC", "Parsed");
			}
		}

		/// <summary>
		/// Log after successfully excuting query.
		/// </summary>
		/// <param name="session">connection to send log message to</param>
		/// <param name="statement"></param>
		/// <param name="behavior"></param>
		/// <param name="recordsAffected"></param>
		/// <param name="startTime"></param>
		public static void LogQueryExecuted(ISessionContext session, CommandParameter statement, Int32 behavior, Int64 recordsAffected, Int64 startTime)
		{
			// Returns early without a logger. The statement must not be null, because it is both
			// described and inspected below.
			if (null == ((IResultSource)session).GetLogger()) {
				return;
			}
			SqlBuilder pmsg = new SqlBuilder();
			pmsg.Append(MessageFormatter.Format("Executed query: [{0}]", DescribeStatement(statement)));
			// Append on the Mode
			if (PageOps.IsSchemaOnly(behavior)) {
				pmsg.Append(" ").Append(MessageFormatter.Format("Mode: [Schema Only]"));
			} else {
				if (PageOps.IsKeyInfo(behavior)) {
					pmsg.Append(" ").Append(MessageFormatter.Format("Mode: [Key Info]"));
				} else {
					if (PageOps.IsSingleRow(behavior)) {
						pmsg.Append(" ").Append(MessageFormatter.Format("Mode: [Single Row]"));
					}
				}
			}
			// With a known result count report it; otherwise only the timing.
			if (null != statement.GetSelect() && recordsAffected >= 0) {
				pmsg.Append(" ").Append(MessageFormatter.Format("Success: {0} results ({1} ms)", recordsAffected, (ByteCopy.CurrentMillis() - startTime)));
			} else {
				pmsg.Append(" ").Append(MessageFormatter.Format("Success: ({0} ms)", (ByteCopy.CurrentMillis() - startTime)));
			}

			// Log to SysLogger.
			session.WriteLog(pmsg.ToString(), (1), "EXEC", "Messag");
		}

		/// <summary>
		/// Returns the text of the statement for display.
		/// </summary>
		/// <param name="statement"></param>
		/// <returns></returns>
		public static String DescribeStatement(CommandParameter statement)
		{
			// The original text is preferred. When it is null or empty and a body exists, the
			// body's string form is used; otherwise the empty or null text is returned as is.
			String showMe = statement.GetText();
			if ((StringUtil.IsNullOrEmpty(showMe) && (statement.GetBody() != null))) {
				showMe = statement.GetBody().ToString();
			}
			return showMe;
		}

		public static IParameterItem FindParameterByName(ExecutionContext parameters, String name)
		{
			// Find the correct column.
			for (Int32 paramIndex = 0; (paramIndex < parameters.GetCount()); paramIndex++) {
				IParameterItem actualColumn = parameters.GetAt(paramIndex);
				if (actualColumn == null || actualColumn.GetName() == null) {
					continue;
				}
				// One leading '@' is stripped from both names before comparing, so "@id", "id" and
				// a stored "@id" all match each other. Entries that are null or have no name are
				// skipped. The searched name must not be null, because StartsWith is called on it
				// for each named entry.
				Int32 testNameOffset = name.StartsWith("@") ? 1 : 0;
				String realName = actualColumn.GetName();
				Int32 realOffset = realName.StartsWith("@") ? 1 : 0;
				if (StringUtil.NameEquals(name, testNameOffset, realName, realOffset)) {
					return actualColumn;
				}
			}
			return null;
		}

		public static String ComputeCharSum(String value)
		{
			// Sums the UTF-16 code unit values and returns the total as decimal text: "AB" gives
			// 65 + 66 = "131". A long total cannot overflow for any string length .NET allows. A
			// null value throws.
			long sum = 0;
			for (int charIndex = 0; (charIndex < value.Length); charIndex++) {
				char chr = value[charIndex];
				sum += chr;
			}
			return sum + "";
		}

		public static String BuildExpressionKey(AggregateTerm term)
		{
			// Builds the key from the function name and argument parts, joined by underscores. A
			// key of up to 15 characters is used as is, so "COUNT" stays "COUNT". A longer key is
			// replaced by rsbexpr plus the character sum of its full text, which keeps the result
			// short however deep the nesting.
			SqlBuilder buff = new SqlBuilder();
			AppendExpressionKey(term, buff);
			String hashThis = buff.ToString();
			if ((hashThis.Length > 15)) {
				hashThis = "rsbexpr" + ComputeCharSum(hashThis);
			}
			return hashThis;
		}

		private static void AppendExpressionKey(AggregateTerm data, SqlBuilder buffer)
		{
			// The underscore is added only when the buffer already has content, so the outermost
			// name starts the key without a leading separator.
			if (buffer.GetLength() > 0) {
				buffer.Append("_");
			}
			buffer.Append(data.GetName());
			// Parameters are skipped so that parameterized queries
			// produce a consistent key.
			foreach (Expr moveMe in data.GetArguments()) {
				// Nested aggregates recurse into the same buffer, flattening the tree in argument
				// order: SUM over ABS of a column starts SUM_ABS before the column's part.
				if ((moveMe is AggregateTerm)) {
					AppendExpressionKey((AggregateTerm)moveMe, buffer);
				} else {
					Boolean isParam = (moveMe is ProjectionClause);
					if (!isParam) {
						String argumentName = "";
						// Column-like arguments contribute their name, and other arguments their
						// value as a string. A failing conversion leaves an empty part, which is
						// still preceded by an underscore.
						if ((moveMe is Expression)) {
							argumentName = ((Expression)moveMe).GetName();
						} else {
							try {
								argumentName = moveMe.GetValue().GetString("");
							} catch (Exception) {
							}
						}
						buffer.Append("_" + EscapeKeyPart(argumentName));
					}
				}
			}
		}

		private static String EscapeKeyPart(String value)
		{
			// Only argument parts pass through StringUtil.Escape; function names are appended
			// unescaped.
			String escaped = StringUtil.Escape(value);
			return escaped;
		}

		public static Boolean IsNumeric(Object value)
		{
			// True only for boxed built-in integer and floating types and Decimal. Null, Char,
			// Boolean and numeric strings such as "5" give false.
			if ((value is SByte) || (value is Byte) || (value is Int16) || (value is UInt16) || (value is Int32) || (value is UInt32) || (value is Int64) || (value is UInt64) || (value is Single) || (value is Double) || (value is Decimal)) {
				return true;
			}
			return false;
		}
		public static int ParseInteger(String value)
		{
			// Int32.Parse uses the current culture. Every failure is rethrown as a CdcException
			// with the original as inner exception: null, text such as "12a", and overflow such as
			// "2147483648".
			try {
				return Int32.Parse(value);
			} catch (Exception ex) {
				throw new CdcException("rsb:parseint", ErrorFactory2.Localize("The value {0} is not a valid integer.", (value)), ex);
			}
		}

		public static DataKind ToFieldKind(Int32 typeCode)
		{
			// Groups type codes into broad value kinds. Codes 1, 13 and 16 are listed but map to
			// String just as every unlisted code does, so no code fails.
			switch (typeCode) {
				case 3: return DataKind.Boolean;

				case 2: case 7: case 8: case 10: case 11: case 12: case 15:
					return DataKind.Number;

				case 5: case 6: case 17: return DataKind.DateTime;

				case 1: case 13: case 16: return DataKind.String;

				default: return DataKind.String;
			}
		}

		/// <summary>
		/// Removes projected columns that match the given columns. When any
		/// are removed a copy of the request is returned.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="columns"></param>
		/// <returns></returns>
		public static DbRequest FilterColumnsByUsage(DbRequest request, ColumnMetadataCollection columns)
		{
			// Drops every projected column whose name matches, ignoring case, a column in the
			// collection: projections A, B, C against columns {b} leave A and C. A null
			// collection, a missing select, SELECT * or a null column list returns the request
			// untouched.
			if ((columns != null)) {
				CommandParameter statement = request.GetStatement();
				if (((statement.GetSelect() != null) && ((!statement.GetSelect().IsSelectAll()) && (statement.GetSelect().GetColumns() != null)))) {
					NodeList<Expression> currentProjects = statement.GetSelect().GetColumns();
					NodeList<Expression> projectsToSave = new NodeList<Expression>();
					using (IExpressionEnumerator<Expression> projectEnumerator = currentProjects.GetEnumerator()) {
						while (projectEnumerator.MoveNext()) {
							Expression tabelWalk = projectEnumerator.Current;
							Boolean maIsAUserTable = false;
							for (Int32 column = 0; (column < columns.GetCount()); column++) {
								if ((StringUtil.EqualsIgnoreCase(columns.GetColumn(column).GetName(), tabelWalk.GetName()))) {
									maIsAUserTable = true;
									break;
								}
							}
							if ((!maIsAUserTable)) {
								projectsToSave.Add(tabelWalk);
							}
						}
					}
					// When nothing was removed, the same request object is returned. Otherwise the
					// statement is cloned so that the caller's statement keeps all its columns.
					if ((currentProjects.GetCount() != projectsToSave.GetCount())) {
						// Clone our structure
						CommandParameter cloned = ((CommandParameter)statement.Clone());
						cloned.GetSelect().SetColumns(projectsToSave);

						// Return our new instance
						DbRequest clonedSpec = new DbRequest(cloned, request.GetMaxRows(), request.GetBehavior(), request.GetTimeout());
						clonedSpec.SetParameters(request.GetParameters());
						return clonedSpec;
					}
				}
			}
			return request;
		}


		public static DbType ToDbTypeFromCode(Int32 typeCode)
		{
			// Maps the same type codes as ToFieldKind to concrete DbType values, and several codes
			// share a result: 2 and 10 give Int16, and 8 and 15 give Double. Unlisted codes give
			// String.
			switch (typeCode) {
				case 3: return DbType.Boolean;

				case 7: return DbType.Decimal;

				case 8: case 15: return DbType.Double;

				case 2: case 10: return DbType.Int16;

				case 11: return DbType.Int32;

				case 12: return DbType.Int64;

				case 5: return DbType.Date;

				case 6: return DbType.DateTime;

				case 17: return DbType.Time;

				case 13: return DbType.Object;

				default: return DbType.String;
			}
		}

		/// <summary>
		/// Lists the columns of a table; fails when none are found.
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="catalog"></param>
		/// <param name="schema"></param>
		/// <param name="table"></param>
		/// <returns></returns>
		public static IColumnInfo[] ListColumns(IResultSource connection, String catalog, String schema, String table)
		{
			IColumnInfo[] colzy = null;
			// Fetch errors are wrapped in a CdcException carrying the original message. A null or
			// empty result becomes a not-found error naming the table, so a returned array always
			// has at least one column.
			try {
				colzy = connection.GetTableColumns(catalog, schema, table);
			} catch (Exception ex) {
				throw new CdcException("ListColumns", StringUtil.GetMessage(ex), ex);
			}
			if (colzy == null || colzy.Length == 0) {
				throw ErrorFactory2.Create("ListColumns", "A table could not be found that matches {0}.", (table));
			}
			return colzy;
		}

		/// <summary>
		/// Get the table metadata given explicit details from a statement
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="table"></param>
		/// <returns></returns>
		public static ColumnMetadataCollection GetTableInfo(IResultSource connection, TableInfo table)
		{
			// Passes the table reference's three name parts to CreateTableInfo, so a missing table
			// surfaces as the ListColumns error.
			ColumnMetadataCollection columns = CreateTableInfo(connection, table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
			return columns;
		}

		public static ColumnMetadataCollection GetTableByName(IResultSource connection, String table)
		{
			// Catalog and schema are null, so the source must resolve the unqualified table name
			// by itself.
			ColumnMetadataCollection columns = CreateTableInfo(connection, null, null, table);
			return columns;
		}

		public static ColumnMetadataCollection CreateTableInfo(IResultSource connection, String catalog, String schema, String table)
		{
			// Wraps the non-empty column array from ListColumns in a metadata collection.
			ColumnMetadataCollection columns = new ColumnMetadataCollection(ListColumns(connection, catalog, schema, table));
			return columns;
		}

		/// <summary>
		/// Get the table entry that matches the tableName
		/// </summary>
		/// <param name="connection"></param>
		/// <returns></returns>
		public static ITableEntry ListTables(IResultSource connection, String catalog, String schema, String table, Boolean includeViews, Boolean includeSystem)
		{
			// Resolves exactly one table entry. Data connections return tables and views in one
			// list from QueryAll, or tables only, with the 1001 type filter applied when system
			// entries are excluded. Other sources fetch tables and, when asked, views in separate
			// lists; any error there is wrapped in a CdcException.
			TableList tables = new TableList();
			TableList tableRollup = new TableList();
			if ((connection is DataConnection)) {
				DataConnection dataConnection = (DataConnection)connection;
				if (includeViews) {
					tables = dataConnection.QueryAll(catalog, schema, table, true);
					if ((!includeSystem)) {
						tables.FilterByType(1001, "");
					}
				} else {
					tables = dataConnection.QueryTables(catalog, schema, table);
					if ((!includeSystem)) {
						tables.FilterByType(1001, "");
					}
				}
			} else {
				try {
					tables = new TableList(connection.GetTables(catalog, schema, table));
					tableRollup = includeViews ? new TableList(connection.GetViews(catalog, schema, table)) : new TableList();
				} catch (Exception ex) {
					throw new CdcException("ListTables", StringUtil.GetMessage(ex), ex);
				}
			}
			// A name missing from both lists is a not-found error, and one present in both is
			// treated as ambiguous. On the data connection path tableRollup stays empty, so the
			// ambiguity check can only trigger for other sources.
			if (!tables.ContainsTable(table) && (!((includeViews) && (tableRollup.ContainsTable(table))))) {
				throw ErrorFactory2.Create("ListTables", "A table could not be found that matches {0}.", (table));
			}
			if (tables.ContainsTable(table) && (tableRollup.ContainsTable(table))) {
				throw ErrorFactory2.Create("ListTables", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", (table));
			}
			if (tables.ContainsTable(table)) {
				return tables.GetTableByName(table);
			} else {
				return tableRollup.GetTableByName(table);
			}
		}

		public static IColumnInfo FindColumnInQuery(String columnName, ColumnMetadataCollection columns)
		{
			// Looks a column up by name alone, with no table qualifier.
			IColumnInfo column = FindColumn(null, columnName, columns);
			return column;
		}

		/// <summary>
		/// Find the metadata in the schema that matches this column,
		/// by table name (which may be null) and column name.
		/// </summary>
		public static IColumnInfo FindColumn(String tableName, String columnName, ColumnMetadataCollection columns)
		{
			IColumnInfo found = null;
			// Null or empty metadata gives null without searching. A lookup by table and column
			// name is tried first, then one by column name alone, so a table qualifier that
			// matches nothing can still resolve. Any exception in either lookup becomes a parser
			// error naming the column and the table; without a table name, the collection's first
			// table name is used.
			if ((columns != null) && (!columns.IsEmpty())) {
				try {
					int idx = columns.FindIndexOfColumn(tableName, null, columnName, null);
					if ((idx > -1)) {
						found = columns.GetColumn(idx);
					}
					if ((null == found)) {
						found = columns.FindColumn(columnName);
					}
				} catch (Exception) {
					throw ErrorFactory2.Create("SQLParser", "Unrecognized column [{0}] in query for table [{1}].", columnName, StringUtil.IfEmpty(tableName, columns.GetTableName(0)));
				}
			}
			return found;
		}

		public static IConfigSource BindColumnExpression(ColumnExpression column, IConfigSource operand, ColumnMetadataCollection columns, String aliasAttribute)
		{
			// The operand is marked as a column before the lookup, so an unresolved column still
			// leaves the kind set and still counts as bound in BindBinaryCondition.
			operand.SetEntry(OperandKind.Column);

			IColumnInfo lcItem;
			TableInfo ments = column.GetTableRef();
			// A table qualifier on the column selects the qualified lookup; otherwise only the
			// column name is used.
			if (ments != null) {
				lcItem = FindColumn(ments.GetTableName(), column.GetName(), columns);
			} else {
				lcItem = FindColumnInQuery(column.GetName(), columns);
			}
			if (lcItem != null) {
				operand.SetCredentials(lcItem);
				// When an alias attribute name is given, the column's value for that attribute
				// becomes the operand name. An empty or missing value falls back to the column's
				// own name.
				String aliasName = !StringUtil.IsNullOrEmpty(aliasAttribute) ? lcItem.GetAttribute(aliasAttribute) : "";
				if (StringUtil.IsNullOrEmpty(aliasName)) {
					aliasName = lcItem.GetName();
				}
				operand.SetName(aliasName);
			}

			return operand;
		}

		public static IConfigSource BindValueOperand(BoolConstant value, IConfigSource operand)
		{
			// Sets the operand kind from the value's kind and its name from the value's string
			// form. The kind tests are separate ifs, but a value has one kind, so only one
			// applies. A Null value ends with kind Null and a null name; any other uncovered kind
			// leaves the operand kind unchanged.
			MarkerStyle p = value.GetValue();
			if ((p.GetKind() == DataKind.String)) {
				operand.SetEntry(OperandKind.String);
			}
			if ((p.GetKind() == DataKind.DateTime)) {
				operand.SetEntry(OperandKind.DateTime);
			} else {
				if ((p.GetKind() == DataKind.Number)) {
					operand.SetEntry(OperandKind.Number);
				} else {
					if ((p.GetKind() == DataKind.Boolean)) {
						operand.SetEntry(OperandKind.Boolean);
					}
				}
			}
			operand.SetName(p.GetString(null));
			if ((p.GetKind() == DataKind.Null)) {
				operand.SetEntry(OperandKind.Null);
				operand.SetName(null);
			}
			return operand;
		}

		public static IConfigSource BindGroupList(ExprList list, IConfigSource operand)
		{
			ItemList<String> c = new ItemList<String>();
			// Each item's value is converted to a string. Items whose conversion throws are
			// skipped, so the name list can be shorter than the item list and positions can shift.
			// The kind is set to List even when every item failed.
			foreach (Expr pulse in list.GetItems()) {
				try {
					c.Add(pulse.GetValue().GetString(""));
				} catch (Exception) {
				}
			}
			operand.SetNames(c);
			operand.SetEntry(OperandKind.List);

			return operand;
		}

		/// <summary>
		/// Determine whether the connection's auto commit setting applies or the cursor is at its end.
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="cursor"></param>
		/// <returns></returns>
		public static Boolean ShouldUseTransaction(DataConnection connection, IResultCursor cursor)
		{
			// With a cursor, an exhausted cursor also qualifies; without one, only the auto-commit
			// setting decides.
			if (cursor != null) {
				return connection.GetAutoCommitSetting() || cursor.IsAtEnd();
			} else {
				return connection.GetAutoCommitSetting();
			}
		}

		public static String BuildQueryString(ItemList<NameValuePair> parameters)
		{
			// Always URL-encodes values.
			return BuildQueryParams(parameters, true);
		}

		public static String BuildQueryParams(ItemList<NameValuePair> parameters, Boolean encode)
		{
			// The leading '?' is added only when there is at least one pair, so an empty list
			// gives an empty string. Only values are encoded; names are copied as is. Pairs (a, 1)
			// and (b, 2) give ?a=1&b=2.
			String query = "";
			Int32 numParameters = parameters.CountItems();
			if ((numParameters > 0)) {
				query += "?";
			}
			for (Int32 paramIndex = 0; (paramIndex < numParameters); paramIndex++) {
				String pair = parameters.GetAt(paramIndex).Name + "=" + ((encode) ? StringUtil.UrlEncode(parameters.GetAt(paramIndex).Value) : parameters.GetAt(paramIndex).Value);
				query += (paramIndex == (numParameters - 1)) ? pair : pair + "&";
			}
			return query;
		}

		/// <summary>
		/// Bind a comparison to a column operand and a value operand,
		/// whichever side of the comparison the column is on.
		/// </summary>
		/// <param name="comparison"></param>
		/// <param name="columnOperand"></param>
		/// <param name="valueOperand"></param>
		/// <returns></returns>
		public static Boolean BindBinaryCondition(ComparisonNode comparison, IConfigSource columnOperand, IConfigSource valueOperand, ColumnMetadataCollection columns, CompareOp op, String aliasAttribute)
		{
			// Three shapes are handled: a column against a constant, a column against a list, and
			// a constant against a column. Any other shape binds nothing.
			if (((comparison.GetLeft() is ColumnExpression) && (comparison.GetRight() is BoolConstant))) {
				BindColumnExpression((ColumnExpression)comparison.GetLeft(), columnOperand, columns, aliasAttribute);
				BindValueOperand((BoolConstant)comparison.GetRight(), valueOperand);
			} else {
				if (((comparison.GetLeft() is ColumnExpression) && (comparison.GetRight() is ExprList))) {
					BindColumnExpression((ColumnExpression)comparison.GetLeft(), columnOperand, columns, aliasAttribute);
					BindGroupList((ExprList)comparison.GetRight(), valueOperand);
				} else {
					// When the constant is on the left, the column still goes to columnOperand, so
					// the column is always read from the same operand.
					if (((comparison.GetRight() is ColumnExpression) && (comparison.GetLeft() is BoolConstant))) {
						BindColumnExpression((ColumnExpression)comparison.GetRight(), columnOperand, columns, aliasAttribute);
						BindValueOperand((BoolConstant)comparison.GetLeft(), valueOperand);
						InvertOperator(op);
					}
				}
			}

			// True only when both operands ended with a known kind; an unhandled shape leaves them
			// Unknown and gives false.
			return ((columnOperand.GetEntry() != OperandKind.Unknown) && (valueOperand.GetEntry() != OperandKind.Unknown));
		}

		// Mirror a comparison operator.
		public static void InvertOperator(CompareOp op)
		{
			if ((op == CompareOp.GreaterThan)) {
				op = CompareOp.LessThan;
			}
			if ((op == CompareOp.LessThan)) {
				op = CompareOp.GreaterThan;
			}
			if ((op == CompareOp.GreaterThanOrEqual)) {
				op = CompareOp.LessThanOrEqual;
			}
			if ((op == CompareOp.LessThanOrEqual)) {
				op = CompareOp.GreaterThanOrEqual;
			}
		}

		/// <summary>
		/// Escapes a value for the script output.
		/// </summary>
		private static String FormatScriptValue(Boolean escape, String value)
		{
			// Null and empty values are returned untouched. Otherwise escape selects
			// StringUtil.Escape instead of XML encoding.
			if ((StringUtil.IsNullOrEmpty(value))) {
				return value;
			}
			return (escape) ? StringUtil.Escape(value) : StringUtil.EncodeXml(value, false, true);
		}

		/// <summary>
		/// Generate the apiscript file representing a
		/// particular table.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="columns"></param>
		/// <returns></returns>
		public static String BuildXmlScript(ITableEntry table, IColumnInfo[] columns, IDocumentNode properties, String getOperation, String postOperation, String mergeOperation, String deleteOperation, String getDeletedOperation, Boolean escape)
		{
			// Renders one table as an XML script: an info element listing every column, set
			// elements for the given properties, then method handlers. Catalog, schema and title
			// are escaped or XML-encoded according to escape. The catalog and schema attributes
			// are written only when non-empty.
			String db = FormatScriptValue(escape, table.GetCatalog());
			String tableName = FormatScriptValue(escape, table.GetSchema());
			String tblDesc = FormatScriptValue(escape, table.GetTitle());
			// Write out the other attributes.
			SqlBuilder otherAttributes = new SqlBuilder();
			// The table's sorted, lower-cased other: attributes go into the info element, and a
			// fixed other:version attribute always follows them.
			AppendOtherAttributes(table, otherAttributes);
			if ((otherAttributes.GetLength() > 0)) {
				otherAttributes.Append(" ");
			}
			otherAttributes.Append(" other:version=\"").Append("20").Append("\"");

			// The initial capacity is 200 characters per column; the builder grows past it as
			// needed.
			SqlBuilder buff = new SqlBuilder((int)(columns.Length * 200));
			buff.Append("<api:script xmlns:api=\"http://scripting.example/ns?v1\" xmlns:xs=\"http://www.vendor.example/ns/script/2\" xmlns:other=\"http://scripting.example/ns?v1\">\r\n");
			buff.Append("  <api:info title=\"" + tblDesc + "\" ");
			if ((!StringUtil.IsNullOrEmpty(db))) {
				buff.Append("other:catalog=\"" + db + "\" ");
			}
			if ((!StringUtil.IsNullOrEmpty(tableName))) {
				buff.Append("other:schema=\"" + tableName + "\" ");
			}
			buff.Append("description=\"" + StringUtil.EncodeAttribute(StringUtil.EncodeAttribute(table.GetDescription())) + "\"" + otherAttributes + ">\r\n");

			SyncHashtable<String, Int32> sensitiveColumns = new SyncHashtable<String, Int32>();
			ItemList<SyncHashtable<String, String>> inputStuf = new ItemList<SyncHashtable<String, String>>();
			ItemList<SyncHashtable<String, String>> attribStuf = new ItemList<SyncHashtable<String, String>>();
			foreach (IColumnInfo nextCol in columns) {
				// An IsPseudoColumn attribute that fails to parse counts as false. Regular columns
				// are written as attr lines; pseudo-columns follow as input lines after a blank
				// line. Both use the same width table, so all lines line up.
				Boolean isPCol = false;
				try {
					isPCol = StringUtil.ParseBool(nextCol.GetAttribute("IsPseudoColumn"), false);
				} catch (Exception) {
				}
				if (isPCol) {
					attribStuf.Add(BuildColumnAttributes(sensitiveColumns, nextCol, table.GetTableType(), escape));
				} else {
					inputStuf.Add(BuildColumnAttributes(sensitiveColumns, nextCol, table.GetTableType(), escape));
				}
			}

			// Write out the attribute names so they always line up!
			ItemList<String> allAttNames = new ItemList<String>();
			// These eleven names fix the attribute order of every line. Extra names found in the
			// width table, such as other: attributes, follow in that table's key order.
			allAttNames.Add("name");
			allAttNames.Add("xs:type");
			allAttNames.Add("key");
			allAttNames.Add("isrequired");
			allAttNames.Add("columnsize");
			allAttNames.Add("precision");
			allAttNames.Add("scale");
			allAttNames.Add("readonly");
			allAttNames.Add("references");
			allAttNames.Add("description");
			allAttNames.Add("isnullable");
			foreach (String other in StringUtil.GetKeys<Int32>(sensitiveColumns)) {
				if ((!allAttNames.Contains(other))) {
					allAttNames.Add(other);
				}
			}

			// Write out the col
			Int32 writeTabWidth = 3;
			// All attributes of every column were collected above, so the widths are final before
			// the first line is written; three spaces separate attribute columns.
			for (Int32 inputIndex = 0; (inputIndex < inputStuf.CountItems()); inputIndex++) {
				buff.Append(FormatColumnLine(writeTabWidth, sensitiveColumns, allAttNames, inputStuf.GetAt(inputIndex), false));
			}
			if ((attribStuf.CountItems() > 0)) {
				buff.Append("\r\n");
				for (Int32 attribIndex = 0; (attribIndex < attribStuf.CountItems()); attribIndex++) {
					buff.Append(FormatColumnLine(writeTabWidth, sensitiveColumns, allAttNames, attribStuf.GetAt(attribIndex), true));
				}
			}
			buff.Append("  </api:info>\r\n\r\n");

			if ((properties != null)) {
				String[] propertyKeys = properties.GetAttributeNames();
				for (Int32 propertyIndex = 0; (propertyIndex < propertyKeys.Length); propertyIndex++) {
					String nextProp = propertyKeys[propertyIndex];
					// A property whose read throws CdcException is written as NULL.
					String val = "NULL";
					try {
						val = properties.GetAttribute(nextProp);
					} catch (CdcException) {
					}
					// Escape backslashes in the value.
					val = EscapeBackslashes(val);
					buff.Append("  <api:set attr=\"").Append(StringUtil.EncodeXml(nextProp, false, true)).Append("\" value=\"").Append(val).Append("\" />\r\n");
				}
			}
			// Write the method handlers.
			buff.Append(BuildMethodScript("GET", getOperation));
			if (!(StringUtil.EqualsIgnoreCase(table.GetTableType(), "VIEW"))) {
				buff.Append(BuildMethodScript("POST", postOperation));
				buff.Append(BuildMethodScript("MERGE", mergeOperation));
				buff.Append(BuildMethodScript("DELETE", deleteOperation));
                buff.Append(BuildMethodScript("GETDELETED", getDeletedOperation));
			}

			buff.Append("</api:script>");
			return buff.ToString();
		}

		/// <summary>
		/// Build out the attributes of a column and track their widths
		/// so we can assume they will always line up.
		/// </summary>
		/// <param name="widths"></param>
		/// <param name="column"></param>
		/// <param name="tableType"></param>
		/// <param name="escape"></param>
		/// <returns></returns>
		private static SyncHashtable<String, String> BuildColumnAttributes(SyncHashtable<String, Int32> widths, IColumnInfo column, String tableType, Boolean escape)
		{
			// Builds the name="value" text for each attribute of one column and updates the shared
			// width table as it goes. Name, xs:type, description and other: attributes are always
			// written. The rest are kept only when non-empty, so a false key or nullable flag is
			// left out rather than written as false.
			SyncHashtable<String, String> attributes = new SyncHashtable<String, String>();
			String name = "name";
			String value = escape ? StringUtil.Escape(column.GetName()) : StringUtil.EncodeXml(column.GetName(), false, true);
			AddAttribute(widths, attributes, name, value, true);

			name = "xs:type";
			value = MetaHelper.GetTypeName(column.GetDataTypeCode());
			AddAttribute(widths, attributes, name, value, true);

			name = "key";
			value = column.IsKey() ? "true" : "";
			AddAttribute(widths, attributes, name, value, false);

			name = "isrequired";
			value = StringUtil.IfEmpty(column.GetAttribute("IsRequired"), "");
			AddAttribute(widths, attributes, name, value, false);

			// Which size slots are filled depends on the type code; an empty slot means that
			// attribute is left out.
			String[] sizes = GetSizeAttributes(column);

			name = "columnsize";
			value = sizes[0];
			AddAttribute(widths, attributes, name, value, false);

			name = "precision";
			value = sizes[1];
			AddAttribute(widths, attributes, name, value, false);

			name = "scale";
			value = sizes[2];
			AddAttribute(widths, attributes, name, value, false);

			name = "readonly";
			// Views get an empty readonly value, so the attribute is left out for them; other
			// table types always get true or false.
			value = GetReadOnlyValue(column, tableType);
			AddAttribute(widths, attributes, name, value, false);

			name = "references";
			value = StringUtil.IfEmpty(column.GetReferences(), "");
			AddAttribute(widths, attributes, name, value, false);

			name = "description";
			value = StringUtil.EncodeAttribute(StringUtil.IfEmpty(column.GetDescription(), ""));
			AddAttribute(widths, attributes, name, value, true);

			name = "isnullable";
			value = column.IsNullable() ? "true" : "";
			AddAttribute(widths, attributes, name, value, false);

			String[] attributeNames = column.GetAttributeNames();
			// Column attributes starting with other:, in any case, are copied with lower-cased
			// names. Because they enter the width table, BuildXmlScript appends them to its
			// ordered name list.
			foreach (String attrName in attributeNames) {
				String lowerTmp = attrName.ToLower();
				if (lowerTmp.StartsWith("other:")) {
					String attributeValue = column.GetAttribute(attrName);
					AddAttribute(widths, attributes, lowerTmp, StringUtil.EncodeAttribute(StringUtil.EncodeAttribute(attributeValue)), true);
				}
			}

			return attributes;
		}

		private static void AddAttribute(SyncHashtable<String, Int32> widths, SyncHashtable<String, String> attributes, String name, String value, Boolean required)
		{
			// Some properties are not required so skip as needed
			if (((value.Length > 0) || required)) {
				value = EscapeBackslashes(value);
				String text = name + "=\"" + value + "\"";
				// Track the column width
				UpdateMaxWidth(widths, name, text);
				attributes.Put(name, text);
			}
		}

		private static void UpdateMaxWidth(SyncHashtable<String, Int32> widths, String name, String text)
		{
			// Keeps the longest full attribute text seen for each name: name="Id" (9 characters)
			// followed by name="Title" (12) leaves 12.
			Int32 max = 0;
			if (widths.ContainsKey(name)) {
				max = widths.Get(name);
			}
			widths.Put(name, System.Math.Max(text.Length, max));
		}

		private static String FormatColumnLine(Int32 padding, SyncHashtable<String, Int32> widths, ItemList<String> names, SyncHashtable<String, String> attributes, Boolean isInput)
		{
			// Both line prefixes are twelve characters long, so attribute columns start at the
			// same position whatever the element name.
			SqlBuilder buff = new SqlBuilder((isInput) ? "    <input  " : "    <attr   ");
			using (ColumnEnumerator<String> keys = names.CreateEnumerator()) {
				while (keys.MoveNext()) {
					String key = keys.Current;
					if ((attributes.ContainsKey(key))) {
						String att = attributes.Get(key);
						// Each attribute is padded to its width plus padding: with width 12 and
						// padding 3, name="Id" (9 characters) gets 6 spaces. The width is the
						// maximum over all columns, so the space count never falls below the
						// padding.
						buff.Append(att).Append(Spaces((widths.Get(key) + padding) - att.Length));
					} else {
						// An absent attribute that some other column has is replaced by blanks of
						// the full width plus padding, keeping later attributes aligned.
						if ((widths.ContainsKey(key) && (widths.Get(key) > 0))) {
							buff.Append(Spaces(widths.Get(key) + padding));
						}
					}
				}
			}
			buff.Append("/>\r\n");
			return buff.ToString();
		}

		private static String[] GetSizeAttributes(IColumnInfo column)
		{
			// Returns column size, precision and scale as strings in slots 0, 1 and 2. Only the
			// slots that apply to the type code group are filled, and unlisted codes fill all
			// three. Column size is filled for every code.
			Int32 type = column.GetDataTypeCode();
			String[] sizes = new String[] { "", "", "" };
			switch (type) {
				case 2: case 8: case 10: case 11: case 12: case 15: {
						sizes[0] = "" + column.GetColumnSize();
						sizes[1] = "" + column.GetPrecision();
						break;
					}
				case 1: case 3: case 5: case 16: {
						sizes[0] = "" + column.GetColumnSize();
						break;
					}
				case 7: case 21: {
						sizes[0] = "" + column.GetColumnSize();
						sizes[1] = "" + column.GetPrecision();
						sizes[2] = "" + column.GetScale();
						break;
					}
				case 6: case 17: {
						sizes[0] = "" + column.GetColumnSize();
						sizes[2] = "" + column.GetScale();
						break;
					}
				default: {
						sizes[0] = "" + column.GetColumnSize();
						sizes[1] = "" + column.GetPrecision();
						sizes[2] = "" + column.GetScale();
						break;
					}
			}
			return sizes;
		}

		private static String GetReadOnlyValue(IColumnInfo column, String tableType)
		{
			String readOnly = "";
			if (!(StringUtil.EqualsIgnoreCase(tableType, "VIEW"))) {
				readOnly = column.IsReadOnly() ? "true" : "false";
			}
			return readOnly;
		}

		private static String Spaces(Int32 count)
		{
			// A new char array is zero-filled; replacing each NUL with a space gives count spaces.
			// A negative count throws.
			return (new String(new char[count])).Replace('\0', ' ');
		}

		private static void AppendOtherAttributes(ITableEntry table, SqlBuilder otherAttributes)
		{
			// The buffer is cleared first, discarding anything already in it. Names are sorted
			// before filtering, so attribute order does not depend on the table's own order. Each
			// written attribute starts with a space and has its name lower-cased.
			otherAttributes.SetLength(0);
			foreach (String attr in StringUtil.SortNames(table.GetAttributeNames())) {
				if ((attr.ToLower().StartsWith("other:"))) {
					String value = table.GetAttribute(attr);
					otherAttributes.Append(" " + attr.ToLower() + "=\"" + StringUtil.EncodeAttribute(value) + "\"");
				}
			}
		}

		private static String BuildMethodScript(String method, String operation)
		{
			String apiScript = "";
			// Returns an empty string unless both method and operation are non-empty. Otherwise it
			// puts the method into {0} and the operation into {1} of the fixed handler block.
			if ((!StringUtil.IsNullOrEmpty(method) && (!StringUtil.IsNullOrEmpty(operation)))) {
				apiScript = "\r\n  <api:script method=\"{0}\">\r\n    <api:call op=\"{1}\">\r\n      <api:push/>\r\n    </api:call>\r\n  </api:script>\r\n";
				apiScript = String.Format(apiScript, method, operation);
			}
			return apiScript;
		}

		/// <summary>
		/// Given a type code and a length, return the size to use for the
		/// named parameter.
		/// </summary>
		/// <param name="typeCode"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public static Int32 MapTypeCode(Int32 typeCode, Int32 length)
		{
			// Code 3 and the codes ToFieldKind maps to Number get fixed sizes from TypeMap. Codes
			// 5, 6 and 17 keep the caller's length, and all other codes get the string size.
			switch (typeCode) {
				case 3: return TypeMap<TypeKind>.BooleanSize;

				case 2: case 7: case 8: case 10: case 11: case 12: case 15:
					return TypeMap<TypeKind>.NumericSize;

				case 5: case 6: case 17: return length;

				default: return TypeMap<TypeKind>.StringSize;
			}
		}

		/// <summary>
		/// Determine whether the statement node has a target object.
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static Boolean IsValueNode(DbObject node)
		{
			// True only for the four statement types that have a target, and only when that target
			// is set. Any other node, including null, gives false.
			if (((node is InsertSelect) && (((InsertSelect)node).GetTarget() != null))) {
				return true;
			} else {
				if (((node is DeleteStatement2) && (((DeleteStatement2)node).GetTarget() != null))) {
					return true;
				} else {
					if (((node is DeleteSelect) && (((DeleteSelect)node).GetTarget() != null))) {
						return true;
					} else {
						if (((node is UpsertSelect) && (((UpsertSelect)node).GetTarget() != null))) {
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Determine whether the request has to be rewritten before it is executed.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="connection"></param>
		public static Boolean NeedsRewrite(DbRequest request, DataConnection connection)
		{
			// A wildcard always forces a rewrite. Without one, a missing body forces a rewrite
			// unless the request is a single-column binding.
			Boolean singleBinding = IsSingleColumnBinding(connection, request);
			Boolean hasWildcard = request.GetStatement().HasWildcard();
			return hasWildcard || ((!singleBinding) && request.GetStatement().GetBody() == null);
		}

		public static Boolean IsSingleColumnBinding(DataConnection connection, DbRequest request)
		{
			// Requires exactly one max row, plus either auto-commit or a ParameterValue body. Max
			// rows 1 with auto-commit off and any other body gives false.
			Boolean singleBinding = ((request.GetMaxRows() == 1) && ((connection.GetAutoCommitSetting()) || (request.GetStatement().GetBody() is ParameterValue)));
			return singleBinding;
		}

		/// <summary>
		/// Returns the list of replication check columns for a table.
		/// </summary>
		public static String[] GetReplicateColumns(IResultSource connection, TableInfo table, ILogSink2 logger)
		{
			// Time check columns come from the connection option, empty when unset. Additional
			// columns come from OperationRegistry.OptionMap, comma-joined, so both arrive as comma
			// lists.
			String timeCheckColumns = StringUtil.IfEmpty(connection.GetOptionString("ReplicateTimeCheckColumns"), "");
			String additionalColumns = StringUtil.Join(",", OperationRegistry.OptionMap.GetValues(ConnectionOption.ReplicateCheckColumns, new String[] { "" }));
			return ResolveMetaColumns(connection, table, logger, timeCheckColumns, additionalColumns);
		}

		public static String[] ResolveMetaColumns(IResultSource connection, TableInfo table, ILogSink2 logger, String timeCheckColumns, String additionalColumns)
		{
			String catalog = table.GetCatalogName();
			// A catalog or schema missing on the table falls back to the connection's default
			// before matching.
			if (catalog == null) {
				catalog = connection.GetCatalogName();
			}
			String schema = table.GetSchemaName();
			if (schema == null) {
				schema = connection.GetSchemaName();
			}
			String tableName = table.GetTableName();

			ItemList<String> sourceColzy = new ItemList<String>();
			// Both lists are split before either is added, so a failure in either split leaves the
			// result empty. The failure is logged as a warning only when a logger was given.
			try {
				ItemList<String> timeColumns = SplitColumnValues(timeCheckColumns, catalog, schema, tableName, ',');
				ItemList<String> otherColumns = SplitColumnValues(additionalColumns, catalog, schema, tableName, ',');
				sourceColzy.AddAll(timeColumns);
				sourceColzy.AddAll(otherColumns);
			} catch (Exception ex) {
				if ((logger != null)) {
					logger.WriteEntry((2), "[ |Q-Id]\t[META|Schema] ", MessageFormatter.Format("Warning: {0}", StringUtil.GetMessage(ex)), "META", "Schema");
				}
			}
			return sourceColzy.ToArrayOf(typeof(String));
		}

		/// <summary>
		/// Parse through Column in a "," deliniated list col1, col2, col3.
		/// We support both Driver' and Test<int>Data'Year or "Driver"."Test<int>Data"."Year" formats.
		/// </summary>
		/// <param name="columnList"></param>
		public static ItemList<String> SplitColumnValues(String columnList, String catalog, String schema, String table, Char separator)
		{
			// Tokenizes the list with quote handling and the given separator. A token without a
			// TableName is a plain column, taken from CatalogName. A token with one names a table
			// in CatalogName and that table's columns in TableName; it is stored under the
			// normalized, formatted table name.
			SettingsTokenizer tokenizer = new SettingsTokenizer(columnList);
			tokenizer.SetUseQuotes(true);
			tokenizer.SetDelimiter(separator);
			QualifiedObjectName idx = tokenizer.Next();
			ItemList<String> plainColumns = new ItemList<String>();
			ConnectionContext3 definedColumns = new ConnectionContext3();
			SqlDialect dialect = SqlDialect.GetDefault();
			while ((idx != null)) {
				if (idx.TableName == null)
				{
					plainColumns.Add(idx.CatalogName);
				} else {
					TableInfo tableRef = SqlParser.ParseTableName(new SqlText(idx.CatalogName));
					// Roll them up into a hash so we can query them quickly
					String tableKey = StringUtil.NormalizeKey(dialect.FormatName(new TableInfo(tableRef.GetCatalogName(), tableRef.GetSchemaName(), tableRef.GetTableName())));
					definedColumns.Put(tableKey, idx.TableName);
				}
				idx = tokenizer.Next();
			}
			// We have a hash of defined columns now see if our table 
			// matches...
			String keyToCheck = StringUtil.NormalizeKey(dialect.FormatName(new TableInfo(catalog, schema, table)));
			Boolean found = false;
			if (definedColumns.ContainsKey(keyToCheck)) {
				found = true;
			}
			if ((!found)) {
				// Try to match the Catalog wildcard.
				keyToCheck = StringUtil.NormalizeKey(dialect.FormatName(new TableInfo(null, schema, table)));
				if ((definedColumns.ContainsKey(keyToCheck))) {
					found = true;
				}
			}
			if ((!found)) {
				// Try to match the Catalog and Schema wildcard.                
				keyToCheck = StringUtil.NormalizeKey(dialect.FormatName(new TableInfo(table)));
				if ((definedColumns.ContainsKey(keyToCheck))) {
					found = true;
				}
			}
			// A table-specific match replaces the plain column list entirely. Its value is split
			// on ';', so a value holding Updated;Created yields two columns. Without a match, the
			// plain columns are returned.
			if (found) {
				ItemList<String> columnsToAdd = new ItemList<String>();
				String definedValue = (String)definedColumns.Get(keyToCheck);
				if (definedValue.Contains(";")) {
					String[] columns = StringUtil.SplitTrimmedBy(definedValue, true, ";");
					if ((columns != null)) {
						for (Int32 columnIndex = 0; (columnIndex < columns.Length); columnIndex++) {
							columnsToAdd.Add(columns[columnIndex]);
						}
					}
				} else {
					columnsToAdd.Add(definedValue);
				}
				return columnsToAdd;
			}
			return plainColumns;
		}

		public static String GetNodeName(DbObject node)
		{
			// Returns the target name for the same four statement types IsValueNode accepts, or an
			// empty string for anything else.
			if (((node is DeleteSelect) && (((DeleteSelect)node).GetTarget() != null))) {
				return ((DeleteSelect)node).GetTarget().GetName();
			} else {
				if (((node is DeleteStatement2) && (((DeleteStatement2)node).GetTarget() != null))) {
					return ((DeleteStatement2)node).GetTarget().GetName();
				} else {
					if (((node is InsertSelect) && (((InsertSelect)node).GetTarget() != null))) {
						return ((InsertSelect)node).GetTarget().GetName();
					} else {
						if (((node is UpsertSelect) && (((UpsertSelect)node).GetTarget() != null))) {
							return ((UpsertSelect)node).GetTarget().GetName();
						}
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Determine whether the operator is among a comma separated list of
		/// operators. An empty list allows every operator.
		/// </summary>
		public static Boolean HasOperator(String operators, CompareOp op)
		{
			if ((StringUtil.IsNullOrEmpty(operators))) {
				return true;
			}
			// Each comma-separated entry is parsed with ParseOperator, so "=, >" accepts
			// GreaterThan but not Like. Unknown text parses as Between, so an unrecognized entry
			// such as "foo" makes the list accept Between.
			String[] values = StringUtil.SplitTrimmed(operators, true, ',');
			foreach (String value in values) {
				if ((ParseOperator(value) == op)) {
					return true;
				}
			}
			return false;
		}

		public static CompareOp ParseOperator(String value)
		{
			// Matches the text against a fixed set of spellings, ignoring case. Anything else
			// falls through to Between, including "NOT IN" with a space and "BETWEEN" itself.
			if ((StringUtil.EqualsIgnoreCase(value, "<"))) {
				return CompareOp.LessThan;
			} else {
				if ((StringUtil.EqualsIgnoreCase(value, "<="))) {
					return CompareOp.LessThanOrEqual;
				} else {
					if ((StringUtil.EqualsIgnoreCase(value, "="))) {
						return CompareOp.Equal;
					} else {
						if ((StringUtil.EqualsIgnoreCase(value, ">="))) {
							return CompareOp.GreaterThanOrEqual;
						} else {
							if ((StringUtil.EqualsIgnoreCase(value, ">"))) {
								return CompareOp.GreaterThan;
							} else {
								if ((StringUtil.EqualsIgnoreCase(value, "!="))) {
									return CompareOp.NotEqual;
								} else {
									if ((StringUtil.EqualsIgnoreCase(value, "LIKE"))) {
										return CompareOp.Like;
									} else {
										if ((StringUtil.EqualsIgnoreCase(value, "NOT_IN"))) {
											return CompareOp.NotIn;
										} else {
											if ((StringUtil.EqualsIgnoreCase(value, "CONTAINS"))) {
												return CompareOp.Contains;
											} else {
												if ((StringUtil.EqualsIgnoreCase(value, "IN"))) {
													return CompareOp.In;
												} else {
													if ((StringUtil.EqualsIgnoreCase(value, "IS"))) {
														return CompareOp.Is;
													} else {
														if ((StringUtil.EqualsIgnoreCase(value, "IS_NOT"))) {
															return CompareOp.IsNot;
														} else {
															return CompareOp.Between;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		public static UInt32 ParseFlagValue(String value, UInt32 defaultValue)
		{
			// Null or empty input gives the default. Otherwise the value is compared,
			// case-sensitively with Equals, against each of the fifteen feature names in order,
			// and the first match returns its flag. Any other text also gives the default.
			if ((StringUtil.IsNullOrEmpty(value))) {
				return defaultValue;
			} else {
				if ((ProviderFeature.FeatureName1.Equals(value))) {
					return ProviderFeature.Feature1;
				} else {
					if ((ProviderFeature.FeatureName2.Equals(value))) {
						return ProviderFeature.Feature2;
					} else {
						if ((ProviderFeature.FeatureName3.Equals(value))) {
							return ProviderFeature.Feature3;
						} else {
							if ((ProviderFeature.FeatureName4.Equals(value))) {
								return ProviderFeature.Feature4;
							} else {
								if ((ProviderFeature.FeatureName5.Equals(value))) {
									return ProviderFeature.Feature5;
								} else {
									if ((ProviderFeature.FeatureName6.Equals(value))) {
										return ProviderFeature.Feature6;
									} else {
										if ((ProviderFeature.FeatureName7.Equals(value))) {
											return ProviderFeature.Feature7;
										} else {
											if ((ProviderFeature.FeatureName8.Equals(value))) {
												return ProviderFeature.Feature8;
											} else {
												if ((ProviderFeature.FeatureName9.Equals(value))) {
													return ProviderFeature.Feature9;
												} else {
													if ((ProviderFeature.FeatureName10.Equals(value))) {
														return ProviderFeature.Feature10;
													} else {
														if ((ProviderFeature.FeatureName11.Equals(value))) {
															return ProviderFeature.Feature11;
														} else {
															if ((ProviderFeature.FeatureName12.Equals(value))) {
																return ProviderFeature.Feature12;
															} else {
																if ((ProviderFeature.FeatureName13.Equals(value))) {
																	return ProviderFeature.Feature13;
																} else {
																	if ((ProviderFeature.FeatureName14.Equals(value))) {
																		return ProviderFeature.Feature14;
																	} else {
																		if ((ProviderFeature.FeatureName15.Equals(value))) {
																			return ProviderFeature.Feature15;
																		} else {
																			return defaultValue;
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Determine whether we are able to produce this metadata... All true
		/// unless the table types exclude it.
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		public static Boolean IsTableType(IDocumentEditor table)
		{
			// True when the table lists TABLE among its types, or lists no types at all.
			return HasTableType(table, "TABLE");
		}

		public static Boolean HasTableType(IDocumentEditor table, String tableType)
		{
			Boolean found = false;
			// With no TableType entries every type is accepted; otherwise the requested type must
			// equal one entry, ignoring case.
			int idx = table.GetCount("TableType");
			if ((idx > 0)) {
				for (int typeIndex = 0; (typeIndex < idx); typeIndex++) {
					String nextType = table.GetValueAt("TableType", typeIndex);
					if ((StringUtil.EqualsIgnoreCase(tableType, nextType))) {
						found = true;
						break;
					}
				}
			} else {
				found = true;
			}
			return found;
		}

		/// <summary>
		/// Get the list of keys which we might be able to update on the server.
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="catalog"></param>
		/// <param name="schema"></param>
		/// <param name="table"></param>
		/// <returns></returns>
		public static IIndexEntry[] GetPrimaryKeyColumns(DataConnection connection, String catalog, String schema, String table)
		{
			// Requests key information but excludes hidden and computed columns, then turns each
			// key column into an index entry.
			ColumnOptions options = new ColumnOptions();
			options.IncludeKeys = true;
			options.IncludeHidden = false;
			options.IncludeComputed = false;
			IColumnInfo[] colzy = connection.GetColumns(catalog, schema, table, options);

			ColumnInfoComparer primaryKeys = new ColumnInfoComparer();
			SyncHashtable<String, Int32> indexCounts = new SyncHashtable<String, Int32>();
			for (Int32 columnIndex = 0; columnIndex < colzy.Length; columnIndex++) {
				IColumnInfo col = colzy[columnIndex];
				if (col.IsKey()) {
					// GetIndexName gives every key column of one table the same _PRIMARYKEY_INDEX
					// name, so the counter numbers key columns in order from 0. Key columns id and
					// line of table orders in schema dbo both get DBO_ORDERS_PRIMARYKEY_INDEX,
					// with sequence 0 and 1.
					String indexName = GetIndexName(col);
					Int32 cnt;
					if (indexCounts.ContainsKey(indexName)) {
						cnt = indexCounts.Get(indexName) + 1;
					} else {
						cnt = 0;
					}
					indexCounts.Put(indexName, cnt);
					primaryKeys.Add(new IIndexEntry(col.GetCatalog(), col.GetSchema(), col.GetTable(), indexName, col.GetName(), true, true, 3, "A", cnt, null));
				}
			}
			return primaryKeys.GetColumnInfoArray();
		}

		/// <summary>
		/// Get a populated HTTP request that holds all HTTP related
		/// settings of the connection.
		/// </summary>
		/// <param name="connection"></param>
		/// <returns></returns>
		public static HttpRequest GetHttpOptions(DataConnection connection)
		{
			return BuildHttpOptions(connection, true);
		}

		public static HttpRequest BuildHttpOptions(DataConnection connection, Boolean includeExtras)
		{
			HttpRequest httpClient = new HttpRequest();
			httpClient.SetKeepAlive(StringUtil.ParseBool(connection.GetOptionString("UseHTTPKeepAlive"), true));
			// Url setup.
			String url = connection.GetOptionString("url");
			if ((!StringUtil.IsNullOrEmpty(url))) {
				if ((!url.ToLower().StartsWith("http://") && (!url.ToLower().StartsWith("https://")))) {
					throw HttpErrors.Create("HttpException", HttpErrors.InvalidUrl);
				}
				httpClient.SetUrl(url);
			}
			httpClient.SetConnectionId(connection.GetConnectionId());
			httpClient.SetPoolKey(connection.BuildConnectionString());
			// A missing or unparsable Timeout keeps the request's own default; ProxyPort and
			// FirewallPort fall back to 0.
			httpClient.SetTimeout(StringUtil.ParseInt(connection.GetOptionString("Timeout"), httpClient.GetTimeout()));
			httpClient.SetProxyServer(connection.GetOptionString("ProxyServer"));
			httpClient.SetProxyAutoDetect(connection.GetOptionString("ProxyAutoDetect"));
			httpClient.SetProxyPort(StringUtil.ParseInt(connection.GetOptionString("ProxyPort"), 0));
			httpClient.SetProxyUser(connection.GetOptionString("ProxyUser"));
			httpClient.SetProxyPassword(connection.GetOptionString("ProxyPassword"));
			httpClient.SetProxySslType(StringUtil.IfEmpty(connection.GetOptionString("ProxySSLType"), "auto"));
			httpClient.SetProxyAuthScheme(connection.GetOptionString("ProxyAuthScheme"));
			httpClient.SetProxyExceptions(connection.GetOptionString("ProxyExceptions"));
			httpClient.SetFirewallServer(connection.GetOptionString("FirewallServer"));
			httpClient.SetFirewallPort(StringUtil.ParseInt(connection.GetOptionString("FirewallPort"), 0));
			httpClient.SetFirewallUser(connection.GetOptionString("FirewallUser"));
			httpClient.SetFirewallPassword(connection.GetOptionString("FirewallPassword"));
			httpClient.SetFirewallType(StringUtil.IfEmpty(connection.GetOptionString("FirewallType"), ""));
			// SSLServerCert takes precedence, and SSLCert is read only when it is empty.
			String sslToUse = connection.GetOptionString("SSLServerCert");
			if (StringUtil.IsNullOrEmpty(sslToUse)) {
				sslToUse = connection.GetOptionString("SSLCert");
			}
			httpClient.SetServerCert(sslToUse);
			httpClient.SetClientCert(connection.GetOptionString("SSLClientCert"));
			httpClient.SetClientCertPassword(connection.GetOptionString("SSLClientCertPassword"));
			httpClient.SetClientCertSubject(StringUtil.IsNullOrEmpty(connection.GetOptionString("SSLClientCertSubject")) ? "*" : connection.GetOptionString("SSLClientCertSubject"));
			httpClient.SetClientCertType(connection.GetOptionString("SSLClientCertType"));
			httpClient.SetSecurityOption(connection.GetOptionString(""));

			if (connection.GetRawSetting(ConnectionOption.HttpInBufferSize) != null) {
				// The raw setting is unboxed with an int cast, so it must hold an Int32.
				httpClient.SetInBufferSize((int)connection.GetRawSetting(ConnectionOption.HttpInBufferSize));
			}

			// Optional Values that dont change.
			httpClient.SetLocalHost(connection.GetOptionString("localhost"));

			httpClient.SetUserAgent(connection.GetOptionString("UserAgent"));
			if (!StringUtil.IsNullOrEmpty(connection.GetOptionString("RetryStatusCodes"))) {
				// The codes are split on commas and each one is converted with StringUtil.ToInt,
				// so "429,503" gives {429, 503}.
				String[] tmp = StringUtil.SplitBy(connection.GetOptionString("RetryStatusCodes"), ",");
				Int32[] values = new Int32[tmp.Length];
				for (Int32 codeIndex = 0; codeIndex < tmp.Length; codeIndex++) {
					values[codeIndex] = StringUtil.ToInt(tmp[codeIndex]);
				}
				httpClient.SetRetryStatusCodes(values);
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetOptionString("KeyNotFoundStatusCodes"))) {
				String[] tmp = StringUtil.SplitBy(connection.GetOptionString("KeyNotFoundStatusCodes"), ",");
				Int32[] values = new Int32[tmp.Length];
				for (Int32 codeIndex = 0; codeIndex < tmp.Length; codeIndex++) {
					values[codeIndex] = StringUtil.ToInt(tmp[codeIndex]);
				}
				httpClient.SetKeyNotFoundStatusCodes(values);
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetOptionString("PlatformErrors"))) {
				httpClient.SetPlatformErrors(StringUtil.SplitBy(connection.GetOptionString("PlatformErrors"), ","));
			}
			// setup and parse custom headers - look for \\r\\n newlines
			if ((!StringUtil.IsNullOrEmpty(connection.GetOptionString("customheaders"))) && (includeExtras)) {
				// Headers are parsed by the same rules as in AddConnectionOptions, but here they
				// are added as real headers instead of attributes.
				String[] headers = StringUtil.Split(StringUtil.Replace(connection.GetOptionString("customheaders"), "\\r\\n", "\n"), '\n');
				for (Int32 headerIndex = 0; (headerIndex < headers.Length); headerIndex++) {
					headers[headerIndex] = headers[headerIndex].Replace("\r", "");
					Int32 offset = headers[headerIndex].IndexOf(':');
					if ((offset > 0 && headers[headerIndex].Length > offset + 1)) {
						String name = headers[headerIndex].Substring(0, offset);
						if ((headers[headerIndex][offset + 1] == ' ')) {
							offset++;
						}
						String value = headers[headerIndex].Substring(offset + 1);
						httpClient.AddHeader(name, value);
					}
				}
			}
			// setup default lib attributes
			if ((!StringUtil.IsNullOrEmpty(connection.GetOptionString("charset")))) {
				httpClient.SetCharset(connection.GetOptionString("charset"));
			}
			if ((!StringUtil.IsNullOrEmpty(connection.GetOptionString("retryoncommonerror")))) {
				httpClient.SetRetryOnCommonError(StringUtil.ParseBool(connection.GetOptionString("retryoncommonerror"), true));
			}

			if ((!StringUtil.IsNullOrEmpty(connection.GetOptionString("platformerrors")))) {
				String[] tmp = StringUtil.SplitItems(connection.GetOptionString("platformerrors"), true);
				httpClient.SetPlatformErrors(tmp);
			}
			if ((!StringUtil.IsNullOrEmpty(connection.GetOptionString("encodingsensitiveattributes")))) {
				httpClient.SetEncodeSensitiveAttributes(StringUtil.ParseBool(connection.GetOptionString("encodingsensitiveattributes"), false));
			}
			if ((!StringUtil.IsNullOrEmpty(connection.GetOptionString("encodingsensitivepostdata")))) {
				httpClient.SetEncodeSensitivePostData(StringUtil.ParseBool(connection.GetOptionString("encodingsensitivepostdata"), false));
			}

			//
			//   Connection properties
			//
			httpClient.SetHttpTestFile(connection.GetOptionString("HTTPTestFile"));
			httpClient.SetHttpTestFileIsByteData(StringUtil.ParseBool(connection.GetOptionString("HttpTestFileIsByteData"), httpClient.GetHttpTestFileIsByteData()));
			String generateHTTPTestFile = connection.GetOptionString("GenerateHTTPTestFile");
			String generateHTTPTestFileParams = connection.GetOptionString("GenerateHTTPTestFileParams");
			if ((!StringUtil.IsNullOrEmpty(generateHTTPTestFile))) {
				httpClient.SetTestFileRecorder(HttpTestRecorder.Create(generateHTTPTestFile, generateHTTPTestFileParams));
			}

			// Auth
			httpClient.SetUser(connection.GetOptionString("user"));
			httpClient.SetPassword(connection.GetOptionString("password"));
			httpClient.SetUseNtlmV1(connection.GetBoolOption("UseNTLMv1", false));
			httpClient.SetCredentialValue(connection.GetOptionString(""));

			httpClient.SetKerberosSpn(connection.GetOptionString("kerberosspn"));
			httpClient.SetKerberosRealm(connection.GetOptionString("KerberosRealm"));
			httpClient.SetKerberosKdc(connection.GetOptionString("KerberosKDC"));
			httpClient.SetKerberosServiceRealm(connection.GetOptionString("KerberosServiceRealm"));
			httpClient.SetKerberosServiceKdc(connection.GetOptionString("KerberosServiceKDC"));
			httpClient.SetKerberosToken(connection.GetOptionString("kerberostoken"));
			if (!(StringUtil.IsNullOrEmpty(connection.GetOptionString("KerberosTicketCache")))) {
				httpClient.SetKerberosTicketCache(connection.GetOptionString("KerberosTicketCache"));
			} else {
				// As in AddConnectionOptions, KRB5CCNAME is used only when it is set and names a
				// path that exists.
				String ticketCache = GetEnvironmentOrDefault("KRB5CCNAME", null, connection.GetLogger());
				if (!(StringUtil.IsNullOrEmpty(ticketCache) || (!StringUtil.PathExists(ticketCache)))) {
					httpClient.SetKerberosTicketCache(ticketCache);
				}
			}
			httpClient.SetKerberosKeytabFile(connection.GetOptionString("kerberoskeytabfile"));
			// An empty KerberosEncryptionTypes option uses the fixed list shown.
			httpClient.SetKerberosEncryptionTypes(StringUtil.IfEmpty(connection.GetOptionString("KerberosEncryptionTypes"), "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5"));
			httpClient.SetKerberosUseTcp(StringUtil.ToBoolean(connection.GetOptionString("KerberosUseTCP"), true));

			// Set cookies
			if (StringUtil.IsNullOrEmpty(connection.GetOptionString("cookies"))) {
			} else {
				// Cookies are parsed as in AddCookies: pieces without '=' are skipped, and a
				// trailing '=' gives an empty value.
				String[] cookies = StringUtil.Split(connection.GetOptionString("cookies"), ';');
				for (Int32 cookieIndex = 0; cookieIndex < cookies.Length; cookieIndex++) {
					String nextCookie = cookies[cookieIndex].Trim();
					if (nextCookie.IndexOf('=') > -1) {
						String nextCookieName = LikeMatcher.Slice(nextCookie, 0, nextCookie.IndexOf('='));
						String nextCookieValue = "";
						if (nextCookie.IndexOf('=') < (nextCookie.Length - 1)) {
							nextCookieValue = LikeMatcher.Slice(nextCookie, nextCookie.IndexOf('=') + 1);
						}
						httpClient.AddCookie(nextCookieName, nextCookieValue);
					}
				}
			}

			// Persetup logging...
			if ((!StringUtil.IsNullOrEmpty(connection.GetOptionString("Verbosity")))) {
				// The log file, request and response hiding, and sensitive-parameter masking are
				// set only when Verbosity is set; without it, those options are ignored.
				httpClient.SetLogFile(connection.GetOptionString("Logfile"));
				httpClient.SetVerbosity(connection.GetOptionString("Verbosity"));
				httpClient.SetHideRequest(StringUtil.ParseBool(connection.GetOptionString("hidingrequest"), false));
				httpClient.SetHideResponse(StringUtil.ParseBool(connection.GetOptionString("hidingresponse"), false));
                SqlBuilder sensitiveURLParams = new SqlBuilder();
                foreach (String str in ProviderInfo.GetSecretKeys())
                {
                    if (sensitiveURLParams.GetLength() > 0)
                    {
                        sensitiveURLParams.Append(",");
                    }
                    sensitiveURLParams.Append(str);
                }
                foreach (String str in ProviderInfo.GetPasswordKeys())
                {
                    if (sensitiveURLParams.GetLength() > 0)
                    {
                        sensitiveURLParams.Append(",");
                    }
                    sensitiveURLParams.Append(str);
                }
                if (!StringUtil.IsNullOrEmpty(sensitiveURLParams.ToString()))
				{
					httpClient.SetSensitiveParams(sensitiveURLParams.ToString());
					// With the basic auth scheme, the Authorization header is also added to the
					// hidden headers.
					if (httpClient.GetAuthScheme() != null && StringUtil.EqualsIgnoreCase(httpClient.GetAuthScheme(), "basic")) {
						httpClient.GetHiddenHeaders().Add("Authorization");
					}
				}
			}

			//record to file...
			String recordtofilevalue = connection.GetOptionString("recordtofile");
			if ((!StringUtil.IsNullOrEmpty(recordtofilevalue))) {
				httpClient.AddConfig("RecordToFile=\"" + recordtofilevalue + "\"");
			}

			// UseInternalSecurityAPI takes precedence; UseManagedSecurityAPI is checked only when
			// the internal option is not true.
			if ((StringUtil.ParseBool(connection.GetOptionString("UseInternalSecurityAPI"), false))) {
				httpClient.AddConfig("UseInternalSecurityAPI=true");
			} else {
				if ((StringUtil.ParseBool(connection.GetOptionString("UseManagedSecurityAPI"), false))) {
					httpClient.AddConfig("UseManagedSecurityAPI=true");
				}
			}

			if ((StringUtil.ParseBool(connection.GetOptionString("UsePlatformHTTP"), false))) {
				httpClient.AddConfig("UsePlatformHTTPClient=true");
			}

			// Pass SSLEnabledProtocols if set
			if ((!StringUtil.IsNullOrEmpty(connection.GetOptionString("SSLEnabledProtocols")))) {
				httpClient.AddConfig("SSLEnabledProtocols=" + connection.GetOptionString("SSLEnabledProtocols"));
			}

			// Pass PreAuthenticate if set
			if ((StringUtil.ParseBool(connection.GetOptionString("PreAuthenticate"), false))) {
				httpClient.AddConfig("PreAuthenticate=true");
			}

			// Pass PostDataAfterNegotiate if set
			if ((!StringUtil.IsNullOrEmpty(connection.GetOptionString("PostDataAfterNegotiate")))) {
				httpClient.AddConfig("PostDataAfterNegotiate=" + StringUtil.ParseBool(connection.GetOptionString("PostDataAfterNegotiate"), true));
			}

			// Fire Start Request event regardless of whether or not other event handlers
			// are set up, this assists in various provider scenarios.
			httpClient.AddConfig("AlwaysFireStartTransfer=" + StringUtil.ParseBool(connection.GetOptionString("AlwaysFireStartTransfer"), true));

			// intconfig keys are handled as in AddConnectionOptions but added as plain name=value
			// config entries. An empty name or value throws after the request was partly
			// configured.
			using (ColumnEnumerator<String> configKeys = connection.GetCachedNames().CreateEnumerator()) {
				while (configKeys.MoveNext()) {
					String nextKey = configKeys.Current;
					if (nextKey != null && nextKey.StartsWith("intconfig")) {
						String nextConfigName = LikeMatcher.Slice(nextKey, "IntConfig".Length);
						String nextConfigValue = connection.GetOptionString(nextKey);
						if (!(StringUtil.IsNullOrEmpty(nextConfigName) || StringUtil.IsNullOrEmpty(nextConfigValue))) {
							httpClient.AddConfig(nextConfigName + "=" + nextConfigValue);
						} else {
							throw new CdcException("Connection Exception", "Internal config name and value cannot be empty.");
						}
					}
				}
			}

			return httpClient;
		}

		/// <summary>
		/// Determine whether the value is listed in the configured value list
		/// of the session.
		/// </summary>
		public static Boolean ContainsValue(ISessionContext session, String value)
		{
			// An absent or empty AllowedValues list gives false. Otherwise the value must appear
			// in the list, as decided by StringUtil.IndexOf.
			String[] values = session.GetOptionListOrDefault(ConnectionOption.AllowedValues, null);
			if (values != null && values.Length > 0) {
				return StringUtil.IndexOf(values, value) > (-1);
			}
			return false;
		}

		/// <summary>
		/// Return an index name for the column that includes the catalog and
		/// schema names when present.
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		public static String GetIndexName(IColumnInfo column)
		{
			// All key columns get the PRIMARYKEY part and non-key columns their own name, so a
			// single index name covers every key column of a table.
			return BuildIndexName(column.GetCatalog(), column.GetSchema(), column.GetTable(), (column.IsKey() ? "PRIMARYKEY" : column.GetName()));
		}

		/// <summary>
		/// Return an upper case index name built from the catalog, schema,
		/// table and column names, with dots replaced by underscores.
		/// </summary>
		/// <param name="catalog"></param>
		/// <param name="schema"></param>
		/// <param name="table"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		public static String BuildIndexName(String catalog, String schema, String table, String column)
		{
			SqlBuilder buff = new SqlBuilder();
			// Empty catalog or schema parts are left out together with their underscore. The whole
			// name is upper-cased and dots become underscores, so schema sales, table a.b and
			// column id give SALES_A_B_ID_INDEX.
			if ((!StringUtil.IsNullOrEmpty(catalog))) {
				buff.Append(catalog).Append("_");
			}
			if ((!StringUtil.IsNullOrEmpty(schema))) {
				buff.Append(schema).Append("_");
			}
			buff.Append(table).Append("_").Append(column).Append("_INDEX");
			String indexName = buff.ToString().ToUpper();
			if ((StringUtil.Contains(indexName, ".", false))) {
				indexName = StringUtil.Replace(indexName, ".", "_");
			}
			return indexName;
		}

		public static Byte[] ComputeMd5(Byte[] content)
		{
			// Delegates to ComputeHash with MD5.
			Byte[] hash = ComputeHash("MD5", content);
			return hash;
		}

		public static Byte[] ComputeHash(String algorithm, Byte[] content)
		{
			try {
				HashEngine digest = new HashEngine();
				// Hyphenated names such as SHA-256 become the engine's names, and the SHA3 forms
				// also set SHA3Version=2 first. Matching ignores case, and any other name, such as
				// MD5 or SHA256, passes through unchanged. Every failure is wrapped in a
				// WrappedException.
				if ((StringUtil.EqualsIgnoreCase(algorithm, "SHA-1"))) {
					algorithm = "SHA1";
				} else {
					if ((StringUtil.EqualsIgnoreCase(algorithm, "SHA-256"))) {
						algorithm = "SHA256";
					} else {
						if ((StringUtil.EqualsIgnoreCase(algorithm, "SHA-384"))) {
							algorithm = "SHA384";
						} else {
							if ((StringUtil.EqualsIgnoreCase(algorithm, "SHA-512"))) {
								algorithm = "SHA512";
							} else {
								if ((StringUtil.EqualsIgnoreCase(algorithm, "SHA3-224"))) {
									digest.AddConfig("SHA3Version=2");
									algorithm = "SHA3_224";
								} else {
									if ((StringUtil.EqualsIgnoreCase(algorithm, "SHA3-256"))) {
										digest.AddConfig("SHA3Version=2");
										algorithm = "SHA3_256";
									} else {
										if ((StringUtil.EqualsIgnoreCase(algorithm, "SHA3-384"))) {
											digest.AddConfig("SHA3Version=2");
											algorithm = "SHA3_384";
										} else {
											if ((StringUtil.EqualsIgnoreCase(algorithm, "SHA3-512"))) {
												digest.AddConfig("SHA3Version=2");
												algorithm = "SHA3_512";
											}
										}
									}
								}
							}
						}
					}
				}

				// Output encoding is turned off, then algorithm, input and Compute are applied in
				// that order; the result is read only after Compute.
				digest.SetEncodeOutput(false);
				digest.SetAlgorithm(algorithm);
				digest.SetInput(content);
				digest.Compute();
				Byte[] hashedData = digest.GetResult();
				return hashedData;
			} catch (Exception ex) {
				throw new WrappedException(ex);
			}
		}

		public static Byte[] ComputeHmac(String algorithm, Byte[] key, Byte[] content)
		{
			try {
				// The algorithm name is passed on unconverted, so hyphenated forms are not
				// rewritten here as they are in ComputeHash. The key is set before Compute.
				HashEngine digest = new HashEngine();
				digest.SetEncodeOutput(false);
				digest.SetAlgorithm(algorithm);
				digest.SetKey(key);
				digest.SetInput(content);
				digest.Compute();
				Byte[] hashedData = digest.GetResult();
				return hashedData;
			} catch (Exception ex) {
				throw new WrappedException(ex);
			}
		}

		public static Byte[] GetRandomBytes(Int32 length)
		{
			RandomBytesGenerator generator = new RandomBytesGenerator();
			// Requests length bytes at strength level 3 and returns the generator's bytes after
			// Generate.
			generator.SetLength(length);
			generator.SetStrength(3);
			generator.Generate();
			Byte[] bytes = generator.GetBytes();
			return bytes;
		}

		/// <summary>
		/// Parse the references of a column into foreign key entries. Each
		/// reference may be preceded by a name and "=", and several references
		/// are separated by commas.
		/// </summary>
		/// <param name="column"></param>
		/// <param name="referenceCounts"></param>
		/// <returns></returns>
		public static IForeignKeyInfo[] ParseReferences(IColumnInfo column, ConnectionContext3 referenceCounts)
		{
			// Parses the column's reference text into one foreign key entry per comma-separated
			// reference. An empty text returns MetaHelper's shared empty array. referenceCounts is
			// owned by the caller and may be shared across calls, keeping names unique across
			// columns.
			String owner = column.GetReferences();
			if (StringUtil.IsNullOrEmpty(owner)) {
				return MetaHelper.EmptyForeignKeys;
			} else {
				ForeignKeyList foreignKeys = new ForeignKeyList();
				SqlText reference = new SqlText(owner);
				while (true) {
					String referenceName = null;
					NodeList<String> ownerPieces = new NodeList<String>(4);
					ParameterToken token = reference.GetCurrent();
					ParameterToken nextToken = reference.PeekNext();
					// A token followed by '=' is an explicit reference name, and parsing moves
					// past it to the dotted path.
					if (((nextToken.Kind == TokenKind.Operator) && nextToken.Text.Equals("="))) {
						referenceName = token.Text;
						reference.Advance();
						token = reference.GetCurrent();
					}
					// processing schema.table.column::outer.inner = value
					do {
						// Collects dot-separated parts until the token after a part is not a dot.
						// That peeked token is kept for the comma test at the end of the loop.
						ownerPieces.Add(token.Text);
						token = reference.PeekNext();
						// Bottom of the dotted list
						if (!token.Equals(ParameterToken.Dot)) {
							break;
						}
						reference.Advance();
						token = reference.GetCurrent();
					} while (token != null && !token.IsEnd());
					String schemaName = null;
					String tagName = null;
					String outerName = null;
					String innerName = null;
					Int32 ownerCount = ownerPieces.GetCount();
					// Parts are read from the right: the last is inner, then outer, tag and
					// schema. So a.b.c gives tag a, outer b and inner c with no schema; parts
					// further left than four are ignored.
					if (ownerCount > 0) {
						innerName = ownerPieces.GetAt(ownerCount - 1);
					}
					if (ownerCount > 1) {
						outerName = ownerPieces.GetAt(ownerCount - 2);
					}
					if (ownerCount > 2) {
						tagName = ownerPieces.GetAt(ownerCount - 3);
					}
					if (ownerCount > 3) {
						schemaName = ownerPieces.GetAt(ownerCount - 4);
					}

					// Clean up our sortby field...
					String cleanPath = MetaHelper.BuildPath(schemaName, tagName, outerName, innerName);

					// Default the reference name.
					if (StringUtil.IsNullOrEmpty(referenceName)) {
						referenceName = MetaHelper.BuildReferenceName(column, schemaName, tagName, outerName, innerName);
					}

					// Make sure the name will be unique...
					Int16 cnt = 1;
					if ((referenceCounts.ContainsKey(referenceName))) {
						cnt += (Int16)referenceCounts.Get(referenceName);
					}
					referenceCounts.Put(referenceName, cnt);

					// Create us a new object to service this operation...
					foreignKeys.Add(new IForeignKeyInfo(cnt, schemaName, tagName, outerName, innerName, column.GetCatalog(), column.GetSchema(), column.GetTable(), column.GetName(), cleanPath, referenceName, 7, null));

					// Continue while further references follow.
					if (!(token != null && token.Text.Equals(","))) {
						break;
					}

					// Moves past the comma so the next pass starts at the next reference's first
					// token.
					reference.Advance();
				}
				return foreignKeys.ToArray();
			}
		}

		/// <summary>
		/// Get the file utility associated with this Connection.
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		public static FileUtil GetFileUtil(IDocumentEditor table)
		{
			// The table's connection object must be a DataConnection; another type throws
			// InvalidCastException, and a null object throws NullReferenceException.
			return (FileUtil) ((DataConnection)table.GetObject("connection")).GetResourceManager().Fetch("fileutil");
		}

		/// <summary>
		/// Get the file utility associated with this Connection.
		/// </summary>
		/// <param name="connection"></param>
		/// <returns></returns>
		public static FileUtil GetFileUtilFromConnection(DataConnection connection)
		{
			return (FileUtil) connection.GetResourceManager().Fetch("fileutil");
		}

		/// <summary>
		/// Get the state store for this table.
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		public static IFileCache GetStateStore(IDocumentEditor table)
		{
			// Casting a missing (null) statestore entry gives null rather than throwing.
			return (IFileCache) table.GetObject("statestore");
		}

		/// <summary>
		/// Read an environment variable, falling back to the default when it
		/// cannot be read.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <param name="logger"></param>
		/// <returns></returns>
		public static String GetEnvironmentOrDefault(String name, String defaultValue, ILogSink2 logger)
		{
			String value;
			try {
				// The default is used only when reading the variable throws; a variable that is
				// simply not set returns null, not defaultValue. A failure is logged as a warning
				// when a logger is given.
				value = System.Environment.GetEnvironmentVariable(name);
			} catch (Exception ex) {
				value = defaultValue;
				if (null != logger) {
					logger.WriteEntry((2), "[ |Q-Id]\t[INFO|Messag] ", MessageFormatter.Format("Warning: {0}", StringUtil.GetMessage(ex)), "INFO", "Messag");
				}
			}
			return value;
		}

		/// <summary>
		/// Escapes backslashes in a value.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static String EscapeBackslashes(String value)
		{
			String escaped;
			// Doubles every backslash and leaves other characters alone, so backslashes that are
			// already doubled are doubled again. Null and empty input are returned unchanged.
			if (StringUtil.IsNullOrEmpty(value)) {
				escaped = value;
			} else {
				SqlBuilder buffer = new SqlBuilder();
				for (Int32 idx = 0; (idx < value.Length); idx++) {
					char curChar = (char)value[idx];
					if ((curChar == '\\')) {
						buffer.Append('\\');
					}
					buffer.Append(curChar);
				}
				escaped = buffer.ToString();
			}
			return escaped;
		}
	}
}
