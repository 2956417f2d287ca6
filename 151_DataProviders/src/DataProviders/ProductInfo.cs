/*
 * Answers questions about the driver product: fixed names and versions, keyword and operator
 * lists, groups of property names that hold secrets, passwords or OAuth state, and single product
 * properties looked up by name. GetKeywordList and GetOperators build their result on the first
 * call and cache it in a static field; only the keyword list is built under a lock.
 * GetProductProperty walks a chain of KeywordValidator.QO checks and returns the value belonging
 * to the first check that passes. ResolveSource hands alias lookup to ProviderRegistry.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace DataProviders
{
	internal sealed class ProductInfo
	{
		/// <summary>
		/// Takes syncRoot through Monitor.Enter with a taken flag, so the finally block releases
		/// the lock only if it was actually acquired. The string is set once and the same instance
		/// is returned afterwards. It ends with a comma, so splitting it on commas gives an empty
		/// last element.
		/// </summary>
		public static string GetKeywordList()
		{
			bool flag = false;
			string result;
			try
			{
				Monitor.Enter(ProductInfo.syncRoot, ref flag);
				if (ProductInfo.keywordList == null)
				{
					ProductInfo.keywordList = "aggs,count,countdistinct,having,orderby,limit,like,distinct,groupby,jsonextract,xmlextract,create,alter,drop,select,insert,update,delete,merge,bulkinsert,bulkupdate,bulkdelete,joins,innerjoins,outerjoins,fullouterjoin,crossjoins,commajoins,subqueries,multiplecats,multipleschemas,";
				}
				result = ProductInfo.keywordList;
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(ProductInfo.syncRoot);
				}
			}
			return result;
		}

		public static string[] GetOperators()
		{
			// Builds the twelve operators on the first call and caches them. The cached array
			// itself is returned, not a copy, so changing an element of it changes what every
			// later caller sees.
			bool flag = ProductInfo.operators == null;
			if (flag)
			{
				List<string> list = new List<string>();
				list.Add("=");
				list.Add(">");
				list.Add("<");
				list.Add(">=");
				list.Add("<=");
				list.Add("<>");
				list.Add("!=");
				list.Add("LIKE");
				list.Add("IN");
				list.Add("NOT IN");
				list.Add("AND");
				list.Add("OR");
				ProductInfo.operators = list.ToArray();
			}
			return ProductInfo.operators;
		}

		/// <summary>
		/// Returns null when the alias is unknown or maps to no source; FindSourceByAlias does all
		/// the matching.
		/// </summary>
		public static SourceInfo ResolveSource(string alias)
		{
			SourceInfo source = ProviderRegistry.FindSourceByAlias(alias);
			return source;
		}

		/// <summary>
		/// Returns the shared array, not a copy.
		/// </summary>
		public static string[] GetPrimarySecretKeys()
		{
			string[] result = ProductInfo.secretKeys;
			return result;
		}

		/// <summary>
		/// Returns the shared array, not a copy.
		/// </summary>
		public static string[] GetPasswordKeys()
		{
			string[] result = ProductInfo.passwordKeys;
			return result;
		}

		/// <summary>
		/// Concatenates into a fresh array: with 15 secret keys and 6 password keys the result has
		/// 21 entries, secretKeys at indexes 0 to 14 followed by passwordKeys at 15 to 20.
		/// </summary>
		public static string[] GetAllSecretKeys()
		{
			string[] array = new string[ProductInfo.secretKeys.Length + ProductInfo.passwordKeys.Length];
			Array.Copy(ProductInfo.secretKeys, 0, array, 0, ProductInfo.secretKeys.Length);
			Array.Copy(ProductInfo.passwordKeys, 0, array, ProductInfo.secretKeys.Length, ProductInfo.passwordKeys.Length);
			return array;
		}

		public static string[] GetOAuthKeys()
		{
			string[] result = ProductInfo.oauthKeys;
			return result;
		}

		/// <summary>
		/// Returns a shared zero-length array, so callers can loop over the result without a null
		/// check.
		/// </summary>
		public static string[] GetEmptyKeys()
		{
			string[] result = ProductInfo.emptyKeys;
			return result;
		}

		/// <summary>
		/// Passes the setting string to T on a new SettingsCollection, which is not kept
		/// afterwards.
		/// </summary>
		public static void EnableFipsMode()
		{
			new SettingsCollection().T("UseFIPSCompliantAPI=true");
		}

		/// <summary>
		/// Tries each property name in a fixed order with KeywordValidator.QO and returns the value
		/// for the first check that passes; if none passes, the result is null. Most values are
		/// constants, while NodeId, Location, Environment, DefaultLocation and SNO are computed at
		/// the time they are asked for.
		/// </summary>
		public static string GetProductProperty(string name)
		{
			bool flag = KeywordValidator.QO("Product", name);
			string result;
			if (flag)
			{
				result = ProductInfo.Description;
			}
			else
			{
				flag = KeywordValidator.QO("Edition", name);
				if (flag)
				{
					result = ProductInfo.ProtocolName;
				}
				else
				{
					flag = KeywordValidator.QO("Version", name);
					if (flag)
					{
						// This literal is separate from FullVersion, so changing FullVersion does
						// not change what this returns.
						result = "24.0.9175.0";
					}
					else
					{
						flag = KeywordValidator.QO("Datasource", name);
						if (flag)
						{
							result = ProductInfo.DataSourceName;
						}
						else
						{
							flag = KeywordValidator.QO("NodeId", name);
							if (flag)
							{
								result = DataProviders.j.v();
							}
							else
							{
								flag = KeywordValidator.QO("HelpURL", name);
								if (flag)
								{
									result = "https://docs.example/help/LKK/odbc/default.htm";
								}
								else
								{
									flag = KeywordValidator.QO("SKU", name);
									if (flag)
									{
										result = "LKK";
									}
									else
									{
										flag = KeywordValidator.QO("Lang", name);
										if (flag)
										{
											result = "en";
										}
										else
										{
											flag = KeywordValidator.QO("License", name);
											if (flag)
											{
												result = "";
											}
											else
											{
												flag = KeywordValidator.QO("Location", name);
												if (flag)
												{
													// Path of the assembly file that contains this code,
													// found through reflection.
													result = Assembly.GetExecutingAssembly().Location;
												}
												else
												{
													flag = KeywordValidator.QO("Environment", name);
													if (flag)
													{
														// Version of the running common language runtime, as
														// a string.
														result = Environment.Version.ToString();
													}
													else
													{
														flag = KeywordValidator.QO("DataSyncVersion", name);
														if (flag)
														{
															result = "Standard";
														}
														else
														{
															flag = KeywordValidator.QO("DataSyncCategory", name);
															if (flag)
															{
																result = "Source,Cloud Destination";
															}
															else
															{
																flag = KeywordValidator.QO("AppCfg", name);
																if (flag)
																{
																	result = "OAUTH_WEB";
																}
																else
																{
																	flag = KeywordValidator.QO("DefaultLocation", name);
																	if (flag)
																	{
																		result = ProductInfo.GetDefaultSchemaLocation();
																	}
																	else
																	{
																		flag = KeywordValidator.QO("RealDB", name);
																		if (flag)
																		{
																			result = "false";
																		}
																		else
																		{
																			flag = KeywordValidator.QO("MarketingCategory", name);
																			if (flag)
																			{
																				result = "database";
																			}
																			else
																			{
																				flag = KeywordValidator.QO("WhiteLabel", name);
																				if (flag)
																				{
																					result = "false";
																				}
																				else
																				{
																					flag = KeywordValidator.QO("SNO", name);
																					if (!flag)
																					{
																						result = null;
																					}
																					else
																					{
																						// Any exception from t.e is swallowed, and this
																						// property then reads as null, the same as an
																						// unmatched name.
																						try
																						{
																							result = t.e(null, null, null);
																						}
																						catch (Exception)
																						{
																							result = null;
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
			}
			return result;
		}

		public static ConfigurationModel CreateDefaultConfig()
		{
			// Returns whatever the parameterless t.e produces.
			ConfigurationModel config = t.e();
			return config;
		}

		/// <summary>
		/// The %APPDATA% token is returned as it stands and is not expanded to a real folder here.
		/// </summary>
		private static string GetDefaultSchemaLocation()
		{
			return "%APPDATA%\\EvdeFen\\Databricks Data Provider\\Schema";
		}

		public static string BuildNumber = "9175";

		public static string DataSourceName = "Databricks";

		public static string LicenseCode = "LKDKA";

		public static string ComponentName = "EvdeFen.ODBC.Databricks";

		public static string ProtocolName = "odbc";

		public static string FullVersion = "24.0.9175.0";

		public static string Description = "EvdeFen ODBC Driver for Databricks 2024";

		public static string[] InternalPrefixes = new string[]
		{
			"_odbc"
		};

		/// <summary>
		/// Password property names; GetPasswordKeys returns this array, and GetAllSecretKeys
		/// appends it after secretKeys.
		/// </summary>
		private static string[] passwordKeys = new string[]
		{
			"FirewallPassword",
			"OdaPassword",
			"Password",
			"ProxyPassword",
			"PWD",
			"SSLClientCertPassword"
		};

		/// <summary>
		/// Secret property names; GetAllSecretKeys places these first.
		/// </summary>
		private static string[] secretKeys = new string[]
		{
			"AWSAccessKey",
			"AWSSecretKey",
			"AzureAccessKey",
			"AzureClientSecret",
			"OAuthAccessToken",
			"OAuthClientSecret",
			"OAuthEncryptKey",
			"OAuthRefreshToken",
			"OAuthVerifier",
			"OEMKey",
			"PLI",
			"SSLCert",
			"SSLClientCert",
			"SSLServerCert",
			"Token"
		};

		private static string[] oauthKeys = new string[]
		{
			"OAuthAccessToken",
			"OAuthExpiresIn",
			"OAuthRefreshContext",
			"OAuthRefreshToken",
			"OAuthTokenTimestamp"
		};

		private static string[] emptyKeys = new string[0];

		/// <summary>
		/// Lock object used only by GetKeywordList.
		/// </summary>
		private static object syncRoot = new object();

		/// <summary>
		/// Null until GetKeywordList first runs.
		/// </summary>
		private static string keywordList = null;

		private static string[] operators = null;

		public static bool IsInitialized = true;
	}
}
