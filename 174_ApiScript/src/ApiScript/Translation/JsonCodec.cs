/*
 * Converts between flat name/value text and two forms. SerializeToJson writes a record's named
 * values as a single JSON object into a reused PathBuilder and skips null values. ParseCommands
 * runs text through a ConfigParser that is created once, and collects the output in a ParseSink.
 * The sink returns alternating names and values, or throws the error the parser reported. Both
 * methods keep their buffer or parser in instance fields between calls.
 */
using System;
using System.Collections.Generic;

namespace ApiScript.Translation
{
    internal sealed class JsonCodec
    {
        private PathBuilder buffer;
        private ConfigParser parser;

        /// <summary>
        /// A null record gives null, not "{}".
        /// </summary>
        public string SerializeToJson(IRecord record)
        {
            string result;
            if (record == null)
            {
                result = null;
            }
            else
            {
                // The buffer is created on the first call; later calls pass the same buffer
                // through t(0) instead of allocating a new one.
                if (this.buffer == null)
                {
                    this.buffer = new PathBuilder(100);
                }
                else
                {
                    this.buffer.t(0);
                }
                this.buffer.MN('{');
                string[] array = record.pO();
                // A null name array writes no pairs.
                for (int num = 0; array != null && num < array.Length; num++)
                {
                    string text = array[num];
                    string text2 = record.Wx(text);
                    // Names whose value is null are left out.
                    if (text2 != null)
                    {
                        if (this.buffer.c() > 1)
                        {
                            this.buffer.MN(',');
                        }
                        // Names and values both go through StringHelper.qc with true before they
                        // are appended.
                        StringHelper.qc(text, true, this.buffer);
                        this.buffer.MN(':');
                        StringHelper.qc(text2, true, this.buffer);
                    }
                }
                if (this.buffer.c() > 1)
                {
                    this.buffer.MN('}');
                    result = this.buffer.ToString();
                }
                else
                {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when StringHelper.JJ is true for the text. Otherwise the result holds name
        /// at even positions and value at odd positions.
        /// </summary>
        public IList<string> ParseCommands(string text)
        {
            IList<string> result;
            if (StringHelper.JJ(text))
            {
                result = null;
            }
            else
            {
                if (this.parser == null)
                {
                    // The three settings are applied only when the parser is created; later calls
                    // reuse it through U().
                    this.parser = new ConfigParser();
                    this.parser.h(false);
                    this.parser.T("CacheContent=false");
                    this.parser.T("FireEventsOnBrackets=false");
                    this.parser.T("StringProcessingOptions=3");
                }
                else
                {
                    this.parser.U();
                }
                // A new sink per call keeps each call's results and error apart from earlier
                // calls.
                JsonCodec.ParseSink sink = new JsonCodec.ParseSink();
                this.parser.j(sink);
                this.parser.K(text);
                Exception ex = sink.GetError();
                if (ex != null)
                {
                    // The error is rethrown only after parsing has finished, so any values already
                    // collected are discarded.
                    throw ex;
                }
                result = sink.GetResults();
            }
            return result;
        }

        /// <summary>
        /// OnTokenName records the name and resets the value buffer, AppendText adds text to it,
        /// and OnValueEnd appends the name and then the value to results. Example: two values
        /// parsed give four entries, ordered name1, value1, name2, value2.
        /// </summary>
        internal sealed class ParseSink : ParseHandlerBase, IParseHandler
        {
            private readonly IList<string> results = new List<string>();
            private readonly PathBuilder value = new PathBuilder(100);
            private Exception error;
            private string currentName;

            public Exception GetError()
            {
                return this.error;
            }

            public IList<string> GetResults()
            {
                return this.results;
            }

            public void AppendText(string text)
            {
                this.value.MN(text);
            }

            public void OnParseStart()
            {
            }

            public void OnValueEnd(string name)
            {
                this.results.Add(this.currentName);
                this.results.Add(this.value.ToString());
            }

            public void OnError(int code, string message)
            {
                // Each error replaces the one before it, so only the last is reported.
                this.error = new Exception(message);
            }

            public void OnTokenStart(string name)
            {
            }

            public void OnTokenEnd(string name)
            {
            }

            public void OnParseEnd()
            {
            }

            public void OnTokenName(string name)
            {
                this.currentName = name;
                this.value.t(0);
            }
        }
    }
}
