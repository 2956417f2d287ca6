/*
 * Maps a connection-string keyword, given in either its run-together form or its spaced form, to
 * one spaced name by testing the input against a fixed list of spelling pairs in turn. The single
 * method w walks a chain of 103 nested if/else tests. Each test compares the input with two
 * spellings through aar.Compare, and the first result of 0 decides the answer. Input that matches
 * no pair yields an empty string; the builder's GetKeyword treats that as unrecognised and hands
 * back the caller's own keyword. The returned names are the same spaced keys that the builder's
 * property setters write into its _keywords table. The class has no fields, so each call depends
 * only on its argument and on aar.Compare.
 */
using System;
namespace ruo240C {
	internal sealed partial class ConnectionStringKeywordMapper : vi {
		/// <summary>
		/// Returns the spaced form of a listed keyword, or an empty string when no pair matches.
		/// The pairs are tested in the same order as the AddKeyword calls in the builder's
		/// constructor, and the walk stops at the first comparison that returns 0. For example,
		/// both "AutoCache" and "Auto Cache" come back as "Auto Cache" at the fourth test. Nothing
		/// is remembered between calls, so every call starts again from the first test.
		/// </summary>
		public override string w(string keyword)
		{
			// Exactly one path through the nested chain assigns this variable. Every branch either
			// sets it to a spaced name or goes one level deeper, and the innermost else sets it to
			// the empty string, so it is always assigned before the single return.
			string result;
			// A flag is true only when both comparisons are non-zero, meaning neither spelling
			// matched. Because && short-circuits, a match on the run-together spelling skips the
			// second Compare. "ApplicationIntent" therefore costs one call here and "Application
			// Intent" costs two.
			bool flag = aar.Compare(keyword, "ApplicationIntent") != 0 && aar.Compare(keyword, "Application Intent") != 0;
			// The test is inverted: the match path is the !flag branch, and the else branch holds
			// the whole rest of the chain. A new pair must be nested inside the innermost else,
			// before the empty-string fallback. It is only reached for input that no earlier pair
			// answered, and it answers ahead of every pair nested below it.
			if (!flag)
			{
				// This is the same spaced key the ApplicationIntent setter writes into _keywords,
				// so the mapper and the setter agree on this property's name.
				result = "Application Intent";
			}
			else
			{
				// Reached only after the first test made two failed Compare calls, so a match here
				// costs three calls for "ApplicationName" or four for "Application Name".
				bool flag2 = aar.Compare(keyword, "ApplicationName") != 0 && aar.Compare(keyword, "Application Name") != 0;
				if (!flag2)
				{
					result = "Application Name";
				}
				else
				{
					// Worked case: the input "AuthScheme" fails the two earlier tests for four
					// calls in total, then matches on the fifth call and returns "Auth Scheme".
					bool flag3 = aar.Compare(keyword, "AuthScheme") != 0 && aar.Compare(keyword, "Auth Scheme") != 0;
					if (!flag3)
					{
						result = "Auth Scheme";
					}
					else
					{
						// In general the nth test is reached after 2(n-1) Compare calls. For this
						// fourth test a run-together match therefore costs 7 calls and a spaced
						// match costs 8.
						bool flag4 = aar.Compare(keyword, "AutoCache") != 0 && aar.Compare(keyword, "Auto Cache") != 0;
						if (!flag4)
						{
							result = "Auto Cache";
						}
						else
						{
							// Fifth test: "AzureEnvironment" is answered after 9 calls, "Azure
							// Environment" after 10.
							bool flag5 = aar.Compare(keyword, "AzureEnvironment") != 0 && aar.Compare(keyword, "Azure Environment") != 0;
							if (!flag5)
							{
								result = "Azure Environment";
							}
							else
							{
								// Sixth test. Its spaced result "Azure Tenant" is the key the
								// AzureTenant setter stores in _keywords.
								bool flag6 = aar.Compare(keyword, "AzureTenant") != 0 && aar.Compare(keyword, "Azure Tenant") != 0;
								if (!flag6)
								{
									result = "Azure Tenant";
								}
								else
								{
									// Seventh test: a matching input returns "Batch Mode" after 13
									// or 14 calls, depending on which spelling was given.
									bool flag7 = aar.Compare(keyword, "BatchMode") != 0 && aar.Compare(keyword, "Batch Mode") != 0;
									if (!flag7)
									{
										result = "Batch Mode";
									}
									else
									{
										// Eighth test. "Batch Size" typed with the space matches
										// on the second comparison, the sixteenth Compare call in
										// all.
										bool flag8 = aar.Compare(keyword, "BatchSize") != 0 && aar.Compare(keyword, "Batch Size") != 0;
										if (!flag8)
										{
											result = "Batch Size";
										}
										else
										{
											// Ninth test. Every input that reaches this point has
											// already failed the eight earlier pairs, 16 calls in
											// all.
											bool flag9 = aar.Compare(keyword, "BrowsableSchemas") != 0 && aar.Compare(keyword, "Browsable Schemas") != 0;
											if (!flag9)
											{
												result = "Browsable Schemas";
											}
											else
											{
												// Tenth test: an input of "CacheConnection" returns
												// "Cache Connection" after 19 calls.
												bool flag10 = aar.Compare(keyword, "CacheConnection") != 0 && aar.Compare(keyword, "Cache Connection") != 0;
												if (!flag10)
												{
													result = "Cache Connection";
												}
												else
												{
													// Eleventh test; the spaced result "Cache Driver"
													// pairs with the CacheDriver setter's _keywords key.
													bool flag11 = aar.Compare(keyword, "CacheDriver") != 0 && aar.Compare(keyword, "Cache Driver") != 0;
													if (!flag11)
													{
														result = "Cache Driver";
													}
													else
													{
														// Twelfth test: "Cache Location" costs 24 calls in
														// total, because the match falls on the second
														// comparison.
														bool flag12 = aar.Compare(keyword, "CacheLocation") != 0 && aar.Compare(keyword, "Cache Location") != 0;
														if (!flag12)
														{
															result = "Cache Location";
														}
														else
														{
															// Thirteenth test. The Cache pairs sit together in
															// the chain because the order follows the builder
															// constructor's list.
															bool flag13 = aar.Compare(keyword, "CacheMetadata") != 0 && aar.Compare(keyword, "Cache Metadata") != 0;
															if (!flag13)
															{
																result = "Cache Metadata";
															}
															else
															{
																// Fourteenth test: "CacheProvider" matches on the
																// 27th call.
																bool flag14 = aar.Compare(keyword, "CacheProvider") != 0 && aar.Compare(keyword, "Cache Provider") != 0;
																if (!flag14)
																{
																	result = "Cache Provider";
																}
																else
																{
																	// Fifteenth test; a match here costs 29 or 30 calls.
																	bool flag15 = aar.Compare(keyword, "CacheTolerance") != 0 && aar.Compare(keyword, "Cache Tolerance") != 0;
																	if (!flag15)
																	{
																		result = "Cache Tolerance";
																	}
																	else
																	{
																		// Sixteenth test. "CallbackURL" splits only before
																		// the acronym, giving "Callback URL", 32 calls when
																		// typed with the space.
																		bool flag16 = aar.Compare(keyword, "CallbackURL") != 0 && aar.Compare(keyword, "Callback URL") != 0;
																		if (!flag16)
																		{
																			result = "Callback URL";
																		}
																		else
																		{
																			// Both operands of && name "Database", so the second
																			// Compare repeats the first and only that one
																			// spelling maps here. A failing input still makes
																			// two calls, which keeps the 2(n-1) count for later
																			// tests. A match costs 33 calls.
																			bool flag17 = aar.Compare(keyword, "Database") != 0 && aar.Compare(keyword, "Database") != 0;
																			if (!flag17)
																			{
																				// The result is the same text as the matched
																				// spelling. GetKeyword still sees a non-empty result
																				// and returns this literal rather than the caller's
																				// own string.
																				result = "Database";
																			}
																			else
																			{
																				// Eighteenth test: "DefaultDomain" and "Default
																				// Domain" both yield "Default Domain", after 35 or
																				// 36 calls.
																				bool flag18 = aar.Compare(keyword, "DefaultDomain") != 0 && aar.Compare(keyword, "Default Domain") != 0;
																				if (!flag18)
																				{
																					result = "Default Domain";
																				}
																				else
																				{
																					// As with Database, both comparisons use "Domain".
																					// Because "DefaultDomain" was tested first, that
																					// input never reaches this test.
																					bool flag19 = aar.Compare(keyword, "Domain") != 0 && aar.Compare(keyword, "Domain") != 0;
																					if (!flag19)
																					{
																						result = "Domain";
																					}
																					else
																					{
																						// Twentieth test, with the longest spaced name in
																						// the list, "Enable Foreign Key Detection"; a match
																						// costs 39 or 40 calls.
																						bool flag20 = aar.Compare(keyword, "EnableForeignKeyDetection") != 0 && aar.Compare(keyword, "Enable Foreign Key Detection") != 0;
																						if (!flag20)
																						{
																							result = "Enable Foreign Key Detection";
																						}
																						else
																						{
																							// A single spelling tested twice: only "Encrypt"
																							// matches, on the 41st call.
																							bool flag21 = aar.Compare(keyword, "Encrypt") != 0 && aar.Compare(keyword, "Encrypt") != 0;
																							if (!flag21)
																							{
																								result = "Encrypt";
																							}
																							else
																							{
																								// Start of the five Firewall pairs, tests 22 to 26.
																								// Each inserts one space after "Firewall".
																								bool flag22 = aar.Compare(keyword, "FirewallPassword") != 0 && aar.Compare(keyword, "Firewall Password") != 0;
																								if (!flag22)
																								{
																									result = "Firewall Password";
																								}
																								else
																								{
																									// Twenty-third test: "FirewallPort" returns
																									// "Firewall Port" after 45 calls.
																									bool flag23 = aar.Compare(keyword, "FirewallPort") != 0 && aar.Compare(keyword, "Firewall Port") != 0;
																									if (!flag23)
																									{
																										result = "Firewall Port";
																									}
																									else
																									{
																										// Twenty-fourth test. The result is the _keywords
																										// key the FirewallServer setter uses.
																										bool flag24 = aar.Compare(keyword, "FirewallServer") != 0 && aar.Compare(keyword, "Firewall Server") != 0;
																										if (!flag24)
																										{
																											result = "Firewall Server";
																										}
																										else
																										{
																											// Twenty-fifth test; "Firewall Type" typed with the
																											// space costs 50 calls.
																											bool flag25 = aar.Compare(keyword, "FirewallType") != 0 && aar.Compare(keyword, "Firewall Type") != 0;
																											if (!flag25)
																											{
																												result = "Firewall Type";
																											}
																											else
																											{
																												// Last Firewall test, the 26th. Input that fails it
																												// has spent 52 calls.
																												bool flag26 = aar.Compare(keyword, "FirewallUser") != 0 && aar.Compare(keyword, "Firewall User") != 0;
																												if (!flag26)
																												{
																													result = "Firewall User";
																												}
																												else
																												{
																													// Twenty-seventh test: "IncludeDualTable" becomes
																													// "Include Dual Table", with a space at each
																													// capital.
																													bool flag27 = aar.Compare(keyword, "IncludeDualTable") != 0 && aar.Compare(keyword, "Include Dual Table") != 0;
																													if (!flag27)
																													{
																														result = "Include Dual Table";
																													}
																													else
																													{
																														// Twenty-eighth test; a run-together match costs 55
																														// calls.
																														bool flag28 = aar.Compare(keyword, "IncludeSystemSchemas") != 0 && aar.Compare(keyword, "Include System Schemas") != 0;
																														if (!flag28)
																														{
																															result = "Include System Schemas";
																														}
																														else
																														{
																															// Twenty-ninth test. The result "Include Table
																															// Types" is the IncludeTableTypes setter's key.
																															bool flag29 = aar.Compare(keyword, "IncludeTableTypes") != 0 && aar.Compare(keyword, "Include Table Types") != 0;
																															if (!flag29)
																															{
																																result = "Include Table Types";
																															}
																															else
																															{
																																// Thirtieth test. "InitiateOAuth" keeps "OAuth"
																																// whole in the spaced form "Initiate OAuth"; a match
																																// costs 59 or 60 calls.
																																bool flag30 = aar.Compare(keyword, "InitiateOAuth") != 0 && aar.Compare(keyword, "Initiate OAuth") != 0;
																																if (!flag30)
																																{
																																	result = "Initiate OAuth";
																																}
																																else
																																{
																																	// Thirty-first test: "Integrated Security" is
																																	// returned for either spelling.
																																	bool flag31 = aar.Compare(keyword, "IntegratedSecurity") != 0 && aar.Compare(keyword, "Integrated Security") != 0;
																																	if (!flag31)
																																	{
																																		result = "Integrated Security";
																																	}
																																	else
																																	{
																																		// Start of the eight Kerberos pairs, tests 32 to 39.
																																		// Acronyms such as KDC and SPN stay unsplit in the
																																		// spaced results.
																																		bool flag32 = aar.Compare(keyword, "KerberosKDC") != 0 && aar.Compare(keyword, "Kerberos KDC") != 0;
																																		if (!flag32)
																																		{
																																			result = "Kerberos KDC";
																																		}
																																		else
																																		{
																																			// Thirty-third test; "Kerberos Keytab File" typed
																																			// with spaces costs 66 calls.
																																			bool flag33 = aar.Compare(keyword, "KerberosKeytabFile") != 0 && aar.Compare(keyword, "Kerberos Keytab File") != 0;
																																			if (!flag33)
																																			{
																																				result = "Kerberos Keytab File";
																																			}
																																			else
																																			{
																																				// Thirty-fourth test: "KerberosRealm" matches on the
																																				// 67th call.
																																				bool flag34 = aar.Compare(keyword, "KerberosRealm") != 0 && aar.Compare(keyword, "Kerberos Realm") != 0;
																																				if (!flag34)
																																				{
																																					result = "Kerberos Realm";
																																				}
																																				else
																																				{
																																					// Thirty-fifth test. "KerberosServiceKDC" becomes
																																					// "Kerberos Service KDC", keeping KDC whole as in
																																					// test 32.
																																					bool flag35 = aar.Compare(keyword, "KerberosServiceKDC") != 0 && aar.Compare(keyword, "Kerberos Service KDC") != 0;
																																					if (!flag35)
																																					{
																																						result = "Kerberos Service KDC";
																																					}
																																					else
																																					{
																																						// Thirty-sixth test; a match costs 71 or 72 calls.
																																						bool flag36 = aar.Compare(keyword, "KerberosServiceRealm") != 0 && aar.Compare(keyword, "Kerberos Service Realm") != 0;
																																						if (!flag36)
																																						{
																																							result = "Kerberos Service Realm";
																																						}
																																						else
																																						{
																																							// Thirty-seventh test: "KerberosSPN" maps to
																																							// "Kerberos SPN", with no space inside the acronym.
																																							bool flag37 = aar.Compare(keyword, "KerberosSPN") != 0 && aar.Compare(keyword, "Kerberos SPN") != 0;
																																							if (!flag37)
																																							{
																																								result = "Kerberos SPN";
																																							}
																																							else
																																							{
																																								// Thirty-eighth test. The result is the
																																								// KerberosTicketCache setter's _keywords key.
																																								bool flag38 = aar.Compare(keyword, "KerberosTicketCache") != 0 && aar.Compare(keyword, "Kerberos Ticket Cache") != 0;
																																								if (!flag38)
																																								{
																																									result = "Kerberos Ticket Cache";
																																								}
																																								else
																																								{
																																									// Last Kerberos test, the 39th. Input that fails it
																																									// has spent 78 calls.
																																									bool flag39 = aar.Compare(keyword, "KerberosUser") != 0 && aar.Compare(keyword, "Kerberos User") != 0;
																																									if (!flag39)
																																									{
																																										result = "Kerberos User";
																																									}
																																									else
																																									{
																																										// Fortieth test: "Limit Key Size" for either
																																										// spelling, after 79 or 80 calls.
																																										bool flag40 = aar.Compare(keyword, "LimitKeySize") != 0 && aar.Compare(keyword, "Limit Key Size") != 0;
																																										if (!flag40)
																																										{
																																											result = "Limit Key Size";
																																										}
																																										else
																																										{
																																											// Both comparisons use "Location", so only that
																																											// spelling maps, on the 81st call.
																																											bool flag41 = aar.Compare(keyword, "Location") != 0 && aar.Compare(keyword, "Location") != 0;
																																											if (!flag41)
																																											{
																																												result = "Location";
																																											}
																																											else
																																											{
																																												// The same single-spelling pattern for "Logfile",
																																												// test 42. Its result has no inner space, unlike the
																																												// next pair's "Log Modules".
																																												bool flag42 = aar.Compare(keyword, "Logfile") != 0 && aar.Compare(keyword, "Logfile") != 0;
																																												if (!flag42)
																																												{
																																													result = "Logfile";
																																												}
																																												else
																																												{
																																													// Forty-third test. "LogModules" gains a space and
																																													// becomes "Log Modules", a different shape from the
																																													// single word "Logfile" just above.
																																													bool flag43 = aar.Compare(keyword, "LogModules") != 0 && aar.Compare(keyword, "Log Modules") != 0;
																																													if (!flag43)
																																													{
																																														result = "Log Modules";
																																													}
																																													else
																																													{
																																														// Forty-fourth test: "MapBigintToVarchar" becomes
																																														// "Map Bigint To Varchar", 87 calls for the
																																														// run-together form.
																																														bool flag44 = aar.Compare(keyword, "MapBigintToVarchar") != 0 && aar.Compare(keyword, "Map Bigint To Varchar") != 0;
																																														if (!flag44)
																																														{
																																															result = "Map Bigint To Varchar";
																																														}
																																														else
																																														{
																																															// Forty-fifth test; "Map To Int" typed with spaces
																																															// costs 90 calls.
																																															bool flag45 = aar.Compare(keyword, "MapToInt") != 0 && aar.Compare(keyword, "Map To Int") != 0;
																																															if (!flag45)
																																															{
																																																result = "Map To Int";
																																															}
																																															else
																																															{
																																																// Forty-sixth test. The result is the key used by
																																																// the MapToLongVarchar setter.
																																																bool flag46 = aar.Compare(keyword, "MapToLongVarchar") != 0 && aar.Compare(keyword, "Map To Long Varchar") != 0;
																																																if (!flag46)
																																																{
																																																	result = "Map To Long Varchar";
																																																}
																																																else
																																																{
																																																	// Forty-seventh test. The W stays attached, giving
																																																	// "Map To WVarchar", which matches the MapToWVarchar
																																																	// setter's key exactly.
																																																	bool flag47 = aar.Compare(keyword, "MapToWVarchar") != 0 && aar.Compare(keyword, "Map To WVarchar") != 0;
																																																	if (!flag47)
																																																	{
																																																		result = "Map To WVarchar";
																																																	}
																																																	else
																																																	{
																																																		// Forty-eighth test: "MaximumColumnSize" is answered
																																																		// on the 95th call.
																																																		bool flag48 = aar.Compare(keyword, "MaximumColumnSize") != 0 && aar.Compare(keyword, "Maximum Column Size") != 0;
																																																		if (!flag48)
																																																		{
																																																			result = "Maximum Column Size";
																																																		}
																																																		else
																																																		{
																																																			// Forty-ninth test; "Max Log File Count" typed with
																																																			// spaces costs 98 calls.
																																																			bool flag49 = aar.Compare(keyword, "MaxLogFileCount") != 0 && aar.Compare(keyword, "Max Log File Count") != 0;
																																																			if (!flag49)
																																																			{
																																																				result = "Max Log File Count";
																																																			}
																																																			else
																																																			{
																																																				// Fiftieth test. Input that fails it has spent 100
																																																				// calls.
																																																				bool flag50 = aar.Compare(keyword, "MaxLogFileSize") != 0 && aar.Compare(keyword, "Max Log File Size") != 0;
																																																				if (!flag50)
																																																				{
																																																					result = "Max Log File Size";
																																																				}
																																																				else
																																																				{
																																																					// Fifty-first test: "MaxRows" maps to "Max Rows"
																																																					// after 101 calls.
																																																					bool flag51 = aar.Compare(keyword, "MaxRows") != 0 && aar.Compare(keyword, "Max Rows") != 0;
																																																					if (!flag51)
																																																					{
																																																						result = "Max Rows";
																																																					}
																																																					else
																																																					{
																																																						// Fifty-second test. "NTLMVersion" splits only after
																																																						// the acronym, returning "NTLM Version" after 103
																																																						// calls.
																																																						bool flag52 = aar.Compare(keyword, "NTLMVersion") != 0 && aar.Compare(keyword, "NTLM Version") != 0;
																																																						if (!flag52)
																																																						{
																																																							result = "NTLM Version";
																																																						}
																																																						else
																																																						{
																																																							// Start of the thirteen OAuth pairs, tests 53 to 65.
																																																							// Each keeps "OAuth" as one word in its spaced
																																																							// result.
																																																							bool flag53 = aar.Compare(keyword, "OAuthAccessToken") != 0 && aar.Compare(keyword, "OAuth Access Token") != 0;
																																																							if (!flag53)
																																																							{
																																																								result = "OAuth Access Token";
																																																							}
																																																							else
																																																							{
																																																								// Fifty-fourth test; "OAuth Client Id" typed with
																																																								// spaces costs 108 calls.
																																																								bool flag54 = aar.Compare(keyword, "OAuthClientId") != 0 && aar.Compare(keyword, "OAuth Client Id") != 0;
																																																								if (!flag54)
																																																								{
																																																									result = "OAuth Client Id";
																																																								}
																																																								else
																																																								{
																																																									// Fifty-fifth test. The result is the
																																																									// OAuthClientSecret setter's _keywords key.
																																																									bool flag55 = aar.Compare(keyword, "OAuthClientSecret") != 0 && aar.Compare(keyword, "OAuth Client Secret") != 0;
																																																									if (!flag55)
																																																									{
																																																										result = "OAuth Client Secret";
																																																									}
																																																									else
																																																									{
																																																										// Fifty-sixth test: "OAuthExpiresIn" is answered on
																																																										// the 111th call.
																																																										bool flag56 = aar.Compare(keyword, "OAuthExpiresIn") != 0 && aar.Compare(keyword, "OAuth Expires In") != 0;
																																																										if (!flag56)
																																																										{
																																																											result = "OAuth Expires In";
																																																										}
																																																										else
																																																										{
																																																											// Fifty-seventh test; a match costs 113 or 114
																																																											// calls.
																																																											bool flag57 = aar.Compare(keyword, "OAuthGrantType") != 0 && aar.Compare(keyword, "OAuth Grant Type") != 0;
																																																											if (!flag57)
																																																											{
																																																												result = "OAuth Grant Type";
																																																											}
																																																											else
																																																											{
																																																												// Fifty-eighth test. "OAuthJWTCert" keeps JWT whole,
																																																												// giving "OAuth JWT Cert". The three longer JWT
																																																												// names come after it, and each needs its own pair
																																																												// to map.
																																																												bool flag58 = aar.Compare(keyword, "OAuthJWTCert") != 0 && aar.Compare(keyword, "OAuth JWT Cert") != 0;
																																																												if (!flag58)
																																																												{
																																																													result = "OAuth JWT Cert";
																																																												}
																																																												else
																																																												{
																																																													// Fifty-ninth test: "OAuth JWT Cert Password" for
																																																													// either spelling, after 117 or 118 calls.
																																																													bool flag59 = aar.Compare(keyword, "OAuthJWTCertPassword") != 0 && aar.Compare(keyword, "OAuth JWT Cert Password") != 0;
																																																													if (!flag59)
																																																													{
																																																														result = "OAuth JWT Cert Password";
																																																													}
																																																													else
																																																													{
																																																														// Sixtieth test. Input that fails it has spent 120
																																																														// calls.
																																																														bool flag60 = aar.Compare(keyword, "OAuthJWTCertSubject") != 0 && aar.Compare(keyword, "OAuth JWT Cert Subject") != 0;
																																																														if (!flag60)
																																																														{
																																																															result = "OAuth JWT Cert Subject";
																																																														}
																																																														else
																																																														{
																																																															// Sixty-first test; "OAuthJWTCertType" matches on
																																																															// the 121st call.
																																																															bool flag61 = aar.Compare(keyword, "OAuthJWTCertType") != 0 && aar.Compare(keyword, "OAuth JWT Cert Type") != 0;
																																																															if (!flag61)
																																																															{
																																																																result = "OAuth JWT Cert Type";
																																																															}
																																																															else
																																																															{
																																																																// Sixty-second test. The result is the
																																																																// OAuthRefreshToken setter's key.
																																																																bool flag62 = aar.Compare(keyword, "OAuthRefreshToken") != 0 && aar.Compare(keyword, "OAuth Refresh Token") != 0;
																																																																if (!flag62)
																																																																{
																																																																	result = "OAuth Refresh Token";
																																																																}
																																																																else
																																																																{
																																																																	// Sixty-third test: "OAuth Settings Location" typed
																																																																	// with spaces costs 126 calls.
																																																																	bool flag63 = aar.Compare(keyword, "OAuthSettingsLocation") != 0 && aar.Compare(keyword, "OAuth Settings Location") != 0;
																																																																	if (!flag63)
																																																																	{
																																																																		result = "OAuth Settings Location";
																																																																	}
																																																																	else
																																																																	{
																																																																		// Sixty-fourth test; a match costs 127 or 128 calls.
																																																																		bool flag64 = aar.Compare(keyword, "OAuthTokenTimestamp") != 0 && aar.Compare(keyword, "OAuth Token Timestamp") != 0;
																																																																		if (!flag64)
																																																																		{
																																																																			result = "OAuth Token Timestamp";
																																																																		}
																																																																		else
																																																																		{
																																																																			// Last OAuth test, the 65th. "OAuthVerifier" matches
																																																																			// on the 129th call.
																																																																			bool flag65 = aar.Compare(keyword, "OAuthVerifier") != 0 && aar.Compare(keyword, "OAuth Verifier") != 0;
																																																																			if (!flag65)
																																																																			{
																																																																				result = "OAuth Verifier";
																																																																			}
																																																																			else
																																																																			{
																																																																				// Both comparisons use "Offline", so only that
																																																																				// spelling maps, on the 131st call.
																																																																				bool flag66 = aar.Compare(keyword, "Offline") != 0 && aar.Compare(keyword, "Offline") != 0;
																																																																				if (!flag66)
																																																																				{
																																																																					result = "Offline";
																																																																				}
																																																																				else
																																																																				{
																																																																					// The same single-spelling pattern for "Other", test
																																																																					// 67, answered on the 133rd call.
																																																																					bool flag67 = aar.Compare(keyword, "Other") != 0 && aar.Compare(keyword, "Other") != 0;
																																																																					if (!flag67)
																																																																					{
																																																																						result = "Other";
																																																																					}
																																																																					else
																																																																					{
																																																																						// Single spelling "Password", test 68. Like the
																																																																						// other one-word names, the result is the same text
																																																																						// the caller matched.
																																																																						bool flag68 = aar.Compare(keyword, "Password") != 0 && aar.Compare(keyword, "Password") != 0;
																																																																						if (!flag68)
																																																																						{
																																																																							result = "Password";
																																																																						}
																																																																						else
																																																																						{
																																																																							// Single spelling "Port", test 69. An input of
																																																																							// "ProxyPort" does not match here; it is handled by
																																																																							// its own pair at test 74.
																																																																							bool flag69 = aar.Compare(keyword, "Port") != 0 && aar.Compare(keyword, "Port") != 0;
																																																																							if (!flag69)
																																																																							{
																																																																								result = "Port";
																																																																							}
																																																																							else
																																																																							{
																																																																								// Start of the eight Proxy pairs, tests 70 to 77.
																																																																								// "ProxyAuthScheme" becomes "Proxy Auth Scheme",
																																																																								// after 139 or 140 calls.
																																																																								bool flag70 = aar.Compare(keyword, "ProxyAuthScheme") != 0 && aar.Compare(keyword, "Proxy Auth Scheme") != 0;
																																																																								if (!flag70)
																																																																								{
																																																																									result = "Proxy Auth Scheme";
																																																																								}
																																																																								else
																																																																								{
																																																																									// Seventy-first test: "Proxy Auto Detect" for either
																																																																									// spelling.
																																																																									bool flag71 = aar.Compare(keyword, "ProxyAutoDetect") != 0 && aar.Compare(keyword, "Proxy Auto Detect") != 0;
																																																																									if (!flag71)
																																																																									{
																																																																										result = "Proxy Auto Detect";
																																																																									}
																																																																									else
																																																																									{
																																																																										// Seventy-second test; "ProxyExceptions" matches on
																																																																										// the 143rd call.
																																																																										bool flag72 = aar.Compare(keyword, "ProxyExceptions") != 0 && aar.Compare(keyword, "Proxy Exceptions") != 0;
																																																																										if (!flag72)
																																																																										{
																																																																											result = "Proxy Exceptions";
																																																																										}
																																																																										else
																																																																										{
																																																																											// Seventy-third test. The result is the
																																																																											// ProxyPassword setter's _keywords key.
																																																																											bool flag73 = aar.Compare(keyword, "ProxyPassword") != 0 && aar.Compare(keyword, "Proxy Password") != 0;
																																																																											if (!flag73)
																																																																											{
																																																																												result = "Proxy Password";
																																																																											}
																																																																											else
																																																																											{
																																																																												// Seventy-fourth test: "Proxy Port" typed with the
																																																																												// space costs 148 calls.
																																																																												bool flag74 = aar.Compare(keyword, "ProxyPort") != 0 && aar.Compare(keyword, "Proxy Port") != 0;
																																																																												if (!flag74)
																																																																												{
																																																																													result = "Proxy Port";
																																																																												}
																																																																												else
																																																																												{
																																																																													// Seventy-fifth test. Input that fails it has spent
																																																																													// 150 calls.
																																																																													bool flag75 = aar.Compare(keyword, "ProxyServer") != 0 && aar.Compare(keyword, "Proxy Server") != 0;
																																																																													if (!flag75)
																																																																													{
																																																																														result = "Proxy Server";
																																																																													}
																																																																													else
																																																																													{
																																																																														// Seventy-sixth test. SSL stays whole in "Proxy SSL
																																																																														// Type".
																																																																														bool flag76 = aar.Compare(keyword, "ProxySSLType") != 0 && aar.Compare(keyword, "Proxy SSL Type") != 0;
																																																																														if (!flag76)
																																																																														{
																																																																															result = "Proxy SSL Type";
																																																																														}
																																																																														else
																																																																														{
																																																																															// Last Proxy test, the 77th; a match costs 153 or
																																																																															// 154 calls.
																																																																															bool flag77 = aar.Compare(keyword, "ProxyUser") != 0 && aar.Compare(keyword, "Proxy User") != 0;
																																																																															if (!flag77)
																																																																															{
																																																																																result = "Proxy User";
																																																																															}
																																																																															else
																																																																															{
																																																																																// Seventy-eighth test: "QueryPassthrough" becomes
																																																																																// "Query Passthrough", with "Passthrough" kept as
																																																																																// one word.
																																																																																bool flag78 = aar.Compare(keyword, "QueryPassthrough") != 0 && aar.Compare(keyword, "Query Passthrough") != 0;
																																																																																if (!flag78)
																																																																																{
																																																																																	result = "Query Passthrough";
																																																																																}
																																																																																else
																																																																																{
																																																																																	// Single spelling "Readonly", test 79. It is kept as
																																																																																	// one word, with no space added.
																																																																																	bool flag79 = aar.Compare(keyword, "Readonly") != 0 && aar.Compare(keyword, "Readonly") != 0;
																																																																																	if (!flag79)
																																																																																	{
																																																																																		result = "Readonly";
																																																																																	}
																																																																																	else
																																																																																	{
																																																																																		// Single spelling "RTK", test 80, matched on the
																																																																																		// 159th call.
																																																																																		bool flag80 = aar.Compare(keyword, "RTK") != 0 && aar.Compare(keyword, "RTK") != 0;
																																																																																		if (!flag80)
																																																																																		{
																																																																																			result = "RTK";
																																																																																		}
																																																																																		else
																																																																																		{
																																																																																			// Single spelling "Server", test 81. The SSHServer
																																																																																			// and SSLServerCert inputs are handled by their own
																																																																																			// pairs further down.
																																																																																			bool flag81 = aar.Compare(keyword, "Server") != 0 && aar.Compare(keyword, "Server") != 0;
																																																																																			if (!flag81)
																																																																																			{
																																																																																				result = "Server";
																																																																																			}
																																																																																			else
																																																																																			{
																																																																																				// Start of the ten SSH pairs, tests 82 to 91.
																																																																																				// "SSHAuthMode" becomes "SSH Auth Mode", after 163
																																																																																				// or 164 calls.
																																																																																				bool flag82 = aar.Compare(keyword, "SSHAuthMode") != 0 && aar.Compare(keyword, "SSH Auth Mode") != 0;
																																																																																				if (!flag82)
																																																																																				{
																																																																																					result = "SSH Auth Mode";
																																																																																				}
																																																																																				else
																																																																																				{
																																																																																					// Eighty-third test. "SSHClientCert" comes before
																																																																																					// its three longer variants, and each of them has
																																																																																					// its own pair.
																																																																																					bool flag83 = aar.Compare(keyword, "SSHClientCert") != 0 && aar.Compare(keyword, "SSH Client Cert") != 0;
																																																																																					if (!flag83)
																																																																																					{
																																																																																						result = "SSH Client Cert";
																																																																																					}
																																																																																					else
																																																																																					{
																																																																																						// Eighty-fourth test: "SSH Client Cert Password"
																																																																																						// typed with spaces costs 168 calls.
																																																																																						bool flag84 = aar.Compare(keyword, "SSHClientCertPassword") != 0 && aar.Compare(keyword, "SSH Client Cert Password") != 0;
																																																																																						if (!flag84)
																																																																																						{
																																																																																							result = "SSH Client Cert Password";
																																																																																						}
																																																																																						else
																																																																																						{
																																																																																							// Eighty-fifth test; a match costs 169 or 170 calls.
																																																																																							bool flag85 = aar.Compare(keyword, "SSHClientCertSubject") != 0 && aar.Compare(keyword, "SSH Client Cert Subject") != 0;
																																																																																							if (!flag85)
																																																																																							{
																																																																																								result = "SSH Client Cert Subject";
																																																																																							}
																																																																																							else
																																																																																							{
																																																																																								// Eighty-sixth test. The result is the
																																																																																								// SSHClientCertType setter's key.
																																																																																								bool flag86 = aar.Compare(keyword, "SSHClientCertType") != 0 && aar.Compare(keyword, "SSH Client Cert Type") != 0;
																																																																																								if (!flag86)
																																																																																								{
																																																																																									result = "SSH Client Cert Type";
																																																																																								}
																																																																																								else
																																																																																								{
																																																																																									// Eighty-seventh test: "SSHPassword" matches on the
																																																																																									// 173rd call.
																																																																																									bool flag87 = aar.Compare(keyword, "SSHPassword") != 0 && aar.Compare(keyword, "SSH Password") != 0;
																																																																																									if (!flag87)
																																																																																									{
																																																																																										result = "SSH Password";
																																																																																									}
																																																																																									else
																																																																																									{
																																																																																										// Eighty-eighth test; "SSH Port" typed with the
																																																																																										// space costs 176 calls.
																																																																																										bool flag88 = aar.Compare(keyword, "SSHPort") != 0 && aar.Compare(keyword, "SSH Port") != 0;
																																																																																										if (!flag88)
																																																																																										{
																																																																																											result = "SSH Port";
																																																																																										}
																																																																																										else
																																																																																										{
																																																																																											// Eighty-ninth test. It comes before
																																																																																											// "SSHServerFingerprint", which has its own pair
																																																																																											// next.
																																																																																											bool flag89 = aar.Compare(keyword, "SSHServer") != 0 && aar.Compare(keyword, "SSH Server") != 0;
																																																																																											if (!flag89)
																																																																																											{
																																																																																												result = "SSH Server";
																																																																																											}
																																																																																											else
																																																																																											{
																																																																																												// Ninetieth test: "SSH Server Fingerprint" for
																																																																																												// either spelling. Input that fails it has spent 180
																																																																																												// calls.
																																																																																												bool flag90 = aar.Compare(keyword, "SSHServerFingerprint") != 0 && aar.Compare(keyword, "SSH Server Fingerprint") != 0;
																																																																																												if (!flag90)
																																																																																												{
																																																																																													result = "SSH Server Fingerprint";
																																																																																												}
																																																																																												else
																																																																																												{
																																																																																													// Last SSH test, the 91st; "SSHUser" matches on the
																																																																																													// 181st call.
																																																																																													bool flag91 = aar.Compare(keyword, "SSHUser") != 0 && aar.Compare(keyword, "SSH User") != 0;
																																																																																													if (!flag91)
																																																																																													{
																																																																																														result = "SSH User";
																																																																																													}
																																																																																													else
																																																																																													{
																																																																																														// Start of the five SSL pairs, tests 92 to 96.
																																																																																														// "SSLClientCert" becomes "SSL Client Cert", after
																																																																																														// 183 or 184 calls.
																																																																																														bool flag92 = aar.Compare(keyword, "SSLClientCert") != 0 && aar.Compare(keyword, "SSL Client Cert") != 0;
																																																																																														if (!flag92)
																																																																																														{
																																																																																															result = "SSL Client Cert";
																																																																																														}
																																																																																														else
																																																																																														{
																																																																																															// Ninety-third test. The result is the
																																																																																															// SSLClientCertPassword setter's key.
																																																																																															bool flag93 = aar.Compare(keyword, "SSLClientCertPassword") != 0 && aar.Compare(keyword, "SSL Client Cert Password") != 0;
																																																																																															if (!flag93)
																																																																																															{
																																																																																																result = "SSL Client Cert Password";
																																																																																															}
																																																																																															else
																																																																																															{
																																																																																																// Ninety-fourth test; "SSL Client Cert Subject"
																																																																																																// typed with spaces costs 188 calls.
																																																																																																bool flag94 = aar.Compare(keyword, "SSLClientCertSubject") != 0 && aar.Compare(keyword, "SSL Client Cert Subject") != 0;
																																																																																																if (!flag94)
																																																																																																{
																																																																																																	result = "SSL Client Cert Subject";
																																																																																																}
																																																																																																else
																																																																																																{
																																																																																																	// Ninety-fifth test: "SSLClientCertType" matches on
																																																																																																	// the 189th call.
																																																																																																	bool flag95 = aar.Compare(keyword, "SSLClientCertType") != 0 && aar.Compare(keyword, "SSL Client Cert Type") != 0;
																																																																																																	if (!flag95)
																																																																																																	{
																																																																																																		result = "SSL Client Cert Type";
																																																																																																	}
																																																																																																	else
																																																																																																	{
																																																																																																		// Last SSL test, the 96th. Input that fails it has
																																																																																																		// spent 192 calls.
																																																																																																		bool flag96 = aar.Compare(keyword, "SSLServerCert") != 0 && aar.Compare(keyword, "SSL Server Cert") != 0;
																																																																																																		if (!flag96)
																																																																																																		{
																																																																																																			result = "SSL Server Cert";
																																																																																																		}
																																																																																																		else
																																																																																																		{
																																																																																																			// Single spelling "Tables", test 97, matched on the
																																																																																																			// 193rd call.
																																																																																																			bool flag97 = aar.Compare(keyword, "Tables") != 0 && aar.Compare(keyword, "Tables") != 0;
																																																																																																			if (!flag97)
																																																																																																			{
																																																																																																				result = "Tables";
																																																																																																			}
																																																																																																			else
																																																																																																			{
																																																																																																				// Single spelling "Timeout", test 98.
																																																																																																				bool flag98 = aar.Compare(keyword, "Timeout") != 0 && aar.Compare(keyword, "Timeout") != 0;
																																																																																																				if (!flag98)
																																																																																																				{
																																																																																																					result = "Timeout";
																																																																																																				}
																																																																																																				else
																																																																																																				{
																																																																																																					// Ninety-ninth test: "UpperCaseIdentifiers" becomes
																																																																																																					// "Upper Case Identifiers", after 197 or 198 calls.
																																																																																																					bool flag99 = aar.Compare(keyword, "UpperCaseIdentifiers") != 0 && aar.Compare(keyword, "Upper Case Identifiers") != 0;
																																																																																																					if (!flag99)
																																																																																																					{
																																																																																																						result = "Upper Case Identifiers";
																																																																																																					}
																																																																																																					else
																																																																																																					{
																																																																																																						// Single spelling "User", test 100, matched on the
																																																																																																						// 199th call. It comes before "UseSSH", which has
																																																																																																						// its own pair next.
																																																																																																						bool flag100 = aar.Compare(keyword, "User") != 0 && aar.Compare(keyword, "User") != 0;
																																																																																																						if (!flag100)
																																																																																																						{
																																																																																																							result = "User";
																																																																																																						}
																																																																																																						else
																																																																																																						{
																																																																																																							// Test 101. SSH stays whole in "Use SSH"; a match
																																																																																																							// costs 201 or 202 calls.
																																																																																																							bool flag101 = aar.Compare(keyword, "UseSSH") != 0 && aar.Compare(keyword, "Use SSH") != 0;
																																																																																																							if (!flag101)
																																																																																																							{
																																																																																																								// Same spaced form as the key the UseSSH setter
																																																																																																								// writes into _keywords.
																																																																																																								result = "Use SSH";
																																																																																																							}
																																																																																																							else
																																																																																																							{
																																																																																																								// Single spelling "Verbosity", test 102, matched on
																																																																																																								// the 203rd call.
																																																																																																								bool flag102 = aar.Compare(keyword, "Verbosity") != 0 && aar.Compare(keyword, "Verbosity") != 0;
																																																																																																								if (!flag102)
																																																																																																								{
																																																																																																									result = "Verbosity";
																																																																																																								}
																																																																																																								else
																																																																																																								{
																																																																																																									// Last test, the 103rd. "Views" is the most
																																																																																																									// expensive listed keyword, matched on the 205th
																																																																																																									// call.
																																																																																																									bool flag103 = aar.Compare(keyword, "Views") != 0 && aar.Compare(keyword, "Views") != 0;
																																																																																																									if (!flag103)
																																																																																																									{
																																																																																																										result = "Views";
																																																																																																									}
																																																																																																									else
																																																																																																									{
																																																																																																										// Fallback after all 103 tests fail, which costs 206
																																																																																																										// Compare calls. GetKeyword reads this empty result
																																																																																																										// as no mapping and returns its argument unchanged,
																																																																																																										// so an unlisted keyword passes through exactly as
																																																																																																										// typed.
																																																																																																										result = "";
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
			// The only return. No branch exits early, so a new pair only needs another nested else
			// level whose assignment falls through to this line.
			return result;
		}
	}
}
