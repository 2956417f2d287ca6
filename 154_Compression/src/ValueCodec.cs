/*
 * Converts strings to and from a wrapped "type{payload}" form. On the encode path the chosen
 * transform (StringUtil.TR or Cipher.Q) is applied by type, and the result is then wrapped with
 * that type. On the decode path the type prefix is split off by Unwrap and selects StringUtil.ys
 * or Cipher.y. A missing type means encryptedType in both directions, and any exception is
 * reported as false rather than thrown.
 */
using System;
using System.Timers;

namespace Compression
{
	internal sealed class ValueCodec {
		private static string defaultKey = "YOUR_DEFAULT_KEY";

		private static string encryptedType = "encrypted-dp";
		private static string base64Type = "encoded-b64";

		public static bool TryDecodeValue(string value, string encodingType, out string encodedString) {
			return TryDecodeValueWithKey(value, ValueCodec.defaultKey, encodingType, out encodedString);
		}

		/// <summary>
		/// Type names are matched case-insensitively. An unrecognised type leaves value
		/// untransformed but still wraps it with that type. On an exception, encodedString stays
		/// empty.
		/// </summary>
		public static bool TryDecodeValueWithKey(string value, string key, string encodingType, out string encodedString) {
			encodedString = string.Empty;
			string modifiedString;
			if (string.IsNullOrEmpty(encodingType)) {
				encodingType = ValueCodec.encryptedType;
			}

			try {
				if (string.Equals(ValueCodec.base64Type, encodingType, StringComparison.InvariantCultureIgnoreCase)) {
					modifiedString = StringUtil.TR(value);
				} else if (string.Equals(ValueCodec.encryptedType, encodingType, StringComparison.InvariantCultureIgnoreCase)) {
					modifiedString = Cipher.Q(value, key, true);
				} else {
					modifiedString = value;
				}
				// WrapValue unwraps first, so an already wrapped result is re-labelled rather than
				// nested: "x{abc}" with type "t" becomes "t{abc}".
				encodedString = WrapValue(modifiedString, encodingType);
				return true;
			} catch {
				return false;
			}
		}

		public static bool TryDecodeText(string value, out string decodedString) {
			return TryDecodeTextWithKey(value, ValueCodec.defaultKey, out decodedString);
		}

		/// <summary>
		/// A value with no prefix is treated as encryptedType and passed to Cipher.y. For an
		/// unrecognised prefix the whole original value, wrapper included, is returned rather than
		/// the inner text.
		/// </summary>
		public static bool TryDecodeTextWithKey(string value, string key, out string decodedString) {
			decodedString = string.Empty;
			string dictionaryKey;
			string modifiedString = ValueCodec.Unwrap(value, out dictionaryKey);
			if (string.IsNullOrEmpty(dictionaryKey)) {
				dictionaryKey = ValueCodec.encryptedType;
			}

			try {
				if (string.Equals(ValueCodec.base64Type, dictionaryKey, StringComparison.InvariantCultureIgnoreCase)) {
					decodedString = StringUtil.ys(modifiedString);
				} else if (string.Equals(ValueCodec.encryptedType, dictionaryKey, StringComparison.InvariantCultureIgnoreCase)) {
					decodedString = Cipher.y(modifiedString, key, true);
				} else {
					decodedString = value;
				}
				return true;
			} catch {
				return false;
			}
		}
		/// <summary>
		/// A null name is false. A "_persist_" prefix (any case) returns true without touching the
		/// connection. Otherwise spaces are removed and ji, then jb, is asked.
		/// </summary>
		public static bool IsPersistedSetting(DriverConnection sqlConnection, string tableName) {
			if (tableName == null) return false;
			if (tableName.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase)) return true;
			tableName = tableName.Replace(" ", "");

			if (sqlConnection.ji(tableName)) return true;
			return sqlConnection.jb(tableName);
		}
		/// <summary>
		/// True only when Unwrap finds non-blank text in front of the opening bracket.
		/// </summary>
		public static bool HasPayload(string value) {
			string dictionaryKey;
			Unwrap(value, out dictionaryKey);
			bool result = !string.IsNullOrEmpty(dictionaryKey);
			return result;
		}
		private static string WrapValue(string name, string encodingType) {
			if (string.IsNullOrEmpty(encodingType)) {
				return name;
			}

			string dictionaryKey;
			string modifiedString = ValueCodec.Unwrap(name, out dictionaryKey);
			return encodingType + '{' + modifiedString + '}';
		}

		///<summary>
		///If there is an encoding type (dictionary key), all characters before the curly brace are considered to be the
		///dictionary key.  All characters between the curly braces are considered to be the string to encode.  Note that
		///the string to encode is parsed from the first curly brace after the dictionary key to the last curly brace in
		///the string.  Everything before or after the curly braces is ignored.  That is, only one string will be encoded.
		///</summary>
		private static string Unwrap(string value, out string dictionaryKey) {
			dictionaryKey = null;
            if (!string.IsNullOrEmpty(value))
            {
                string trimmed = value.Trim();
                string open = null;
                string close = null;
                if (trimmed.EndsWith(")"))
                {
                    open = "(";
                    close = ")";
                }
 
				// The curly-brace check comes second, so a string ending in "}" always uses
				// braces.
				if (trimmed.EndsWith("}")) {
					open = "{";
					close = "}";
				}

				if (!string.IsNullOrEmpty(open) && !string.IsNullOrEmpty(close)) {
					int start = trimmed.IndexOf(open);
                    // Requiring start > 0 means a string that begins with its bracket keeps a null
                    // key and is returned unchanged.
                    if (start > 0)
                    {
                        dictionaryKey = trimmed.Substring(0, start).Trim();

						// Every leading opener and trailing closer is trimmed, so "k{{a}}" yields
						// "a".
						string inner = trimmed.Substring(start, trimmed.Length - start).TrimStart(open.ToCharArray()).TrimEnd(close.ToCharArray()).Trim();
						if (string.IsNullOrEmpty(inner))
						{
							return null;
						}
						// Quotes are stripped only when something lies between them; a bare ""
						// pair is left as is.
						if (inner.Length > 2 && inner[0] == '"' && inner[inner.Length - 1] == '"')
						{
							return inner.Substring(1, inner.Length - 2);
						}
						return inner;
					}
				}

				// The original untrimmed value is returned when no usable bracket pair is found.
				return value;
			}
			return value;
		}
	}
}
