/*
 * Infers a type name from text. Each candidate type starts as a flag copied from ParseOptions.
 * Detect clears the flags that the text rules out, so successive calls on the values of one set
 * narrow the candidates, apart from decimal, which strict decimal mode can switch on. Detect tries
 * the time pattern first, then a character scan for numeric, currency and boolean forms, then
 * parses at the int, long and double limits, and only then tries date parsing. GetTypeName reports
 * the first flag left in a fixed priority order, and SetTypeFromName sets one flag from a name
 * instead.
 */
using System;
using System.Globalization;
namespace QueryEngine {
	using QueryEngine;
	internal class TypeDetector {
		static PatternMatcher2 TimePattern = new PatternMatcher2("^(2[0-3]|[01]?[0-9]):([0-5]?[0-9]):([0-5]?[0-9])(\\.[0-9]{1,8})?$",1);
		static string[] NumericDateFormats = new string[] {"UNIX","UNIXMILIS","UNIX_17","TICKS","FILETICKS"};
		string sourceText;
		bool isBoolean = false;
		bool isCurrency = false;
		bool isTime = false;
		bool isDate = false;
		bool isDateTime = false;
		bool isDouble = false;
		bool isInteger = false;
		bool isLong = false;
		bool strictDecimal = false;
		bool isDecimal = false;
		/// <summary>
		/// Stays true until Detect gets text for which StringUtil.wF is false, so GetTypeName
		/// reports unknown before then.
		/// </summary>
		bool isUnknown = true;
		bool allowPercent = false;
		bool limitLength = false;
		int maxLength = -1;
		/// <summary>
		/// Set when date or datetime may be detected. The check for a part before a comma runs on
		/// at most one successful date parse, after which this is cleared.
		/// </summary>
		bool checkDayPrefix = false;
		char decimalSeparator;
		char groupSeparator;
		char minusSign = '-';
		char plusSign = '+';
		char[] dateSeparators = new char[] {'/','-',':',' ','.'};
		CultureInfo culture = null;
		char percentSign = '%';
		string[] dateFormats = new string[0];
		public TypeDetector(string text): this(text,new ParseOptions()) {
		}
		public TypeDetector(string text,ParseOptions options) {
			sourceText = text;
			isBoolean = options.DetectBoolean;
			isCurrency = options.DetectCurrency;
			isTime = options.DetectTime;
			isDate = options.DetectDate;
			isDateTime = options.DetectDateTime;
			isDouble = options.DetectDouble;
			isInteger = options.DetectInteger;
			this.isLong = options.DetectLong;
			strictDecimal = options.StrictDecimal;
			limitLength = options.LimitLength;
			allowPercent = options.AllowPercent;
			dateFormats = options.DateFormats;
			bool noDate = !isDate && !isDateTime;
			if (!noDate) {
				checkDayPrefix = true;
			}
			SetCulture(options.Culture);
		}
		public void SetCulture(string name) {
			try {
				culture = ResolveCulture(name,CultureInfo.InvariantCulture);
				// Separators are kept as single chars because the scan in Detect compares one
				// character at a time.
				decimalSeparator = System.Convert.ToChar(culture.NumberFormat.NumberDecimalSeparator);
				groupSeparator = System.Convert.ToChar(culture.NumberFormat.NumberGroupSeparator);
			} catch(CdcException ) {
			}
		}
		public string Detect(string text) {
			bool hasCurrency;
			bool hasDecimalPoint;
			bool hasDigit;
			bool hasMantissa;
			bool hasExponent;
			bool hasExponentDigits;
			bool hasExponentSign;
			int spaceCount;
			int digitCount;
			char firstDigit;
			int index;
			char c;
			int maxIntDigits;
			int intValue;
			int maxLongLength;
			long longValue;
			int minDoubleLength;
			double doubleValue;
			string result;
			bool flag = StringUtil.wF(text);
			if (!flag) {
				flag = limitLength && text.Length > maxLength;
				if (flag) {
					maxLength = text.Length;
				}
				isUnknown = false;
				hasCurrency = false;
				hasDecimalPoint = false;
				hasDigit = false;
				hasMantissa = false;
				hasExponent = false;
				hasExponentDigits = false;
				hasExponentSign = false;
				spaceCount = 0;
				digitCount = 0;
				firstDigit = '\0';
				// A match against the time pattern settles the type outright and clears every
				// other candidate; "23:59:59.5" matches, and a fraction may have up to eight
				// digits.
				flag = isTime && MatchesTime(text);
				if (flag) {
					isTime = true;
					isBoolean = false;
					isCurrency = false;
					isDate = false;
					isDateTime = false;
					isDouble = false;
					isInteger = false;
					this.isLong = false;
					isUnknown = false;
				} else {
					isTime = false;
					flag = isInteger || this.isLong || isDouble || isBoolean || isCurrency || isDecimal;
					if (flag) {
						// The scan runs only while a numeric, boolean, currency or decimal
						// candidate remains; date candidates are judged later by parsing.
						for (index=0; index<text.Length; index++) {
							c = text[index];
							flag = (c>='A' && c<='Z') || (c>='a' && c<='z');
							if (flag) {
								// Boolean survives only when its first letter is t or f and either
								// the text is one character or LikeMatcher.M holds for the whole
								// text with true or false. For "true" this is decided at the t,
								// and the break below then ends the scan.
								flag = isBoolean;
								if (flag) {
									flag = c=='t' || c=='T' || c=='f' || c=='F';
									if (flag) {
										flag = text.Length <= 1 || LikeMatcher.M(text,"true") || LikeMatcher.M(text,"false");
										if (!flag) {
											isBoolean = false;
										}
									} else {
										isBoolean = false;
									}
								}
								// An e after a mantissa digit starts the exponent and rules out
								// int and long, so "1e5" can still be double. Any other letter
								// rules out every numeric type and currency and ends the scan.
								flag = hasMantissa && (c=='E' || c=='e') && !hasExponent;
								if (flag) {
									hasExponent = true;
									hasDecimalPoint = true;
									isInteger = false;
									this.isLong = false;
									continue;
								} else {
									isInteger = false;
									this.isLong = false;
									isDouble = false;
									isCurrency = false;
									isDecimal = false;
									flag = hasExponentDigits;
									if (flag) {
										hasExponentDigits = false;
									}
									break;
								}
							} else {
								isBoolean = false;
								flag = isCurrency || isInteger || this.isLong || isDouble || isDecimal;
								if (flag) {
									flag = c>='0' && c<='9';
									if (!flag) {
										// A second decimal separator rules out currency and double
										// as well, so with '.' as separator "1.2.3" leaves no
										// numeric candidate.
										flag = c==decimalSeparator;
										if (flag) {
											isInteger = false;
											this.isLong = false;
											flag = hasDecimalPoint;
											if (flag) {
												isCurrency = false;
												isDouble = false;
											} else {
												hasDecimalPoint = true;
											}
										} else {
											// A currency symbol rules out int, long and double,
											// and a second symbol rules out currency too. Spaces
											// are counted afresh after the first symbol.
											flag = char.GetUnicodeCategory(c)==System.Globalization.UnicodeCategory.CurrencySymbol;
											if (flag) {
												isInteger = false;
												this.isLong = false;
												isDouble = false;
												flag = hasCurrency;
												if (flag) {
													isCurrency = false;
												} else {
													hasCurrency = true;
													spaceCount = 0;
												}
											} else {
												flag = (c==minusSign || c==plusSign) && (hasExponent && !hasExponentSign && !hasExponentDigits);
												if (flag) {
													hasExponentSign = true;
												} else {
													// Group separators are skipped entirely, including
													// the length checks below, so under a culture that
													// groups with commas "1,234" still scans as an
													// integer.
													flag = c==groupSeparator;
													if (flag) {
														continue;
													}
													// A sign is accepted without effect only at index 0;
													// any other character not handled above rules out
													// int, long and double.
													flag = (c==minusSign || c==plusSign) && !(index > 0);
													if (!flag) {
														isInteger = false;
														this.isLong = false;
														isDouble = false;
														flag = c==' ';
														if (flag) {
															spaceCount++;
														}
														// Currency allows at most one space after its
														// symbol. Any other non-space character ends
														// currency unless percent is allowed and the sign is
														// last and not first. A space in last place with no
														// symbol seen also ends currency.
														flag = hasCurrency && spaceCount > 1;
														if (flag) {
															isCurrency = false;
														} else {
															flag = !(c==' ') && (!(c==percentSign) || !allowPercent || !(index != 0) || !(index==text.Length - 1));
															if (flag) {
																isCurrency = false;
															}
														}
														flag = !hasCurrency && spaceCount >= 1 && index==text.Length - 1;
														if (flag) {
															isCurrency = false;
														}
													}
												}
											}
										}
									} else {
										digitCount++;
										flag = digitCount==1;
										if (flag) {
											firstDigit = c;
										}
										hasDigit = true;
										flag = !hasMantissa && !hasExponent;
										if (flag) {
											hasMantissa = true;
										} else {
											flag = hasExponent && !hasExponentDigits;
											if (flag) {
												hasExponentDigits = true;
											}
										}
									}
									flag = index > 11;
									if (flag) {
										isInteger = false;
									} else {
										flag = index > 20;
										if (flag) {
											this.isLong = false;
										} else {
											flag = index > 309;
											if (flag) {
												isDouble = false;
											}
										}
									}
								}
							}
						}
					}
					// An exponent with no digits, as in "1e", rules out every numeric type and
					// currency.
					flag = (isInteger || this.isLong || isDouble || isCurrency) && (hasMantissa && hasExponent);
					if (flag) {
						flag = !hasExponentDigits;
						if (flag) {
							isInteger = false;
							this.isLong = false;
							isDouble = false;
							isCurrency = false;
						}
					}
					// In strict decimal mode a full exponent form such as "1.5e3" is classed as
					// decimal only, dropping int, long, double and currency.
					flag = strictDecimal && (hasExponent && hasMantissa && hasExponentDigits);
					if (flag) {
						isDecimal = true;
						isInteger = (this.isLong = (isDouble = (isCurrency = false)));
					}
					// Text with no digit is not numeric. Neither is text with a leading zero, more
					// than one digit, no decimal point and a space, such as "$ 012", which would
					// otherwise still be currency.
					flag = !hasDigit || (digitCount > 1 && !hasDecimalPoint && firstDigit=='0' && spaceCount >= 1);
					if (flag) {
						isInteger = false;
						isDouble = false;
						this.isLong = false;
						isCurrency = false;
					}
					flag = !isInteger;
					if (!flag) {
						// Ten digits, signed or not, sit at the int range edge, so only
						// then is a real parse needed to catch overflow.
						maxIntDigits = 10;
						flag = digitCount==maxIntDigits;
						if (flag) {
							// For "2147483648" the parse fails, so integer drops and the long
							// checks below decide.
							isInteger = int.TryParse(text,NumberStyles.Any,culture.NumberFormat,out intValue);
						} else {
							flag = digitCount > maxIntDigits;
							if (flag) {
								isInteger = false;
							}
						}
					}
					flag = !isInteger;
					if (flag) {
						flag = this.isLong;
						if (flag) {
							// The long limit counts characters, not digits: 19, or 20 with a
							// leading minus. Only text of exactly that length is parsed, so
							// "9223372036854775808" fails and drops long, while shorter text keeps
							// long without a parse.
							maxLongLength = text[0]==minusSign ? 20 : 19;
							flag = text.Length==maxLongLength;
							if (flag) {
								this.isLong = long.TryParse(text,NumberStyles.Any,culture.NumberFormat,out longValue);
							} else {
								flag = text.Length > maxLongLength;
								if (flag) {
									this.isLong = false;
								}
							}
						}
						flag = !this.isLong;
						if (flag) {
							flag = isDouble;
							if (flag) {
								// Double is parsed only at 308 characters or more, or 309 with a
								// leading minus; shorter text such as "1.5" stays double without a
								// parse.
								minDoubleLength = text[0]==minusSign ? 309 : 308;
								flag = !(text.Length < minDoubleLength);
								if (flag) {
									isDouble = double.TryParse(text,NumberStyles.Any,culture.NumberFormat,out doubleValue);
								}
							} else {
								// A remaining boolean or currency candidate rules out time, date
								// and datetime; otherwise date parsing runs only when one of them
								// is still possible.
								flag = isBoolean || isCurrency;
								if (flag) {
									isTime = isDate = (isDateTime = false);
								} else {
									flag = isTime || isDate || isDateTime;
									if (flag) {
										DetectDateKind(text,dateFormats);
									}
								}
							}
						}
					}
				}
			}
			result = GetTypeName();
			return result;
		}
		bool MatchesTime(string text) {
			bool matched = TimePattern.IsMatch(text);
			return matched;
		}
		void DetectDateKind(string text,string[] formats) {
			TimeValueBox parser = TimeValueBox.n();
			bool isNumeric = StringUtil.ml(text.Trim());
			bool numericFormat;
			string format;
			TimeValueBox parsed;
			DateTime dateValue;
			// With formats given and text for which StringUtil.ml holds after trimming, parsing
			// goes ahead only if StringUtil.j finds one of the formats in NumericDateFormats;
			// otherwise every date kind is ruled out.
			bool flag = formats.Length > 0;
			if (flag) {
				flag = isNumeric;
				if (flag) {
					numericFormat = false;
					string[] formatList = formats;
					for (int index=0; index<formatList.Length; index++) {
						format = formatList[index];
						flag = StringUtil.j(NumericDateFormats,format,true);
						if (flag) {
							numericFormat = true;
							break;
						}
					}
					flag = numericFormat;
					if (!flag) {
						isTime = isDate = (isDateTime = false);
						return;
					}
				}
				// A parse that throws is caught below and falls through to the last line, which
				// rules out every date kind.
				try {
					parsed = parser.x(text,formats,false,true,true,culture,true);
					flag = checkDayPrefix;
					if (flag) {
						// When there is a part before the first comma and StringUtil.jQ holds for
						// it, date and datetime are both ruled out.
						flag = !(text.IndexOf(',') <= 0) && StringUtil.jQ(text.Substring(0,text.IndexOf(',')));
						if (flag) {
							isDate = (isDateTime = false);
						}
						checkDayPrefix = false;
					}
					// A nonzero Jc, JI or Jq on the parsed value rules out date and leaves
					// datetime and time as they were.
					flag = !(parsed.Jc()==0 && parsed.JI()==0 && parsed.Jq()==0);
					if (flag) {
						isDate = false;
					}
					return;
				} catch(Exception ) {
				}
			} else {
				flag = isNumeric;
				if (!flag) {
					// Without formats, text for which StringUtil.ml holds is not tried. Other text
					// goes to DateTime.TryParse with the detector's culture, and a parsed time of
					// 10:30:00 rules out date but keeps datetime.
					flag = DateTime.TryParse(text,culture,DateTimeStyles.AssumeLocal,out dateValue);
					if (flag) {
						flag = !(dateValue.Hour==0 && dateValue.Minute==0 && dateValue.Second==0);
						if (flag) {
							isDate = false;
						}
						flag = checkDayPrefix;
						if (flag) {
							flag = !(text.IndexOf(',') <= 0) && StringUtil.jQ(text.Substring(0,text.IndexOf(',')));
							if (flag) {
								isDate = (isDateTime = false);
							}
							checkDayPrefix = false;
						}
						return;
					}
				}
			}
			isTime = isDate = (isDateTime = false);
		}
		public string GetTypeName() {
			string name;
			// Reports the first remaining flag in the order integer, long, double, currency,
			// boolean, date, datetime, time, decimal, so text that fits several types, like "1",
			// reads as integer. With none left the result is "string".
			bool flag = !isUnknown;
			if (!flag) {
				name = "unknown";
			} else {
				flag = !isInteger;
				if (!flag) {
					name = "integer";
				} else {
					flag = !this.isLong;
					if (!flag) {
						name = "long";
					} else {
						flag = !isDouble;
						if (!flag) {
							name = "double";
						} else {
							flag = !isCurrency;
							if (!flag) {
								name = "currency";
							} else {
								flag = !isBoolean;
								if (!flag) {
									name = "boolean";
								} else {
									flag = !isDate;
									if (!flag) {
										name = "date";
									} else {
										flag = !isDateTime;
										if (!flag) {
											name = "datetime";
										} else {
											flag = !isTime;
											if (!flag) {
												name = "time";
											} else {
												flag = !isDecimal;
												if (!flag) {
													name = "decimal";
												} else {
													name = "string";
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return name;
		}
		public void SetTypeFromName(string typeName) {
			// Clears every flag, then sets the one the lowercased name selects. "string" leaves
			// all flags clear, so GetTypeName gives string, and an unrecognised name sets
			// isUnknown, giving unknown. checkDayPrefix and the separators are left as they are.
			isUnknown = (isCurrency = (isInteger = (this.isLong = (isDouble = (isTime = (isDate = (isDateTime = (isBoolean = (isDecimal = false)))))))));
			string lower = typeName.ToLower();
			bool flag = lower.Equals("string");
			if (!flag) {
				flag = lower.Equals("int") || lower.Equals("integer") || lower.Equals("int32");
				if (flag) {
					isInteger = true;
				} else {
					flag = lower.Equals("long") || lower.Equals("int64") || lower.Equals("bigint");
					if (flag) {
						this.isLong = true;
					} else {
						flag = lower.Equals("bool") || lower.Equals("boolean");
						if (flag) {
							isBoolean = true;
						} else {
							flag = lower.Equals("double");
							if (flag) {
								isDouble = true;
							} else {
								flag = lower.Equals("datetime") || lower.Equals("timestamp");
								if (flag) {
									isDateTime = true;
								} else {
									flag = lower.Equals("date");
									if (flag) {
										isDate = true;
									} else {
										flag = lower.Equals("time");
										if (flag) {
											isTime = true;
										} else {
											flag = lower.Equals("currency");
											if (flag) {
												isCurrency = true;
											} else {
												flag = lower.Equals("decimal") || lower.Equals("numeric");
												if (flag) {
													isDecimal = true;
												} else {
													isUnknown = true;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		public override bool Equals(object other) {
			// Equality rests on the constructor's text alone, not on the detected flags; other
			// must be a TypeDetector, or the cast throws.
			bool equal = other != null && ((TypeDetector)other).GetSourceText().Equals(sourceText);
			return equal;
		}
		public string GetSourceText() {
			string text = sourceText;
			return text;
		}
		static CultureInfo ResolveCulture(string name,CultureInfo fallback) {
			CultureInfo resolved;
			// A name for which StringUtil.wF holds gives the fallback. A name for which
			// LikeMatcher.M(name, "Current") holds gives the current culture, and "invariant" in
			// any letter case gives the invariant culture. Anything else goes to
			// CultureInfo.GetCultureInfo.
			bool flag = StringUtil.wF(name);
			if (!flag) {
				flag = LikeMatcher.M(name,"Current");
				if (flag) {
					resolved = CultureInfo.CurrentCulture;
				} else {
					flag = name.ToLowerInvariant().Equals("invariant");
					if (flag) {
						resolved = CultureInfo.InvariantCulture;
					} else {
						resolved = CultureInfo.GetCultureInfo(name);
					}
				}
			} else {
				resolved = fallback;
			}
			return resolved;
		}
	}
}
