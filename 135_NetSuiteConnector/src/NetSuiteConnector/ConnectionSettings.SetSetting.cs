/*
 * Maps a setting name onto one of 107 typed members of ConnectionSettings and stores a converted
 * value there, returning whether the name was known. SetSetting walks a fixed chain of
 * TextCompare.Compare tests and acts on the first key for which the comparison returns zero. It
 * then converts the object argument with System.Convert to a string, a bool or an int, according
 * to whether that key feeds a SettingText, SettingFlag or SettingNumber member. A name outside the
 * chain writes no member and yields false. A conversion error leaves the method as an exception,
 * so the target member keeps its earlier value and no bool is returned.
 */
using System;

namespace NetSuiteConnector {
	/// <summary>
	/// This class represents the connection properties.
	/// </summary>
	internal sealed partial class ConnectionSettings : ConnectionSettingsBase {

		/// <summary>
		/// Set the value of a property.
		/// </summary>
		public override bool SetSetting(string name, object value) {
			// Assigned on every path through the chain: true in each of the 107 match branches,
			// and false only in the innermost branch, which is reached after every comparison has
			// failed. The compiler's definite-assignment check rejects any new branch that forgets
			// to set it.
			bool result;
			// Keys are tested one after another in ascending alphabetical order, and a zero from
			// TextCompare.Compare counts as a match. Every later test sits inside the notMatched
			// branch of the one before, so at most one member is written per call. An unrecognised
			// name costs all 107 comparisons before false comes back, while "accountid" costs one.
			bool notMatched = TextCompare.Compare(name, "accountid") != 0;
			if (notMatched) {
				// notMatched is reused for each test. The nesting, not the variable, stops later
				// tests from running: a match sends control into that test's else branch, and no
				// further comparison is made there.
				notMatched = TextCompare.Compare(name, "accountsupportssuiteanalyticsconnect") != 0;
				if (notMatched) {
					// Each of the 107 key literals appears once in the chain, so a key added a
					// second time deeper down could never be reached, because the earlier copy
					// would always match first.
					notMatched = TextCompare.Compare(name, "aggregatecolumnmode") != 0;
					if (notMatched) {
						notMatched = TextCompare.Compare(name, "applicationid") != 0;
						if (notMatched) {
							notMatched = TextCompare.Compare(name, "authkey") != 0;
							if (notMatched) {
								notMatched = TextCompare.Compare(name, "authscheme") != 0;
								if (notMatched) {
									notMatched = TextCompare.Compare(name, "authtoken") != 0;
									if (notMatched) {
										// "autocache" is kept apart from the "cache" keys below it
										// and feeds a flag of its own.
										notMatched = TextCompare.Compare(name, "autocache") != 0;
										if (notMatched) {
											notMatched = TextCompare.Compare(name, "browsableschemas") != 0;
											if (notMatched) {
												// Six keys beginning with "cache" follow. Four are
												// stored as text, "cachemetadata" as a flag and
												// "cachetolerance" as a number, so the conversion
												// differs inside one group.
												notMatched = TextCompare.Compare(name, "cacheconnection") != 0;
												if (notMatched) {
													notMatched = TextCompare.Compare(name, "cachedriver") != 0;
													if (notMatched) {
														notMatched = TextCompare.Compare(name, "cachelocation") != 0;
														if (notMatched) {
															notMatched = TextCompare.Compare(name, "cachemetadata") != 0;
															if (notMatched) {
																notMatched = TextCompare.Compare(name, "cacheprovider") != 0;
																if (notMatched) {
																	notMatched = TextCompare.Compare(name, "cachetolerance") != 0;
																	if (notMatched) {
																		notMatched = TextCompare.Compare(name, "callbackurl") != 0;
																		if (notMatched) {
																			notMatched = TextCompare.Compare(name, "customfieldpermissions") != 0;
																			if (notMatched) {
																				notMatched = TextCompare.Compare(name, "defaultdomain") != 0;
																				if (notMatched) {
																					notMatched = TextCompare.Compare(name, "enableforeignkeydetection") != 0;
																					if (notMatched) {
																						// Five "firewall" keys follow. Only "firewallport"
																						// goes through Convert.ToInt32, and the other four
																						// are stored as text.
																						notMatched = TextCompare.Compare(name, "firewallpassword") != 0;
																						if (notMatched) {
																							notMatched = TextCompare.Compare(name, "firewallport") != 0;
																							if (notMatched) {
																								notMatched = TextCompare.Compare(name, "firewallserver") != 0;
																								if (notMatched) {
																									notMatched = TextCompare.Compare(name, "firewalltype") != 0;
																									if (notMatched) {
																										notMatched = TextCompare.Compare(name, "firewalluser") != 0;
																										if (notMatched) {
																											// Seven "include" keys follow. The first six convert
																											// to bool, while "includereferencecolumns" is stored
																											// as text.
																											notMatched = TextCompare.Compare(name, "includechildtables") != 0;
																											if (notMatched) {
																												notMatched = TextCompare.Compare(name, "includecustomfieldcolumns") != 0;
																												if (notMatched) {
																													notMatched = TextCompare.Compare(name, "includecustomlisttables") != 0;
																													if (notMatched) {
																														notMatched = TextCompare.Compare(name, "includecustomrecordtables") != 0;
																														if (notMatched) {
																															notMatched = TextCompare.Compare(name, "includedualtable") != 0;
																															if (notMatched) {
																																notMatched = TextCompare.Compare(name, "includelongtextcolumns") != 0;
																																if (notMatched) {
																																	notMatched = TextCompare.Compare(name, "includereferencecolumns") != 0;
																																	if (notMatched) {
																																		notMatched = TextCompare.Compare(name, "initiateoauth") != 0;
																																		if (notMatched) {
																																			notMatched = TextCompare.Compare(name, "jwtscope") != 0;
																																			if (notMatched) {
																																				notMatched = TextCompare.Compare(name, "limitkeysize") != 0;
																																				if (notMatched) {
																																					notMatched = TextCompare.Compare(name, "location") != 0;
																																					if (notMatched) {
																																						notMatched = TextCompare.Compare(name, "logfile") != 0;
																																						if (notMatched) {
																																							notMatched = TextCompare.Compare(name, "logmodules") != 0;
																																							if (notMatched) {
																																								// Four "map" keys follow. Three convert to bool, and
																																								// "maptolongvarchar" is stored as text.
																																								notMatched = TextCompare.Compare(name, "mapbiginttovarchar") != 0;
																																								if (notMatched) {
																																									notMatched = TextCompare.Compare(name, "maptoint") != 0;
																																									if (notMatched) {
																																										notMatched = TextCompare.Compare(name, "maptolongvarchar") != 0;
																																										if (notMatched) {
																																											notMatched = TextCompare.Compare(name, "maptowvarchar") != 0;
																																											if (notMatched) {
																																												// Five size and count keys follow. Four convert to
																																												// int, but "maxlogfilesize" is stored as text, so
																																												// the same input can be accepted by one key and
																																												// rejected by its neighbour.
																																												notMatched = TextCompare.Compare(name, "maximumcolumnsize") != 0;
																																												if (notMatched) {
																																													notMatched = TextCompare.Compare(name, "maximumconcurrentsessions") != 0;
																																													if (notMatched) {
																																														notMatched = TextCompare.Compare(name, "maxlogfilecount") != 0;
																																														if (notMatched) {
																																															notMatched = TextCompare.Compare(name, "maxlogfilesize") != 0;
																																															if (notMatched) {
																																																notMatched = TextCompare.Compare(name, "maxrows") != 0;
																																																if (notMatched) {
																																																	notMatched = TextCompare.Compare(name, "netsuitedateformat") != 0;
																																																	if (notMatched) {
																																																		notMatched = TextCompare.Compare(name, "netsuitelongdateformat") != 0;
																																																		if (notMatched) {
																																																			notMatched = TextCompare.Compare(name, "netsuitemetadatafolder") != 0;
																																																			if (notMatched) {
																																																				// Nineteen consecutive "oauth" keys follow. Each is
																																																				// stored as text except "oauthjwtvaliditytime",
																																																				// which converts to int.
																																																				notMatched = TextCompare.Compare(name, "oauthaccesstoken") != 0;
																																																				if (notMatched) {
																																																					notMatched = TextCompare.Compare(name, "oauthaccesstokensecret") != 0;
																																																					if (notMatched) {
																																																						notMatched = TextCompare.Compare(name, "oauthclientid") != 0;
																																																						if (notMatched) {
																																																							notMatched = TextCompare.Compare(name, "oauthclientsecret") != 0;
																																																							if (notMatched) {
																																																								notMatched = TextCompare.Compare(name, "oauthexpiresin") != 0;
																																																								if (notMatched) {
																																																									// Four keys start with "oauthjwtcert", and each of
																																																									// them writes a different member.
																																																									notMatched = TextCompare.Compare(name, "oauthjwtcert") != 0;
																																																									if (notMatched) {
																																																										notMatched = TextCompare.Compare(name, "oauthjwtcertpassword") != 0;
																																																										if (notMatched) {
																																																											notMatched = TextCompare.Compare(name, "oauthjwtcertsubject") != 0;
																																																											if (notMatched) {
																																																												notMatched = TextCompare.Compare(name, "oauthjwtcerttype") != 0;
																																																												if (notMatched) {
																																																													notMatched = TextCompare.Compare(name, "oauthjwtencryption") != 0;
																																																													if (notMatched) {
																																																														notMatched = TextCompare.Compare(name, "oauthjwtencryptionkey") != 0;
																																																														if (notMatched) {
																																																															notMatched = TextCompare.Compare(name, "oauthjwtheaders") != 0;
																																																															if (notMatched) {
																																																																notMatched = TextCompare.Compare(name, "oauthjwtissuer") != 0;
																																																																if (notMatched) {
																																																																	notMatched = TextCompare.Compare(name, "oauthjwtvaliditytime") != 0;
																																																																	if (notMatched) {
																																																																		notMatched = TextCompare.Compare(name, "oauthrefreshtoken") != 0;
																																																																		if (notMatched) {
																																																																			notMatched = TextCompare.Compare(name, "oauthsettingslocation") != 0;
																																																																			if (notMatched) {
																																																																				notMatched = TextCompare.Compare(name, "oauthtokentimestamp") != 0;
																																																																				if (notMatched) {
																																																																					notMatched = TextCompare.Compare(name, "oauthverifier") != 0;
																																																																					if (notMatched) {
																																																																						notMatched = TextCompare.Compare(name, "oauthversion") != 0;
																																																																						if (notMatched) {
																																																																							notMatched = TextCompare.Compare(name, "offline") != 0;
																																																																							if (notMatched) {
																																																																								notMatched = TextCompare.Compare(name, "other") != 0;
																																																																								if (notMatched) {
																																																																									notMatched = TextCompare.Compare(name, "pagesize") != 0;
																																																																									if (notMatched) {
																																																																										notMatched = TextCompare.Compare(name, "password") != 0;
																																																																										if (notMatched) {
																																																																											// Eight "proxy" keys follow, mostly text, with one
																																																																											// flag for "proxyautodetect" and one int for
																																																																											// "proxyport".
																																																																											notMatched = TextCompare.Compare(name, "proxyauthscheme") != 0;
																																																																											if (notMatched) {
																																																																												notMatched = TextCompare.Compare(name, "proxyautodetect") != 0;
																																																																												if (notMatched) {
																																																																													notMatched = TextCompare.Compare(name, "proxyexceptions") != 0;
																																																																													if (notMatched) {
																																																																														notMatched = TextCompare.Compare(name, "proxypassword") != 0;
																																																																														if (notMatched) {
																																																																															notMatched = TextCompare.Compare(name, "proxyport") != 0;
																																																																															if (notMatched) {
																																																																																notMatched = TextCompare.Compare(name, "proxyserver") != 0;
																																																																																if (notMatched) {
																																																																																	notMatched = TextCompare.Compare(name, "proxyssltype") != 0;
																																																																																	if (notMatched) {
																																																																																		notMatched = TextCompare.Compare(name, "proxyuser") != 0;
																																																																																		if (notMatched) {
																																																																																			notMatched = TextCompare.Compare(name, "pseudocolumns") != 0;
																																																																																			if (notMatched) {
																																																																																				notMatched = TextCompare.Compare(name, "readonly") != 0;
																																																																																				if (notMatched) {
																																																																																					notMatched = TextCompare.Compare(name, "reportdoublesasdecimal") != 0;
																																																																																					if (notMatched) {
																																																																																						notMatched = TextCompare.Compare(name, "requestmemorizedtransactions") != 0;
																																																																																						if (notMatched) {
																																																																																							notMatched = TextCompare.Compare(name, "roleid") != 0;
																																																																																							if (notMatched) {
																																																																																								notMatched = TextCompare.Compare(name, "rowscandepth") != 0;
																																																																																								if (notMatched) {
																																																																																									notMatched = TextCompare.Compare(name, "rtk") != 0;
																																																																																									if (notMatched) {
																																																																																										notMatched = TextCompare.Compare(name, "schema") != 0;
																																																																																										if (notMatched) {
																																																																																											notMatched = TextCompare.Compare(name, "scope") != 0;
																																																																																											if (notMatched) {
																																																																																												notMatched = TextCompare.Compare(name, "sslservercert") != 0;
																																																																																												if (notMatched) {
																																																																																													// Three "suiteql" format keys follow, each stored as
																																																																																													// text in its own member.
																																																																																													notMatched = TextCompare.Compare(name, "suiteqldateformat") != 0;
																																																																																													if (notMatched) {
																																																																																														notMatched = TextCompare.Compare(name, "suiteqldatetimeformat") != 0;
																																																																																														if (notMatched) {
																																																																																															notMatched = TextCompare.Compare(name, "suiteqldatetimeformula") != 0;
																																																																																															if (notMatched) {
																																																																																																notMatched = TextCompare.Compare(name, "tables") != 0;
																																																																																																if (notMatched) {
																																																																																																	notMatched = TextCompare.Compare(name, "timeout") != 0;
																																																																																																	if (notMatched) {
																																																																																																		notMatched = TextCompare.Compare(name, "uppercaseidentifiers") != 0;
																																																																																																		if (notMatched) {
																																																																																																			// Seven keys starting with "use" follow, mixing
																																																																																																			// flags and text. "user" falls between
																																																																																																			// "useinternalnamesforcustomizations" and
																																																																																																			// "userdefinedviews" because the chain keeps strict
																																																																																																			// alphabetical order.
																																																																																																			notMatched = TextCompare.Compare(name, "useasyncservices") != 0;
																																																																																																			if (notMatched) {
																																																																																																				notMatched = TextCompare.Compare(name, "useinternalnamesforcustomizations") != 0;
																																																																																																				if (notMatched) {
																																																																																																					notMatched = TextCompare.Compare(name, "user") != 0;
																																																																																																					if (notMatched) {
																																																																																																						notMatched = TextCompare.Compare(name, "userdefinedviews") != 0;
																																																																																																						if (notMatched) {
																																																																																																							notMatched = TextCompare.Compare(name, "usertimezoneoffset") != 0;
																																																																																																							if (notMatched) {
																																																																																																								notMatched = TextCompare.Compare(name, "usesimplenames") != 0;
																																																																																																								if (notMatched) {
																																																																																																									notMatched = TextCompare.Compare(name, "useupserts") != 0;
																																																																																																									if (notMatched) {
																																																																																																										notMatched = TextCompare.Compare(name, "verbosity") != 0;
																																																																																																										if (notMatched) {
																																																																																																											notMatched = TextCompare.Compare(name, "version") != 0;
																																																																																																											if (notMatched) {
																																																																																																												notMatched = TextCompare.Compare(name, "views") != 0;
																																																																																																												if (notMatched) {
																																																																																																													// Last test in the chain. If it fails too, the name
																																																																																																													// is unknown and the method returns false.
																																																																																																													notMatched = TextCompare.Compare(name, "webservicehost") != 0;
																																																																																																													if (notMatched) {
																																																																																																														// Reached only when the name matched none of the 107
																																																																																																														// keys. This method writes no member on this path,
																																																																																																														// so false tells the caller that nothing was stored.
																																																																																																														result = false;
																																																																																																													}
																																																																																																													else {
																																																																																																														// Key "webservicehost", the last in the chain. The
																																																																																																														// value is stored as text, so a null argument
																																																																																																														// becomes an empty string through Convert.ToString
																																																																																																														// rather than null.
																																																																																																														SettingText75 = Convert.ToString(value);
																																																																																																														result = true;
																																																																																																													}
																																																																																																												}
																																																																																																												else {
																																																																																																													// Key "views": stored as text. A non-string argument
																																																																																																													// is rendered with its string form, so the int 7
																																																																																																													// becomes "7".
																																																																																																													SettingText74 = Convert.ToString(value);
																																																																																																													result = true;
																																																																																																												}
																																																																																																											}
																																																																																																											else {
																																																																																																												// Key "version": stored as text. A numeric 2 arrives
																																																																																																												// as "2", and any parsing is left to whoever reads
																																																																																																												// SettingText73.
																																																																																																												SettingText73 = Convert.ToString(value);
																																																																																																												result = true;
																																																																																																											}
																																																																																																										}
																																																																																																										else {
																																																																																																											// Key "verbosity": kept as text. An int argument 3
																																																																																																											// is stored as "3", with no range check in this
																																																																																																											// method.
																																																																																																											SettingText72 = Convert.ToString(value);
																																																																																																											result = true;
																																																																																																										}
																																																																																																									}
																																																																																																									else {
																																																																																																										// Key "useupserts": Convert.ToBoolean accepts "true"
																																																																																																										// or "false" in any letter case and with surrounding
																																																																																																										// white space, so " TRUE " sets the flag. The
																																																																																																										// strings "yes" and "1" throw FormatException.
																																																																																																										SettingFlag22 = Convert.ToBoolean(value);
																																																																																																										result = true;
																																																																																																									}
																																																																																																								}
																																																																																																								else {
																																																																																																									// Key "usesimplenames": a numeric argument counts as
																																																																																																									// true when nonzero, so 0 clears the flag and 2 sets
																																																																																																									// it. A null argument gives false.
																																																																																																									SettingFlag21 = Convert.ToBoolean(value);
																																																																																																									result = true;
																																																																																																								}
																																																																																																							}
																																																																																																							else {
																																																																																																								// Key "usertimezoneoffset": stored as text, so the
																																																																																																								// int -5 becomes "-5". No numeric validation happens
																																																																																																								// in this method.
																																																																																																								SettingText71 = Convert.ToString(value);
																																																																																																								result = true;
																																																																																																							}
																																																																																																						}
																																																																																																						else {
																																																																																																							// Key "userdefinedviews": stored as text. Whatever
																																																																																																							// string arrives, including an empty one, replaces
																																																																																																							// the previous value outright.
																																																																																																							SettingText70 = Convert.ToString(value);
																																																																																																							result = true;
																																																																																																						}
																																																																																																					}
																																																																																																					else {
																																																																																																						// Key "user": stored as text. It is separate from
																																																																																																						// "firewalluser" and "proxyuser", which write their
																																																																																																						// own members.
																																																																																																						SettingText69 = Convert.ToString(value);
																																																																																																						result = true;
																																																																																																					}
																																																																																																				}
																																																																																																				else {
																																																																																																					// Key "useinternalnamesforcustomizations": goes
																																																																																																					// through Convert.ToString, so a bool true arrives
																																																																																																					// as the text "True" rather than as a flag.
																																																																																																					SettingText68 = Convert.ToString(value);
																																																																																																					result = true;
																																																																																																				}
																																																																																																			}
																																																																																																			else {
																																																																																																				// Key "useasyncservices": bool conversion. An
																																																																																																				// argument whose type lacks IConvertible makes
																																																																																																				// Convert.ToBoolean throw InvalidCastException
																																																																																																				// before the flag changes.
																																																																																																				SettingFlag20 = Convert.ToBoolean(value);
																																																																																																				result = true;
																																																																																																			}
																																																																																																		}
																																																																																																		else {
																																																																																																			// Key "uppercaseidentifiers": bool flag.
																																																																																																			// Convert.ToBoolean(1.0) is true and
																																																																																																			// Convert.ToBoolean(0.0) is false, so doubles work
																																																																																																			// here as well as bools and strings.
																																																																																																			SettingFlag19 = Convert.ToBoolean(value);
																																																																																																			result = true;
																																																																																																		}
																																																																																																	}
																																																																																																	else {
																																																																																																		// Key "timeout": Convert.ToInt32 parses strings with
																																																																																																		// the current culture, so "30" and " 30 " both give
																																																																																																		// 30, while "30s" throws FormatException. A double
																																																																																																		// 29.5 rounds half to even and gives 30, and 28.5
																																																																																																		// gives 28.
																																																																																																		SettingNumber10 = Convert.ToInt32(value);
																																																																																																		result = true;
																																																																																																	}
																																																																																																}
																																																																																																else {
																																																																																																	// Key "tables": stored as text exactly as converted,
																																																																																																	// with no splitting or trimming in this method.
																																																																																																	SettingText67 = Convert.ToString(value);
																																																																																																	result = true;
																																																																																																}
																																																																																															}
																																																																																															else {
																																																																																																// Key "suiteqldatetimeformula": last of the three
																																																																																																// "suiteql" keys. Each writes its own member, so
																																																																																																// setting one leaves the other two alone.
																																																																																																SettingText66 = Convert.ToString(value);
																																																																																																result = true;
																																																																																															}
																																																																																														}
																																																																																														else {
																																																																																															// Key "suiteqldatetimeformat": stored as text
																																																																																															// without validation. A later call with the same
																																																																																															// name simply overwrites it.
																																																																																															SettingText65 = Convert.ToString(value);
																																																																																															result = true;
																																																																																														}
																																																																																													}
																																																																																													else {
																																																																																														// Key "suiteqldateformat": stored as text. If a
																																																																																														// DateTime is passed, Convert.ToString renders it as
																																																																																														// a date in the current culture instead of storing a
																																																																																														// format pattern.
																																																																																														SettingText64 = Convert.ToString(value);
																																																																																														result = true;
																																																																																													}
																																																																																												}
																																																																																												else {
																																																																																													// Key "sslservercert": stored as text. A null
																																																																																													// argument sets it to an empty string rather than
																																																																																													// leaving the old value in place.
																																																																																													SettingText63 = Convert.ToString(value);
																																																																																													result = true;
																																																																																												}
																																																																																											}
																																																																																											else {
																																																																																												// Key "scope": stored as text, independent of the
																																																																																												// "jwtscope" key, which writes SettingText21.
																																																																																												SettingText62 = Convert.ToString(value);
																																																																																												result = true;
																																																																																											}
																																																																																										}
																																																																																										else {
																																																																																											// Key "schema": stored as text. Convert.ToString
																																																																																											// returns a string argument unchanged.
																																																																																											SettingText61 = Convert.ToString(value);
																																																																																											result = true;
																																																																																										}
																																																																																									}
																																																																																									else {
																																																																																										// Key "rtk": stored as text, with no length or
																																																																																										// format check in this method.
																																																																																										SettingText60 = Convert.ToString(value);
																																																																																										result = true;
																																																																																									}
																																																																																								}
																																																																																								else {
																																																																																									// Key "rowscandepth": kept as text, so an int 100 is
																																																																																									// stored as "100". Unlike "maxrows" it skips
																																																																																									// Convert.ToInt32, so a non-numeric string is
																																																																																									// accepted here without error.
																																																																																									SettingText59 = Convert.ToString(value);
																																																																																									result = true;
																																																																																								}
																																																																																							}
																																																																																							else {
																																																																																								// Key "roleid": stored as text. A numeric id 3
																																																																																								// becomes "3", and leading zeros in a string id
																																																																																								// survive unchanged.
																																																																																								SettingText58 = Convert.ToString(value);
																																																																																								result = true;
																																																																																							}
																																																																																						}
																																																																																						else {
																																																																																							// Key "requestmemorizedtransactions": flag. The
																																																																																							// string "False" clears it, and an empty string
																																																																																							// throws FormatException because string parsing
																																																																																							// accepts only the two literal words.
																																																																																							SettingFlag18 = Convert.ToBoolean(value);
																																																																																							result = true;
																																																																																						}
																																																																																					}
																																																																																					else {
																																																																																						// Key "reportdoublesasdecimal": flag. A null
																																																																																						// argument gives false through Convert.ToBoolean, so
																																																																																						// passing null turns the flag off rather than
																																																																																						// leaving it as it was.
																																																																																						SettingFlag17 = Convert.ToBoolean(value);
																																																																																						result = true;
																																																																																					}
																																																																																				}
																																																																																				else {
																																																																																					// Key "readonly": flag. The bool true passes
																																																																																					// straight through, and the int 0 gives false.
																																																																																					SettingFlag16 = Convert.ToBoolean(value);
																																																																																					result = true;
																																																																																				}
																																																																																			}
																																																																																			else {
																																																																																				// Key "pseudocolumns": stored as text, kept whole as
																																																																																				// one value.
																																																																																				SettingText57 = Convert.ToString(value);
																																																																																				result = true;
																																																																																			}
																																																																																		}
																																																																																		else {
																																																																																			// Key "proxyuser", last of the eight "proxy" keys:
																																																																																			// stored as text, like most of that group.
																																																																																			SettingText56 = Convert.ToString(value);
																																																																																			result = true;
																																																																																		}
																																																																																	}
																																																																																	else {
																																																																																		// Key "proxyssltype": stored as text. Nothing here
																																																																																		// checks that the string names a known mode.
																																																																																		SettingText55 = Convert.ToString(value);
																																																																																		result = true;
																																																																																	}
																																																																																}
																																																																																else {
																																																																																	// Key "proxyserver": stored as text, independent of
																																																																																	// the port stored under "proxyport".
																																																																																	SettingText54 = Convert.ToString(value);
																																																																																	result = true;
																																																																																}
																																																																															}
																																																																															else {
																																																																																// Key "proxyport", the only int in the proxy group:
																																																																																// "8080" gives 8080. "8080.0" throws FormatException
																																																																																// because integer parsing accepts no decimal point,
																																																																																// and "99999999999" throws OverflowException.
																																																																																SettingNumber09 = Convert.ToInt32(value);
																																																																																result = true;
																																																																															}
																																																																														}
																																																																														else {
																																																																															// Key "proxypassword": stored as text, exactly as
																																																																															// Convert.ToString returns it.
																																																																															SettingText53 = Convert.ToString(value);
																																																																															result = true;
																																																																														}
																																																																													}
																																																																													else {
																																																																														// Key "proxyexceptions": stored as text. A list
																																																																														// passed as one string is kept whole, not split.
																																																																														SettingText52 = Convert.ToString(value);
																																																																														result = true;
																																																																													}
																																																																												}
																																																																												else {
																																																																													// Key "proxyautodetect": the one flag among the
																																																																													// proxy text keys. "TRUE" and "true" both set it.
																																																																													SettingFlag15 = Convert.ToBoolean(value);
																																																																													result = true;
																																																																												}
																																																																											}
																																																																											else {
																																																																												// Key "proxyauthscheme", first of the eight "proxy"
																																																																												// keys: stored as text, separate from "authscheme",
																																																																												// which writes SettingText05.
																																																																												SettingText51 = Convert.ToString(value);
																																																																												result = true;
																																																																											}
																																																																										}
																																																																										else {
																																																																											// Key "password": stored as text, separate from
																																																																											// "firewallpassword", "proxypassword" and
																																																																											// "oauthjwtcertpassword", each of which writes its
																																																																											// own member.
																																																																											SettingText50 = Convert.ToString(value);
																																																																											result = true;
																																																																										}
																																																																									}
																																																																									else {
																																																																										// Key "pagesize": stored as text, so the int 500
																																																																										// becomes "500". A non-numeric string is also
																																																																										// accepted here without error.
																																																																										SettingText49 = Convert.ToString(value);
																																																																										result = true;
																																																																									}
																																																																								}
																																																																								else {
																																																																									// Key "other": stored as text, with the whole string
																																																																									// kept as one value.
																																																																									SettingText48 = Convert.ToString(value);
																																																																									result = true;
																																																																								}
																																																																							}
																																																																							else {
																																																																								// Key "offline": flag. Convert.ToBoolean("false")
																																																																								// clears it and an int 1 sets it.
																																																																								SettingFlag14 = Convert.ToBoolean(value);
																																																																								result = true;
																																																																							}
																																																																						}
																																																																						else {
																																																																							// Key "oauthversion", the last of the nineteen
																																																																							// "oauth" keys: stored as text.
																																																																							SettingText47 = Convert.ToString(value);
																																																																							result = true;
																																																																						}
																																																																					}
																																																																					else {
																																																																						// Key "oauthverifier": stored as text. A null
																																																																						// argument yields an empty string.
																																																																						SettingText46 = Convert.ToString(value);
																																																																						result = true;
																																																																					}
																																																																				}
																																																																				else {
																																																																					// Key "oauthtokentimestamp": stored as text, so a
																																																																					// long 42 is kept as "42" and is not parsed here.
																																																																					SettingText45 = Convert.ToString(value);
																																																																					result = true;
																																																																				}
																																																																			}
																																																																			else {
																																																																				// Key "oauthsettingslocation": stored as text,
																																																																				// separate from "location" and "cachelocation".
																																																																				SettingText44 = Convert.ToString(value);
																																																																				result = true;
																																																																			}
																																																																		}
																																																																		else {
																																																																			// Key "oauthrefreshtoken": stored as text. A second
																																																																			// call replaces any value stored earlier.
																																																																			SettingText43 = Convert.ToString(value);
																																																																			result = true;
																																																																		}
																																																																	}
																																																																	else {
																																																																		// Key "oauthjwtvaliditytime", the one int among the
																																																																		// "oauth" keys: "3600" gives 3600, a long beyond
																																																																		// Int32 range throws OverflowException, and the bool
																																																																		// true converts to 1.
																																																																		SettingNumber08 = Convert.ToInt32(value);
																																																																		result = true;
																																																																	}
																																																																}
																																																																else {
																																																																	// Key "oauthjwtissuer": stored as text without
																																																																	// trimming, so " abc" keeps its leading space.
																																																																	SettingText42 = Convert.ToString(value);
																																																																	result = true;
																																																																}
																																																															}
																																																															else {
																																																																// Key "oauthjwtheaders": stored as text. Any
																																																																// structure inside the string is left for readers of
																																																																// SettingText41.
																																																																SettingText41 = Convert.ToString(value);
																																																																result = true;
																																																															}
																																																														}
																																																														else {
																																																															// Key "oauthjwtencryptionkey": stored as text,
																																																															// distinct from the shorter "oauthjwtencryption" key
																																																															// tested just before it, which writes SettingText39.
																																																															SettingText40 = Convert.ToString(value);
																																																															result = true;
																																																														}
																																																													}
																																																													else {
																																																														// Key "oauthjwtencryption": stored as text. It is
																																																														// tested ahead of "oauthjwtencryptionkey" because
																																																														// the chain follows alphabetical order.
																																																														SettingText39 = Convert.ToString(value);
																																																														result = true;
																																																													}
																																																												}
																																																												else {
																																																													// Key "oauthjwtcerttype": stored as text. Nothing
																																																													// here checks it against the value stored under
																																																													// "oauthjwtcert".
																																																													SettingText38 = Convert.ToString(value);
																																																													result = true;
																																																												}
																																																											}
																																																											else {
																																																												// Key "oauthjwtcertsubject": stored as text, one of
																																																												// four "oauthjwtcert" keys, each with its own
																																																												// member.
																																																												SettingText37 = Convert.ToString(value);
																																																												result = true;
																																																											}
																																																										}
																																																										else {
																																																											// Key "oauthjwtcertpassword": stored as text, kept
																																																											// apart from the plain "password" key.
																																																											SettingText36 = Convert.ToString(value);
																																																											result = true;
																																																										}
																																																									}
																																																									else {
																																																										// Key "oauthjwtcert": stored as text. Only the
																																																										// converted string is kept, so a non-string argument
																																																										// is reduced to the output of its ToString.
																																																										SettingText35 = Convert.ToString(value);
																																																										result = true;
																																																									}
																																																								}
																																																								else {
																																																									// Key "oauthexpiresin": stored as text, so the int
																																																									// 3600 becomes "3600" instead of going through
																																																									// Convert.ToInt32 like "oauthjwtvaliditytime".
																																																									SettingText34 = Convert.ToString(value);
																																																									result = true;
																																																								}
																																																							}
																																																							else {
																																																								// Key "oauthclientsecret": stored as text. An empty
																																																								// string replaces any earlier value rather than
																																																								// being ignored.
																																																								SettingText33 = Convert.ToString(value);
																																																								result = true;
																																																							}
																																																						}
																																																						else {
																																																							// Key "oauthclientid": stored as text. A numeric id
																																																							// becomes its decimal string.
																																																							SettingText32 = Convert.ToString(value);
																																																							result = true;
																																																						}
																																																					}
																																																					else {
																																																						// Key "oauthaccesstokensecret": stored as text,
																																																						// separate from "oauthaccesstoken", which is tested
																																																						// just before.
																																																						SettingText31 = Convert.ToString(value);
																																																						result = true;
																																																					}
																																																				}
																																																				else {
																																																					// Key "oauthaccesstoken", first of the nineteen
																																																					// "oauth" keys: stored as text.
																																																					SettingText30 = Convert.ToString(value);
																																																					result = true;
																																																				}
																																																			}
																																																			else {
																																																				// Key "netsuitemetadatafolder": stored as text,
																																																				// exactly as converted.
																																																				SettingText29 = Convert.ToString(value);
																																																				result = true;
																																																			}
																																																		}
																																																		else {
																																																			// Key "netsuitelongdateformat": stored as text,
																																																			// unvalidated like the other format keys.
																																																			SettingText28 = Convert.ToString(value);
																																																			result = true;
																																																		}
																																																	}
																																																	else {
																																																		// Key "netsuitedateformat": stored as text, kept
																																																		// separate from the "suiteql" format keys further
																																																		// down.
																																																		SettingText27 = Convert.ToString(value);
																																																		result = true;
																																																	}
																																																}
																																																else {
																																																	// Key "maxrows": Convert.ToInt32 turns "-1" into -1
																																																	// with no range check here, and an empty string
																																																	// throws FormatException.
																																																	SettingNumber07 = Convert.ToInt32(value);
																																																	result = true;
																																																}
																																															}
																																															else {
																																																// Key "maxlogfilesize": stored as text, unlike its
																																																// neighbour "maxlogfilecount". A value such as
																																																// "10MB" is accepted here, while the same string
																																																// would throw for the count.
																																																SettingText26 = Convert.ToString(value);
																																																result = true;
																																															}
																																														}
																																														else {
																																															// Key "maxlogfilecount": Convert.ToInt32. The bool
																																															// false converts to 0, and a double 4.5 rounds to 4
																																															// under round-half-to-even.
																																															SettingNumber06 = Convert.ToInt32(value);
																																															result = true;
																																														}
																																													}
																																													else {
																																														// Key "maximumconcurrentsessions": Convert.ToInt32.
																																														// "20" gives 20, and a decimal 19.5m rounds to 20.
																																														SettingNumber05 = Convert.ToInt32(value);
																																														result = true;
																																													}
																																												}
																																												else {
																																													// Key "maximumcolumnsize": Convert.ToInt32. A null
																																													// argument gives 0, so passing null stores zero
																																													// rather than keeping the earlier size.
																																													SettingNumber04 = Convert.ToInt32(value);
																																													result = true;
																																												}
																																											}
																																											else {
																																												// Key "maptowvarchar": flag, converted with
																																												// Convert.ToBoolean like "mapbiginttovarchar" and
																																												// "maptoint".
																																												SettingFlag13 = Convert.ToBoolean(value);
																																												result = true;
																																											}
																																										}
																																										else {
																																											// Key "maptolongvarchar": the one text key among the
																																											// four "map" keys, so a bool true arrives as "True"
																																											// and an int -1 as "-1".
																																											SettingText25 = Convert.ToString(value);
																																											result = true;
																																										}
																																									}
																																									else {
																																										// Key "maptoint": flag. Any nonzero number gives
																																										// true.
																																										SettingFlag12 = Convert.ToBoolean(value);
																																										result = true;
																																									}
																																								}
																																								else {
																																									// Key "mapbiginttovarchar": flag. The string "False"
																																									// clears it.
																																									SettingFlag11 = Convert.ToBoolean(value);
																																									result = true;
																																								}
																																							}
																																							else {
																																								// Key "logmodules": stored as text. A list of names
																																								// stays one string.
																																								SettingText24 = Convert.ToString(value);
																																								result = true;
																																							}
																																						}
																																						else {
																																							// Key "logfile": stored as text, exactly as
																																							// converted.
																																							SettingText23 = Convert.ToString(value);
																																							result = true;
																																						}
																																					}
																																					else {
																																						// Key "location": stored as text, separate from
																																						// "cachelocation" and "oauthsettingslocation".
																																						SettingText22 = Convert.ToString(value);
																																						result = true;
																																					}
																																				}
																																				else {
																																					// Key "limitkeysize": Convert.ToInt32. "255" gives
																																					// 255, but "255.5" throws FormatException because
																																					// string parsing takes integers only, while the
																																					// double 255.5 rounds to 256.
																																					SettingNumber03 = Convert.ToInt32(value);
																																					result = true;
																																				}
																																			}
																																			else {
																																				// Key "jwtscope": stored as text, independent of the
																																				// plain "scope" key.
																																				SettingText21 = Convert.ToString(value);
																																				result = true;
																																			}
																																		}
																																		else {
																																			// Key "initiateoauth": stored as text, not as a
																																			// flag, so a bool true becomes "True".
																																			SettingText20 = Convert.ToString(value);
																																			result = true;
																																		}
																																	}
																																	else {
																																		// Key "includereferencecolumns": stored as text,
																																		// unlike the six "include" keys before it, which all
																																		// go through Convert.ToBoolean.
																																		SettingText19 = Convert.ToString(value);
																																		result = true;
																																	}
																																}
																																else {
																																	// Key "includelongtextcolumns": flag, the last of
																																	// six consecutive "include" flags.
																																	SettingFlag10 = Convert.ToBoolean(value);
																																	result = true;
																																}
																															}
																															else {
																																// Key "includedualtable": flag. The string "true"
																																// sets it.
																																SettingFlag09 = Convert.ToBoolean(value);
																																result = true;
																															}
																														}
																														else {
																															// Key "includecustomrecordtables": flag. An int 0
																															// clears it.
																															SettingFlag08 = Convert.ToBoolean(value);
																															result = true;
																														}
																													}
																													else {
																														// Key "includecustomlisttables": flag. A null
																														// argument clears it.
																														SettingFlag07 = Convert.ToBoolean(value);
																														result = true;
																													}
																												}
																												else {
																													// Key "includecustomfieldcolumns": flag. The string
																													// "yes" throws FormatException and leaves it
																													// unchanged.
																													SettingFlag06 = Convert.ToBoolean(value);
																													result = true;
																												}
																											}
																											else {
																												// Key "includechildtables", first of the "include"
																												// keys: flag.
																												SettingFlag05 = Convert.ToBoolean(value);
																												result = true;
																											}
																										}
																										else {
																											// Key "firewalluser": stored as text, separate from
																											// "user" and "proxyuser".
																											SettingText18 = Convert.ToString(value);
																											result = true;
																										}
																									}
																									else {
																										// Key "firewalltype": stored as text, with no check
																										// against a set of known types here.
																										SettingText17 = Convert.ToString(value);
																										result = true;
																									}
																								}
																								else {
																									// Key "firewallserver": stored as text. The port is
																									// set separately under "firewallport".
																									SettingText16 = Convert.ToString(value);
																									result = true;
																								}
																							}
																							else {
																								// Key "firewallport", the only int among the five
																								// "firewall" keys: "1080" gives 1080, and "-1" gives
																								// -1, because no range check happens here.
																								SettingNumber02 = Convert.ToInt32(value);
																								result = true;
																							}
																						}
																						else {
																							// Key "firewallpassword": stored as text, one of
																							// several password keys that each have their own
																							// member.
																							SettingText15 = Convert.ToString(value);
																							result = true;
																						}
																					}
																					else {
																						// Key "enableforeignkeydetection": flag. A bool
																						// argument passes through unchanged.
																						SettingFlag04 = Convert.ToBoolean(value);
																						result = true;
																					}
																				}
																				else {
																					// Key "defaultdomain": stored as text.
																					SettingText14 = Convert.ToString(value);
																					result = true;
																				}
																			}
																			else {
																				// Key "customfieldpermissions": stored as text, kept
																				// whole as one value.
																				SettingText13 = Convert.ToString(value);
																				result = true;
																			}
																		}
																		else {
																			// Key "callbackurl": stored as text. No URL parsing
																			// happens here, so a malformed string is stored
																			// without error.
																			SettingText12 = Convert.ToString(value);
																			result = true;
																		}
																	}
																	else {
																		// Key "cachetolerance": Convert.ToInt32. "600" gives
																		// 600, and under round-half-to-even a double 600.5
																		// gives 600 and 601.5 gives 602.
																		SettingNumber01 = Convert.ToInt32(value);
																		result = true;
																	}
																}
																else {
																	// Key "cacheprovider": stored as text.
																	SettingText11 = Convert.ToString(value);
																	result = true;
																}
															}
															else {
																// Key "cachemetadata": the one flag among the six
																// "cache" keys.
																SettingFlag03 = Convert.ToBoolean(value);
																result = true;
															}
														}
														else {
															// Key "cachelocation": stored as text.
															SettingText10 = Convert.ToString(value);
															result = true;
														}
													}
													else {
														// Key "cachedriver": stored as text.
														SettingText09 = Convert.ToString(value);
														result = true;
													}
												}
												else {
													// Key "cacheconnection", first of the six "cache"
													// keys: stored as text.
													SettingText08 = Convert.ToString(value);
													result = true;
												}
											}
											else {
												// Key "browsableschemas": stored as text. A list of
												// schemas stays one string here.
												SettingText07 = Convert.ToString(value);
												result = true;
											}
										}
										else {
											// Key "autocache": flag, separate from the "cache"
											// keys that follow it.
											SettingFlag02 = Convert.ToBoolean(value);
											result = true;
										}
									}
									else {
										// Key "authtoken": stored as text.
										SettingText06 = Convert.ToString(value);
										result = true;
									}
								}
								else {
									// Key "authscheme": stored as text. Nothing here checks that
									// the value names a supported scheme.
									SettingText05 = Convert.ToString(value);
									result = true;
								}
							}
							else {
								// Key "authkey": stored as text. The this. prefix names the same
								// member as the bare name would, so it changes nothing.
								this.SettingText04 = Convert.ToString(value);
								result = true;
							}
						}
						else {
							// Key "applicationid": stored as text.
							SettingText03 = Convert.ToString(value);
							result = true;
						}
					}
					else {
						// Key "aggregatecolumnmode": stored as text, so a mode given as a number
						// is kept as its decimal string.
						SettingText02 = Convert.ToString(value);
						result = true;
					}
				}
				else {
					// Key "accountsupportssuiteanalyticsconnect", the first flag in the chain:
					// "true" in any letter case sets it, and null clears it.
					SettingFlag01 = Convert.ToBoolean(value);
					result = true;
				}
			}
			else {
				// Key "accountid", tested first and so reached after a single comparison: stored
				// as text.
				SettingText01 = Convert.ToString(value);
				result = true;
			}
			// Single exit that returns the value set by whichever branch ran. A conversion
			// exception never reaches this line, so false means an unknown name, not a bad value.
			return result;
		}

	}
}
