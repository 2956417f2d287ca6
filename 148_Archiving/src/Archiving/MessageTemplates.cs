/*
 * Holds a fixed table that maps message keys to display texts, plus a shared Instance used by
 * Format. The constructor fills the table. Translate looks up a key only when the language equals
 * HttpConstants.EnglishLanguage, and returns the key itself for other languages or when the key is
 * absent. Format hands the message and its arguments, together with the shared Instance, to
 * HttpConstants.FormatMessage. Many texts differ from their keys only by a trailing period, comma
 * or space, or by a doubled space reduced to one.
 */
using System;

namespace Archiving
{
	internal class MessageTemplates : ErrorMessageBase
	{
    /// <summary>
    /// Set by the static constructor before any static member runs; Format reads it on every call.
    /// </summary>
    public static MessageTemplates Instance;

		static MessageTemplates ( )
    {
      MessageTemplates.Instance = new MessageTemplates();
    }

    /// <summary>
    /// Keys are the messages as callers pass them and values are the texts to show. Placeholders
    /// such as {0} are kept, so the result can still be formatted.
    /// </summary>
    private KeyedStore<string, string> translations = null;

    protected internal MessageTemplates ( )
    {
      // Several keys contain a doubled space, for example 'Executed  catalog query', while their
      // texts have a single one, so a caller's message finds such an entry only if it is spelled
      // like the key.
      this.translations = new KeyedStore<string, string>();
      this.translations.Add("Page successful: {0} results ({1} ms)", "Page successful: {0} results ({1} ms).");
      this.translations.Add("Success: {0} results ({1} ms)", "Success: {0} results ({1} ms).");
      this.translations.Add("Success: ({0} ms)", "Success: ({0} ms).");
      this.translations.Add("NextPage: [{0}]", "NextPage: [{0}]. ");
      this.translations.Add("Executed query: [{0}]", "Executed query: [{0}].");
      this.translations.Add("Executing query: [{0}]", "Executing query: [{0}].");
      this.translations.Add("Normalized query: [{0}]", "Normalized query: [{0}]");
      this.translations.Add("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", "Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.");
      // Unlike its key, the text starts with a space.
      this.translations.Add("Mode: [Schema Only]", " Mode: [Schema Only].");
      this.translations.Add("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
      // The text keeps only the {0} and {1} placeholders of its key.
      this.translations.Add("Opened {0} connection. Version: {1}. Git: {2}.", "Opened {0} connection. Version: {1}.");
      this.translations.Add("Edition: [{0}].", "Edition: [{0}].");
      this.translations.Add("Connection String: {0}", "Connection String: {0}");
      this.translations.Add("Executed  catalog query", "Executed catalog query,");
      this.translations.Add("Executing catalog query", "Executing catalog query.");
      this.translations.Add("Executed  schema query: [{0}]", "Executed schema query: [{0}],");
      this.translations.Add("Executing schema query: [{0}]", "Executing schema query: [{0}].");
      this.translations.Add("Executed  table schema query: Table: [{0}]", "Executed table schema query: Table: [{0}], ");
      this.translations.Add("Executing table schema query: [{0}]", "Executing table schema query: [{0}]. ");
      this.translations.Add("Executed  view schema query: [{0}]", "Executed view schema query: [{0}],");
      this.translations.Add("Executing view schema query: [{0}]", "Executing view schema query: [{0}].");
      this.translations.Add("Executed  column schema query: [{0}]", "Executed column schema query: [{0}], ");
      this.translations.Add("Executing column schema query: [{0}]", "Executing column schema query: [{0}]. ");

      this.translations.Add("Executed procedure schema query: [{0}]", "Executed procedure schema query: [{0}], ");
      this.translations.Add("Executing procedure schema query: [{0}]", "Executing procedure schema query: [{0}], ");
      this.translations.Add("Executed procedure parameters schema query: [{0}]", "Executed procedure parameters schema query: [{0}]. ");
      this.translations.Add("Executing procedure parameters schema query: [{0}]", "Executing procedure parameters schema query: [{0}],");

      this.translations.Add("Executed procedure schema query: [{0}]", "Executed function schema query: [{0}], ");
      this.translations.Add("Executing procedure schema query: [{0}]", "Executing function schema query: [{0}], ");
      this.translations.Add("Executed procedure parameters schema query: [{0}]", "Executed function parameters schema query: [{0}]. ");
      this.translations.Add("Executing procedure parameters schema query: [{0}]", "Executing function parameters schema query: [{0}],");

      this.translations.Add("Executed  indexes schema query: [{0}]", "Executed indexes schema query: [{0}],");
      this.translations.Add("Executing indexes schema query: [{0}]", "Executing indexes schema query: [{0}].");
      this.translations.Add("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
      this.translations.Add("Executed  cache query: [{0}]", "Executed cache query: [{0}] ");
      this.translations.Add("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
      this.translations.Add("Args: [{0}].", "Args: [{0}].");
      this.translations.Add("Error: {0}", "Error: {0}");
      this.translations.Add("Cache failed: {0}", "Cache failed: {0}");
      this.translations.Add("Warning: {0}", "Warning: {0}");
      this.translations.Add("Invalid object name '{0}'", "Invalid object name '{0}'.");
      this.translations.Add("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
      this.translations.Add("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");

      this.translations.Add("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");
      this.translations.Add("Packet parsing error", "Packet parsing error");
      this.translations.Add("Connection: PreLogin", "Connection: PreLogin");
      this.translations.Add("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
      this.translations.Add("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
      this.translations.Add("Connection: Application Data", "Connection: Application Data");
      this.translations.Add("Connection: Login", "Connection: Login");
      this.translations.Add("SQL Batch: {0}", "SQL Batch: {0}");
      this.translations.Add("System Query: {0}", "System query: {0}");
      this.translations.Add("RPCBatch: {0}", "RPCBatch: {0}");
      this.translations.Add("Parameter: {0}", "Parameter: {0}");
      this.translations.Add("Parameter: {0} - {1}", "Parameter: {0} - {1}");
      this.translations.Add("SMP Request Raw: ", "SMP Request Raw: ");
      this.translations.Add("SMP Request: {0}", "SMP Request: {0}");
      this.translations.Add("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
      this.translations.Add("TDS Request Raw:", "TDS Request Raw: ");
      this.translations.Add("TDS Request: {0}", "TDS Request: {0} ");
      this.translations.Add("The SYN SMP packet is missed", "The SYN SMP packet is missed ");
      // The text uses a different layout, 'Param @{0}: ...', but keeps the three placeholders in
      // the same order.
      this.translations.Add("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "Param @{0}: DataType: {1}, Value: {2}.");
      this.translations.Add("Batch Processor: Prepared Parameters: {0}.", "Batch Processor: Prepared Parameters: {0}.");
      this.translations.Add("Batch Processor: Preparing statement: [{0}].", "Batch Processor: Preparing statement: [{0}].");

	  this.translations.Add("Get last modified datetime from '{0}' cache table.", "Get last modified datetime from '{0}' cache table.");
	  this.translations.Add("The [{0}] cache table is locked.", "The [{0}] cache table is locked.");
    }

    /// <summary>
    /// Returns message unchanged unless language equals HttpConstants.EnglishLanguage and the table
    /// holds the message. A null language throws NullReferenceException, because Equals is called
    /// on it. Example: for English, 'Success: ({0} ms)' becomes 'Success: ({0} ms).'.
    /// </summary>
    public string Translate ( string language, string message )
    {
      string text = message;
      bool isEnglish = language.Equals(HttpConstants.EnglishLanguage);
      if ( isEnglish )
      {
        // The null check keeps the original message when Get yields nothing.
        string translated = this.translations.Get(message);
        bool found = ( translated != null );
        if ( found )
        {
          text = translated;
        }
      }
      string result = text;
      return result;
    }

    /// <summary>
    /// A static entry point that passes the shared Instance, the message and its arguments to
    /// HttpConstants.FormatMessage and returns the result.
    /// </summary>
    public static string Format ( string message, params object[] args )
    {
      string result = HttpConstants.FormatMessage(Instance, message, args);
      return result;
    }
  }
}
