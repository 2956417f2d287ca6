/*
 * Maps a property name, written either as a compact key such as "BatchSize" or as its spaced form
 * "Batch Size", to the spaced display form, and returns an empty string when the name matches none
 * of its 107 entries. The single method d works through one nested if/else chain. At each entry it
 * calls wu.Compare on the input against that entry's accepted spellings, and the first entry whose
 * comparison returns 0 wins. Twenty entries are single words and test one spelling; the other 87
 * test the compact spelling first and the spaced one only if that fails. The chain uses only
 * locals and keeps no state between calls, so calls can come in any order, and entries are laid
 * out alphabetically by compact key, ignoring case.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

namespace owo240q
{
	internal sealed partial class eT : eD
	{
		/// <summary>
		/// Overrides an inherited member, so callers holding the base type reach this table; eT is
		/// sealed, so no subclass can override it again. The result is always one of the string
		/// literals below, never null: either the display name of the first matching entry or the
		/// final empty-string fallback. The cost grows with an entry's depth in the chain, from 1
		/// wu.Compare call for "Account" up to 194 for an input that matches nothing.
		/// </summary>
		public override string d(string propertyName)
		{
			// First entry, and a single-word one. "Account" is compared once, so a match here
			// costs exactly one wu.Compare call, and the display name returned is the key
			// unchanged. The code counts a zero return from wu.Compare as a match throughout the
			// chain.
			bool flag = 0 == wu.Compare(propertyName, "Account");
			string result;
			if (flag)
			{
				result = "Account";
			}
			else
			{
				// Most entries from here on join two tests with ||. The spaced form is compared
				// only when the compact form fails, so "AllowPreparedStatement" matches on call 2
				// (after the 1 call for "Account") and "Allow Prepared Statement" matches on call
				// 3.
				bool flag2 = 0 == wu.Compare(propertyName, "AllowPreparedStatement") || 0 == wu.Compare(propertyName, "Allow Prepared Statement");
				if (flag2)
				{
					result = "Allow Prepared Statement";
				}
				else
				{
					// Reaching this entry costs 3 failed comparisons. "AllowUserVariables"
					// therefore matches on call 4 and "Allow User Variables" on call 5, and both
					// return the same spaced string.
					bool flag3 = 0 == wu.Compare(propertyName, "AllowUserVariables") || 0 == wu.Compare(propertyName, "Allow User Variables");
					if (flag3)
					{
						result = "Allow User Variables";
					}
					else
					{
						// "ApplicationName" sits after the two "Allow" keys because "ap" sorts
						// after "al". Keeping this alphabetical layout tells a maintainer where a
						// new key belongs; the chain's behaviour only depends on order when two
						// entries could both match one input.
						bool flag4 = 0 == wu.Compare(propertyName, "ApplicationName") || 0 == wu.Compare(propertyName, "Application Name");
						if (flag4)
						{
							result = "Application Name";
						}
						else
						{
							// Worked trace: the input "Async Query Timeout" fails the 7 earlier
							// comparisons and then the compact test, and matches the spaced one. d
							// returns "Async Query Timeout" after 9 wu.Compare calls in all.
							bool flag5 = 0 == wu.Compare(propertyName, "AsyncQueryTimeout") || 0 == wu.Compare(propertyName, "Async Query Timeout");
							if (flag5)
							{
								result = "Async Query Timeout";
							}
							else
							{
								// "AuthScheme" comes before "AutoCache" because "auth" sorts
								// before "auto". Keys that share a prefix are placed by their
								// first differing letter.
								bool flag6 = 0 == wu.Compare(propertyName, "AuthScheme") || 0 == wu.Compare(propertyName, "Auth Scheme");
								if (flag6)
								{
									result = "Auth Scheme";
								}
								else
								{
									// The compact "AutoCache" gains one space in its display form,
									// "Auto Cache". Every two-spelling entry follows this rule:
									// the returned text is the second literal in the test, and the
									// same literal is assigned on the next line.
									bool flag7 = 0 == wu.Compare(propertyName, "AutoCache") || 0 == wu.Compare(propertyName, "Auto Cache");
									if (flag7)
									{
										result = "Auto Cache";
									}
									else
									{
										// First of two "Azure" entries. The 13 failed comparisons
										// before it mean "AzureResource" matches on call 14 and
										// "Azure Resource" on call 15.
										bool flag8 = 0 == wu.Compare(propertyName, "AzureResource") || 0 == wu.Compare(propertyName, "Azure Resource");
										if (flag8)
										{
											result = "Azure Resource";
										}
										else
										{
											// "AzureTenant" follows "AzureResource" ("t" after
											// "r"). Both spellings return "Azure Tenant", so a
											// caller cannot tell from the result which spelling it
											// passed.
											bool flag9 = 0 == wu.Compare(propertyName, "AzureTenant") || 0 == wu.Compare(propertyName, "Azure Tenant");
											if (flag9)
											{
												result = "Azure Tenant";
											}
											else
											{
												// "BatchMode" and "BatchSize" share the prefix
												// "Batch" and differ at the sixth letter, "M" before
												// "S". Each keeps its own entry because each maps to
												// a different display string.
												bool flag10 = 0 == wu.Compare(propertyName, "BatchMode") || 0 == wu.Compare(propertyName, "Batch Mode");
												if (flag10)
												{
													result = "Batch Mode";
												}
												else
												{
													// Worked trace: "BatchSize" matches its compact test
													// on call 20, after 19 misses from the ten entries
													// above (one single-word entry costing 1 and nine
													// two-spelling entries costing 2 each).
													bool flag11 = 0 == wu.Compare(propertyName, "BatchSize") || 0 == wu.Compare(propertyName, "Batch Size");
													if (flag11)
													{
														result = "Batch Size";
													}
													else
													{
														// "BindingType" becomes "Binding Type". A new entry
														// inserted above this point adds one call (single
														// word) or two calls (two spellings) to the cost of
														// reaching every entry below it, including this one.
														bool flag12 = 0 == wu.Compare(propertyName, "BindingType") || 0 == wu.Compare(propertyName, "Binding Type");
														if (flag12)
														{
															result = "Binding Type";
														}
														else
														{
															// Last of the "B" entries. An input of "Browsable
															// Schemas" reaches its spaced test after 24
															// comparisons and returns on call 25.
															bool flag13 = 0 == wu.Compare(propertyName, "BrowsableSchemas") || 0 == wu.Compare(propertyName, "Browsable Schemas");
															if (flag13)
															{
																result = "Browsable Schemas";
															}
															else
															{
																// Start of six "Cache" entries, ordered by their
																// second word: Connection, Driver, Location,
																// Metadata, Provider, Tolerance. Each needs its own
																// pair of tests, since they share only the prefix.
																bool flag14 = 0 == wu.Compare(propertyName, "CacheConnection") || 0 == wu.Compare(propertyName, "Cache Connection");
																if (flag14)
																{
																	result = "Cache Connection";
																}
																else
																{
																	// "CacheDriver" maps to "Cache Driver". Reaching it
																	// takes 27 failed comparisons, so its matches land
																	// on call 28 (compact) or call 29 (spaced).
																	bool flag15 = 0 == wu.Compare(propertyName, "CacheDriver") || 0 == wu.Compare(propertyName, "Cache Driver");
																	if (flag15)
																	{
																		result = "Cache Driver";
																	}
																	else
																	{
																		// "CacheLocation" is its own entry, separate from
																		// the single-word "Location" entry further down.
																		// Only the whole key with its "Cache" prefix reaches
																		// this branch.
																		bool flag16 = 0 == wu.Compare(propertyName, "CacheLocation") || 0 == wu.Compare(propertyName, "Cache Location");
																		if (flag16)
																		{
																			result = "Cache Location";
																		}
																		else
																		{
																			// "CacheMetadata" returns "Cache Metadata". The
																			// display form keeps "Metadata" as one word, so the
																			// spaced spelling accepted here has exactly one
																			// space.
																			bool flag17 = 0 == wu.Compare(propertyName, "CacheMetadata") || 0 == wu.Compare(propertyName, "Cache Metadata");
																			if (flag17)
																			{
																				result = "Cache Metadata";
																			}
																			else
																			{
																				// "CacheProvider" becomes "Cache Provider". The
																				// spaced spelling is the exact literal returned, so
																				// passing a display name back into d yields the same
																				// display name.
																				bool flag18 = 0 == wu.Compare(propertyName, "CacheProvider") || 0 == wu.Compare(propertyName, "Cache Provider");
																				if (flag18)
																				{
																					result = "Cache Provider";
																				}
																				else
																				{
																					// Last "Cache" entry; "Tolerance" sorts after
																					// "Provider". Matches land on call 36 or 37 after 35
																					// misses.
																					bool flag19 = 0 == wu.Compare(propertyName, "CacheTolerance") || 0 == wu.Compare(propertyName, "Cache Tolerance");
																					if (flag19)
																					{
																						result = "Cache Tolerance";
																					}
																					else
																					{
																						// "CallbackURL" sorts after all "Cache" keys because
																						// "cal" follows "cac". The upper-case "URL" stays as
																						// it is in the display form, which is "Callback
																						// URL".
																						bool flag20 = 0 == wu.Compare(propertyName, "CallbackURL") || 0 == wu.Compare(propertyName, "Callback URL");
																						if (flag20)
																						{
																							result = "Callback URL";
																						}
																						else
																						{
																							// "CredentialsLocation" maps to "Credentials
																							// Location". It sits between "CallbackURL" and
																							// "CustomStage" in alphabetical order ("cr" falls
																							// between "ca" and "cu").
																							bool flag21 = 0 == wu.Compare(propertyName, "CredentialsLocation") || 0 == wu.Compare(propertyName, "Credentials Location");
																							if (flag21)
																							{
																								result = "Credentials Location";
																							}
																							else
																							{
																								// "CustomStage" becomes "Custom Stage". The 41
																								// misses before it put its matches on call 42 or 43.
																								bool flag22 = 0 == wu.Compare(propertyName, "CustomStage") || 0 == wu.Compare(propertyName, "Custom Stage");
																								if (flag22)
																								{
																									result = "Custom Stage";
																								}
																								else
																								{
																									// Single-word entry. "Database" needs only one test,
																									// so reaching the next entry adds just 1 call to the
																									// running total, which stands at 44 after this miss.
																									bool flag23 = 0 == wu.Compare(propertyName, "Database");
																									if (flag23)
																									{
																										result = "Database";
																									}
																									else
																									{
																										// "DefaultDomain" maps to "Default Domain". Because
																										// the entry above tests one spelling, this one
																										// starts after 44 misses rather than 45.
																										bool flag24 = 0 == wu.Compare(propertyName, "DefaultDomain") || 0 == wu.Compare(propertyName, "Default Domain");
																										if (flag24)
																										{
																											result = "Default Domain";
																										}
																										else
																										{
																											// The longest display string in the chain, "Enable
																											// Foreign Key Detection", has three spaces. The
																											// accepted spaced spelling must therefore match all
																											// four words as written in the literal.
																											bool flag25 = 0 == wu.Compare(propertyName, "EnableForeignKeyDetection") || 0 == wu.Compare(propertyName, "Enable Foreign Key Detection");
																											if (flag25)
																											{
																												result = "Enable Foreign Key Detection";
																											}
																											else
																											{
																												// First of three "ExternalStage" entries. Upper-case
																												// runs stay together in the display form, so
																												// "ExternalStageAWSAccessKey" becomes "External
																												// Stage AWS Access Key".
																												bool flag26 = 0 == wu.Compare(propertyName, "ExternalStageAWSAccessKey") || 0 == wu.Compare(propertyName, "External Stage AWS Access Key");
																												if (flag26)
																												{
																													result = "External Stage AWS Access Key";
																												}
																												else
																												{
																													// "ExternalStageAWSSecretKey" differs from the entry
																													// above only in "Secret" versus "Access". "Access"
																													// sorts first, which places this entry second.
																													bool flag27 = 0 == wu.Compare(propertyName, "ExternalStageAWSSecretKey") || 0 == wu.Compare(propertyName, "External Stage AWS Secret Key");
																													if (flag27)
																													{
																														result = "External Stage AWS Secret Key";
																													}
																													else
																													{
																														// "ExternalStageAzureSASToken" follows the "AWS"
																														// entries because "aw" sorts before "az" when case
																														// is ignored. Its display form keeps "SAS" as one
																														// upper-case word.
																														bool flag28 = 0 == wu.Compare(propertyName, "ExternalStageAzureSASToken") || 0 == wu.Compare(propertyName, "External Stage Azure SAS Token");
																														if (flag28)
																														{
																															result = "External Stage Azure SAS Token";
																														}
																														else
																														{
																															// "ExternalToken" comes after every "ExternalStage"
																															// key because "T" follows "S" at the ninth letter.
																															// Matches land on call 55 or 56.
																															bool flag29 = 0 == wu.Compare(propertyName, "ExternalToken") || 0 == wu.Compare(propertyName, "External Token");
																															if (flag29)
																															{
																																result = "External Token";
																															}
																															else
																															{
																																// Start of five "Firewall" entries, ordered
																																// Password, Port, Server, Type, User.
																																// "FirewallPassword" returns "Firewall Password".
																																bool flag30 = 0 == wu.Compare(propertyName, "FirewallPassword") || 0 == wu.Compare(propertyName, "Firewall Password");
																																if (flag30)
																																{
																																	result = "Firewall Password";
																																}
																																else
																																{
																																	// "FirewallPort" sorts after "FirewallPassword"
																																	// because "po" follows "pa". It maps to "Firewall
																																	// Port" and is reached after 58 misses.
																																	bool flag31 = 0 == wu.Compare(propertyName, "FirewallPort") || 0 == wu.Compare(propertyName, "Firewall Port");
																																	if (flag31)
																																	{
																																		result = "Firewall Port";
																																	}
																																	else
																																	{
																																		// "FirewallServer" maps to "Firewall Server"; its
																																		// compact match costs 61 calls and its spaced match
																																		// 62.
																																		bool flag32 = 0 == wu.Compare(propertyName, "FirewallServer") || 0 == wu.Compare(propertyName, "Firewall Server");
																																		if (flag32)
																																		{
																																			result = "Firewall Server";
																																		}
																																		else
																																		{
																																			// "FirewallType" returns "Firewall Type". Each
																																			// "Firewall" entry must list both spellings, or the
																																			// one left out would fall through to the
																																			// empty-string result.
																																			bool flag33 = 0 == wu.Compare(propertyName, "FirewallType") || 0 == wu.Compare(propertyName, "Firewall Type");
																																			if (flag33)
																																			{
																																				result = "Firewall Type";
																																			}
																																			else
																																			{
																																				// Last "Firewall" entry. "Firewall User" matches on
																																				// call 66 after 64 earlier misses and one failed
																																				// compact test.
																																				bool flag34 = 0 == wu.Compare(propertyName, "FirewallUser") || 0 == wu.Compare(propertyName, "Firewall User");
																																				if (flag34)
																																				{
																																					result = "Firewall User";
																																				}
																																				else
																																				{
																																					// "IgnoreCase" maps to "Ignore Case". The chain
																																					// holds no "G" or "H" keys, so it moves from the "F"
																																					// entries straight to the "I" entries.
																																					bool flag35 = 0 == wu.Compare(propertyName, "IgnoreCase") || 0 == wu.Compare(propertyName, "Ignore Case");
																																					if (flag35)
																																					{
																																						result = "Ignore Case";
																																					}
																																					else
																																					{
																																						// "IncludeDualTable" and "IncludeTableTypes" share
																																						// the prefix "Include" and are ordered by their next
																																						// letter, "D" before "T".
																																						bool flag36 = 0 == wu.Compare(propertyName, "IncludeDualTable") || 0 == wu.Compare(propertyName, "Include Dual Table");
																																						if (flag36)
																																						{
																																							result = "Include Dual Table";
																																						}
																																						else
																																						{
																																							// "IncludeTableTypes" returns "Include Table Types".
																																							// The 70 misses before it put its compact match on
																																							// call 71.
																																							bool flag37 = 0 == wu.Compare(propertyName, "IncludeTableTypes") || 0 == wu.Compare(propertyName, "Include Table Types");
																																							if (flag37)
																																							{
																																								result = "Include Table Types";
																																							}
																																							else
																																							{
																																								// "InitiateOAuth" maps to "Initiate OAuth". Its
																																								// display form keeps "OAuth" as one word, matching
																																								// how the "OAuth..." entries lower down split their
																																								// keys.
																																								bool flag38 = 0 == wu.Compare(propertyName, "InitiateOAuth") || 0 == wu.Compare(propertyName, "Initiate OAuth");
																																								if (flag38)
																																								{
																																									result = "Initiate OAuth";
																																								}
																																								else
																																								{
																																									// "LimitKeySize" becomes "Limit Key Size". It is the
																																									// first "L" entry and is reached after 74 failed
																																									// comparisons.
																																									bool flag39 = 0 == wu.Compare(propertyName, "LimitKeySize") || 0 == wu.Compare(propertyName, "Limit Key Size");
																																									if (flag39)
																																									{
																																										result = "Limit Key Size";
																																									}
																																									else
																																									{
																																										// Single-word entry returned unchanged. Only the
																																										// bare key "Location" reaches this branch; keys such
																																										// as "CacheLocation" and "CredentialsLocation" have
																																										// their own entries above.
																																										bool flag40 = 0 == wu.Compare(propertyName, "Location");
																																										if (flag40)
																																										{
																																											result = "Location";
																																										}
																																										else
																																										{
																																											// "Logfile" is one word in both its key and its
																																											// display form, so it gets a single test. The result
																																											// stays "Logfile" rather than being split into two
																																											// words.
																																											bool flag41 = 0 == wu.Compare(propertyName, "Logfile");
																																											if (flag41)
																																											{
																																												result = "Logfile";
																																											}
																																											else
																																											{
																																												// "LogModules" sorts after "Logfile" because "m"
																																												// follows "f" at the fourth letter. Its spaced form
																																												// "Log Modules" is reached after 78 misses.
																																												bool flag42 = 0 == wu.Compare(propertyName, "LogModules") || 0 == wu.Compare(propertyName, "Log Modules");
																																												if (flag42)
																																												{
																																													result = "Log Modules";
																																												}
																																												else
																																												{
																																													// First "Map" entry. "MapBigintToVarchar" becomes
																																													// "Map Bigint To Varchar", with three spaces, so the
																																													// accepted spaced spelling has four words.
																																													bool flag43 = 0 == wu.Compare(propertyName, "MapBigintToVarchar") || 0 == wu.Compare(propertyName, "Map Bigint To Varchar");
																																													if (flag43)
																																													{
																																														result = "Map Bigint To Varchar";
																																													}
																																													else
																																													{
																																														// "MapToInt" maps to "Map To Int". It sorts after
																																														// "MapBigint..." because "t" follows "b" at the
																																														// fourth letter.
																																														bool flag44 = 0 == wu.Compare(propertyName, "MapToInt") || 0 == wu.Compare(propertyName, "Map To Int");
																																														if (flag44)
																																														{
																																															result = "Map To Int";
																																														}
																																														else
																																														{
																																															// "MapToLongVarchar" returns "Map To Long Varchar".
																																															// It sits between "MapToInt" and "MapToWVarchar"
																																															// ("i" before "l" before "w").
																																															bool flag45 = 0 == wu.Compare(propertyName, "MapToLongVarchar") || 0 == wu.Compare(propertyName, "Map To Long Varchar");
																																															if (flag45)
																																															{
																																																result = "Map To Long Varchar";
																																															}
																																															else
																																															{
																																																// "MapToWVarchar" keeps "WVarchar" as a single word
																																																// in its display form, "Map To WVarchar". Matches
																																																// land on call 87 or 88.
																																																bool flag46 = 0 == wu.Compare(propertyName, "MapToWVarchar") || 0 == wu.Compare(propertyName, "Map To WVarchar");
																																																if (flag46)
																																																{
																																																	result = "Map To WVarchar";
																																																}
																																																else
																																																{
																																																	// "MaximumColumnSize" sorts before "MaxLogFileCount"
																																																	// because, ignoring case, "i" comes before "l" at
																																																	// the fourth letter. It returns "Maximum Column
																																																	// Size".
																																																	bool flag47 = 0 == wu.Compare(propertyName, "MaximumColumnSize") || 0 == wu.Compare(propertyName, "Maximum Column Size");
																																																	if (flag47)
																																																	{
																																																		result = "Maximum Column Size";
																																																	}
																																																	else
																																																	{
																																																		// "MaxLogFileCount" and "MaxLogFileSize" differ only
																																																		// in their last word; "Count" sorts first. Each maps
																																																		// to its own display string.
																																																		bool flag48 = 0 == wu.Compare(propertyName, "MaxLogFileCount") || 0 == wu.Compare(propertyName, "Max Log File Count");
																																																		if (flag48)
																																																		{
																																																			result = "Max Log File Count";
																																																		}
																																																		else
																																																		{
																																																			// "MaxLogFileSize" maps to "Max Log File Size". The
																																																			// spaced match lands on call 94, after 92 misses and
																																																			// one failed compact test.
																																																			bool flag49 = 0 == wu.Compare(propertyName, "MaxLogFileSize") || 0 == wu.Compare(propertyName, "Max Log File Size");
																																																			if (flag49)
																																																			{
																																																				result = "Max Log File Size";
																																																			}
																																																			else
																																																			{
																																																				// Worked trace: "MaxRows" fails 94 earlier
																																																				// comparisons and matches on call 95, returning "Max
																																																				// Rows"; "Max Rows" matches on call 96 and returns
																																																				// the same string.
																																																				bool flag50 = 0 == wu.Compare(propertyName, "MaxRows") || 0 == wu.Compare(propertyName, "Max Rows");
																																																				if (flag50)
																																																				{
																																																					result = "Max Rows";
																																																				}
																																																				else
																																																				{
																																																					// "MaxThreads" becomes "Max Threads". "T" follows
																																																					// "R", which places this entry after "MaxRows".
																																																					bool flag51 = 0 == wu.Compare(propertyName, "MaxThreads") || 0 == wu.Compare(propertyName, "Max Threads");
																																																					if (flag51)
																																																					{
																																																						result = "Max Threads";
																																																					}
																																																					else
																																																					{
																																																						// Start of three "Merge" entries, ordered Delete,
																																																						// Insert, Update. "MergeDelete" returns "Merge
																																																						// Delete".
																																																						bool flag52 = 0 == wu.Compare(propertyName, "MergeDelete") || 0 == wu.Compare(propertyName, "Merge Delete");
																																																						if (flag52)
																																																						{
																																																							result = "Merge Delete";
																																																						}
																																																						else
																																																						{
																																																							// "MergeInsert" maps to "Merge Insert". It is
																																																							// reached after 100 failed comparisons.
																																																							bool flag53 = 0 == wu.Compare(propertyName, "MergeInsert") || 0 == wu.Compare(propertyName, "Merge Insert");
																																																							if (flag53)
																																																							{
																																																								result = "Merge Insert";
																																																							}
																																																							else
																																																							{
																																																								// "MergeUpdate" returns "Merge Update". It is the
																																																								// last of the "Merge" group, with matches on call
																																																								// 103 or 104.
																																																								bool flag54 = 0 == wu.Compare(propertyName, "MergeUpdate") || 0 == wu.Compare(propertyName, "Merge Update");
																																																								if (flag54)
																																																								{
																																																									result = "Merge Update";
																																																								}
																																																								else
																																																								{
																																																									// "MFAPasscode" sorts after the "Merge" keys
																																																									// because, ignoring case, "f" follows "e" at the
																																																									// second letter. Its display form keeps "MFA" as one
																																																									// word: "MFA Passcode".
																																																									bool flag55 = 0 == wu.Compare(propertyName, "MFAPasscode") || 0 == wu.Compare(propertyName, "MFA Passcode");
																																																									if (flag55)
																																																									{
																																																										result = "MFA Passcode";
																																																									}
																																																									else
																																																									{
																																																										// Start of eleven "OAuth" entries.
																																																										// "OAuthAccessToken" returns "OAuth Access Token",
																																																										// and it comes before "OAuthAccessTokenURL", the
																																																										// longer key that shares its prefix.
																																																										bool flag56 = 0 == wu.Compare(propertyName, "OAuthAccessToken") || 0 == wu.Compare(propertyName, "OAuth Access Token");
																																																										if (flag56)
																																																										{
																																																											result = "OAuth Access Token";
																																																										}
																																																										else
																																																										{
																																																											// "OAuthAccessTokenURL" is a separate entry from
																																																											// "OAuthAccessToken" and returns "OAuth Access Token
																																																											// URL". Reaching it costs 108 misses.
																																																											bool flag57 = 0 == wu.Compare(propertyName, "OAuthAccessTokenURL") || 0 == wu.Compare(propertyName, "OAuth Access Token URL");
																																																											if (flag57)
																																																											{
																																																												result = "OAuth Access Token URL";
																																																											}
																																																											else
																																																											{
																																																												// "OAuthAuthenticator" comes before
																																																												// "OAuthAuthorizationURL" because "authe" sorts
																																																												// before "autho". It maps to "OAuth Authenticator".
																																																												bool flag58 = 0 == wu.Compare(propertyName, "OAuthAuthenticator") || 0 == wu.Compare(propertyName, "OAuth Authenticator");
																																																												if (flag58)
																																																												{
																																																													result = "OAuth Authenticator";
																																																												}
																																																												else
																																																												{
																																																													// "OAuthAuthorizationURL" becomes "OAuth
																																																													// Authorization URL". Its two spellings match on
																																																													// call 113 or 114.
																																																													bool flag59 = 0 == wu.Compare(propertyName, "OAuthAuthorizationURL") || 0 == wu.Compare(propertyName, "OAuth Authorization URL");
																																																													if (flag59)
																																																													{
																																																														result = "OAuth Authorization URL";
																																																													}
																																																													else
																																																													{
																																																														// "OAuthClientId" maps to "OAuth Client Id". The
																																																														// spaced spelling keeps "Id" in mixed case exactly
																																																														// as the literal shows.
																																																														bool flag60 = 0 == wu.Compare(propertyName, "OAuthClientId") || 0 == wu.Compare(propertyName, "OAuth Client Id");
																																																														if (flag60)
																																																														{
																																																															result = "OAuth Client Id";
																																																														}
																																																														else
																																																														{
																																																															// "OAuthClientSecret" follows "OAuthClientId"
																																																															// because "s" follows "i". It returns "OAuth Client
																																																															// Secret" after 116 earlier misses.
																																																															bool flag61 = 0 == wu.Compare(propertyName, "OAuthClientSecret") || 0 == wu.Compare(propertyName, "OAuth Client Secret");
																																																															if (flag61)
																																																															{
																																																																result = "OAuth Client Secret";
																																																															}
																																																															else
																																																															{
																																																																// "OAuthExpiresIn" maps to "OAuth Expires In". The
																																																																// short final word "In" is split off like any other
																																																																// word.
																																																																bool flag62 = 0 == wu.Compare(propertyName, "OAuthExpiresIn") || 0 == wu.Compare(propertyName, "OAuth Expires In");
																																																																if (flag62)
																																																																{
																																																																	result = "OAuth Expires In";
																																																																}
																																																																else
																																																																{
																																																																	// "OAuthRefreshToken" returns "OAuth Refresh Token".
																																																																	// Its compact match lands on call 121.
																																																																	bool flag63 = 0 == wu.Compare(propertyName, "OAuthRefreshToken") || 0 == wu.Compare(propertyName, "OAuth Refresh Token");
																																																																	if (flag63)
																																																																	{
																																																																		result = "OAuth Refresh Token";
																																																																	}
																																																																	else
																																																																	{
																																																																		// "OAuthSettingsLocation" becomes "OAuth Settings
																																																																		// Location". "Settings" sorts after "Refresh", which
																																																																		// places this entry next.
																																																																		bool flag64 = 0 == wu.Compare(propertyName, "OAuthSettingsLocation") || 0 == wu.Compare(propertyName, "OAuth Settings Location");
																																																																		if (flag64)
																																																																		{
																																																																			result = "OAuth Settings Location";
																																																																		}
																																																																		else
																																																																		{
																																																																			// "OAuthTokenTimestamp" maps to "OAuth Token
																																																																			// Timestamp". "Timestamp" stays one word in the
																																																																			// display form.
																																																																			bool flag65 = 0 == wu.Compare(propertyName, "OAuthTokenTimestamp") || 0 == wu.Compare(propertyName, "OAuth Token Timestamp");
																																																																			if (flag65)
																																																																			{
																																																																				result = "OAuth Token Timestamp";
																																																																			}
																																																																			else
																																																																			{
																																																																				// Last "OAuth" entry. "OAuthVerifier" returns "OAuth
																																																																				// Verifier", and its spaced form matches on call
																																																																				// 128.
																																																																				bool flag66 = 0 == wu.Compare(propertyName, "OAuthVerifier") || 0 == wu.Compare(propertyName, "OAuth Verifier");
																																																																				if (flag66)
																																																																				{
																																																																					result = "OAuth Verifier";
																																																																				}
																																																																				else
																																																																				{
																																																																					// Single-word entry. "Offline" sorts after every
																																																																					// "OAuth" key because "f" follows "a" at the second
																																																																					// letter. Its only test is call 129.
																																																																					bool flag67 = 0 == wu.Compare(propertyName, "Offline");
																																																																					if (flag67)
																																																																					{
																																																																						result = "Offline";
																																																																					}
																																																																					else
																																																																					{
																																																																						// "Other" is a one-spelling entry returned
																																																																						// unchanged. A miss here adds a single call, leaving
																																																																						// the running total at 130.
																																																																						bool flag68 = 0 == wu.Compare(propertyName, "Other");
																																																																						if (flag68)
																																																																						{
																																																																							result = "Other";
																																																																						}
																																																																						else
																																																																						{
																																																																							// "Pagesize" is treated as one word, so the result
																																																																							// is "Pagesize", not a split form. A caller passing
																																																																							// "Page Size" matches no test here.
																																																																							bool flag69 = 0 == wu.Compare(propertyName, "Pagesize");
																																																																							if (flag69)
																																																																							{
																																																																								result = "Pagesize";
																																																																							}
																																																																							else
																																																																							{
																																																																								// Single-word entry. "Password" is compared once and
																																																																								// returned as written; "pas" sorts after "pag",
																																																																								// which places it after "Pagesize".
																																																																								bool flag70 = 0 == wu.Compare(propertyName, "Password");
																																																																								if (flag70)
																																																																								{
																																																																									result = "Password";
																																																																								}
																																																																								else
																																																																								{
																																																																									// "PKCEVerifier" keeps the upper-case run "PKCE"
																																																																									// together: "PKCE Verifier". It sorts after
																																																																									// "Password" because "k" follows "a" at the second
																																																																									// letter.
																																																																									bool flag71 = 0 == wu.Compare(propertyName, "PKCEVerifier") || 0 == wu.Compare(propertyName, "PKCE Verifier");
																																																																									if (flag71)
																																																																									{
																																																																										result = "PKCE Verifier";
																																																																									}
																																																																									else
																																																																									{
																																																																										// First of four "PrivateKey" entries. The bare
																																																																										// "PrivateKey" comes before its longer variants and
																																																																										// returns "Private Key".
																																																																										bool flag72 = 0 == wu.Compare(propertyName, "PrivateKey") || 0 == wu.Compare(propertyName, "Private Key");
																																																																										if (flag72)
																																																																										{
																																																																											result = "Private Key";
																																																																										}
																																																																										else
																																																																										{
																																																																											// "PrivateKeyPassword" is a separate entry from
																																																																											// "PrivateKey" and maps to "Private Key Password".
																																																																											// It is reached after 136 misses.
																																																																											bool flag73 = 0 == wu.Compare(propertyName, "PrivateKeyPassword") || 0 == wu.Compare(propertyName, "Private Key Password");
																																																																											if (flag73)
																																																																											{
																																																																												result = "Private Key Password";
																																																																											}
																																																																											else
																																																																											{
																																																																												// "PrivateKeySubject" returns "Private Key Subject".
																																																																												// "Subject" sorts between "Password" and "Type".
																																																																												bool flag74 = 0 == wu.Compare(propertyName, "PrivateKeySubject") || 0 == wu.Compare(propertyName, "Private Key Subject");
																																																																												if (flag74)
																																																																												{
																																																																													result = "Private Key Subject";
																																																																												}
																																																																												else
																																																																												{
																																																																													// Last "PrivateKey" entry. "PrivateKeyType" matches
																																																																													// on call 141 (compact) or 142 (spaced).
																																																																													bool flag75 = 0 == wu.Compare(propertyName, "PrivateKeyType") || 0 == wu.Compare(propertyName, "Private Key Type");
																																																																													if (flag75)
																																																																													{
																																																																														result = "Private Key Type";
																																																																													}
																																																																													else
																																																																													{
																																																																														// "ProofKey" sorts after every "PrivateKey" key
																																																																														// because "o" follows "i" at the third letter. It
																																																																														// returns "Proof Key".
																																																																														bool flag76 = 0 == wu.Compare(propertyName, "ProofKey") || 0 == wu.Compare(propertyName, "Proof Key");
																																																																														if (flag76)
																																																																														{
																																																																															result = "Proof Key";
																																																																														}
																																																																														else
																																																																														{
																																																																															// Start of eight "Proxy" entries. "ProxyAuthScheme"
																																																																															// comes before "ProxyAutoDetect" because "auth"
																																																																															// sorts before "auto", the same split as the
																																																																															// top-level "Auth"/"Auto" pair.
																																																																															bool flag77 = 0 == wu.Compare(propertyName, "ProxyAuthScheme") || 0 == wu.Compare(propertyName, "Proxy Auth Scheme");
																																																																															if (flag77)
																																																																															{
																																																																																result = "Proxy Auth Scheme";
																																																																															}
																																																																															else
																																																																															{
																																																																																// "ProxyAutoDetect" maps to "Proxy Auto Detect".
																																																																																// Reaching it costs 146 failed comparisons.
																																																																																bool flag78 = 0 == wu.Compare(propertyName, "ProxyAutoDetect") || 0 == wu.Compare(propertyName, "Proxy Auto Detect");
																																																																																if (flag78)
																																																																																{
																																																																																	result = "Proxy Auto Detect";
																																																																																}
																																																																																else
																																																																																{
																																																																																	// "ProxyExceptions" returns "Proxy Exceptions". Both
																																																																																	// spellings are listed so that either form reaches
																																																																																	// this branch.
																																																																																	bool flag79 = 0 == wu.Compare(propertyName, "ProxyExceptions") || 0 == wu.Compare(propertyName, "Proxy Exceptions");
																																																																																	if (flag79)
																																																																																	{
																																																																																		result = "Proxy Exceptions";
																																																																																	}
																																																																																	else
																																																																																	{
																																																																																		// "ProxyPassword" is its own entry, separate from
																																																																																		// "FirewallPassword" and the bare "Password"; it
																																																																																		// returns "Proxy Password".
																																																																																		bool flag80 = 0 == wu.Compare(propertyName, "ProxyPassword") || 0 == wu.Compare(propertyName, "Proxy Password");
																																																																																		if (flag80)
																																																																																		{
																																																																																			result = "Proxy Password";
																																																																																		}
																																																																																		else
																																																																																		{
																																																																																			// "ProxyPort" follows "ProxyPassword" because "po"
																																																																																			// sorts after "pa". Its matches land on call 153 or
																																																																																			// 154.
																																																																																			bool flag81 = 0 == wu.Compare(propertyName, "ProxyPort") || 0 == wu.Compare(propertyName, "Proxy Port");
																																																																																			if (flag81)
																																																																																			{
																																																																																				result = "Proxy Port";
																																																																																			}
																																																																																			else
																																																																																			{
																																																																																				// "ProxyServer" maps to "Proxy Server". "Se" sorts
																																																																																				// before "SS", which places it ahead of
																																																																																				// "ProxySSLType".
																																																																																				bool flag82 = 0 == wu.Compare(propertyName, "ProxyServer") || 0 == wu.Compare(propertyName, "Proxy Server");
																																																																																				if (flag82)
																																																																																				{
																																																																																					result = "Proxy Server";
																																																																																				}
																																																																																				else
																																																																																				{
																																																																																					// "ProxySSLType" keeps "SSL" as one upper-case word:
																																																																																					// "Proxy SSL Type". It is reached after 156 misses.
																																																																																					bool flag83 = 0 == wu.Compare(propertyName, "ProxySSLType") || 0 == wu.Compare(propertyName, "Proxy SSL Type");
																																																																																					if (flag83)
																																																																																					{
																																																																																						result = "Proxy SSL Type";
																																																																																					}
																																																																																					else
																																																																																					{
																																																																																						// Last "Proxy" entry. "Proxy User" matches on call
																																																																																						// 160, after 158 misses and one failed compact test.
																																																																																						bool flag84 = 0 == wu.Compare(propertyName, "ProxyUser") || 0 == wu.Compare(propertyName, "Proxy User");
																																																																																						if (flag84)
																																																																																						{
																																																																																							result = "Proxy User";
																																																																																						}
																																																																																						else
																																																																																						{
																																																																																							// "QueryPassthrough" is the only "Q" entry and
																																																																																							// returns "Query Passthrough". "Passthrough" stays a
																																																																																							// single word.
																																																																																							bool flag85 = 0 == wu.Compare(propertyName, "QueryPassthrough") || 0 == wu.Compare(propertyName, "Query Passthrough");
																																																																																							if (flag85)
																																																																																							{
																																																																																								result = "Query Passthrough";
																																																																																							}
																																																																																							else
																																																																																							{
																																																																																								// "Readonly" is one word, so it has a single test
																																																																																								// and comes back unchanged. A split spelling such as
																																																																																								// "Read Only" matches no test in this entry.
																																																																																								bool flag86 = 0 == wu.Compare(propertyName, "Readonly");
																																																																																								if (flag86)
																																																																																								{
																																																																																									result = "Readonly";
																																																																																								}
																																																																																								else
																																																																																								{
																																																																																									// "ReplaceInvalidUTF8Chars" keeps the digit with its
																																																																																									// letters: "Replace Invalid UTF8 Chars". It sorts
																																																																																									// after "Readonly" because "p" follows "a".
																																																																																									bool flag87 = 0 == wu.Compare(propertyName, "ReplaceInvalidUTF8Chars") || 0 == wu.Compare(propertyName, "Replace Invalid UTF8 Chars");
																																																																																									if (flag87)
																																																																																									{
																																																																																										result = "Replace Invalid UTF8 Chars";
																																																																																									}
																																																																																									else
																																																																																									{
																																																																																										// "RetryOnS3Timeout" splits "S3" into its own word:
																																																																																										// "Retry On S3 Timeout". Matches land on call 166 or
																																																																																										// 167.
																																																																																										bool flag88 = 0 == wu.Compare(propertyName, "RetryOnS3Timeout") || 0 == wu.Compare(propertyName, "Retry On S3 Timeout");
																																																																																										if (flag88)
																																																																																										{
																																																																																											result = "Retry On S3 Timeout";
																																																																																										}
																																																																																										else
																																																																																										{
																																																																																											// "RoleName" maps to "Role Name". "ro" sorts after
																																																																																											// "re" and before "rt", which places it between the
																																																																																											// "Re" keys and "RTK".
																																																																																											bool flag89 = 0 == wu.Compare(propertyName, "RoleName") || 0 == wu.Compare(propertyName, "Role Name");
																																																																																											if (flag89)
																																																																																											{
																																																																																												result = "Role Name";
																																																																																											}
																																																																																											else
																																																																																											{
																																																																																												// "RTK" is a single-spelling entry returned
																																																																																												// unchanged. Ignoring case, "rt" sorts after "ro",
																																																																																												// which is why it follows "RoleName".
																																																																																												bool flag90 = 0 == wu.Compare(propertyName, "RTK");
																																																																																												if (flag90)
																																																																																												{
																																																																																													result = "RTK";
																																																																																												}
																																																																																												else
																																																																																												{
																																																																																													// "S3Domain" sorts before "Schema" because the digit
																																																																																													// "3" orders before the letter "c". It returns "S3
																																																																																													// Domain" after 170 misses.
																																																																																													bool flag91 = 0 == wu.Compare(propertyName, "S3Domain") || 0 == wu.Compare(propertyName, "S3 Domain");
																																																																																													if (flag91)
																																																																																													{
																																																																																														result = "S3 Domain";
																																																																																													}
																																																																																													else
																																																																																													{
																																																																																														// Single-word entry. "Schema" needs one test; a miss
																																																																																														// here raises the running total to 173.
																																																																																														bool flag92 = 0 == wu.Compare(propertyName, "Schema");
																																																																																														if (flag92)
																																																																																														{
																																																																																															result = "Schema";
																																																																																														}
																																																																																														else
																																																																																														{
																																																																																															// "Scope" sorts after "Schema" because "o" follows
																																																																																															// "h" at the third letter. It is returned unchanged,
																																																																																															// and its only test is call 174.
																																																																																															bool flag93 = 0 == wu.Compare(propertyName, "Scope");
																																																																																															if (flag93)
																																																																																															{
																																																																																																result = "Scope";
																																																																																															}
																																																																																															else
																																																																																															{
																																																																																																// "SessionIdleTimeout" maps to "Session Idle
																																																																																																// Timeout". It shares the prefix "Session" with the
																																																																																																// next entry and is placed by its next letter, "I"
																																																																																																// before "P".
																																																																																																bool flag94 = 0 == wu.Compare(propertyName, "SessionIdleTimeout") || 0 == wu.Compare(propertyName, "Session Idle Timeout");
																																																																																																if (flag94)
																																																																																																{
																																																																																																	result = "Session Idle Timeout";
																																																																																																}
																																																																																																else
																																																																																																{
																																																																																																	// "SessionParameters" returns "Session Parameters".
																																																																																																	// Reaching it costs 176 failed comparisons.
																																																																																																	bool flag95 = 0 == wu.Compare(propertyName, "SessionParameters") || 0 == wu.Compare(propertyName, "Session Parameters");
																																																																																																	if (flag95)
																																																																																																	{
																																																																																																		result = "Session Parameters";
																																																																																																	}
																																																																																																	else
																																																																																																	{
																																																																																																		// "SSLServerCert" sorts after the "Session" keys
																																																																																																		// because, ignoring case, "ss" follows "se". Its
																																																																																																		// display form is "SSL Server Cert".
																																																																																																		bool flag96 = 0 == wu.Compare(propertyName, "SSLServerCert") || 0 == wu.Compare(propertyName, "SSL Server Cert");
																																																																																																		if (flag96)
																																																																																																		{
																																																																																																			result = "SSL Server Cert";
																																																																																																		}
																																																																																																		else
																																																																																																		{
																																																																																																			// "SSOProperties" follows "SSLServerCert" ("o" after
																																																																																																			// "l") and keeps "SSO" together: "SSO Properties".
																																																																																																			bool flag97 = 0 == wu.Compare(propertyName, "SSOProperties") || 0 == wu.Compare(propertyName, "SSO Properties");
																																																																																																			if (flag97)
																																																																																																			{
																																																																																																				result = "SSO Properties";
																																																																																																			}
																																																																																																			else
																																																																																																			{
																																																																																																				// Single-word entry. "State" sorts after the "SS"
																																																																																																				// keys because "t" follows "s" at the second letter,
																																																																																																				// and it is returned unchanged.
																																																																																																				bool flag98 = 0 == wu.Compare(propertyName, "State");
																																																																																																				if (flag98)
																																																																																																				{
																																																																																																					result = "State";
																																																																																																				}
																																																																																																				else
																																																																																																				{
																																																																																																					// "Tables" needs one comparison and comes back
																																																																																																					// unchanged. The run of single-word entries here
																																																																																																					// (State, Tables, Timeout) adds only 1 call each to
																																																																																																					// deeper lookups.
																																																																																																					bool flag99 = 0 == wu.Compare(propertyName, "Tables");
																																																																																																					if (flag99)
																																																																																																					{
																																																																																																						result = "Tables";
																																																																																																					}
																																																																																																					else
																																																																																																					{
																																																																																																						// "Timeout" is its own single-word entry, separate
																																																																																																						// from the "...Timeout" keys above. Only the bare
																																																																																																						// word reaches it, on call 185.
																																																																																																						bool flag100 = 0 == wu.Compare(propertyName, "Timeout");
																																																																																																						if (flag100)
																																																																																																						{
																																																																																																							result = "Timeout";
																																																																																																						}
																																																																																																						else
																																																																																																						{
																																																																																																							// "UpperCaseIdentifiers" maps to "Upper Case
																																																																																																							// Identifiers". "up" sorts before "ur" and "us",
																																																																																																							// which makes it the first "U" entry.
																																																																																																							bool flag101 = 0 == wu.Compare(propertyName, "UpperCaseIdentifiers") || 0 == wu.Compare(propertyName, "Upper Case Identifiers");
																																																																																																							if (flag101)
																																																																																																							{
																																																																																																								result = "Upper Case Identifiers";
																																																																																																							}
																																																																																																							else
																																																																																																							{
																																																																																																								// "URL" is a single-spelling entry returned as is.
																																																																																																								// It sorts between "UpperCase..." and "User" ("ur"
																																																																																																								// falls between "up" and "us").
																																																																																																								bool flag102 = 0 == wu.Compare(propertyName, "URL");
																																																																																																								if (flag102)
																																																																																																								{
																																																																																																									result = "URL";
																																																																																																								}
																																																																																																								else
																																																																																																								{
																																																																																																									// "User" is compared once and returned unchanged. It
																																																																																																									// comes before "UseVirtualHosting" because "r" sorts
																																																																																																									// before "v" at the fourth letter.
																																																																																																									bool flag103 = 0 == wu.Compare(propertyName, "User");
																																																																																																									if (flag103)
																																																																																																									{
																																																																																																										result = "User";
																																																																																																									}
																																																																																																									else
																																																																																																									{
																																																																																																										// "UseVirtualHosting" becomes "Use Virtual Hosting".
																																																																																																										// It is a separate entry from "User", and its
																																																																																																										// matches land on call 190 or 191.
																																																																																																										bool flag104 = 0 == wu.Compare(propertyName, "UseVirtualHosting") || 0 == wu.Compare(propertyName, "Use Virtual Hosting");
																																																																																																										if (flag104)
																																																																																																										{
																																																																																																											result = "Use Virtual Hosting";
																																																																																																										}
																																																																																																										else
																																																																																																										{
																																																																																																											// Single-word entry. "Verbosity" is returned
																																																																																																											// unchanged, and its only test is call 192.
																																																																																																											bool flag105 = 0 == wu.Compare(propertyName, "Verbosity");
																																																																																																											if (flag105)
																																																																																																											{
																																																																																																												result = "Verbosity";
																																																																																																											}
																																																																																																											else
																																																																																																											{
																																																																																																												// "Views" sorts after "Verbosity" because "i"
																																																																																																												// follows "e". It is compared once, on call 193.
																																																																																																												bool flag106 = 0 == wu.Compare(propertyName, "Views");
																																																																																																												if (flag106)
																																																																																																												{
																																																																																																													result = "Views";
																																																																																																												}
																																																																																																												else
																																																																																																												{
																																																																																																													// Last entry in the chain. "Warehouse" matches on
																																																																																																													// call 194, which is the most calls any match can
																																																																																																													// take.
																																																																																																													bool flag107 = 0 == wu.Compare(propertyName, "Warehouse");
																																																																																																													if (flag107)
																																																																																																													{
																																																																																																														result = "Warehouse";
																																																																																																													}
																																																																																																													else
																																																																																																													{
																																																																																																														// Fallback for any input that matched none of the
																																																																																																														// 194 comparisons; an unmatched name costs exactly
																																																																																																														// that many wu.Compare calls. The empty string, not
																																																																																																														// null, is what keeps every path assigning result,
																																																																																																														// and removing this else would leave result
																																																																																																														// unassigned on that path, which C# rejects at
																																																																																																														// compile time.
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
						}
					}
				}
			}
			// Single exit point. Every branch above assigns a string literal to result, so the
			// value returned is never null.
			return result;
		}
	}
}
