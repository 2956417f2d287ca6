/*
 * Holds two reusable helpers: ToJson renders a string mapper's pairs as brace-delimited key:value
 * text, and ParseConnectionString runs text through a ProviderSession and collects the parsed
 * name/value pairs with a ParseEventSink. Both keep their builder or session in fields, so one
 * instance carries state from one call to the next.
 */
namespace QueryEngine
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.Common;
	using System.Data.SqlTypes;
	using QueryEngine;
	internal sealed class QueryTextParser
	{
		public string ToJson(IStringMapper mapper)
		{
			if (mapper == null)
			{
				return null;
			}
			if (this.jsonBuilder == null)
			{
				this.jsonBuilder = new SqlBuilder(100);
			}
			else
			{
				this.jsonBuilder.W(0);
			}
			this.jsonBuilder.Py('{');
			string[] array = mapper.GetMappings();
			// Mappings whose Map result is null are skipped, and the loop does not run at all when
			// GetMappings returns null.
			for (int i = 0; array != null && i < array.Length; i++)
			{
				string text = array[i];
				string text2 = mapper.Map(text);
				if (text2 != null)
				{
					if (i > 0)
					{
						this.jsonBuilder.Py(',');
					}
					StringUtil.z(text, true, this.jsonBuilder);
					this.jsonBuilder.Py(':');
					StringUtil.z(text2, true, this.jsonBuilder);
				}
			}
			if (this.jsonBuilder.C() > 1)
			{
				this.jsonBuilder.Py('}');
				return this.jsonBuilder.ToString();
			}
			return null;
		}
		public IList<string> ParseConnectionString(string text)
		{
			if (StringUtil.wF(text))
			{
				return null;
			}
			// The session is configured once, on first use; later calls call Y() on the existing
			// session instead of building a new one.
			if (this.session == null)
			{
				this.session = new ProviderSession();
				this.session.F(false);
				this.session.j("CacheContent=false");
				this.session.j("FireEventsOnBrackets=false");
				this.session.j("StringProcessingOptions=3");
			}
			else
			{
				this.session.Y();
			}
			// A fresh sink per call keeps values and errors from earlier parses out of the result.
			QueryTextParser.ParseEventSink sink = new QueryTextParser.ParseEventSink();
			this.session.T(sink);
			this.session.ExecuteScript(text);
			Exception exception = sink.GetError();
			if (exception != null)
			{
				throw exception;
			}
			// The list is flat, alternating name and value: two elements give [name1, value1,
			// name2, value2].
			return sink.GetValues();
		}
		private SqlBuilder jsonBuilder;
		private ProviderSession session;
		internal sealed class ParseEventSink : SessionOptions, ILogWriter
		{
			public ParseEventSink()
			{
				this.values = new List<string>();
				this.currentValue = new SqlBuilder(100);
			}
			public Exception GetError()
			{
				return this.error;
			}
			public IList<string> GetValues()
			{
				return this.values;
			}
			public void Value(string text)
			{
				this.currentValue.Py(text);
			}
			public void OnStartObject()
			{
			}
			public void EndElement(string name)
			{
				// The pair takes the name saved by StartElement, not the name passed here.
				this.values.Add(this.currentName);
				this.values.Add(this.currentValue.ToString());
			}
			public void OnComment(int code, string message)
			{
				// Only the last reported message is kept as the error.
				this.error = new Exception(message);
			}
			public void OnWhitespace(string text)
			{
			}
			public void OnBoolean(string text)
			{
			}
			public void OnEndOfInput()
			{
			}
			public void StartElement(string name)
			{
				this.currentName = name;
				this.currentValue.W(0);
			}
			private readonly IList<string> values;
			private readonly SqlBuilder currentValue;
			private Exception error;
			private string currentName;
		}
	}
}
