/*
 * Processes IMAP response lines by loading their content into a ResponseCacheManager, and relays
 * parsed events to the owner when the owner implements IResponseEventSink. Fetch, list and status
 * lines all go through ProcessResponse. ProcessResponse records a kind for the line, can require a
 * JSON content type, decodes the text and hands it to LoadContent. LoadContent throws when a
 * configured key name is reported by the cache. Named options are read or written through a chain
 * in ReadResponseOption that falls back to the base class.
 */
using System;

namespace CertificateSelection
{
    internal class XmlResponseHandler : ImapResponseBase, IResponseHandler
    {
        public XmlResponseHandler(object owner, object context) : base(owner, context)
        {
            bool check = !(owner is IResponseEventSink);
            if (!check)
            {
                eventSink = (IResponseEventSink)owner;
            }
            // The cache must exist before InitializeResponse runs, because InitializeResponse
            // calls into it.
            cache = new ResponseCacheManager(this, aah);
            // Any ImapException from initialization is dropped, so construction completes even
            // when those inherited calls fail.
            try
            {
                InitializeResponse();
            }
            catch (ImapException)
            {
            }
        }
        /// <summary>
        /// Disposes the owned cache first, then lets the base class finish closing with the same
        /// disposing flag.
        /// </summary>
        public override void CloseCache(bool disposing)
        {
            bool check = cache != null;
            if (check)
            {
                cache.Dispose();
            }
            base.CloseCache(disposing);
        }
        /// <summary>
        /// Backs the RequireJSONContentType option; when true, ProcessResponse rejects any content
        /// type that does not contain "json".
        /// </summary>
        public bool IsJsonRequired()
        {
            bool value = requireJson;
            return value;
        }
        public void SetJsonRequired(bool value)
        {
            requireJson = value;
        }
        /// <summary>
        /// For each recognised name, option.p() chooses between a read branch, which returns the
        /// setting as text such as "True", and a write branch, which applies H() or N() and returns
        /// an empty string. ReturnRawString is stored inverted: writing True passes false to the
        /// cache's A(), and reading returns the negation of A(), so the value round-trips
        /// unchanged. AttachedFile is the only option that reads and writes a string. Unknown names
        /// go to the base.
        /// </summary>
        protected internal override string ReadResponseOption(ImapOptionContext option)
        {
            string value = "";
            bool check = !option.o("CacheContent");
            if (!check)
            {
                check = !option.p();
                if (!check)
                {
                    value = Convert.ToString(cache.l());
                }
                else
                {
                    cache.S(option.H());
                }
            }
            else
            {
                check = !option.o("RequireJSONContentType");
                if (!check)
                {
                    check = !option.p();
                    if (!check)
                    {
                        value = Convert.ToString(IsJsonRequired());
                    }
                    else
                    {
                        SetJsonRequired(option.H());
                    }
                }
                else
                {
                    check = !option.o("ReturnRawString");
                    if (!check)
                    {
                        check = !option.p();
                        if (!check)
                        {
                            value = Convert.ToString(!cache.A());
                        }
                        else
                        {
                            cache.A(!option.H());
                        }
                    }
                    else
                    {
                        check = !option.o("AttachedFile");
                        if (!check)
                        {
                            check = !option.p();
                            if (!check)
                            {
                                value = ((ImapResponseReader)this).d();
                            }
                            else
                            {
                                base.k(option.N());
                            }
                        }
                        else
                        {
                            check = !option.o("IgnoreExtraChars");
                            if (!check)
                            {
                                check = !option.p();
                                if (!check)
                                {
                                    value = Convert.ToString(cache.f());
                                }
                                else
                                {
                                    cache.R(option.H());
                                }
                            }
                            else
                            {
                                check = !option.o("SupportStreamingInput");
                                if (!check)
                                {
                                    check = !option.p();
                                    if (!check)
                                    {
                                        value = Convert.ToString(supportStreamingInput);
                                    }
                                    else
                                    {
                                        supportStreamingInput = option.H();
                                    }
                                }
                                else
                                {
                                    check = !option.o("FireEventsOnBrackets");
                                    if (!check)
                                    {
                                        check = !option.p();
                                        if (!check)
                                        {
                                            value = Convert.ToString(cache.d());
                                        }
                                        else
                                        {
                                            cache.d(option.H());
                                        }
                                    }
                                    else
                                    {
                                        check = !option.o("FireCharactersByXText");
                                        if (!check)
                                        {
                                            check = !option.p();
                                            if (!check)
                                            {
                                                value = Convert.ToString(cache.V());
                                            }
                                            else
                                            {
                                                cache.t(option.H());
                                            }
                                        }
                                        else
                                        {
                                            check = !option.o("XPathZeroBased");
                                            if (!check)
                                            {
                                                check = !option.p();
                                                if (!check)
                                                {
                                                    value = Convert.ToString(cache.R());
                                                }
                                                else
                                                {
                                                    cache.x(option.H());
                                                }
                                            }
                                            else
                                            {
                                                value = base.ReadResponseOption(option);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// Clearing keyName turns off LoadContent's key check until SetCacheKeyName sets a name.
        /// Kind 4 and the string "text/xml" go to inherited calls along with -1 and a session
        /// constant. The cache's S() call at the end is the same step LoadContent runs when reset
        /// is true.
        /// </summary>
        public void InitializeResponse()
        {
            ya(-1L);
            keyName = "";
            Bg(ImapSessionCore.zx);
            BK(4);
            BW("text/xml");
            cache.S();
        }
        /// <summary>
        /// With supportStreamingInput false, which is the default, each call runs the cache's S()
        /// step before loading. With it true, that step is skipped, so successive texts reach the
        /// cache without it.
        /// </summary>
        public void SendResponseText(string text)
        {
            this.LoadContent(text, !supportStreamingInput);
        }
        /// <summary>
        /// Fetch, list and status lines use kinds 1, 2 and 5, while InitializeResponse sets kind 4.
        /// </summary>
        public override void ProcessFetchLine(string line)
        {
            ProcessResponse(1, line);
        }
        public override void ProcessListLine(string line)
        {
            ProcessResponse(2, line);
        }
        public override void ProcessStatusLine(string line)
        {
            ProcessResponse(5, line);
        }
        /// <summary>
        /// The line and kind go to inherited calls before the content-type test. When JSON is
        /// required, UP() must contain lowercase "json". For example, "application/json" passes,
        /// while "text/xml" or "APPLICATION/JSON" throws ImapException 10232 naming the value.
        /// Decoded text from here always runs the cache's S() step first.
        /// </summary>
        private void ProcessResponse(int kind, string line)
        {
            Bv(line);
            BK(kind);
            string message;
            bool check = !IsJsonRequired();
            if (!check)
            {
                check = UP().IndexOf("json") >= 0;
                if (!check)
                {
                    message = "Server returned unexpected content type \"" + UP() + "\".";
                    throw new ImapException(10232, message);
                }
            }
            this.LoadContent(ResponseTextDecoder.e(US()), true);
        }
        /// <summary>
        /// When reset is true, the cache's S() runs before u() takes the content. If keyName is
        /// non-empty and the cache's i() reports true for it, keyName is passed to e(), the same
        /// call AppendCacheText makes. Then ImapException 0 is thrown carrying c(), the text
        /// GetCachedContent returns. An empty keyName skips the check.
        /// </summary>
        private void LoadContent(string content, bool reset)
        {
            bool check = !reset;
            if (!check)
            {
                cache.S();
            }
            cache.u(content);
            check = keyName.Length <= 0;
            if (!check)
            {
                check = !cache.i(keyName);
                if (!check)
                {
                    cache.e(keyName);
                    throw new ImapException(0, cache.c());
                }
            }
        }
        public void SetCacheDisabled(bool value)
        {
            cache.p(value);
        }
        public PendingCloseList GetCacheData()
        {
            PendingCloseList value = cache.i();
            return value;
        }
        public string GetCacheKey()
        {
            string value = cache.M();
            return value;
        }
        public string GetCacheSnapshot()
        {
            string value = cache.q();
            return value;
        }
        public void AppendCacheText(string text)
        {
            cache.e(text);
        }
        public string GetCachedContent()
        {
            string value = cache.c();
            return value;
        }
        /// <summary>
        /// An empty name disables the key check in LoadContent, and InitializeResponse sets the
        /// name back to empty.
        /// </summary>
        public void SetCacheKeyName(string name)
        {
            keyName = name;
        }
        /// <summary>
        /// Each Notify method relays to its eventSink call only when the owner implemented
        /// IResponseEventSink; otherwise the event is dropped.
        /// </summary>
        public override void NotifyStatusText(int code, string text)
        {
            bool check = eventSink != null;
            if (check)
            {
                eventSink.K(code, text);
            }
        }
        /// <summary>
        /// The extra argument is not passed on, so the sink receives only name, number and value.
        /// </summary>
        public override void NotifyRecord(string name, int number, string value, string extra)
        {
            bool check = eventSink != null;
            if (check)
            {
                eventSink.E(name, number, value);
            }
        }
        public override void NotifyNumber(int number, string text)
        {
            bool check = eventSink != null;
            if (check)
            {
                eventSink.m(number, text);
            }
        }
        public override void NotifyMessage(int number, string text)
        {
            bool check = eventSink != null;
            if (check)
            {
                eventSink.r(number, text);
            }
        }
        /// <summary>
        /// Details and envelope events are also held back while aaf is non-null.
        /// </summary>
        public override void NotifyDetails(string name, string value)
        {
            bool check = eventSink != null && aaf == null;
            if (check)
            {
                eventSink.L(name, value);
            }
        }
        public override void NotifyFlags(string name, bool[] flags)
        {
            bool check = eventSink != null;
            if (check)
            {
                eventSink.v(name, flags);
            }
        }
        public override void NotifyEnvelope(string first, string second, string third, string fourth, string fifth, bool flag)
        {
            bool check = eventSink != null && aaf == null;
            if (check)
            {
                eventSink.O(first, second, third, fourth, fifth, flag);
            }
        }
        public override void NotifyStatus(string name, int number, string value)
        {
            bool check = eventSink != null;
            if (check)
            {
                eventSink.g(name, number, value);
            }
        }
        public void NotifyBinary(byte[] data)
        {
            bool check = eventSink != null;
            if (check)
            {
                eventSink.bI(data);
            }
        }
        public void NotifyText(string text)
        {
            bool check = eventSink != null;
            if (check)
            {
                eventSink.bX(text);
            }
        }
        public void NotifyHeader(string text)
        {
            bool check = eventSink != null;
            if (check)
            {
                eventSink.bU(text);
            }
        }
        public void NotifyBody(string text)
        {
            bool check = eventSink != null;
            if (check)
            {
                eventSink.bz(text);
            }
        }
        private static byte[] Utf8Bom = new byte[]
        {
            239,
            187,
            191
        };
        /// <summary>
        /// Created once in the constructor and disposed in CloseCache; every cache option and
        /// accessor here goes through it.
        /// </summary>
        private ResponseCacheManager cache;
        /// <summary>
        /// Null when the owner does not implement IResponseEventSink.
        /// </summary>
        private IResponseEventSink eventSink;
        /// <summary>
        /// Non-empty only after SetCacheKeyName sets it; LoadContent asks the cache about this name
        /// after every load.
        /// </summary>
        private string keyName;
        /// <summary>
        /// False by default, so no content-type test happens until RequireJSONContentType or
        /// SetJsonRequired enables it.
        /// </summary>
        private bool requireJson = false;
        /// <summary>
        /// Decides whether SendResponseText runs the cache's S() step before loading;
        /// ProcessResponse runs it in every case.
        /// </summary>
        private bool supportStreamingInput = false;
    }
}
