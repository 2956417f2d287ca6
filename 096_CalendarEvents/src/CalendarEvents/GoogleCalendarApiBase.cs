/*
 * Shared base for the calendar API commands. It holds the REST endpoint URLs built from BaseUrl,
 * the JsonReader field that commands fill and read, and helpers that turn failed responses into
 * exceptions and write request bodies as JSON. Its constructor turns on the shared-token flag that
 * ExecuteRequest checks before appending the API key.
 */
using System;

namespace CalendarEvents {

	internal class GoogleCalendarApiBase : GoogleCalendarBase {

		/// <summary>
		/// Each command's Execute replaces this reader. HandleError also replaces it when it parses
		/// an error body.
		/// </summary>
		protected internal JsonReader jsonReader = null;

		public static string BaseUrl = "https://www.googleapis.com/calendar/v3";
		/// <summary>
		/// The derived URLs are computed once during static initialisation, so reassigning BaseUrl
		/// later does not change them.
		/// </summary>
		public static string CalendarsUrl = BaseUrl + "/calendars";
		public static string CalendarListUrl = BaseUrl + "/users/me/calendarList";
		public static string SettingsUrl = BaseUrl + "/users/me/settings";
		public static string ColorsUrl = BaseUrl + "/colors";
		public static string FreeBusyUrl = BaseUrl + "/freeBusy";
		public static string CalendarServiceName = "cl";

		public GoogleCalendarApiBase() {
			this.SetUseSharedToken(true);
		}

		/// <summary>
		/// If the last error body looks like a JSON object, each non-blank field under /json/error
		/// is appended as " key:value". For example, {"error":{"code":404,"message":"Not Found"}}
		/// becomes "error:  code:404 message:Not Found". Otherwise, or if parsing raises
		/// ParseException, the original exception is wrapped. Every path ends in a throw.
		/// </summary>
		protected internal void HandleError(Exception error) {
			string response = this.lastErrorResponse.Trim();
			if (response.StartsWith("{") && response.EndsWith("}")) {
				try {
					jsonReader = new JsonReader();
					jsonReader.setBuildDom(true);
					jsonReader.config("CacheContent=true");
					jsonReader.setInputData(response);
					jsonReader.setPath("/json/error");
					XmlBuilder message = new XmlBuilder();
					for (int i = 0; i < jsonReader.getCount(); i++) {
						string key = jsonReader.getKey(i);
						string value = jsonReader.getItem(i);
						if (!StringUtil2.isNullOrWhitespace(value))
							message.append(" ").append(key).append(":").append(value);
					}
					throw new ConnectorException("error: " + message.ToString());
				}
				catch (ParseException) {
				}
			}
			throw new ConnectorException(error);
		}

		/// <summary>
		/// Any failure, including a missing path or a null reader, returns "" instead of throwing.
		/// </summary>
		protected internal string ReadJsonPath(string path) {
			try {
				jsonReader.setPath(path);
				return jsonReader.getValue();
			}
			catch (Exception) {
				return "";
			}
		}

		/// <summary>
		/// Entries are written in the map's key order. Strings are quoted, bools become true or
		/// false, ints and doubles are written as they are, nested maps recurse, and ItemList2
		/// values become arrays using the same rules. A null or empty map yields "{}".
		/// </summary>
		protected internal string SerializeJsonObject(ConnectionStringReader values) {
			XmlBuilder json = new XmlBuilder();
			json.append("{");
			if (values != null && values.count() > 0) {
				KeyEnumerator keys = values.keys();
				while (keys.hasMoreElements()) {
					string key = (string)keys.nextElement();
					json.append(StringUtil2.quoteJson(key)).append(":");
					object value = values.get(key);
					if (value is string) {
						json.append(StringUtil2.quoteJson((string)value));
					} else if (value is bool) {
						json.append((bool)value ? "true" : "false");
					} else if (value is int || value is double) {
						json.append(value);
					} else if (value is ConnectionStringReader) {
						json.append(SerializeJsonObject((ConnectionStringReader)value));
					} else if (value is ItemList2) {
						ItemList2 list = (ItemList2)value;
						json.append("[");
						for (int i = 0; i < list.size(); i++) {
							object item = list.get(i);
							if (item is string) {
								json.append(StringUtil2.quoteJson((string)item));
							} else if (item is bool) {
								json.append((bool)item ? "true" : "false");
							} else if (item is int || item is double) {
								json.append(item);
							} else if (item is ConnectionStringReader) {
								json.append(SerializeJsonObject((ConnectionStringReader)item));
							}
							if (i != list.size() - 1)
								json.append(",");
						}
						json.append("]");
					}
					// A comma is written only while more keys remain, so the object never ends
					// with a trailing comma.
					if (keys.hasMoreElements())
						json.append(",");
				}
			}
			json.append("}");
			return json.ToString();
		}
	}
}
