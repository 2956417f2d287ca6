/*
 * Infers the narrowest column type for a series of text values. The options decide which candidate
 * types start enabled. Each Detect call runs one value through a character scan and then parse
 * checks that mostly switch candidates off, so the flags keep narrowing across calls. GetTypeName
 * reports the first candidate still on, in a fixed priority order. SetFromTypeName forces a type
 * from a name, and GetMaxLength turns the result plus the longest value seen into a column width.
 */
using System;

namespace AmazonS3Metadata {
	internal class TypeInferrer {
		/// <summary>
		/// Used only by Equals.
		/// </summary>
		private string sourceText;
		/// <summary>
		/// Both are single characters taken from the culture; for the invariant culture they are
		/// '.' and ','.
		/// </summary>
		private char decimalSeparator;
		private char groupSeparator;
		public TypeInferrer(string text) : this(text, new ParseOptions()) {
		}
		private bool isBoolean = false;
		private bool isCurrency = false;
		private bool isTime = false;
		private bool isDate = false;
		private bool isDateTime = false;
		private bool isDouble = false;
		private bool isInteger = false;
		private bool isLong = false;
		private bool allowDecimal = false;
		private bool isDecimal = false;
		/// <summary>
		/// Stays true until Detect scans a value, so an inferrer that has seen no values reports
		/// "unknown".
		/// </summary>
		private bool isUnknown = true;
		private bool allowPercent = false;
		private bool trackLength = false;
		/// <summary>
		/// -1 until length tracking records the first value's length.
		/// </summary>
		private int maxLength = -1;
		/// <summary>
		/// Set only when a date candidate is enabled; the first successful date parse uses it once
		/// and then clears it.
		/// </summary>
		private bool checkLeadingNumber = false;
		private char minusSign = '-';
		private char plusSign = '+';
		private System.Globalization.CultureInfo culture = null;
		private char percentSign = '%';
		private string[] dateFormats = new string[0];
		public TypeInferrer(string text, ParseOptions options)
        {
			sourceText = text;
			isBoolean = options.m;
			isCurrency = options.a;
			isTime = options.t;
			isDate = options.X;
			isDateTime = options.U;
			isDouble = options.v;
			isInteger = options.P;
			isLong = options.E;
			allowDecimal = options.R;
			trackLength = options.b;
			allowPercent = options.L;
			dateFormats = options.F;
			if (isDate || isDateTime) {
				checkLeadingNumber = true;
			}
			ApplyCulture(options.j);
		}
		/// <summary>
		/// Only AppException is caught; in that case the separators keep their earlier values.
		/// </summary>
		public void ApplyCulture(string cultureName) {
			try {
				culture = ResolveCulture(cultureName, System.Globalization.CultureInfo.InvariantCulture);
				decimalSeparator = System.Convert.ToChar(culture.NumberFormat.NumberDecimalSeparator);
				groupSeparator = System.Convert.ToChar(culture.NumberFormat.NumberGroupSeparator);
			} catch (AppException) {

			}
		}
		public string Detect(string text) {
			if (!StringUtils.JJ(text)) {
				// Keeps the longest value seen across calls for GetMaxLength.
				if (trackLength && text.Length > maxLength) {
					maxLength = text.Length;
				}
				isUnknown = false;
				bool hasCurrencySymbol = false;
				bool hasDecimalPoint = false;
				bool hasDigit = false;
				bool hasMantissa = false;
				bool hasExponent = false;
				bool hasExponentDigits = false;
				bool hasExponentSign = false;
				int spaceCount = 0;
				int digitCount = 0;
				char firstDigit = '\0';
				// Time is tested only while it is still a candidate. When IsTime accepts the
				// value, every other candidate is turned off for this value and the scan is
				// skipped.
				if (isTime && IsTime(text)) {
					isTime = true;
					isBoolean = false;
					isCurrency = false;
					isDate = false;
					isDateTime = false;
					isDouble = false;
					isInteger = false;
					isLong = false;
					isUnknown = false;
				} else {
					isTime = false;
					// The character scan runs only while some numeric or boolean candidate
					// remains.
					if (isInteger || isLong || isDouble || isBoolean || isCurrency || isDecimal) {
						for (int index = 0; index < text.Length; index++) {
							char ch = text[index];
							if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z')) {
								// Only t, T, f or F as the first letter keeps boolean; for longer
								// text it also needs one of the PathMatch.M checks against "true"
								// or "false" to hold.
								if (isBoolean) {
									if (ch == 't' || ch == 'T' || ch == 'f' || ch == 'F') {
										if (text.Length > 1 && !PathMatch.M(text, "true") && !PathMatch.M(text, "false")) {
											isBoolean = false;
										}
									} else {
										isBoolean = false;
									}
								}
								// An E or e after mantissa digits starts an exponent: "1.5e3"
								// drops integer and long but keeps double. Setting hasDecimalPoint
								// means a later separator, as in "1e3.5", counts as a second point
								// and drops double.
								if (hasMantissa && (ch == 'E' || ch == 'e') && !hasExponent) {
									hasExponent = true;
									hasDecimalPoint = true;
									isInteger = false;
									isLong = false;
								} else {
									isInteger = false;
									isLong = false;
									isDouble = false;
									isCurrency = false;
									isDecimal = false;
									hasExponentDigits = false;
									break;
								}
							} else {
								isBoolean = false;
								if (isCurrency || isInteger || isLong || isDouble || isDecimal) {
									if (ch < '0' || ch > '9') {
										// One decimal separator is allowed; a second one, as in
										// "1.2.3", drops currency and double.
										if (ch == decimalSeparator) {
											isInteger = false;
											isLong = false;
											if (hasDecimalPoint) {
												isCurrency = false;
												isDouble = false;
											} else {
												hasDecimalPoint = true;
											}
										} else if (char.GetUnicodeCategory(ch) == System.Globalization.UnicodeCategory.CurrencySymbol) {
											isInteger = false;
											isLong = false;
											isDouble = false;
											if (hasCurrencySymbol) {
												isCurrency = false;
											} else {
												hasCurrencySymbol = true;
												spaceCount = 0;
											}
										} else if ((ch == minusSign || ch == plusSign) && hasExponent && !hasExponentSign && !hasExponentDigits) {
											hasExponentSign = true;
										} else {
											// Group separators are skipped, so "1,234" under the
											// invariant culture stays an integer.
											if (ch == groupSeparator) {
												continue;
											}
											// A sign at index 0 is fine. Any other character drops
											// integer, long and double; currency survives only a
											// space or a trailing percent sign when percent is
											// allowed. Example: "12%" keeps currency, but "12 %"
											// loses it because a space appears without a symbol
											// and the value ends there.
											if (!((ch == minusSign || ch == plusSign) && index == 0)) {
												isInteger = false;
												isLong = false;
												isDouble = false;
												if (ch == ' ') {
													spaceCount++;
												}
												if (hasCurrencySymbol && spaceCount > 1) {
													isCurrency = false;
												} else if (!(ch == ' ' || ch == percentSign && allowPercent && index != 0 && index == text.Length - 1)) {
													isCurrency = false;
												}
												if (!hasCurrencySymbol && spaceCount >= 1 && index == text.Length - 1) {
													isCurrency = false;
												}
											}
										}
									} else {
										// The first digit run marks the mantissa; the first digit
										// after E marks the exponent digits.
										digitCount++;
										if (digitCount == 1) {
											firstDigit = ch;
										}
										hasDigit = true;
										if (!hasMantissa && !hasExponent) {
											hasMantissa = true;
										} else if (hasExponent && !hasExponentDigits) {
											hasExponentDigits = true;
										}
									}
									// The 13th character (index 12) and later drop integer
									// whatever its value.
									if (index > 11) {
										isInteger = false;
									}
								}
							}
						}
					}
					// An exponent with no digits, as in "1e", rules out every numeric type.
					if ((isInteger || isLong || isDouble || isCurrency) && hasMantissa && hasExponent && !hasExponentDigits) {
						isInteger = false;
						isLong = false;
						isDouble = false;
						isCurrency = false;
					}
					// With decimal allowed, a full exponent form such as "2e10" becomes decimal
					// only.
					if (allowDecimal && hasExponent && hasMantissa && hasExponentDigits) {
						isDecimal = true;
						isInteger = isLong = isDouble = isCurrency = false;
					}
					// No digit at all drops the numeric types. So does a leading zero with several
					// digits, no point and a space: "$01 2" loses currency.
					if (!hasDigit || (digitCount > 1 && !hasDecimalPoint && firstDigit == '0' && spaceCount >= 1)) {
						isInteger = false;
						isDouble = false;
						isLong = false;
						isCurrency = false;
					}
					if (isInteger) {
						// Values at exactly the limit length (10, or 11 with a leading minus) are
						// range-checked by parsing. "2147483648" fails, so integer drops while
						// long stays. Longer values drop; shorter ones pass without parsing.
						int integerLimit = text[0] == minusSign ? 11 : 10;
						int parsedInteger;
						if (text.Length == integerLimit) {
							isInteger = int.TryParse(text, System.Globalization.NumberStyles.Any, culture.NumberFormat, out parsedInteger);
						} else if (text.Length > integerLimit) {
							isInteger = false;
						}
					}
					if (!isInteger) {
						if (isLong) {
							// The same range check as for integer, at 19 characters, or 20 with a
							// leading minus.
							int longLimit = text[0] == minusSign ? 20 : 19;
							long parsedLong;
							if (text.Length == longLimit) {
								isLong = long.TryParse(text, System.Globalization.NumberStyles.Any, culture.NumberFormat, out parsedLong);
							} else if (text.Length > longLimit) {
								isLong = false;
							}
						}
						if (!isLong) {
							if (isDouble) {
								// Only values at least 308 characters long (309 with a minus) are
								// actually parsed as double.
								int doubleLimit = text[0] == minusSign ? 309 : 308;
								double parsedDouble;
								if (text.Length >= doubleLimit) {
									isDouble = double.TryParse(text, System.Globalization.NumberStyles.Any, culture.NumberFormat, out parsedDouble);
								}
							} else if (isBoolean || isCurrency) {
								isTime = false;
								isDate = false;
								isDateTime = false;
							} else if (isTime || isDate || isDateTime) {
								DetectDate(text, dateFormats);
							}
						}
					}
				}
			}
			return GetTypeName();
		}
		private bool IsTime(string text) {
			return timePattern.B(text);
		}
		/// <summary>
		/// When formats are given, the first one that parses without throwing ends the method.
		/// Numeric text skips formats that StringUtils.VJ does not find in the epoch and ticks
		/// list. If nothing parses, the time and date candidates are all cleared at the end.
		/// </summary>
		private void DetectDate(string text, string[] formats) {
			DateParser parser = DateParser.j();
			bool isNumeric = StringUtils.Vs(text.Trim());
			if (formats.Length > 0) {
				string[] numericFormats = new string[5];
				numericFormats[0] = "UNIX";
				numericFormats[1] = "UNIXMILIS";
				numericFormats[2] = "UNIX_17";
				numericFormats[3] = "TICKS";
				numericFormats[4] = "FILETICKS";
				foreach (string format in formats) {
					try {
						if (isNumeric && !StringUtils.VJ(numericFormats, format, true)) {
							continue;
						}
						// A failed parse throws; the catch moves on to the next format.
						DateParser parsed = parser.R(text, format, false, true, true, culture, true);
						if (checkLeadingNumber) {
							// A one-time check on the text before the first comma; when
							// StringUtils.yi accepts it, both date and datetime are dropped.
							if (text.IndexOf(',') > 0 && StringUtils.yi(text.Substring(0, text.IndexOf(',')))) {
								isDate = false;
								isDateTime = false;
							}
							checkLeadingNumber = false;
						}
						// Any nonzero result from these three parts drops date but keeps datetime.
						if (!(parsed.EW() == 0 && parsed.EU() == 0 && parsed.Es() == 0)) {
							isDate = false;
						}
					} catch (System.Exception) {
						continue;
					}
					return;
				}
			} else if (!isNumeric) {
				System.DateTime value;
				// Without formats, only non-numeric text is tried. A parsed value with a time of
				// day such as 10:30 keeps datetime but drops date.
				if (System.DateTime.TryParse(text, culture, System.Globalization.DateTimeStyles.AssumeLocal, out value)) {
					if (!(value.Hour == 0 && value.Minute == 0 && value.Second == 0)) {
						isDate = false;
					}
					if (checkLeadingNumber) {
						if (text.IndexOf(',') > 0 && StringUtils.yi(text.Substring(0, text.IndexOf(',')))) {
							isDate = false;
							isDateTime = false;
						}
						checkLeadingNumber = false;
					}
					return;
				}
			}
			isTime = false;
			isDate = false;
			isDateTime = false;
		}
		/// <summary>
		/// Priority decides ties. Example: "42" with both integer and long still on reports
		/// "integer". When no candidate is left, the result is "string".
		/// </summary>
		public string GetTypeName() {
			if (isUnknown) {
				return "unknown";
			}
			if (isInteger) {
				return "integer";
			}
			if (isLong) {
				return "long";
			}
			if (isDouble) {
				return "double";
			}
			if (isCurrency) {
				return "currency";
			}
			if (isBoolean) {
				return "boolean";
			}
			if (isDate) {
				return "date";
			}
			if (isDateTime) {
				return "datetime";
			}
			if (isTime) {
				return "time";
			}
			if (isDecimal) {
				return "decimal";
			}
			return "string";
		}
		/// <summary>
		/// The match is case-insensitive. "string" leaves every flag off, so GetTypeName gives
		/// "string". "timestamp" maps to datetime, and any unrecognised name gives "unknown".
		/// </summary>
		public void SetFromTypeName(string typeName) {
			isUnknown = false;
			isCurrency = false;
			isInteger = false;
			isLong = false;
			isDouble = false;
			isTime = false;
			isDate = false;
			isDateTime = false;
			isBoolean = false;
			isDecimal = false;
			string name = typeName.ToLower();
			if (name.Equals("string")) {
				return;
			}
			if (name.Equals("int") || name.Equals("integer") || name.Equals("int32")) {
				isInteger = true;
			} else if (name.Equals("long") || name.Equals("int64") || name.Equals("bigint")) {
				isLong = true;
			} else if (name.Equals("bool") || name.Equals("boolean")) {
				isBoolean = true;
			} else if (name.Equals("double")) {
				isDouble = true;
			} else if (name.Equals("datetime") || name.Equals("timestamp")) {
				isDateTime = true;
			} else if (name.Equals("date")) {
				isDate = true;
			} else if (name.Equals("time")) {
				isTime = true;
			} else if (name.Equals("currency")) {
				isCurrency = true;
			} else if (name.Equals("decimal") || name.Equals("numeric")) {
				isDecimal = true;
			} else {
				isUnknown = true;
			}
		}
		/// <summary>
		/// Two inferrers are equal when their source texts are equal, whatever types they have
		/// inferred.
		/// </summary>
		public override bool Equals(object other) {
			TypeInferrer inferrer = other as TypeInferrer;
			return inferrer != null && inferrer.GetSourceText().Equals(sourceText);
		}
		public string GetSourceText() {
			return sourceText;
		}
		/// <summary>
		/// Base widths: integer 11, long 20, double 22, currency 38, and 2000 for other text;
		/// boolean 1, date 10 and datetime 16 are returned as fixed values. A longer value seen
		/// replaces the base width, and over the 2000 base it is rounded up to the next thousand.
		/// Example: 2500 gives 3000, and 3000 gives 4000.
		/// </summary>
		public int GetMaxLength() {
			int length;
			if (isInteger) {
				length = 11;
			} else if (isLong) {
				length = 20;
			} else if (isDouble) {
				length = 22;
			} else if (isCurrency) {
				length = 38;
			} else {
				if (isBoolean) {
					return 1;
				}
				if (isDate) {
					return 10;
				}
				if (isDateTime) {
					return 16;
				}
				length = 2000;
			}
			if (maxLength > length) {
				if (length == 2000) {
					return (maxLength / 1000 + 1) * 1000;
				}
				return maxLength;
			}
			return length;
		}
		/// <summary>
		/// "Current" selects the current culture and "invariant" in any case selects the invariant
		/// culture; any other name goes to CultureInfo.GetCultureInfo.
		/// </summary>
		private static System.Globalization.CultureInfo ResolveCulture(string cultureName, System.Globalization.CultureInfo fallback) {
			if (StringUtils.JJ(cultureName)) {
				return fallback;
			}
			if (PathMatch.M(cultureName, "Current")) {
				return System.Globalization.CultureInfo.CurrentCulture;
			}
			if (cultureName.ToLowerInvariant().Equals("invariant")) {
				return System.Globalization.CultureInfo.InvariantCulture;
			}
			return System.Globalization.CultureInfo.GetCultureInfo(cultureName);
		}
		/// <summary>
		/// Matches H:MM:SS with hours 0-23 and an optional fraction of 1 to 8 digits. "7:05:09" and
		/// "23:59:59.1234" match; "24:00:00" does not.
		/// </summary>
		private static RegexMatcher timePattern = new RegexMatcher("^(2[0-3]|[01]?[0-9]):([0-5]?[0-9]):([0-5]?[0-9])(\\.[0-9]{1,8})?$", 1);
	}
}
