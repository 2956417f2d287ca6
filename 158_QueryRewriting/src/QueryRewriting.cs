/*
 * Parses HTTP Link header values into URL entries, each carrying a list of name/value parameters,
 * and picks the single entry whose rel parameter marks it as next. ExtractNextUrl calls
 * ParseHeader, which builds a fresh parser per header; ParseLinks drives a forward-only
 * Input/Position cursor through ParseParameters, ReadQuotedString and UnescapePercent, and
 * UnescapePercent uses HexValue and DecodeUtf8 for extended values. Alongside sit test-support
 * types: comparison options parsed from comma-separated items and written back the same way, a
 * reporter lookup that falls back to a silent singleton, and an event recorder with no-op hooks
 * that keeps error records under a lock.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Net.Mail;
using System.Data;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Media;
using System.Windows.Forms;
namespace QueryRewriting
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Data;

    /// <summary>
    /// Static initializers run in textual order, so Start keeps its default of 0, Link becomes 1
    /// and Parameter becomes 2.
    /// </summary>
    internal class ParseStates
    {
        static private readonly int Start;
        static private readonly int Link = Start+1;
        static private readonly int Parameter = Link+1;
    }

    /// <summary>
    /// One parsed link: the text between '&lt;' and '&gt;' plus the parameters that followed it, in
    /// header order.
    /// </summary>
    internal class LinkEntry
    {

        public string Url;
        /// <summary>
        /// Each element is a two-item array, index 0 the name after StringUtil.Gn and index 1 the
        /// value. A parameter with no '=' gets an empty value, and duplicate names are kept.
        /// </summary>
        public ValueList<String[]> Parameters;

        internal LinkEntry(String url, ValueList<String[]> parameters)
        {
            this.Url = url;
            this.Parameters = parameters;
        }

    }

    /// <summary>
    /// Single-use cursor over one header string. Every read goes through Current() behind an
    /// IsAtEnd() check, and Position only ever moves forward.
    /// </summary>
    internal class LinkHeaderParser
    {
        internal LinkHeaderParser(String input)
        {
            this.Input = input;
            this.Position = 0;
        }

        internal String Input;
        /// <summary>
        /// Index of the next unread character. It can reach Input.Length, which is the end state.
        /// </summary>
        internal int Position;

        private bool IsAtEnd()
        {
            bool atEnd=Position>=this.Input.Length;
            return atEnd;
        }

        /// <summary>
        /// Precondition: !IsAtEnd(). Each caller checks that first, because indexing past the end
        /// would throw.
        /// </summary>
        private char Current()
        {
            char current=this.Input[Position];
            return current;
        }

        /// <summary>
        /// Scans every parameter of every entry. A match replaces the empty initial result with
        /// that entry's Url, so no match returns the initial empty string.
        /// </summary>
        static public String ExtractNextUrl(String header)
        {
            ValueList<LinkEntry> links=LinkHeaderParser.ParseHeader(header);
            String nextUrl="";
            Enumerator2<LinkEntry> entries=links.M();
            try
            {
                while (entries.MoveNext())
                {
                    LinkEntry entry=entries.Current;
                    ValueList<String[]> parameters=entry.Parameters;
                    Enumerator2<String[]> pairs=parameters.M();
                    try
                    {
                        while (pairs.MoveNext())
                        {
                            String[] pair=pairs.Current;
                            // Only parameters whose name passes StringUtil.nk against "rel" are
                            // considered. Their value is then run through StringUtil.au and
                            // compared to "next" with StringUtil.nU.
                            if (StringUtil.nk(pair[0], "rel"))
                            {
                                String relation=pair[1];
                                if (StringUtil.nU(StringUtil.au(relation, true, " "), "next"))
                                {
                                    // nextUrl starts empty and changes only on a match. A later
                                    // match, found once nextUrl fails StringUtil.uu, raises the
                                    // ambiguity error instead of silently keeping one of the URLs.
                                    if (!StringUtil.uu(nextUrl))
                                    {
                                        throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord("URL resolution impossible due to ambiguity. Multiple links in response link header with the \"next\" relation."));
                                    }
                                    nextUrl=entry.Url;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // These finally blocks dispose both enumerators even when the ambiguity
                        // exception leaves the loops early.
                        if (pairs != null) ((IDisposable) pairs).Dispose();
                    }
                }
            } finally
            { if ( entries != null ) ((IDisposable) entries).Dispose();}

            return nextUrl;
        }

        /// <summary>
        /// Headers that pass StringUtil.uu get an empty list without any parser being built. Others
        /// get a new parser, so Position never carries over between calls.
        /// </summary>
        static public ValueList<LinkEntry> ParseHeader(String header)
        {
            ValueList<LinkEntry> links;
            if (StringUtil.uu(header))
            {
                links=new ValueList<LinkEntry>();
            }
            else
            {
                links=new LinkHeaderParser(header).ParseLinks();
            }
            return links;
        }

        /// <summary>
        /// Stops at the first malformed point and returns the links gathered so far; it never
        /// throws. Example "&lt;p2&gt;; rel="next", &lt;p3&gt;; rel=last": '&lt;' is consumed,
        /// ReadToken stops at '&gt;', ParseParameters reads rel=next and stops at ',', the ',' is
        /// consumed, and the loop repeats for p3.
        /// </summary>
        private ValueList<LinkEntry> ParseLinks()
        {
            ValueList<LinkEntry> links=new ValueList<LinkEntry>();
            while (!this.IsAtEnd())
            {
                this.SkipWhitespace();
                if (this.IsAtEnd() || this.Current() != '<')
                {
                    break;
                }
                Position++;
                String url=this.ReadToken();
                // A '<' with no closing '>' ends parsing before Add, so that partial entry is
                // dropped.
                if (this.IsAtEnd() || this.Current() != '>')
                {
                    break;
                }
                Position++;
                ValueList<String[]> parameters=this.ParseParameters();
                links.Add(new LinkEntry(url, parameters));
                this.SkipWhitespace();
                // Anything other than a ',' between entries ends the list, and text after it is
                // ignored.
                if (this.IsAtEnd() || this.Current() != ',')
                {
                    break;
                }
                Position++;
            }
            return links;
        }

        internal void SkipWhitespace()
        {
            while (!this.IsAtEnd())
            {
                char current=this.Current();
                if ((current== ' ')||(current== '\t'))
                {
                    Position++;
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads up to the next '&gt;' or the end of input. Position is left on the '&gt;' so
        /// ParseLinks can check for it and consume it.
        /// </summary>
        internal String ReadToken()
        {
            int start=this.Position;
            while (!this.IsAtEnd() && this.Current()!='>')
            {
                this.Position++;
            }
            String token=StringSlice.s(this.Input, start, this.Position);
            return token;
        }

        /// <summary>
        /// Each pass consumes "; name[=value]". It stops at end of input, at a ',' that begins the
        /// next link, or at any character other than ';' where a parameter should start.
        /// </summary>
        internal ValueList<String[]> ParseParameters()
        {
            ValueList<String[]> parameters=new ValueList<String[]>();
            while (!this.IsAtEnd())
            {
                this.SkipWhitespace();
                if (this.IsAtEnd() || this.Current() != ';')
                {
                    break;
                }
                Position++;

                this.SkipWhitespace();
                int nameStart=this.Position;
                while (!this.IsAtEnd())
                {
                    char c=this.Current();
                    // Names end at whitespace, '=', ';' or ','. A bare "; rel" therefore yields
                    // the name "rel" with an empty value.
                    if (c==' '||c=='\t'||c=='='||c==';'||c==',')
                    {
                        break;
                    }
                    this.Position++;
                }
                String name=StringSlice.s(this.Input, nameStart, this.Position);
                this.SkipWhitespace();
                String value="";
                if (!this.IsAtEnd() && this.Current()== '=')
                {
                    Position++;

                    this.SkipWhitespace();
                    if (!this.IsAtEnd() && this.Current()== '"')
                    {
                        value=this.ReadQuotedString();
                    }
                    else
                    {
                        // Unquoted values run to the next ';' or ',' and are trimmed. They may
                        // contain spaces, such as "a b".
                        int valueStart=this.Position;
                        while (!this.IsAtEnd())
                        {
                            char c=this.Current();
                            if (c==';'||c==',')
                            {
                                break;
                            }
                            this.Position++;
                        }
                        value=StringSlice.s(this.Input, valueStart, this.Position).Trim();
                    }
                    // A name ending in '*' marks an extended value. The '*' test uses the name as
                    // read, before StringUtil.Gn, and the name keeps its '*'.
                    if (name.Length > 0 && name[name.Length-1]=='*')
                    {
                        value=LinkHeaderParser.UnescapePercent(value);
                    }
                }
                name=StringUtil.Gn(name);
                parameters.Add(new String[] { name, value });
                this.SkipWhitespace();
                // A ',' is left unconsumed so ParseLinks sees it and starts the next entry.
                if (this.IsAtEnd() || this.Current() == ',')
                {
                    break;
                }
            }
            return parameters;
        }

        /// <summary>
        /// Returns an empty string unless Position is on '"'. An unterminated quote reads to the
        /// end of input without error.
        /// </summary>
        internal String ReadQuotedString()
        {
            String result;
            if (!this.IsAtEnd() && this.Current()== '"')
            {
                Position++;

                TextBuilder builder=new TextBuilder();
                while (!this.IsAtEnd())
                {
                    char c=this.Current();
                    // A backslash passes the following character through literally, so \" does not
                    // close the string. A backslash as the last character is simply skipped.
                    if (c== '\\')
                    {
                        Position++;

                        if (!this.IsAtEnd())
                        {
                            builder.ZT(this.Current());
                            Position++;
                        }
                    }
                    else
                    {
                        if (c== '"')
                        {
                            Position++;
                            break;
                        }
                        builder.ZT(c);
                        Position++;
                    }
                }
                result=builder.ToString();
            }
            else
            {
                result="";
            }
            return result;
        }

        /// <summary>
        /// Handles the form charset'language'encoded. Text without two single quotes is returned
        /// unchanged, and so is text that passes StringUtil.uu.
        /// </summary>
        static internal String UnescapePercent(String text)
        {
            String result;
            if (StringUtil.uu(text))
            {
                result=text;
            }
            else
            {
                // Only the first two single quotes matter. The language tag between them is
                // skipped, and any later quotes stay in the encoded part.
                int firstQuote=-1;
                int secondQuote=-1;
                for (int i=0;i<text.Length;i++)
                {
                    if (text[i]== '\'')
                    {
                        if (firstQuote< 0)
                        {
                            firstQuote=i;
                        }
                        else
                        {
                            secondQuote=i;
                            break;
                        }
                    }
                }
                if ((firstQuote< 0)||(secondQuote< 0))
                {
                    result=text;
                }
                else
                {
                    // charset is the text before the first quote after StringUtil.Gn, and encoded
                    // is everything after the second quote.
                    String charset=StringUtil.Gn(StringSlice.s(text, 0, firstQuote));
                    String encoded=StringSlice.h(text, secondQuote+1);
                    ValueList<int> bytes=new ValueList<int>();
                    int index=0;
                    while (index<encoded.Length)
                    {
                        char c=encoded[index];
                        // index+2 < Length requires both hex digits to be present. A trailing "%4"
                        // falls through, and its '%' and '4' are stored as plain character codes.
                        if ((c== '%')&&(index+2<encoded.Length))
                        {
                            int high=LinkHeaderParser.HexValue(encoded[index+1]);
                            int low=LinkHeaderParser.HexValue(encoded[index+2]);
                            if ((high>= 0)&&(low>= 0))
                            {
                                bytes.Add((high*16)+low);
                                index=index+3;
                                continue;
                            }
                        }
                        // Ordinary characters and malformed escapes such as "%zz" are stored as
                        // their char code, which can exceed 255. The decoders mask each value down
                        // to its low eight bits.
                        bytes.Add(c);
                        index++;
                    }
                    // Only a charset passing StringUtil.nk against "utf-8" or "utf8" goes through
                    // DecodeUtf8. Every other charset maps each value one-to-one onto a char in
                    // 0..255.
                    if ((StringUtil.nk("utf-8", charset))||(StringUtil.nk("utf8", charset)))
                    {
                        result=LinkHeaderParser.DecodeUtf8(bytes);
                    }
                    else
                    {
                        TextBuilder builder=new TextBuilder();
                        for (int i=0;i<bytes.lK();i++)
                        {
                            builder.ZT((char)(bytes.RX(i)&255));
                        }
                        result=builder.ToString();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps one hex digit to 0..15 in either case, and anything else to -1. 'b' gives 11 and
        /// 'F' gives 15, so "%bF" becomes 11*16+15 = 191.
        /// </summary>
        static internal int HexValue(char c)
        {
            int value;
            if ((c>= '0')&&(c<= '9'))
            {
                value=c-'0';
            }
            else if ((c>= 'a')&&(c<= 'f'))
            {
                value=(c-'a')+10;
            }
            else if ((c>= 'A')&&(c<= 'F'))
            {
                value=(c-'A')+10;
            }
            else
            {
                value=-1;
            }
            return value;
        }

        /// <summary>
        /// Decodes one-, two- and three-byte UTF-8 sequences. A lead byte of 240 or above, or a
        /// sequence cut short by the end of the list, yields U+FFFD and advances one byte.
        /// Continuation bytes are masked with 63 and not otherwise checked.
        /// </summary>
        static internal String DecodeUtf8(ValueList<int> bytes)
        {
            TextBuilder builder=new TextBuilder();
            int index=0;
            while (index<bytes.lK())
            {
                int first=bytes.RX(index)&255;
                if (first< 128)
                {
                    builder.ZT((char)first);
                    index++;
                }
                else if ((((first&224)== 192)&&(index+1<bytes.lK())))
                {
                    // Two-byte example: 0xC3 0xA9 gives ((195&31)<<6)|(169&63) = (3<<6)|41 = 233.
                    int second=bytes.RX(index+1)&255;
                    builder.ZT((char)(((first&31)<<6)|(second&63)));
                    index=index+2;
                }
                else if ((((first&240)== 224)&&(index+2<bytes.lK())))
                {
                    // Three-byte example: 0xE2 0x82 0xAC gives (2<<12)|(2<<6)|44 = 8364.
                    int second=bytes.RX(index+1)&255;
                    int third=bytes.RX(index+2)&255;
                    builder.ZT((char)(((first&15)<<12)|((second&63)<<6)|(third&63)));
                    index=index+3;
                }
                else
                {
                    builder.ZT('\uFFFD');
                    index++;
                }
            }
            return builder.ToString();
        }

    }

    internal partial class MultipartRequestBody
    {
        /// <summary>
        /// A new body starts with the form-data content type, a fixed boundary string and an empty
        /// parts list.
        /// </summary>
        private String contentType="multipart/form-data";
        private String boundary="####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####";
        private ValueList<MultipartRequestBody.we> parts=new ValueList<MultipartRequestBody.we>();
        public MultipartRequestBody()
        {
        }
    }

    /// <summary>
    /// Base for reporters, chosen by a name held in currentReporterName. Fail and FailWithDetails
    /// report by throwing DecodeException, and subclasses may override them.
    /// </summary>
    internal abstract class TestReporter
    {
        static private CallContextStore<string> currentReporterName=new CallContextStore<string>();
        public abstract void Run();

        /// <summary>
        /// When no name is stored, or reporters.t yields null for it, the shared SilentReporter is
        /// returned, so the result is never null.
        /// </summary>
        static public TestReporter GetInstance()
        {
            String name=currentReporterName.GetValue();
            TestReporter reporter=name==null?null:reporters.t(name);
            TestReporter result=reporter==null?SilentReporter.GetDefault():reporter;
            return result;
        }

        public virtual void Fail(String message)
        {
            throw new DecodeException(message);
        }

        /// <summary>
        /// Example: message "m", expected "1", actual "2" gives "m\r\nActual: 2\r\nExpected:
        /// 1\r\n". Actual comes before Expected.
        /// </summary>
        public virtual void FailWithDetails(String message, String expected, String actual)
        {
            String text=message
            +"\r\nActual: "
            +actual
            +"\r\nExpected: "
            +expected
            +"\r\n";
            throw new DecodeException(text);
        }

        /// <summary>
        /// Rethrows whatever ExceptionFactory.u builds from the exception instead of recording it.
        /// </summary>
        public virtual void ReportException(Exception exception)
        {
            throw ExceptionFactory.u(exception);
        }

        protected TestReporter()
        {
        }

        static private LookupTable<String, TestReporter> reporters=new LookupTable<String, TestReporter>
        ();
    }

    /// <summary>
    /// Singleton fallback reporter. Only Run is overridden, so Fail, FailWithDetails and
    /// ReportException still throw as in TestReporter.
    /// </summary>
    internal class SilentReporter : TestReporter
    {
        private SilentReporter()
        {
        }
        static private SilentReporter instance=new SilentReporter();
        static public TestReporter GetDefault()
        {
            TestReporter reporter=instance;
            return reporter;
        }

        public override void Run()
        {
        }

    }

    /// <summary>
    /// Holds comparison flags and filters for one HTTP test, built by Parse and rendered back by
    /// ToString as comma-separated items.
    /// </summary>
    internal class ComparisonOptions
    {
        public bool StatusCode=false;
        public bool StatusMessage=false;
        public bool ResponseHeaders=false;
        public bool RequestHeaders=false;
        public bool ResponseLines=false;
        public bool RequestLines=false;
        public bool ValidateUrl=false;
        public bool ValidateHttpMethod=false;
        public bool CaseInsensitive=false;
        public bool IgnoreOrder=false;
        public bool ValidateRequestHeaders=false;
        public bool EncodeRequest=false;
        public bool EncodeResponse=false;
        public bool ResetConnection=false;
        public bool Interrupted=false;
        public String SkipHeaders;
        public String SkipUrlParameters;
        public String SkipRequestElements;
        public String LineSeparator;
        public String HttpTestFile;
        public String TestName;
        public String Notes;
        public String Description;
        public String Title;
        public System.Nullable<bool> PreserveOrder = default(System.Nullable<bool>);
        public System.Nullable<bool> TrimWhitespace = default(System.Nullable<bool>);
        public Os ExtraOptions=new Os();
        public String TokenMask="";

        /// <summary>
        /// Combines three inputs: the test file fixes LineSeparator, the two names are copied as
        /// given, and the options string sets the flags and filters.
        /// </summary>
        static public ComparisonOptions Parse(String httpTestFile, String testName, String options)
        {
            String content=null;
            ComparisonOptions result=new ComparisonOptions();
            bool fileExists=StringUtil.x(new LogFile(httpTestFile));
            if (fileExists)
            {
                content=StringUtil.D(httpTestFile, "utf-8");
            }
            // CRLF is the default. It changes to "\n" only when the file content has no "\r\n" but
            // does contain "\n". Content with neither, or a file that fails the StringUtil.x
            // check, keeps CRLF.
            result.LineSeparator="\r\n";
            if (fileExists)
            {
                if (!content.Contains("\r\n"))
                {
                    if (content.Contains("\n"))
                    {
                        result.LineSeparator="\n";
                    }
                }
            }
            result.HttpTestFile=httpTestFile;
            result.TestName=testName;
            // Options that pass StringUtil.uu enable only RequestLines and ResponseLines. With any
            // other options string those two stay false unless they are listed.
            if (StringUtil.uu(options))
            {
                result.RequestLines=true;
                result.ResponseLines=true;
            }
            else
            {
                // Items are split on ',' by StringUtil.FQ, and items that match no known key are
                // ignored.
                String[] items=StringUtil.FQ(options, ",");
                for (int i=0;i<items.Length;i++)
                {
                    String item=items[i];
                    // This check stands on its own rather than heading the else-if chain, so an
                    // item matched here is still tested against the chain that follows.
                    if (StringUtil.nk(item, "StatusCode"))
                    {
                        result.StatusCode=true;
                    }
                    if (StringUtil.nk(item, "StatusMessage"))
                    {
                        result.StatusMessage=true;
                    }
                    else if (StringUtil.nk(item, "RequestHeaders"))
                    {
                        result.RequestHeaders=true;
                    }
                    else if (StringUtil.nk(item, "ResponseHeaders"))
                    {
                        result.ResponseHeaders=true;
                    }
                    else if (StringUtil.nk(item, "RequestLines"))
                    {
                        result.RequestLines=true;
                    }
                    else if (StringUtil.nk(item, "ResponseLines"))
                    {
                        result.ResponseLines=true;
                    }
                    else if (StringUtil.nk(item, "ValidateUrl"))
                    {
                        result.ValidateUrl=true;
                    }
                    else if (StringUtil.nk(item, "ValidateHttpMethod"))
                    {
                        result.ValidateHttpMethod=true;
                    }
                    else if (StringUtil.nk(item, "ValidateRequestHeaders"))
                    {
                        result.ValidateRequestHeaders=true;
                    }
                    else if (StringUtil.nk(item, "IgnoreOrder"))
                    {
                        result.IgnoreOrder=true;
                    }
                    else if (StringUtil.nk(item, "CaseInsensitive"))
                    {
                        result.CaseInsensitive=true;
                    }
                    else if (StringUtil.nk(item, "EncodeRequest"))
                    {
                        result.EncodeRequest=true;
                    }
                    else if (StringUtil.nk(item, "EncodeResponse"))
                    {
                        result.EncodeResponse=true;
                    }
                    else if (StringUtil.nk(item, "ResetConnection"))
                    {
                        result.ResetConnection=true;
                    }
                    else if (StringUtil.nk(item, "Interrupted"))
                    {
                        result.Interrupted=true;
                    }
                    else if (StringUtil.aD(item, "TokenMask=", true))
                    {
                        // Each offset is the length of its key literal: "TokenMask=" has 10
                        // characters, "SkipURLParameters=" 18, "SkipRequestElements=" 20 and
                        // "SkipHeaders=" 12.
                        result.TokenMask=StringSlice.h(item, 10);
                    }
                    else if (StringUtil.aD(item, "SkipURLParameters=", true))
                    {
                        result.SkipUrlParameters=StringSlice.h(item, 18);
                    }
                    else if (StringUtil.aD(item, "SkipRequestElements=", true))
                    {
                        result.SkipRequestElements=StringSlice.h(item, 20);
                    }
                    else if (StringUtil.aD(item, "SkipHeaders=", true))
                    {
                        result.SkipHeaders=StringSlice.h(item, 12);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the set flags in a fixed order, then key=value items for string fields that fail
        /// StringUtil.uu. The key texts match the ones Parse looks for, including the
        /// "SkipURLParameters=" spelling.
        /// </summary>
        public override String ToString()
        {
            TextBuilder builder=new TextBuilder();
            if (StatusCode)
            {
                builder.ZT("StatusCode");
            }
            if (StatusMessage)
            {
                this.AppendSeparator(builder);
                builder.ZT("StatusMessage");
            }
            if (RequestHeaders)
            {
                this.AppendSeparator(builder);
                builder.ZT("RequestHeaders");
            }
            if (ResponseHeaders)
            {
                this.AppendSeparator(builder);
                builder.ZT("ResponseHeaders");
            }
            if (RequestLines)
            {
                this.AppendSeparator(builder);
                builder.ZT("RequestLines");
            }
            if (ResponseLines)
            {
                this.AppendSeparator(builder);
                builder.ZT("ResponseLines");
            }
            if (ValidateUrl)
            {
                this.AppendSeparator(builder);
                builder.ZT("ValidateUrl");
            }
            if (ValidateHttpMethod)
            {
                this.AppendSeparator(builder);
                builder.ZT("ValidateHttpMethod");
            }
            if (IgnoreOrder)
            {
                this.AppendSeparator(builder);
                builder.ZT("IgnoreOrder");
            }
            if (ValidateRequestHeaders)
            {
                this.AppendSeparator(builder);
                builder.ZT("ValidateRequestHeaders");
            }
            if (CaseInsensitive)
            {
                this.AppendSeparator(builder);
                builder.ZT("CaseInsensitive");
            }
            if (EncodeRequest)
            {
                this.AppendSeparator(builder);
                builder.ZT("EncodeRequest");
            }
            if (EncodeResponse)
            {
                this.AppendSeparator(builder);
                builder.ZT("EncodeResponse");
            }
            if (ResetConnection)
            {
                this.AppendSeparator(builder);
                builder.ZT("ResetConnection");
            }
            if (Interrupted)
            {
                this.AppendSeparator(builder);
                builder.ZT("Interrupted");
            }
            // LineSeparator and HttpTestFile are written too, although Parse sets them from its
            // arguments and the file, not from option items.
            if (!(StringUtil.uu(LineSeparator)))
            {
                this.AppendSeparator(builder);
                builder.ZT("LineSeparator=").ZT(LineSeparator);
            }
            if (!(StringUtil.uu(HttpTestFile)))
            {
                this.AppendSeparator(builder);
                builder.ZT("HttpTestFile=").ZT(HttpTestFile);
            }
            if (!(StringUtil.uu(SkipHeaders)))
            {
                this.AppendSeparator(builder);
                builder.ZT("SkipHeaders=").ZT(SkipHeaders);
            }
            if (!(StringUtil.uu(TokenMask)))
            {
                this.AppendSeparator(builder);
                builder.ZT("TokenMask=").ZT(TokenMask);
            }
            if (!(StringUtil.uu(SkipUrlParameters)))
            {
                this.AppendSeparator(builder);
                builder.ZT("SkipURLParameters=").ZT(SkipUrlParameters);
            }
            if (!(StringUtil.uu(SkipRequestElements)))
            {
                this.AppendSeparator(builder);
                builder.ZT("SkipRequestElements=").ZT(SkipRequestElements);
            }
            String text=builder.ToString();
            return text;
        }

        /// <summary>
        /// Called before every entry except StatusCode, which is written first and so never needs a
        /// comma in front of it.
        /// </summary>
        private void AppendSeparator(TextBuilder builder)
        {
            if (builder.Y()> 0)
            {
                builder.ZT(",");
            }
        }

        public ComparisonOptions()
        {
        }

    }

    /// <summary>
    /// Event sink with overridable no-op hooks. When constructed with synchronized set, record and
    /// error hooks run under syncRoot, and each reported error is stored in errors.
    /// </summary>
    internal class SyncEventRecorder : MM
    {
        private readonly bool synchronized;
        private readonly object syncRoot=new object();
        private readonly ValueList<RecordedError> errors=new ValueList<RecordedError>();

        protected internal SyncEventRecorder(bool synchronized)
        {
            this.synchronized=synchronized;
        }

        /// <summary>
        /// The hooks below do nothing by default. Subclasses override only the events they need.
        /// </summary>
        public virtual void OnRunStarting(QwM run)
        {
        }

        public virtual void OnRunFinished(QwM run)
        {
        }

        public virtual void OnTestStarting(QwM run)
        {
        }

        public virtual void OnRequestSent(QwM run, Mc test)
        {
        }

        public virtual void OnMessage(String message)
        {
        }

        public virtual void OnRecord(QwM run, Mc test)
        {
        }

        public virtual void OnError(QwM run, Mc test, Exception error)
        {
        }

        /// <summary>
        /// With synchronized set, OnRecord calls from several threads are serialized on syncRoot.
        /// Without it, overrides must handle concurrency themselves.
        /// </summary>
        public void RecordSynchronized(QwM run, Mc test)
        {
            if (this.synchronized)
            {
                lock (syncRoot)
                {
                    OnRecord(run, test);
                }
            }
            else
            {
                OnRecord(run, test);
            }
        }

        /// <summary>
        /// The finally block means the error is stored even when an OnError override throws, and
        /// that exception still propagates after the store.
        /// </summary>
        public void ReportError(QwM run, Mc test, Exception error)
        {
            if (this.synchronized)
            {
                lock (syncRoot)
                {
                    try
                    {
                        OnError(run, test, error);
                    } finally
                    { AddError(test, error); }
                }
            }
            else
            {
                try
                {
                    OnError(run, test, error);
                } finally
                { AddError(test, error); }
            }
        }

        /// <summary>
        /// Always takes syncRoot, even in unsynchronized mode, so the errors list is only modified
        /// under the lock. Lock re-entry by the same thread makes the nested lock from ReportError
        /// harmless.
        /// </summary>
        private void AddError(Mc test, Exception error)
        {
            lock (syncRoot)
            {
                this.errors.Add(new RecordedError(test.Z(), error));
            }
        }

        /// <summary>
        /// Immutable pair of the value test.Z() returned and the exception that was reported.
        /// </summary>
        private sealed class RecordedError
        {
            public readonly String Source;
            public readonly Exception Error;
            public RecordedError(String source, Exception error)
            {
                this.Source=source;
                this.Error=error;
            }
        }
    }

}
