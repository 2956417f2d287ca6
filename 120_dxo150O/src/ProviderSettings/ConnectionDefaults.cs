/*
 * Holds the driver's fixed identity strings and its groups of connection field names, and answers
 * property lookups by key. GetProperty tests each known key name against the requested key through
 * NameEncoder.OT, in a fixed order, and returns the value of the first match or null when none
 * matches. The option keyword string and the operator list are built on first request and then
 * cached in static fields. FindProvider passes the name straight to ProviderLookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ProviderSettings;

namespace ProviderSettings {
    sealed class ConnectionDefaults {
        public static string BuildNumber = "9175";
    	public static string DataSourceName = "Xero"; // Driver Display Name
    	public static string ProductCode = "DXDKA";
    	public static string ProviderName = "EvdeFen.ODBC.Xero";
    	public static string EditionName = "odbc"; // Driver Datasource & Datasource Type
    	public static string FullVersion = "24.0.9175.0";
    	public static string ProductName = "EvdeFen ODBC Driver for Xero 2024"; // Full Display Name
    
    	public static string[] ReservedSuffixes = new string[]{ "_odbc" };
    
    	/// <summary>
    	/// Password-style field names; GetAllSensitiveFields appends these after the token names.
    	/// </summary>
    	private static string[] secretFieldNames = new string[] {"FirewallPassword", "OdaPassword", "Password", "ProxyPassword", "PWD"};
    	private static string[] tokenFieldNames = new string[] {"AuthToken", "OAuthAccessToken", "OAuthClientSecret", "OAuthEncryptKey", "OAuthRefreshToken", "OAuthVerifier", "OEMKey", "PLI", "SSLCert", "SSLServerCert"};
    	private static string[] oauthFieldNames = new string[] {"OAuthAccessToken", "OAuthExpiresIn", "OAuthRefreshContext", "OAuthRefreshToken", "OAuthTokenTimestamp"};
    	private static string[] emptyNames = new string[] {};
    
    	/// <summary>
    	/// Lock object that serializes the first build of optionKeywords, so concurrent callers all
    	/// get the one cached string.
    	/// </summary>
    	private static object syncRoot = new Object();
    
    	private static string optionKeywords = null;
    	public static string GetOptionKeywords() {
    		lock(syncRoot) {
    			if (optionKeywords == null) {
    				optionKeywords = "oauth,assignedid,like,select,insert,update,delete,replicate,bulkinsert,";
    			}
    			return optionKeywords;
    		}
    	}

		public static bool IsReady = true;

		private static string[] operators = null;
    	/// <summary>
    	/// Builds the list once and stores it, so later calls return the same array instance rather
    	/// than a new copy.
    	/// </summary>
    	public static string[] GetOperators() {
    		if (operators == null) {
    			List<string> list = new List<string>();

    			// Operators;
    			list.Add("=");
    			list.Add(">");
    			list.Add("<");
    			list.Add(">=");
    			list.Add("<=");
    			list.Add("<>");
    			list.Add("!=");
    			list.Add("LIKE");

    			// Combine and/or filters;
    			list.Add("AND");
    			list.Add("OR");

    			operators = list.ToArray();
    		}
    		return operators;
    	}

    
    	public static YF FindProvider(string name) {
    		YF provider = ProviderLookup.FindProvider(name);
    		return provider;
    	}
    
    	public static string[] GetTokenFieldNames()
    	{
    		return tokenFieldNames;
    	}
    
    	public static string[] GetSecretFieldNames()
    	{
    		return secretFieldNames;
    	}
    
    	public static string[] GetAllSensitiveFields()
    	{
    		// A new array is filled on each call: the ten token names come first, then the five
    		// secret names, giving fifteen entries with no name repeated, since the two lists
    		// share none.
    		string[] props = new string[tokenFieldNames.Length + secretFieldNames.Length];
    		System.Array.Copy(tokenFieldNames, 0, props, 0, tokenFieldNames.Length);
    	    System.Array.Copy(secretFieldNames, 0, props, tokenFieldNames.Length, secretFieldNames.Length);
    	    return props;
    	}
    
    	public static string[] GetOAuthFieldNames() {
    		return oauthFieldNames;
    	}

    	public static string[] GetEmptyNames() {
    		return emptyNames;
    	}
    
    	/// <summary>
    	/// Passes the fixed setting string to r on a new OK instance; nothing is returned.
    	/// </summary>
    	public static void ApplyFipsSetting() {
    		//Flip the fips enabled flag
    		new OK().r("UseFIPSCompliantAPI=true");
    	}
    
    	/// <summary>
    	/// Branches are tried top to bottom and the first key that OT accepts decides the value; a
    	/// key matching none of them returns null.
    	/// </summary>
    	public static string GetProperty(string key) {
		    if (NameEncoder.OT("Product", key)) {
    			return ConnectionDefaults.ProductName;
    		} else if (NameEncoder.OT("Edition", key)) {
    			return ConnectionDefaults.EditionName;
    		} else if (NameEncoder.OT("Version", key)) {
    			return "24.0.9175.0";
    		} else if (NameEncoder.OT("Datasource", key)) {
    			return ConnectionDefaults.DataSourceName;
    		} else if (NameEncoder.OT("NodeId", key)) {
    			return K.e();
    		} else if (NameEncoder.OT("HelpURL", key)) {
    			return "https://docs.example/help/DXK/odbc/default.htm";
    		} else if (NameEncoder.OT("SKU", key)) {
    			return "DXK";
    		} else if (NameEncoder.OT("Lang", key)) {
    			return "en";
    		} else if (NameEncoder.OT("License", key)) {
    			return "";
		    } else if (NameEncoder.OT("Location", key)) {
			    return Assembly.GetExecutingAssembly().Location;
		    } else if (NameEncoder.OT("Environment", key)) {
			    return Environment.Version.ToString();
			} else if (NameEncoder.OT("DataSyncVersion", key)) {
			    return "Starter";
		    } else if (NameEncoder.OT("DataSyncCategory", key)) {
			    return "Source";
		    } else if (NameEncoder.OT("AppCfg", key)) {
			    return "OAUTH_WEB";
		    } else if (NameEncoder.OT("DefaultLocation", key)) {
			    return ConnectionDefaults.GetDefaultLocation();
		    } else if (NameEncoder.OT("RealDB", key)) {
			    return "false";
		    } else if (NameEncoder.OT("MarketingCategory", key)) {
			    return "accounting";
		    } else if (NameEncoder.OT("WhiteLabel", key)) {
			    return "false";
		    } else if (NameEncoder.OT("SNO", key)) {
		    	// Any exception from B.W is caught and turned into null, so the caller sees the
		    	// same result as for an unknown key.
		    	try {
			    	return B.W((bool[])null, (bool[])null, (int[])null);
		    	} catch (Exception) {
			    	return null;
		    	}
		    } else {
		    	return null;
		    }
    	}

    	public static NRR GetNodeId() {
    		NRR nodeId = B.X();
    		return nodeId;
    	}

    	/// <summary>
    	/// The path is returned with the %APPDATA% token still unexpanded; no environment variable
    	/// substitution happens here.
    	/// </summary>
    	static string GetDefaultLocation() {
    		string path = "%APPDATA%\\EvdeFen\\Xero Data Provider\\Schema";
    		return path;
    	}
    }
}
