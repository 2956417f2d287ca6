/*
 * Wraps a 24-character identifier string. TryParse accepts the text either wrapped in Prefix and
 * ending in `")`, or, only when the mode is JsonMode.X, as a bare 24-character string, and returns
 * null for anything else. FromString is TryParse with JsonMode.X. ToFormattedString renders
 * through ExtendedJsonFormatter under JsonMode.c and returns the raw value otherwise.
 */
using System;
namespace ApiScript.Translation {
	internal sealed class ObjectIdValue {
		private static string Prefix = StringHelper.vf("ObjectId(\"");

		private string value;

		private ObjectIdValue(string id) {
			value = id;
		}


		public static ObjectIdValue FromString(string content) {
			ObjectIdValue r = TryParse(content, JsonMode.X);
			return r;
		}

		public static ObjectIdValue TryParse(string content, JsonMode extType) {
			string trimmedContent = StringHelper.vf(content);
			ObjectIdValue r;
			if (trimmedContent.StartsWith(Prefix) && trimmedContent.EndsWith("\")")) {
				// The arguments mark the span after Prefix and before the final two characters, so
				// only the inner text is kept for the length check.
				trimmedContent = StringUtility.f(trimmedContent, Prefix.Length, trimmedContent.Length - 2);
				if (trimmedContent.Length == 24) {
					r = new ObjectIdValue(trimmedContent);
				}
				else {
					r = null;
				}
			}
			else if( extType == JsonMode.X && trimmedContent.Length == 24) {
				r = new ObjectIdValue(trimmedContent);
			}
			else {
				r = null;
			}
			return r;
		}

		public string ToFormattedString(JsonMode extType) {
			string r;
			if (JsonMode.c == extType) {
				r = ExtendedJsonFormatter.FormatFunctionCall(ExtendedJsonFormatter.ObjectIdTypeName, this.value, true);
			}
			else {
				r = this.value;
			}
			return r;
		}
	}
}
