/*
 * Maps a connection option's name to the spaced text that ConnectionOptions reports through its
 * override of OptionStore.GetDisplayName. The name can be given in compact form, such as
 * "AuthScheme", or in spaced form, such as "Auth Scheme". The lookup is one nested if-else chain
 * of 106 tests. Each test passes both spellings to StringMatcher.Compare and counts a zero result
 * as a match, and the first test that matches sets the result. A name that no test matches falls
 * through to an empty-string result. The method reads and writes no fields, so calls share no
 * state and need no order.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
namespace SharePointConnector
{
	internal sealed partial class ConnectionOptions : OptionStore
	{
		/// <summary>
		/// Accepts either spelling of an option name and returns the spaced spelling of the first
		/// entry that matches: "CallbackURL" and "Callback URL" both yield "Callback URL". The
		/// tests follow case-insensitive alphabetical order of the compact names, which is why
		/// "MaximumColumnSize" comes before "MaxLogFileCount". Numbering the tests n = 1 to 106, a
		/// match on test n costs 2n-1 Compare calls with the compact spelling and 2n with the
		/// spaced one. An input that fails every test costs 212 calls, because each failing ||
		/// evaluates both of its sides.
		/// </summary>
		public override string GetDisplayName(string aa)
		{
			// Gets exactly one assignment on every path, the final else included. C# definite
			// assignment rejects the return at the end if any path leaves ab unset, so each new
			// entry must keep an else branch that holds the rest of the chain.
			string ab;
			// Test 1, so either spelling costs at most two Compare calls: "AuthScheme" matches on
			// the first call and "Auth Scheme" on the second. || stops at the first true side, so
			// a compact match never runs the spaced comparison.
			if (StringMatcher.Compare(aa, "AuthScheme") == 0 || StringMatcher.Compare(aa, "Auth Scheme") == 0)
			{
				// Both spellings tested above store the same spaced text, so the result never
				// tells the caller which spelling was passed in.
				ab = "Auth Scheme";
			}
			else
			{
				// Test 2, reached only after both comparisons of test 1 returned nonzero.
				// "AutoCache" matches on call 3 and "Auto Cache" on call 4.
				if (StringMatcher.Compare(aa, "AutoCache") == 0 || StringMatcher.Compare(aa, "Auto Cache") == 0)
				{
					ab = "Auto Cache";
				}
				else
				{
					// Test 3, matching on call 5 or 6. The spaced form puts one space at each
					// boundary where a lowercase letter is followed by an uppercase one, so
					// "AzureEnvironment" gives "Azure Environment".
					if (StringMatcher.Compare(aa, "AzureEnvironment") == 0 || StringMatcher.Compare(aa, "Azure Environment") == 0)
					{
						ab = "Azure Environment";
					}
					else
					{
						// Test 4, matching on call 7 or 8. The two Azure entries sit side by side
						// because "AzureE" sorts before "AzureT" in the chain's alphabetical
						// order.
						if (StringMatcher.Compare(aa, "AzureTenant") == 0 || StringMatcher.Compare(aa, "Azure Tenant") == 0)
						{
							ab = "Azure Tenant";
						}
						else
						{
							// Test 5: "BatchSize" matches on call 9. "Batch Size" fails that
							// compact check and matches on call 10, and both inputs leave with the
							// same text.
							if (StringMatcher.Compare(aa, "BatchSize") == 0 || StringMatcher.Compare(aa, "Batch Size") == 0)
							{
								ab = "Batch Size";
							}
							else
							{
								// Test 6, matching on call 11 or 12. Because every matched input
								// comes out in spaced form, callers see one label per option
								// whichever spelling they stored.
								if (StringMatcher.Compare(aa, "BrowsableSchemas") == 0 || StringMatcher.Compare(aa, "Browsable Schemas") == 0)
								{
									ab = "Browsable Schemas";
								}
								else
								{
									// Tests 7 to 12 cover the six Cache names in alphabetical
									// order. This first one matches on call 13 or 14.
									if (StringMatcher.Compare(aa, "CacheConnection") == 0 || StringMatcher.Compare(aa, "Cache Connection") == 0)
									{
										ab = "Cache Connection";
									}
									else
									{
										// Test 8: "CacheDriver" first fails both comparisons of
										// the Connection test, so it matches on call 15 after 14
										// failed calls.
										if (StringMatcher.Compare(aa, "CacheDriver") == 0 || StringMatcher.Compare(aa, "Cache Driver") == 0)
										{
											ab = "Cache Driver";
										}
										else
										{
											// Test 9, matching on call 17 or 18. "Cache Location"
											// is settled here, long before the separate one-word
											// "Location" test at position 40 is reached.
											if (StringMatcher.Compare(aa, "CacheLocation") == 0 || StringMatcher.Compare(aa, "Cache Location") == 0)
											{
												ab = "Cache Location";
											}
											else
											{
												// Test 10, matching on call 19 or 20. Its ten
												// predecessors spend 18 failed calls before this
												// test starts.
												if (StringMatcher.Compare(aa, "CacheMetadata") == 0 || StringMatcher.Compare(aa, "Cache Metadata") == 0)
												{
													ab = "Cache Metadata";
												}
												else
												{
													// Test 11: "Cache Provider" fails 20 calls in tests
													// 1 to 10. Its compact check on call 21 then fails,
													// and its spaced check on call 22 matches.
													if (StringMatcher.Compare(aa, "CacheProvider") == 0 || StringMatcher.Compare(aa, "Cache Provider") == 0)
													{
														ab = "Cache Provider";
													}
													else
													{
														// Test 12, the last of the Cache group, matching on
														// call 23 or 24.
														if (StringMatcher.Compare(aa, "CacheTolerance") == 0 || StringMatcher.Compare(aa, "Cache Tolerance") == 0)
														{
															ab = "Cache Tolerance";
														}
														else
														{
															// Test 13: "Cache" sorts before "Calc", so all six
															// Cache tests run first. "CalculatedDataType"
															// matches on call 25 and splits into three words.
															if (StringMatcher.Compare(aa, "CalculatedDataType") == 0 || StringMatcher.Compare(aa, "Calculated Data Type") == 0)
															{
																ab = "Calculated Data Type";
															}
															else
															{
																// Test 14, matching on call 27 or 28. A run of
																// capitals stays one word, so the trailing "URL" is
																// kept whole and the result is "Callback URL", with
																// no space between its letters.
																if (StringMatcher.Compare(aa, "CallbackURL") == 0 || StringMatcher.Compare(aa, "Callback URL") == 0)
																{
																	ab = "Callback URL";
																}
																else
																{
																	// Test 15, matching on call 29 or 30. Short inner
																	// words keep their capital letter, so "On" stays
																	// capitalised in "Continue On Error".
																	if (StringMatcher.Compare(aa, "ContinueOnError") == 0 || StringMatcher.Compare(aa, "Continue On Error") == 0)
																	{
																		ab = "Continue On Error";
																	}
																	else
																	{
																		// Test 16, matching on call 31 or 32. The capital
																		// run "ID" stays together, so the spaced spelling
																		// tested and returned is "Create ID Columns".
																		if (StringMatcher.Compare(aa, "CreateIDColumns") == 0 || StringMatcher.Compare(aa, "Create ID Columns") == 0)
																		{
																			ab = "Create ID Columns";
																		}
																		else
																		{
																			// Test 17: an input that reaches it has already
																			// spent 32 failed calls, so "DefaultDomain" matches
																			// on call 33.
																			if (StringMatcher.Compare(aa, "DefaultDomain") == 0 || StringMatcher.Compare(aa, "Default Domain") == 0)
																			{
																				ab = "Default Domain";
																			}
																			else
																			{
																				// Test 18, matching on call 35 or 36. Three words in
																				// the compact name give two inserted spaces in
																				// "Disable Filter Limit".
																				if (StringMatcher.Compare(aa, "DisableFilterLimit") == 0 || StringMatcher.Compare(aa, "Disable Filter Limit") == 0)
																				{
																					ab = "Disable Filter Limit";
																				}
																				else
																				{
																					// Test 19, matching on call 37 or 38. Its four-word
																					// compact name gives "Enable Foreign Key Detection",
																					// three spaces inserted.
																					if (StringMatcher.Compare(aa, "EnableForeignKeyDetection") == 0 || StringMatcher.Compare(aa, "Enable Foreign Key Detection") == 0)
																					{
																						ab = "Enable Foreign Key Detection";
																					}
																					else
																					{
																						// Tests 20 to 24 are the five Firewall names,
																						// ordered Password, Port, Server, Type, User. This
																						// one matches on call 39 or 40, and it returns only
																						// the option's label; no option value is read
																						// anywhere in the method.
																						if (StringMatcher.Compare(aa, "FirewallPassword") == 0 || StringMatcher.Compare(aa, "Firewall Password") == 0)
																						{
																							ab = "Firewall Password";
																						}
																						else
																						{
																							// Test 21: "Pa" sorts before "Po", so "FirewallPort"
																							// is reached only after the Password test spends
																							// calls 39 and 40. It matches on call 41, or 42 for
																							// "Firewall Port".
																							if (StringMatcher.Compare(aa, "FirewallPort") == 0 || StringMatcher.Compare(aa, "Firewall Port") == 0)
																							{
																								ab = "Firewall Port";
																							}
																							else
																							{
																								// Test 22, matching on call 43 or 44, after the
																								// Password and Port tests of the same group.
																								if (StringMatcher.Compare(aa, "FirewallServer") == 0 || StringMatcher.Compare(aa, "Firewall Server") == 0)
																								{
																									ab = "Firewall Server";
																								}
																								else
																								{
																									// Test 23: "Firewall Type" fails 44 calls and then
																									// its own compact check on call 45. It matches on
																									// call 46.
																									if (StringMatcher.Compare(aa, "FirewallType") == 0 || StringMatcher.Compare(aa, "Firewall Type") == 0)
																									{
																										ab = "Firewall Type";
																									}
																									else
																									{
																										// Test 24 closes the Firewall group, matching on
																										// call 47 or 48.
																										if (StringMatcher.Compare(aa, "FirewallUser") == 0 || StringMatcher.Compare(aa, "Firewall User") == 0)
																										{
																											ab = "Firewall User";
																										}
																										else
																										{
																											// Test 25, matching on call 49 or 50. "Fi" sorts
																											// before "Fo", which places it after every Firewall
																											// test.
																											if (StringMatcher.Compare(aa, "FolderOption") == 0 || StringMatcher.Compare(aa, "Folder Option") == 0)
																											{
																												ab = "Folder Option";
																											}
																											else
																											{
																												// Test 26, matching on call 51 or 52. The plural
																												// "Columns" stays one word in "Get Columns
																												// Metadata".
																												if (StringMatcher.Compare(aa, "GetColumnsMetadata") == 0 || StringMatcher.Compare(aa, "Get Columns Metadata") == 0)
																												{
																													ab = "Get Columns Metadata";
																												}
																												else
																												{
																													// Test 27 opens the three Include tests, matching on
																													// call 53 or 54.
																													if (StringMatcher.Compare(aa, "IncludeDualTable") == 0 || StringMatcher.Compare(aa, "Include Dual Table") == 0)
																													{
																														ab = "Include Dual Table";
																													}
																													else
																													{
																														// Test 28, matching on call 55 or 56. Its compact
																														// name shares the "IncludeLookup" start with test
																														// 29, and the two names part only after that start,
																														// so they need separate tests.
																														if (StringMatcher.Compare(aa, "IncludeLookupColumns") == 0 || StringMatcher.Compare(aa, "Include Lookup Columns") == 0)
																														{
																															ab = "Include Lookup Columns";
																														}
																														else
																														{
																															// Test 29 holds the longest names in the chain.
																															// "IncludeLookupDisplayValueColumns" becomes the
																															// five words "Include Lookup Display Value Columns"
																															// on call 57 or 58.
																															if (StringMatcher.Compare(aa, "IncludeLookupDisplayValueColumns") == 0 || StringMatcher.Compare(aa, "Include Lookup Display Value Columns") == 0)
																															{
																																ab = "Include Lookup Display Value Columns";
																															}
																															else
																															{
																																// Test 30, matching on call 59 or 60. "OAuth" is
																																// kept as one word rather than split at its inner
																																// capital, giving "Initiate OAuth".
																																if (StringMatcher.Compare(aa, "InitiateOAuth") == 0 || StringMatcher.Compare(aa, "Initiate OAuth") == 0)
																																{
																																	ab = "Initiate OAuth";
																																}
																																else
																																{
																																	// Tests 31 to 38 are the eight Kerberos names. The
																																	// capital run "KDC" stays whole, so "KerberosKDC"
																																	// yields "Kerberos KDC" on call 61 or 62.
																																	if (StringMatcher.Compare(aa, "KerberosKDC") == 0 || StringMatcher.Compare(aa, "Kerberos KDC") == 0)
																																	{
																																		ab = "Kerberos KDC";
																																	}
																																	else
																																	{
																																		// Test 32, matching on call 63 or 64.
																																		// Case-insensitively "kd" sorts before "ke", which
																																		// is why the KDC test precedes this Keytab one.
																																		if (StringMatcher.Compare(aa, "KerberosKeytabFile") == 0 || StringMatcher.Compare(aa, "Kerberos Keytab File") == 0)
																																		{
																																			ab = "Kerberos Keytab File";
																																		}
																																		else
																																		{
																																			// Test 33: "Kerberos Realm" fails 64 calls and its
																																			// compact check on call 65, then matches on call 66.
																																			if (StringMatcher.Compare(aa, "KerberosRealm") == 0 || StringMatcher.Compare(aa, "Kerberos Realm") == 0)
																																			{
																																				ab = "Kerberos Realm";
																																			}
																																			else
																																			{
																																				// Test 34, matching on call 67 or 68. The same
																																				// capital-run rule keeps "KDC" whole after
																																				// "Service", giving "Kerberos Service KDC".
																																				if (StringMatcher.Compare(aa, "KerberosServiceKDC") == 0 || StringMatcher.Compare(aa, "Kerberos Service KDC") == 0)
																																				{
																																					ab = "Kerberos Service KDC";
																																				}
																																				else
																																				{
																																					// Test 35, matching on call 69 or 70. It differs
																																					// from test 34 only in its last word.
																																					if (StringMatcher.Compare(aa, "KerberosServiceRealm") == 0 || StringMatcher.Compare(aa, "Kerberos Service Realm") == 0)
																																					{
																																						ab = "Kerberos Service Realm";
																																					}
																																					else
																																					{
																																						// Test 36, matching on call 71 or 72. "ServiceRealm"
																																						// precedes it because "se" sorts before "sp", and
																																						// "SPN" stays one word in "Kerberos SPN".
																																						if (StringMatcher.Compare(aa, "KerberosSPN") == 0 || StringMatcher.Compare(aa, "Kerberos SPN") == 0)
																																						{
																																							ab = "Kerberos SPN";
																																						}
																																						else
																																						{
																																							// Test 37: "KerberosTicketCache" matches on call 73
																																							// and its spaced form on 74, giving three words.
																																							if (StringMatcher.Compare(aa, "KerberosTicketCache") == 0 || StringMatcher.Compare(aa, "Kerberos Ticket Cache") == 0)
																																							{
																																								ab = "Kerberos Ticket Cache";
																																							}
																																							else
																																							{
																																								// Test 38 ends the Kerberos group, matching on call
																																								// 75 or 76.
																																								if (StringMatcher.Compare(aa, "KerberosUser") == 0 || StringMatcher.Compare(aa, "Kerberos User") == 0)
																																								{
																																									ab = "Kerberos User";
																																								}
																																								else
																																								{
																																									// Test 39, matching on call 77 or 78. "LimitKeySize"
																																									// splits into three words.
																																									if (StringMatcher.Compare(aa, "LimitKeySize") == 0 || StringMatcher.Compare(aa, "Limit Key Size") == 0)
																																									{
																																										ab = "Limit Key Size";
																																									}
																																									else
																																									{
																																										// Test 40: a one-word name has no inner boundary, so
																																										// its label is the name itself. An input of
																																										// "Location" matches on call 79.
																																										if (StringMatcher.Compare(aa, "Location") == 0 || StringMatcher.Compare(aa, "Location") == 0)
																																										{
																																											ab = "Location";
																																										}
																																										else
																																										{
																																											// Test 41: "Logfile" is a single word with a
																																											// lowercase "f", so no space is added and the label
																																											// stays "Logfile". A match comes on call 81, and
																																											// "logf" sorts before "logm", which puts this test
																																											// ahead of LogModules.
																																											if (StringMatcher.Compare(aa, "Logfile") == 0 || StringMatcher.Compare(aa, "Logfile") == 0)
																																											{
																																												ab = "Logfile";
																																											}
																																											else
																																											{
																																												// Test 42, matching on call 83 or 84. "LogModules"
																																												// becomes "Log Modules".
																																												if (StringMatcher.Compare(aa, "LogModules") == 0 || StringMatcher.Compare(aa, "Log Modules") == 0)
																																												{
																																													ab = "Log Modules";
																																												}
																																												else
																																												{
																																													// Tests 43 to 46 are the Map names. A lowercase run
																																													// stays attached to the capital before it, so
																																													// "Bigint" and "Varchar" are not split. This one
																																													// matches on call 85 or 86.
																																													if (StringMatcher.Compare(aa, "MapBigintToVarchar") == 0 || StringMatcher.Compare(aa, "Map Bigint To Varchar") == 0)
																																													{
																																														ab = "Map Bigint To Varchar";
																																													}
																																													else
																																													{
																																														// Test 44, matching on call 87 or 88. "MapToInt"
																																														// becomes the three words "Map To Int".
																																														if (StringMatcher.Compare(aa, "MapToInt") == 0 || StringMatcher.Compare(aa, "Map To Int") == 0)
																																														{
																																															ab = "Map To Int";
																																														}
																																														else
																																														{
																																															// Test 45, matching on call 89 or 90. "LongVarchar"
																																															// splits into two words while "Varchar" itself stays
																																															// whole.
																																															if (StringMatcher.Compare(aa, "MapToLongVarchar") == 0 || StringMatcher.Compare(aa, "Map To Long Varchar") == 0)
																																															{
																																																ab = "Map To Long Varchar";
																																															}
																																															else
																																															{
																																																// Test 46, matching on call 91 or 92. "WVarchar"
																																																// stays one word, so the label is "Map To WVarchar"
																																																// and not "Map To W Varchar".
																																																if (StringMatcher.Compare(aa, "MapToWVarchar") == 0 || StringMatcher.Compare(aa, "Map To WVarchar") == 0)
																																																{
																																																	ab = "Map To WVarchar";
																																																}
																																																else
																																																{
																																																	// Test 47, matching on call 93 or 94. The
																																																	// case-insensitive order puts "Maxi" before "MaxL",
																																																	// so "MaximumColumnSize" is tested ahead of both
																																																	// MaxLog names.
																																																	if (StringMatcher.Compare(aa, "MaximumColumnSize") == 0 || StringMatcher.Compare(aa, "Maximum Column Size") == 0)
																																																	{
																																																		ab = "Maximum Column Size";
																																																	}
																																																	else
																																																	{
																																																		// Test 48, matching on call 95 or 96. "Max" is kept
																																																		// in its short form, so "MaxLogFileCount" gives "Max
																																																		// Log File Count".
																																																		if (StringMatcher.Compare(aa, "MaxLogFileCount") == 0 || StringMatcher.Compare(aa, "Max Log File Count") == 0)
																																																		{
																																																			ab = "Max Log File Count";
																																																		}
																																																		else
																																																		{
																																																			// Test 49, matching on call 97 or 98. It differs
																																																			// from test 48 only in its last word.
																																																			if (StringMatcher.Compare(aa, "MaxLogFileSize") == 0 || StringMatcher.Compare(aa, "Max Log File Size") == 0)
																																																			{
																																																				ab = "Max Log File Size";
																																																			}
																																																			else
																																																			{
																																																				// Test 50, near the middle of the chain: "MaxRows"
																																																				// fails 98 calls in tests 1 to 49 and matches on
																																																				// call 99, while "Max Rows" matches on call 100.
																																																				if (StringMatcher.Compare(aa, "MaxRows") == 0 || StringMatcher.Compare(aa, "Max Rows") == 0)
																																																				{
																																																					ab = "Max Rows";
																																																				}
																																																				else
																																																				{
																																																					// Tests 51 to 63 are the thirteen OAuth names, each
																																																					// starting with the unsplit "OAuth".
																																																					// "OAuthAccessToken" matches on call 101 or 102.
																																																					if (StringMatcher.Compare(aa, "OAuthAccessToken") == 0 || StringMatcher.Compare(aa, "OAuth Access Token") == 0)
																																																					{
																																																						ab = "OAuth Access Token";
																																																					}
																																																					else
																																																					{
																																																						// Test 52, matching on call 103 or 104. "Id" is
																																																						// written with a lowercase "d", so it stays one word
																																																						// and the label is "OAuth Client Id".
																																																						if (StringMatcher.Compare(aa, "OAuthClientId") == 0 || StringMatcher.Compare(aa, "OAuth Client Id") == 0)
																																																						{
																																																							ab = "OAuth Client Id";
																																																						}
																																																						else
																																																						{
																																																							// Test 53, matching on call 105 or 106.
																																																							// "OAuthClientId" precedes it because "ci" sorts
																																																							// before "cs".
																																																							if (StringMatcher.Compare(aa, "OAuthClientSecret") == 0 || StringMatcher.Compare(aa, "OAuth Client Secret") == 0)
																																																							{
																																																								ab = "OAuth Client Secret";
																																																							}
																																																							else
																																																							{
																																																								// Test 54, matching on call 107 or 108. "ExpiresIn"
																																																								// splits into two words, "OAuth Expires In".
																																																								if (StringMatcher.Compare(aa, "OAuthExpiresIn") == 0 || StringMatcher.Compare(aa, "OAuth Expires In") == 0)
																																																								{
																																																									ab = "OAuth Expires In";
																																																								}
																																																								else
																																																								{
																																																									// Test 55, matching on call 109 or 110. It returns
																																																									// "OAuth Grant Type", three words.
																																																									if (StringMatcher.Compare(aa, "OAuthGrantType") == 0 || StringMatcher.Compare(aa, "OAuth Grant Type") == 0)
																																																									{
																																																										ab = "OAuth Grant Type";
																																																									}
																																																									else
																																																									{
																																																										// Tests 56 to 59 keep the capital run "JWT"
																																																										// together. "OAuthJWTCert" becomes "OAuth JWT Cert"
																																																										// on call 111 or 112.
																																																										if (StringMatcher.Compare(aa, "OAuthJWTCert") == 0 || StringMatcher.Compare(aa, "OAuth JWT Cert") == 0)
																																																										{
																																																											ab = "OAuth JWT Cert";
																																																										}
																																																										else
																																																										{
																																																											// Test 57, matching on call 113 or 114. Its compact
																																																											// name extends test 56's name by "Password", and the
																																																											// extra word stays in the label.
																																																											if (StringMatcher.Compare(aa, "OAuthJWTCertPassword") == 0 || StringMatcher.Compare(aa, "OAuth JWT Cert Password") == 0)
																																																											{
																																																												ab = "OAuth JWT Cert Password";
																																																											}
																																																											else
																																																											{
																																																												// Test 58, matching on call 115 or 116. It ends in
																																																												// "Type", which sorts after "Password" within the
																																																												// JWTCert names.
																																																												if (StringMatcher.Compare(aa, "OAuthJWTCertType") == 0 || StringMatcher.Compare(aa, "OAuth JWT Cert Type") == 0)
																																																												{
																																																													ab = "OAuth JWT Cert Type";
																																																												}
																																																												else
																																																												{
																																																													// Test 59, matching on call 117 or 118. "jwti" sorts
																																																													// after every "jwtc" name, making it the last JWT
																																																													// test.
																																																													if (StringMatcher.Compare(aa, "OAuthJWTIssuer") == 0 || StringMatcher.Compare(aa, "OAuth JWT Issuer") == 0)
																																																													{
																																																														ab = "OAuth JWT Issuer";
																																																													}
																																																													else
																																																													{
																																																														// Test 60: "OAuth Refresh Token" fails 118 calls and
																																																														// its compact check on call 119, then matches on
																																																														// call 120.
																																																														if (StringMatcher.Compare(aa, "OAuthRefreshToken") == 0 || StringMatcher.Compare(aa, "OAuth Refresh Token") == 0)
																																																														{
																																																															ab = "OAuth Refresh Token";
																																																														}
																																																														else
																																																														{
																																																															// Test 61, matching on call 121 or 122. Three words
																																																															// follow "OAuth" in "OAuth Settings Location".
																																																															if (StringMatcher.Compare(aa, "OAuthSettingsLocation") == 0 || StringMatcher.Compare(aa, "OAuth Settings Location") == 0)
																																																															{
																																																																ab = "OAuth Settings Location";
																																																															}
																																																															else
																																																															{
																																																																// Test 62, matching on call 123 or 124. The label is
																																																																// "OAuth Token Timestamp".
																																																																if (StringMatcher.Compare(aa, "OAuthTokenTimestamp") == 0 || StringMatcher.Compare(aa, "OAuth Token Timestamp") == 0)
																																																																{
																																																																	ab = "OAuth Token Timestamp";
																																																																}
																																																																else
																																																																{
																																																																	// Test 63 closes the OAuth group, matching on call
																																																																	// 125 or 126.
																																																																	if (StringMatcher.Compare(aa, "OAuthVerifier") == 0 || StringMatcher.Compare(aa, "OAuth Verifier") == 0)
																																																																	{
																																																																		ab = "OAuth Verifier";
																																																																	}
																																																																	else
																																																																	{
																																																																		// Test 64: "Offline" is one word, so its label
																																																																		// equals the input and a match comes on call 127.
																																																																		// "oa" sorts before "of", which places it after
																																																																		// every OAuth test.
																																																																		if (StringMatcher.Compare(aa, "Offline") == 0 || StringMatcher.Compare(aa, "Offline") == 0)
																																																																		{
																																																																			ab = "Offline";
																																																																		}
																																																																		else
																																																																		{
																																																																			// Test 65: a one-word name that maps to itself,
																																																																			// matching on call 129.
																																																																			if (StringMatcher.Compare(aa, "Other") == 0 || StringMatcher.Compare(aa, "Other") == 0)
																																																																			{
																																																																				ab = "Other";
																																																																			}
																																																																			else
																																																																			{
																																																																				// Test 66: "Pagesize" is a single word with a
																																																																				// lowercase "s", so it comes back as "Pagesize" with
																																																																				// no space. A match comes on call 131.
																																																																				if (StringMatcher.Compare(aa, "Pagesize") == 0 || StringMatcher.Compare(aa, "Pagesize") == 0)
																																																																				{
																																																																					ab = "Pagesize";
																																																																				}
																																																																				else
																																																																				{
																																																																					// Test 67: a one-word name matching on call 133.
																																																																					// "pag" sorts before "pas", which places it after
																																																																					// Pagesize.
																																																																					if (StringMatcher.Compare(aa, "Password") == 0 || StringMatcher.Compare(aa, "Password") == 0)
																																																																					{
																																																																						ab = "Password";
																																																																					}
																																																																					else
																																																																					{
																																																																						// Tests 68 to 75 are the eight Proxy names.
																																																																						// "ProxyAuthScheme" becomes "Proxy Auth Scheme" on
																																																																						// call 135 or 136.
																																																																						if (StringMatcher.Compare(aa, "ProxyAuthScheme") == 0 || StringMatcher.Compare(aa, "Proxy Auth Scheme") == 0)
																																																																						{
																																																																							ab = "Proxy Auth Scheme";
																																																																						}
																																																																						else
																																																																						{
																																																																							// Test 69, matching on call 137 or 138. "auth" sorts
																																																																							// before "auto", just as tests 1 and 2 are ordered.
																																																																							if (StringMatcher.Compare(aa, "ProxyAutoDetect") == 0 || StringMatcher.Compare(aa, "Proxy Auto Detect") == 0)
																																																																							{
																																																																								ab = "Proxy Auto Detect";
																																																																							}
																																																																							else
																																																																							{
																																																																								// Test 70, matching on call 139 or 140. The label is
																																																																								// "Proxy Exceptions".
																																																																								if (StringMatcher.Compare(aa, "ProxyExceptions") == 0 || StringMatcher.Compare(aa, "Proxy Exceptions") == 0)
																																																																								{
																																																																									ab = "Proxy Exceptions";
																																																																								}
																																																																								else
																																																																								{
																																																																									// Test 71, matching on call 141 or 142. As with the
																																																																									// Firewall password, only the label comes back.
																																																																									if (StringMatcher.Compare(aa, "ProxyPassword") == 0 || StringMatcher.Compare(aa, "Proxy Password") == 0)
																																																																									{
																																																																										ab = "Proxy Password";
																																																																									}
																																																																									else
																																																																									{
																																																																										// Test 72, matching on call 143 or 144. "pa" sorts
																																																																										// before "po", mirroring the Firewall pair.
																																																																										if (StringMatcher.Compare(aa, "ProxyPort") == 0 || StringMatcher.Compare(aa, "Proxy Port") == 0)
																																																																										{
																																																																											ab = "Proxy Port";
																																																																										}
																																																																										else
																																																																										{
																																																																											// Test 73: "Proxy Server" fails 144 calls and its
																																																																											// compact check on call 145, then matches on call
																																																																											// 146.
																																																																											if (StringMatcher.Compare(aa, "ProxyServer") == 0 || StringMatcher.Compare(aa, "Proxy Server") == 0)
																																																																											{
																																																																												ab = "Proxy Server";
																																																																											}
																																																																											else
																																																																											{
																																																																												// Test 74, matching on call 147 or 148.
																																																																												// "ProxyServer" precedes it because "se" sorts
																																																																												// before "ss", and "SSL" stays one word in "Proxy
																																																																												// SSL Type".
																																																																												if (StringMatcher.Compare(aa, "ProxySSLType") == 0 || StringMatcher.Compare(aa, "Proxy SSL Type") == 0)
																																																																												{
																																																																													ab = "Proxy SSL Type";
																																																																												}
																																																																												else
																																																																												{
																																																																													// Test 75 ends the Proxy group, matching on call 149
																																																																													// or 150.
																																																																													if (StringMatcher.Compare(aa, "ProxyUser") == 0 || StringMatcher.Compare(aa, "Proxy User") == 0)
																																																																													{
																																																																														ab = "Proxy User";
																																																																													}
																																																																													else
																																																																													{
																																																																														// Test 76, matching on call 151 or 152. "pr" sorts
																																																																														// before "ps", so all eight Proxy tests run before
																																																																														// this one.
																																																																														if (StringMatcher.Compare(aa, "PseudoColumns") == 0 || StringMatcher.Compare(aa, "Pseudo Columns") == 0)
																																																																														{
																																																																															ab = "Pseudo Columns";
																																																																														}
																																																																														else
																																																																														{
																																																																															// Test 77: "Readonly" is one word with a lowercase
																																																																															// "o", so it maps to itself on call 153.
																																																																															if (StringMatcher.Compare(aa, "Readonly") == 0 || StringMatcher.Compare(aa, "Readonly") == 0)
																																																																															{
																																																																																ab = "Readonly";
																																																																															}
																																																																															else
																																																																															{
																																																																																// Test 78: an all-capital name has no lower-to-upper
																																																																																// boundary, so "RTK" maps to itself on call 155.
																																																																																// "re" sorts before "rt", which places it after
																																																																																// Readonly.
																																																																																if (StringMatcher.Compare(aa, "RTK") == 0 || StringMatcher.Compare(aa, "RTK") == 0)
																																																																																{
																																																																																	ab = "RTK";
																																																																																}
																																																																																else
																																																																																{
																																																																																	// Test 79: a one-word name matching on call 157.
																																																																																	if (StringMatcher.Compare(aa, "Schema") == 0 || StringMatcher.Compare(aa, "Schema") == 0)
																																																																																	{
																																																																																		ab = "Schema";
																																																																																	}
																																																																																	else
																																																																																	{
																																																																																		// Test 80: a one-word name matching on call 159.
																																																																																		// "sch" sorts before "sco", which places it after
																																																																																		// Schema.
																																																																																		if (StringMatcher.Compare(aa, "Scope") == 0 || StringMatcher.Compare(aa, "Scope") == 0)
																																																																																		{
																																																																																			ab = "Scope";
																																																																																		}
																																																																																		else
																																																																																		{
																																																																																			// Test 81, matching on call 161 or 162. A space goes
																																																																																			// in at each inner capital, so "SharePointEdition"
																																																																																			// becomes the three words "Share Point Edition".
																																																																																			if (StringMatcher.Compare(aa, "SharePointEdition") == 0 || StringMatcher.Compare(aa, "Share Point Edition") == 0)
																																																																																			{
																																																																																				ab = "Share Point Edition";
																																																																																			}
																																																																																			else
																																																																																			{
																																																																																				// Test 82 opens the three Show tests, matching on
																																																																																				// call 163 or 164.
																																																																																				if (StringMatcher.Compare(aa, "ShowHiddenColumns") == 0 || StringMatcher.Compare(aa, "Show Hidden Columns") == 0)
																																																																																				{
																																																																																					ab = "Show Hidden Columns";
																																																																																				}
																																																																																				else
																																																																																				{
																																																																																					// Test 83, matching on call 165 or 166. The label is
																																																																																					// "Show Predefined Columns".
																																																																																					if (StringMatcher.Compare(aa, "ShowPredefinedColumns") == 0 || StringMatcher.Compare(aa, "Show Predefined Columns") == 0)
																																																																																					{
																																																																																						ab = "Show Predefined Columns";
																																																																																					}
																																																																																					else
																																																																																					{
																																																																																						// Test 84, matching on call 167 or 168. "sh" sorts
																																																																																						// before "ss", so the Show tests come before the SSL
																																																																																						// ones.
																																																																																						if (StringMatcher.Compare(aa, "ShowVersionViews") == 0 || StringMatcher.Compare(aa, "Show Version Views") == 0)
																																																																																						{
																																																																																							ab = "Show Version Views";
																																																																																						}
																																																																																						else
																																																																																						{
																																																																																							// Tests 85 to 89 keep the capital run "SSL" whole.
																																																																																							// "SSLClientCert" matches on call 169 or 170.
																																																																																							if (StringMatcher.Compare(aa, "SSLClientCert") == 0 || StringMatcher.Compare(aa, "SSL Client Cert") == 0)
																																																																																							{
																																																																																								ab = "SSL Client Cert";
																																																																																							}
																																																																																							else
																																																																																							{
																																																																																								// Test 86, matching on call 171 or 172. Its compact
																																																																																								// name starts with test 85's, yet it is a separate
																																																																																								// test with its own four-word label.
																																																																																								if (StringMatcher.Compare(aa, "SSLClientCertPassword") == 0 || StringMatcher.Compare(aa, "SSL Client Cert Password") == 0)
																																																																																								{
																																																																																									ab = "SSL Client Cert Password";
																																																																																								}
																																																																																								else
																																																																																								{
																																																																																									// Test 87, matching on call 173 or 174. "Subject"
																																																																																									// sorts between "Password" and "Type".
																																																																																									if (StringMatcher.Compare(aa, "SSLClientCertSubject") == 0 || StringMatcher.Compare(aa, "SSL Client Cert Subject") == 0)
																																																																																									{
																																																																																										ab = "SSL Client Cert Subject";
																																																																																									}
																																																																																									else
																																																																																									{
																																																																																										// Test 88, matching on call 175 or 176. It is the
																																																																																										// last of the SSL client certificate names.
																																																																																										if (StringMatcher.Compare(aa, "SSLClientCertType") == 0 || StringMatcher.Compare(aa, "SSL Client Cert Type") == 0)
																																																																																										{
																																																																																											ab = "SSL Client Cert Type";
																																																																																										}
																																																																																										else
																																																																																										{
																																																																																											// Test 89, matching on call 177 or 178. "sslS" sorts
																																																																																											// after every "sslC" name.
																																																																																											if (StringMatcher.Compare(aa, "SSLServerCert") == 0 || StringMatcher.Compare(aa, "SSL Server Cert") == 0)
																																																																																											{
																																																																																												ab = "SSL Server Cert";
																																																																																											}
																																																																																											else
																																																																																											{
																																																																																												// Tests 90 to 92 keep the capital run "SSO" whole.
																																																																																												// "SSODomain" gives "SSO Domain" on call 179 or 180,
																																																																																												// after the SSL tests, since "ssl" sorts before
																																																																																												// "sso".
																																																																																												if (StringMatcher.Compare(aa, "SSODomain") == 0 || StringMatcher.Compare(aa, "SSO Domain") == 0)
																																																																																												{
																																																																																													ab = "SSO Domain";
																																																																																												}
																																																																																												else
																																																																																												{
																																																																																													// Test 91, matching on call 181 or 182. Both capital
																																																																																													// runs, "SSO" and "URL", stay whole, giving "SSO
																																																																																													// Login URL".
																																																																																													if (StringMatcher.Compare(aa, "SSOLoginURL") == 0 || StringMatcher.Compare(aa, "SSO Login URL") == 0)
																																																																																													{
																																																																																														ab = "SSO Login URL";
																																																																																													}
																																																																																													else
																																																																																													{
																																																																																														// Test 92, matching on call 183 or 184. The label is
																																																																																														// "SSO Properties".
																																																																																														if (StringMatcher.Compare(aa, "SSOProperties") == 0 || StringMatcher.Compare(aa, "SSO Properties") == 0)
																																																																																														{
																																																																																															ab = "SSO Properties";
																																																																																														}
																																																																																														else
																																																																																														{
																																																																																															// Test 93: a one-word name matching on call 185.
																																																																																															// "sso" sorts before "sta".
																																																																																															if (StringMatcher.Compare(aa, "State") == 0 || StringMatcher.Compare(aa, "State") == 0)
																																																																																															{
																																																																																																ab = "State";
																																																																																															}
																																																																																															else
																																																																																															{
																																																																																																// Test 94: "STSURL" is all capitals, so it has no
																																																																																																// boundary at which to split and maps to itself on
																																																																																																// call 187.
																																																																																																if (StringMatcher.Compare(aa, "STSURL") == 0 || StringMatcher.Compare(aa, "STSURL") == 0)
																																																																																																{
																																																																																																	ab = "STSURL";
																																																																																																}
																																																																																																else
																																																																																																{
																																																																																																	// Test 95: a one-word name matching on call 189.
																																																																																																	if (StringMatcher.Compare(aa, "Tables") == 0 || StringMatcher.Compare(aa, "Tables") == 0)
																																																																																																	{
																																																																																																		ab = "Tables";
																																																																																																	}
																																																																																																	else
																																																																																																	{
																																																																																																		// Test 96: a one-word name matching on call 191.
																																																																																																		if (StringMatcher.Compare(aa, "Timeout") == 0 || StringMatcher.Compare(aa, "Timeout") == 0)
																																																																																																		{
																																																																																																			ab = "Timeout";
																																																																																																		}
																																																																																																		else
																																																																																																		{
																																																																																																			// Test 97, matching on call 193 or 194.
																																																																																																			// "UpperCaseIdentifiers" becomes three words.
																																																																																																			if (StringMatcher.Compare(aa, "UpperCaseIdentifiers") == 0 || StringMatcher.Compare(aa, "Upper Case Identifiers") == 0)
																																																																																																			{
																																																																																																				ab = "Upper Case Identifiers";
																																																																																																			}
																																																																																																			else
																																																																																																			{
																																																																																																				// Test 98: all capitals, so "URL" maps to itself on
																																																																																																				// call 195. "up" sorts before "ur".
																																																																																																				if (StringMatcher.Compare(aa, "URL") == 0 || StringMatcher.Compare(aa, "URL") == 0)
																																																																																																				{
																																																																																																					ab = "URL";
																																																																																																				}
																																																																																																				else
																																																																																																				{
																																																																																																					// Test 99, matching on call 197 or 198.
																																																																																																					// "UseDisplayNames" becomes "Use Display Names".
																																																																																																					if (StringMatcher.Compare(aa, "UseDisplayNames") == 0 || StringMatcher.Compare(aa, "Use Display Names") == 0)
																																																																																																					{
																																																																																																						ab = "Use Display Names";
																																																																																																					}
																																																																																																					else
																																																																																																					{
																																																																																																						// Test 100, matching on call 199 or 200. "used"
																																																																																																						// sorts before "usee", which places it after
																																																																																																						// UseDisplayNames.
																																																																																																						if (StringMatcher.Compare(aa, "UseEntityTypeName") == 0 || StringMatcher.Compare(aa, "Use Entity Type Name") == 0)
																																																																																																						{
																																																																																																							ab = "Use Entity Type Name";
																																																																																																						}
																																																																																																						else
																																																																																																						{
																																																																																																							// Test 101, matching on call 201 or 202. The
																																																																																																							// trailing run "NTLMV1", digit included, stays one
																																																																																																							// word, giving "Use NTLMV1".
																																																																																																							if (StringMatcher.Compare(aa, "UseNTLMV1") == 0 || StringMatcher.Compare(aa, "Use NTLMV1") == 0)
																																																																																																							{
																																																																																																								ab = "Use NTLMV1";
																																																																																																							}
																																																																																																							else
																																																																																																							{
																																																																																																								// Test 102: "User" is one word and maps to itself on
																																																																																																								// call 203. It follows UseNTLMV1 because "usen"
																																																																																																								// sorts before "user".
																																																																																																								if (StringMatcher.Compare(aa, "User") == 0 || StringMatcher.Compare(aa, "User") == 0)
																																																																																																								{
																																																																																																									ab = "User";
																																																																																																								}
																																																																																																								else
																																																																																																								{
																																																																																																									// Test 103, matching on call 205 or 206. "User"
																																																																																																									// begins this compact name, and the one-word User
																																																																																																									// test runs just before it.
																																																																																																									if (StringMatcher.Compare(aa, "UserDefinedViews") == 0 || StringMatcher.Compare(aa, "User Defined Views") == 0)
																																																																																																									{
																																																																																																										ab = "User Defined Views";
																																																																																																									}
																																																																																																									else
																																																																																																									{
																																																																																																										// Test 104, matching on call 207 or 208. "user"
																																																																																																										// sorts before "uses", so this test follows
																																																																																																										// UserDefinedViews.
																																																																																																										if (StringMatcher.Compare(aa, "UseSimpleNames") == 0 || StringMatcher.Compare(aa, "Use Simple Names") == 0)
																																																																																																										{
																																																																																																											ab = "Use Simple Names";
																																																																																																										}
																																																																																																										else
																																																																																																										{
																																																																																																											// Test 105: a one-word name matching on call 209.
																																																																																																											if (StringMatcher.Compare(aa, "Verbosity") == 0 || StringMatcher.Compare(aa, "Verbosity") == 0)
																																																																																																											{
																																																																																																												ab = "Verbosity";
																																																																																																											}
																																																																																																											else
																																																																																																											{
																																																																																																												// Test 106, the last: "Views" matches on call 211.
																																																																																																												// An input that fails here has spent all 212 Compare
																																																																																																												// calls.
																																																																																																												if (StringMatcher.Compare(aa, "Views") == 0 || StringMatcher.Compare(aa, "Views") == 0)
																																																																																																												{
																																																																																																													ab = "Views";
																																																																																																												}
																																																																																																												else
																																																																																																												{
																																																																																																													// Reached only when all 106 tests fail, for example
																																																																																																													// for "Foo" after 212 calls. ab then holds a string
																																																																																																													// literal, as on every other path, so the method's
																																																																																																													// own code never returns null.
																																																																																																													ab = "";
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
								}
							}
						}
					}
				}
			}
			// The result leaves only here; every branch above only assigns ab, and a new entry
			// follows the same pattern as a nested else-if that sets ab.
			return ab;
		}
	}
}
