/*
 * Converts between name/value pairs and text. ToJsonString writes a source's named values as one
 * flat JSON-style object. ParseValues feeds text to a TextRequestChannel, and ParseResultCollector
 * turns the resulting events into a flat list alternating names and values. Both methods reuse a
 * builder or parser held in a field, so one instance must not run the same method on two threads
 * at once.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    internal sealed class ValueCodec
    {
        public string ToJsonString(global::IValueSource source)
        {
            string[] list;
            int i;
            string s, p;
            string result;

            // A null source gives null without touching the builder.
            if (source == null)
            {
                result = null;
            }
            else
            {
                if (jsonBuilder == null)
                    jsonBuilder = new TextBuilder(100);
                else
                    jsonBuilder.f(0);

                jsonBuilder.NV('{');
                list = source.wH();

                // A null list from wH writes no pairs, and any name whose xc value is null is
                // skipped.
                for (i = 0; list != null && i < list.Length; i++)
                {
                    s = list[i];
                    p = source.xc(s);

                    if (p != null)
                    {
                        if (jsonBuilder.k() > 1)
                            jsonBuilder.NV(',');

                        StringUtil.Fx(s, true, jsonBuilder);

                        jsonBuilder.NV(':');

                        StringUtil.Fx(p, true, jsonBuilder);
                    }
                }

                // The same k() > 1 test used for commas decides the result. When no pair was
                // written the method returns null rather than an empty object.
                if (jsonBuilder.k() > 1)
                {
                    jsonBuilder.NV('}');
                    result = jsonBuilder.ToString();
                }
                else
                {
                    result = null;
                }
            }

            return result;
        }

        public IList<string> ParseValues(string s)
        {
            ParseResultCollector collector;
            Exception o;
            IList<string> result;

            if (StringUtil.yv(s))
            {
                result = null;
            }
            else
            {
                // The parser is configured once, on first use; later calls only call k() on it and
                // keep those settings.
                if (parser == null)
                {
                    parser = new TextRequestChannel();
                    parser.i(false);
                    parser.h("CacheContent=false");
                    parser.h("FireEventsOnBrackets=false");
                    parser.h("StringProcessingOptions=3");
                }
                else
                {
                    parser.k();
                }

                collector = new ParseResultCollector();

                parser.J(collector);
                parser.SendText(s);

                o = collector.GetError();

                // The error is raised only after all the text has been sent. Since SetError
                // overwrites, only the last reported message is thrown.
                if (o != null)
                {
                    throw o;
                }

                result = collector.GetValues();
            }

            return result;
        }

        private TextBuilder jsonBuilder;
        private TextRequestChannel parser;

        /// <summary>
        /// Receives the parser's events. AddPair appends two entries, currentName followed by the
        /// buffered text, so the list alternates names and values; for example, two pairs give four
        /// entries. The handlers with empty bodies take no action.
        /// </summary>
        internal sealed class ParseResultCollector : TextChannelOptions, IFileReaderEvents
        {
            public ParseResultCollector()
            {
                values = new List<string>();
                this.text = new TextBuilder(100);
            }

            public Exception GetError()
            {
                Exception result = error;
                return result;
            }

            public IList<string> GetValues()
            {
                IList<string> result = values;
                return result;
            }

            public void AppendText(string s)
            {
                this.text.NV(s);
            }

            public void OnEndOfInput()
            {
            }

            public void AddPair(string s)
            {
                values.Add(currentName);
                values.Add(this.text.ToString());
            }

            /// <summary>
            /// Each call replaces any earlier error, and only the message text is kept.
            /// </summary>
            public void SetError(int i, string s)
            {
                error = new Exception(s);
            }

            public void OnLiteralValue(string s)
            {
            }

            public void OnBoundary(string s)
            {
            }

            public void OnBegin()
            {
            }

            /// <summary>
            /// Records the name that the next AddPair will use and calls f(0) on the text buffer
            /// before new text is appended.
            /// </summary>
            public void SetCurrentName(string s)
            {
                currentName = s;
                this.text.f(0);
            }

            private readonly IList<string> values;
            private readonly TextBuilder text;
            private Exception error;
            private string currentName;
        }
    }
}
