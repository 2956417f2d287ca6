/*
 * Supplies fixed product identity, the known connection property names, the secret property lists
 * and the supported query operations for a data-access driver, and maps host aliases to
 * connection-property catalogs. Each class fills its state in a static constructor, which the
 * runtime runs once before first member access. Only the operation dictionary, the operation
 * keyword string and the comparison operator array are built later, on first call.
 * DriverSettings.FindDataSource hands an alias to ConnectorRegistry.Resolve, which finds the
 * alias's index in one array, reads the key at the same index in a second array and wraps the
 * catalog that key selects.
 */
namespace ApiScript.Translation
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	/// <summary>
	/// Holds read-only identity strings set once in the static constructor, a known-property name
	/// list and a lazily built operation lookup; the readonly fields do not change after
	/// construction.
	/// </summary>
	internal static class ProductInfo
	{
		public static readonly string FormatVersion;
		public static readonly string OdbcSpecVersion;
		public static readonly string ProductVersion;
		public static readonly string Vendor;
		public static readonly string VendorAlias;
		public static readonly string DatabaseName;
		public static readonly string ConnectorSchemaVersion;
		public static readonly string DatabaseKey;
		public static readonly string DriverDisplayName;
		public static readonly string DriverName;
		public static readonly string ProviderKey;
		public static readonly string VendorName;
		public static readonly string ConfigFileName;
		public static readonly bool UseLegacyMode;
		public static readonly int NoIndex;
		public static readonly Type ConnectionBuilderType;
		/// <summary>
		/// Stays null until the first IsSupportedOperation call; volatile so the unlocked read on
		/// the fast path sees either null or the fully filled dictionary. Only its keys are used;
		/// every value is true.
		/// </summary>
		private static volatile Dictionary<string, bool> supportedOperations;
		/// <summary>
		/// Lock object for building supportedOperations; created in the static constructor, so it
		/// exists before any caller can reach the lock.
		/// </summary>
		private static object syncRoot;
		/// <summary>
		/// Eight property names set in the static constructor; this list is separate from the
		/// secret lists in DriverSettings and does not hold the same names.
		/// </summary>
		public static readonly string[] SecureKeywords;
		static ProductInfo()
		{
			FormatVersion = "03.00.0000";
			OdbcSpecVersion = "03.50";
			ProductVersion = "24.0.9175";
			Vendor = "EvdeFen";
			// Copies Vendor, so it must stay after the Vendor assignment; placed earlier it would
			// copy null.
			VendorAlias = Vendor;
			DatabaseName = @"MongoDB";
			ConnectorSchemaVersion = "01.00.0000";
			DatabaseKey = @"MongoDB";
			DriverDisplayName = @"EvdeFen ODBC Driver for MongoDB";
			DriverName = @"EvdeFen ODBC Driver for MongoDB";
			ProviderKey = @"MongoDB";
			VendorName = "EvdeFen";
			ConfigFileName = "evdefen.odbc.mongodb.ini";
			UseLegacyMode = false;
			NoIndex = -1;
			ConnectionBuilderType = typeof(ZenraRa.MongoDBConnectionStringBuilder);
			syncRoot = new object();
			string[] keywords = new string[8];
			keywords[0] = @"FirewallPassword";
			keywords[1] = @"Password";
			keywords[2] = @"SSHClientCert";
			keywords[3] = @"SSHClientCertPassword";
			keywords[4] = @"SSHPassword";
			keywords[5] = @"SSLClientCert";
			keywords[6] = @"SSLClientCertPassword";
			keywords[7] = @"SSLServerCert";
			SecureKeywords = keywords;
			ResourceLocalizer.c(@"en");
		}
		/// <summary>
		/// Builds a fresh 141-entry array on every call, so a caller may change or sort its copy
		/// without affecting others. Names are lowercase and in ordinal alphabetical order, and one
		/// of them is dotted; adding a name means raising the array size and shifting later indexes
		/// to keep that order.
		/// </summary>
		public static string[] GetKnownProperties()
		{
			string[] names;
			names = new string[141];
			names[0] = @"allowdiskuse";
			names[1] = @"allownormalizebitasbool";
			names[2] = @"allowreadonlycolumnsinupdate";
			names[3] = @"appendzerosuffixtodecimal";
			names[4] = @"attrnamedelimiter";
			names[5] = @"authmechanism";
			names[6] = @"booleanasbit";
			names[7] = @"booleancolumnsize";
			names[8] = @"cachecommandtimeout";
			names[9] = @"cachedbhaspoolingenabled";
			names[10] = @"cacheoptions";
			names[11] = @"cacheschema";
			names[12] = @"cachestatusconnection";
			names[13] = @"cachestatusprovider";
			names[14] = @"cachetransactionsize";
			names[15] = @"charset";
			names[16] = @"checkpromptmode";
			names[17] = @"class";
			names[18] = @"clientculture";
			names[19] = @"cmklocation";
			names[20] = @"columnsizedetect";
			names[21] = @"connecttimeout";
			names[22] = @"contentbidiformatstr";
			names[23] = @"continueonerror";
			names[24] = @"convertdatetimetogmt";
			names[25] = @"createtableoninsert";
			names[26] = @"culture";
			names[27] = @"customizeddefaultcatalogname";
			names[28] = @"customizeddefaultschemaname";
			names[29] = @"customizedlog";
			names[30] = @"datestringformat";
			names[31] = @"datetimestringformat";
			names[32] = @"dbtable";
			names[33] = @"defaultbinarysize";
			names[34] = @"defaultcolumnsize";
			names[35] = @"defaultdecimalprecision";
			names[36] = @"defaultdecimalscale";
			names[37] = @"defaultlongvarcharcolumnsize";
			names[38] = @"defaulttimestampscale";
			names[39] = @"disabletelemetry";
			names[40] = @"driver";
			names[41] = @"driverconfigonly";
			names[42] = @"emptydatevalue";
			names[43] = @"enabledscripttypes";
			names[44] = @"enableexecspschemaonlyquery";
			names[45] = @"enableloosecriteriaevaluation";
			names[46] = @"enablemultipesyncs";
			names[47] = @"enablepowerbicriteriamodifier";
			names[48] = @"encalgo";
			names[49] = @"enciv";
			names[50] = @"enckey";
			names[51] = @"enckeylen";
			names[52] = @"excludeembeddedschemas";
			names[53] = @"executestoredprocforschema";
			names[54] = @"fetchsize";
			names[55] = @"generateid";
			names[56] = @"hideconnectionstringinlog";
			names[57] = @"hidecustomerdatainexceptions";
			names[58] = @"hideproperties";
			names[59] = @"identifierquotestring";
			names[60] = @"ignoretypeerrors";
			names[61] = @"ignoretypes";
			names[62] = @"includesynonyms";
			names[63] = @"invariantdecimalstring";
			names[64] = @"jar";
			names[65] = @"javatruststorepassword";
			names[66] = @"javatruststorepath";
			names[67] = @"javatruststoreprovider";
			names[68] = @"javatruststoretype";
			names[69] = @"jdbcdriverclassname";
			names[70] = @"jdbcurl";
			names[71] = @"legacyguidrepresentation";
			names[72] = @"logprefix";
			names[73] = @"maxbinarysize";
			names[74] = @"maxkeycolumnsize";
			names[75] = @"maxprecision";
			names[76] = @"maxthreads";
			names[77] = @"metadatabidiformatstr";
			names[78] = @"metadatasources";
			names[79] = @"minimumdatetime";
			names[80] = @"multiupdate";
			names[81] = @"oauthencryptkey";
			names[82] = @"objectidformat";
			names[83] = @"odadriverclass";
			names[84] = @"odajndiname";
			names[85] = @"odapassword";
			names[86] = @"odapropertyconfigid";
			names[87] = @"odaurl";
			names[88] = @"odauser";
			names[89] = @"oemkey";
			names[90] = @"periodsseparator";
			names[91] = @"pli";
			names[92] = @"preferreddateformats";
			names[93] = @"preferredtimeformats";
			names[94] = @"preloaddatalocation";
			names[95] = @"prompt";
			names[96] = @"providerpermissions";
			names[97] = @"pwd";
			names[98] = @"query";
			names[99] = @"querycache";
			names[100] = @"remarksreporting";
			names[101] = @"replaceinvaliddateswithnull";
			names[102] = @"replaceinvalidtypeswithnull";
			names[103] = @"replaceinvalidvalueswithnull";
			names[104] = @"replicateignoredeletederrors";
			names[105] = @"replicateinterval";
			names[106] = @"replicatestartdate";
			names[107] = @"reportmetadataexceptions";
			names[108] = @"returncatalog";
			names[109] = @"returnschema";
			names[110] = @"returnviewsastables";
			names[111] = @"schemacacheduration";
			names[112] = @"selectmethod";
			names[113] = @"serialization.format";
			names[114] = @"setbigstringtryclob";
			names[115] = @"singleremove";
			names[116] = @"sqldbmsname";
			names[117] = @"sqlengine";
			names[118] = @"sslcert";
			names[119] = @"strictmode";
			names[120] = @"supportaccesslinkedmode";
			names[121] = @"supportenhancedsql";
			names[122] = @"supportnativedatatype";
			names[123] = @"supportscatalogsintabledefinitions";
			names[124] = @"supportsschemasintabledefinitions";
			names[125] = @"testpooledconnection";
			names[126] = @"throwskeynotfound";
			names[127] = @"timestringformat";
			names[128] = @"transactionasbatch";
			names[129] = @"uid";
			names[130] = @"upsert";
			names[131] = @"url";
			names[132] = @"usecacheinaccesslinkedmode";
			names[133] = @"usecolumnlabelascolumnname";
			names[134] = @"usecount";
			names[135] = @"useinternalsecurityapi";
			names[136] = @"useplatformsslvalidator";
			names[137] = @"username";
			names[138] = @"userviewsschemaname";
			names[139] = @"validatestoredprocedureparameters";
			names[140] = @"webservertimeout";
			return names;
		}
		/// <summary>
		/// Lowercases operation and looks it up among 24 names; for example "GroupBy" becomes
		/// "groupby" and returns true, while "join" returns false. A null operation throws
		/// NullReferenceException from ToLower before any lookup.
		/// </summary>
		public static bool IsSupportedOperation(string operation)
		{
			// Fast path: once the dictionary is published, calls skip the lock entirely.
			if (supportedOperations != null)
			{
				return supportedOperations.ContainsKey(operation.ToLower());
			}
			lock (syncRoot)
			{
				// Rechecked under the lock because another thread may have published the
				// dictionary after the unlocked test; this keeps the build to a single run.
				if (supportedOperations == null)
				{
					Dictionary<string, bool> set = new Dictionary<string, bool>();
					set.Add(@"bulkupdate", true);
					set.Add(@"bulkdelete", true);
					set.Add(@"bulkinsert", true);
					set.Add(@"bulkupsert", true);
					set.Add(@"innerjoins", true);
					set.Add(@"aggs", true);
					set.Add(@"count", true);
					set.Add(@"distinct", true);
					set.Add(@"countdistinct", true);
					set.Add(@"orderby", true);
					set.Add(@"offset", true);
					set.Add(@"limit", true);
					set.Add(@"like", true);
					set.Add(@"groupby", true);
					set.Add(@"having", true);
					set.Add(@"jsonextract", true);
					set.Add(@"xmlextract", true);
					set.Add(@"select", true);
					set.Add(@"insert", true);
					set.Add(@"update", true);
					set.Add(@"delete", true);
					set.Add(@"drop", true);
					set.Add(@"create", true);
					set.Add(@"multipleschemas", true);
					// Assigned only after all 24 Add calls, so the unlocked reader above never
					// sees a partly filled dictionary. A duplicate key among the Add calls would
					// throw ArgumentException and leave the field null.
					supportedOperations = set;
				}
				return supportedOperations.ContainsKey(operation.ToLower());
			}
		}
		/// <summary>
		/// Passes a fixed argument and a position starting at zero by reference; the updated
		/// position is dropped. Any exception becomes an empty string, so callers cannot tell a
		/// failure from an empty result.
		/// </summary>
		public static string ReadResourceString()
		{
			try
			{
				int position;
				position = 0;
				return LicenseManager.j(15, typeof(ProductInfo), ref position);
			}
			catch (Exception)
			{
				return "";
			}
		}
	}
	/// <summary>
	/// Static driver settings and lookups, assigned in the static constructor; IsReady is set last
	/// there.
	/// </summary>
	internal sealed class DriverSettings
	{
		public static string BuildNumber;
		public static string DataSourceName;
		public static string ProductCode;
		/// <summary>
		/// Field initializer, so it is assigned before the static constructor body runs, unlike the
		/// other public fields.
		/// </summary>
		public static string RegistryKeyName = "EvdeFen.ODBC.MongoDB";
		public static string ProtocolName;
		public static string FullVersion;
		public static string DisplayName;
		public static string[] ExtensionNames;
		/// <summary>
		/// Seven password-style property names; GetSensitiveProperties hands out this same array
		/// instance.
		/// </summary>
		private static string[] sensitiveProperties;
		/// <summary>
		/// Seven certificate and key property names, none shared with sensitiveProperties.
		/// </summary>
		private static string[] restrictedProperties;
		private static string[] reservedNames;
		private static string[] optionalNames;
		private static string[] comparisonOperators;
		private static object syncRoot;
		/// <summary>
		/// Built on the first GetOperationKeywords call, under syncRoot.
		/// </summary>
		private static string operationKeywords;
		public static bool IsReady;
		/// <summary>
		/// Returns the same 24 operation names as ProductInfo's dictionary, in the same order, as
		/// one comma-joined string with a trailing comma, so String.Split(',') yields 25 parts, the
		/// last one empty.
		/// </summary>
		public static string GetOperationKeywords()
		{
			lock (syncRoot)
			{
				if (operationKeywords == null)
				{
					operationKeywords = @"bulkupdate,bulkdelete,bulkinsert,bulkupsert,innerjoins,aggs,count,distinct,countdistinct,orderby,offset,limit,like,groupby,having,jsonextract,xmlextract,select,insert,update,delete,drop,create,multipleschemas,";
				}
				return operationKeywords;
			}
		}
		/// <summary>
		/// Lazily builds a 12-entry array of uppercase operators, including the two-word "NOT IN"
		/// and the logical AND and OR. No lock is taken, so concurrent first calls may each build
		/// and assign an array with identical contents. The cached array itself is returned, so a
		/// caller's changes to it persist for every later call.
		/// </summary>
		public static string[] GetComparisonOperators()
		{
			List<string> operators;
			if (comparisonOperators == null)
			{
				operators = new List<string>();
				operators.Add(@"=");
				operators.Add(@">");
				operators.Add(@"<");
				operators.Add(@">=");
				operators.Add(@"<=");
				operators.Add(@"<>");
				operators.Add(@"!=");
				operators.Add(@"LIKE");
				operators.Add(@"IN");
				operators.Add(@"NOT IN");
				operators.Add(@"AND");
				operators.Add(@"OR");
				comparisonOperators = operators.ToArray();
			}
			return comparisonOperators;
		}
		/// <summary>
		/// Returns null when the alias is unknown or its catalog is null; see
		/// ConnectorRegistry.Resolve.
		/// </summary>
		public static DataSourceHandle FindDataSource(string alias)
		{
			return ConnectorRegistry.Resolve(alias);
		}
		public static string[] GetRestrictedProperties()
		{
			return restrictedProperties;
		}
		public static string[] GetSensitiveProperties()
		{
			return sensitiveProperties;
		}
		/// <summary>
		/// Allocates a new 14-entry array: the seven restricted names at indexes 0 to 6, then the
		/// seven sensitive names at 7 to 13. Both source arrays are set in the static constructor,
		/// so neither is null here.
		/// </summary>
		public static string[] GetAllSecretProperties()
		{
			string[] all;
			all = new string[restrictedProperties.Length + sensitiveProperties.Length];
			Array.Copy(restrictedProperties, 0, all, 0, restrictedProperties.Length);
			Array.Copy(sensitiveProperties, 0, all, restrictedProperties.Length, sensitiveProperties.Length);
			return all;
		}
		public static string[] GetReservedNames()
		{
			return reservedNames;
		}
		public static string[] GetOptionalNames()
		{
			return optionalNames;
		}
		/// <summary>
		/// Passes a single setting string to a new SettingsParser instance, which is not kept after
		/// the call.
		/// </summary>
		public static void EnableFipsMode()
		{
			new SettingsParser().HH(@"UseFIPSCompliantAPI=true");
		}
		/// <summary>
		/// Tests name against each key in a fixed order and returns the first match's value; an
		/// unknown name returns null. The "Version" branch returns a literal equal to FullVersion
		/// rather than reading the field, and "License" returns an empty string, not null.
		/// </summary>
		public static string GetProductProperty(string name)
		{
			string value;
			if (StringHelper.SY(@"Product", name))
			{
				value = DisplayName;
			}
			else
			{
				if (StringHelper.SY(@"Edition", name))
				{
					value = ProtocolName;
				}
				else
				{
					if (StringHelper.SY(@"Version", name))
					{
						value = @"24.0.9175.0";
					}
					else
					{
						if (StringHelper.SY(@"Datasource", name))
						{
							value = DataSourceName;
						}
						else
						{
							if (StringHelper.SY(@"NodeId", name))
							{
								value = NodeIdProvider.S();
							}
							else
							{
								if (StringHelper.SY(@"HelpURL", name))
								{
									value = @"https://help.example/DGK/odbc/default.htm";
								}
								else
								{
									if (StringHelper.SY(@"SKU", name))
									{
										value = @"DGK";
									}
									else
									{
										if (StringHelper.SY(@"Lang", name))
										{
											value = @"en";
										}
										else
										{
											if (StringHelper.SY(@"License", name))
											{
												value = @"";
											}
											else
											{
												if (StringHelper.SY(@"Location", name))
												{
													// Path of the assembly that holds this code, read at
													// call time.
													value = System.Reflection.Assembly.GetExecutingAssembly().Location;
												}
												else
												{
													if (StringHelper.SY(@"Environment", name))
													{
														// Version of the running common language runtime.
														value = System.Environment.Version.ToString();
													}
													else
													{
														if (StringHelper.SY(@"DataSyncVersion", name))
														{
															value = @"Standard";
														}
														else
														{
															if (StringHelper.SY(@"DataSyncCategory", name))
															{
																value = @"Source,Destination";
															}
															else
															{
																if (StringHelper.SY(@"AppCfg", name))
																{
																	value = @"CHECK_COLUMN_SUPPORTED";
																}
																else
																{
																	if (StringHelper.SY(@"DefaultLocation", name))
																	{
																		// GetDefaultLocation returns its literal as is, so
																		// the environment variable placeholder comes back
																		// unexpanded.
																		value = GetDefaultLocation();
																	}
																	else
																	{
																		if (StringHelper.SY(@"RealDB", name))
																		{
																			value = @"false";
																		}
																		else
																		{
																			if (StringHelper.SY(@"MarketingCategory", name))
																			{
																				value = @"database,nosql";
																			}
																			else
																			{
																				if (StringHelper.SY(@"WhiteLabel", name))
																				{
																					value = @"false";
																				}
																				else
																				{
																					if (StringHelper.SY(@"SNO", name))
																					{
																						// Any exception from the call is caught and reported
																						// as null, the same result as an unknown name.
																						try
																						{
																							value = LicenseManager.y(null, null, null);
																						}
																						catch (Exception)
																						{
																							value = null;
																						}
																					}
																					else
																					{
																						value = null;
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
				}
			}
			return value;
		}
		public static ProviderInfo AdoSource()
		{
			return LicenseManager.c();
		}
		private static string GetDefaultLocation()
		{
			return @"%APPDATA%\CData\MongoDB Data Provider\Schema";
		}
		/// <summary>
		/// names is reused for three arrays; each field captures its array before names is pointed
		/// at the next one.
		/// </summary>
		static DriverSettings()
		{
			BuildNumber = "9175";
			DataSourceName = @"MongoDB";
			ProductCode = @"DGDKA";
			ProtocolName = @"odbc";
			FullVersion = @"24.0.9175.0";
			DisplayName = @"EvdeFen ODBC Driver for MongoDB 2024";
			string[] names = new string[1];
			names[0] = @"_odbc";
			ExtensionNames = names;
			names = new string[7];
			names[0] = @"FirewallPassword";
			names[1] = @"OdaPassword";
			names[2] = @"Password";
			names[3] = @"PWD";
			names[4] = @"SSHClientCertPassword";
			names[5] = @"SSHPassword";
			names[6] = @"SSLClientCertPassword";
			sensitiveProperties = names;
			names = new string[7];
			names[0] = @"OAuthEncryptKey";
			names[1] = @"OEMKey";
			names[2] = @"PLI";
			names[3] = @"SSHClientCert";
			names[4] = @"SSLCert";
			names[5] = @"SSLClientCert";
			names[6] = @"SSLServerCert";
			restrictedProperties = names;
			// Empty arrays rather than null, so their getters return a zero-length array.
			reservedNames = new string[0];
			optionalNames = new string[0];
			// GetOperationKeywords locks on this object, which works because the runtime runs this
			// constructor before any static method executes.
			syncRoot = new object();
			// Set last, after every other field in this constructor is assigned.
			IsReady = true;
		}
	}
	/// <summary>
	/// Maps a host alias to a connection-property catalog through two parallel arrays indexed
	/// alike.
	/// </summary>
	internal class ConnectorRegistry
	{
		/// <summary>
		/// Names searched by Resolve; index i pairs with connectorKeys[i], so both arrays must keep
		/// the same length and order.
		/// </summary>
		public static readonly string[] AliasNames;
		private static readonly string[] connectorKeys;
		/// <summary>
		/// Linear search over AliasNames, case-insensitive under the current culture; for example
		/// "APISERVER" matches index 2, reads key "odatah" and returns a handle around
		/// PropertyCatalog.Instance. A null or unmatched alias leaves found at -1 and returns null.
		/// </summary>
		public static DataSourceHandle Resolve(string alias)
		{
			int found;
			PropertyCatalogBase settings;
			found = -1;
			for (int index = 0; index < AliasNames.Length; index++)
			{
				if (AliasNames[index].Equals(alias, System.StringComparison.CurrentCultureIgnoreCase))
				{
					found = index;
					break;
				}
			}
			if (found == -1)
			{
				return null;
			}
			// found is valid in both arrays because each holds eight entries.
			settings = GetSettings(connectorKeys[found]);
			// Covers keys GetSettings does not know and catalogs whose instance is null.
			if (settings == null)
			{
				return null;
			}
			return new DataSourceHandle(settings);
		}
		/// <summary>
		/// Compares key against each connector key in turn, ignoring case; every key in
		/// connectorKeys has a branch, and any other key returns null.
		/// </summary>
		private static PropertyCatalogBase GetSettings(string key)
		{
			if (@"ado".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return ProviderSettings3.Default;
			}
			if (@"datahubh".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionSettingsCatalog.Instance;
			}
			if (@"odatah".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return PropertyCatalog.Instance;
			}
			if (@"synch".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return MongoDbConnectionSettings.Default;
			}
			if (@"connector".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return MongoDbConnectionProperties.Instance;
			}
			if (@"xls".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return ProviderSettings.Instance;
			}
			if (@"rssis".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return ProviderSettings2.Instance;
			}
			if (@"bt".Equals(key, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return ConnectionPropertyCatalog.Instance;
			}
			return null;
		}
		static ConnectorRegistry()
		{
			// The first array holds aliases and the second their connector keys; only "ado",
			// "xls", "rssis" and "bt" are the same in both.
			string[] names = new string[8];
			names[0] = @"ado";
			names[1] = @"cloudhub";
			names[2] = @"apiserver";
			names[3] = @"sync";
			names[4] = @"arcesb";
			names[5] = @"xls";
			names[6] = @"rssis";
			names[7] = @"bt";
			AliasNames = names;
			names = new string[8];
			names[0] = @"ado";
			names[1] = @"datahubh";
			names[2] = @"odatah";
			names[3] = @"synch";
			names[4] = @"connector";
			names[5] = @"xls";
			names[6] = @"rssis";
			names[7] = @"bt";
			connectorKeys = names;
		}
	}
}
