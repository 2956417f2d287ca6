/*
 * Keeps a fixed table of log and status message templates and returns a table entry for a text
 * only when the requested language equals Translator.JapaneseLanguage. Format passes the shared
 * Instance, which serves as the IPathResolver, and its arguments to Translator.Translate. The
 * table is filled once in the constructor and only read after that by the code here.
 */
using System;

namespace QueryEngine
{
	internal class MessageResources : IPathResolver
	{
		private TypedHashtable<string, string> messages = null;

		/// <summary>
		/// Created once when the type initializes; every Format call passes this same instance to
		/// Translator.Translate.
		/// </summary>
		public static MessageResources Instance = new MessageResources();

		protected internal MessageResources()
		{
			messages = new TypedHashtable<string, string>();
			// Keys and values are templates with {n} placeholders. Most values equal their keys,
			// but some add a space: 'Mode: [Schema Only].' maps to ' Mode: [Schema Only].' and
			// 'NextPage: [{0}].' gains a trailing space. As a result, the Japanese path can differ
			// from its input in spacing alone.
			messages.Set("Page successful: {0} results ({1} ms).", "Page successful: {0} results ({1} ms).");
			messages.Set("Success: {0} results ({1} ms).", "Success: {0} results ({1} ms).");
			messages.Set("Success: ({0} ms).", "Success: ({0} ms).");
			messages.Set("NextPage: [{0}].", "NextPage: [{0}]. ");
			messages.Set("Executed query: [{0}].", "Executed query: [{0}].");
			messages.Set("Executing query: [{0}].", "Executing query: [{0}].");
			messages.Set("Mode: [Schema Only].", " Mode: [Schema Only].");
			messages.Set("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
			messages.Set("Opened {0} connection. Version: {1}.", "Opened {0} connection. Version: {1}.");
			messages.Set("Edition: [{0}].", "Edition: [{0}].");
			messages.Set("Connection String: {0}", "Connection String: {0}");
			messages.Set("Executed table schema query: Table: [{0}],", "Executed table schema query: Table: [{0}], ");
			messages.Set("Executing table schema query: [{0}].", "Executing table schema query: [{0}]. ");
			messages.Set("Executed column schema query: [{0}],", "Executed column schema query: [{0}], ");
			messages.Set("Executing column schema query: [{0}].", "Executing column schema query: [{0}]. ");
			messages.Set("Executed procedure schema query: [{0}],", "Executed procedure schema query: [{0}], ");
			messages.Set("Executed procedure parameters schema query: [{0}].", "Executed procedure parameters schema query: [{0}]. ");
			messages.Set("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
			messages.Set("Executed cache query: [{0}]", "Executed cache query: [{0}] ");
			messages.Set("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
			messages.Set("Args: [{0}].", "Args: [{0}].");
			messages.Set("Error: {0}", "Error: {0}");
			messages.Set("Cache failed: {0}", "Cache failed: {0}");
			messages.Set("Warning: {0}", "Warning: {0}");
			messages.Set("Invalid object name '{0}'.", "Invalid object name '{0}'.");
			messages.Set("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
			messages.Set("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
			messages.Set("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");
			messages.Set("Packet parsing error", "Packet parsing error");
			messages.Set("Connection: PreLogin", "Connection: PreLogin");
			messages.Set("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
			messages.Set("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
			messages.Set("Connection: Application Data", "Connection: Application Data");
			messages.Set("Connection: Login", "Connection: Login");
			messages.Set("SQL Batch: {0}", "SQL Batch: {0}");
			messages.Set("RPCBatch: {0}", "RPCBatch: {0}");
			messages.Set("Parameter: {0}", "Parameter: {0}");
			messages.Set("Parameter: {0} - {1}", "Parameter: {0} - {1}");
			messages.Set("SMP Request Raw: ", "SMP Request Raw: ");
			messages.Set("SMP Request: {0}", "SMP Request: {0}");
			messages.Set("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
			messages.Set("TDS Request Raw:", "TDS Request Raw: ");
			messages.Set("TDS Request: {0}", "TDS Request: {0} ");
			messages.Set("The SYN SMP packet is missed", "The SYN SMP packet is missed ");
		}

		public string Localize(string language, string text)
		{
			string result = text;
			// language must not be null, since Equals is called on it. Any other language, or a
			// text missing from the table, returns text unchanged. For example, 'Error: {0}' with
			// the Japanese language comes back from the table as 'Error: {0}', and 'Mode: [Schema
			// Only].' comes back with a leading space.
			if (language.Equals(Translator.JapaneseLanguage))
			{
				string translated = messages.Get(text);
				if (translated != null)
				{
					result = translated;
				}
			}
			return result;
		}

		public static string Format(string text, params object[] args)
		{
			// args reach Translator.Translate unchanged along with Instance, and how they fill the
			// placeholders is decided there.
			string result = Translator.Translate(Instance, text, args);
			return result;
		}
	}
}
