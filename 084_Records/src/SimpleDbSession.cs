/*
 * Holds two classes: an event-driven parser that picks out the Code and Message text inside an
 * Error element, and a session client that owns one such parser and exposes its state.
 * ErrorXmlHandler sets three flags from start and end element events and sends character text to
 * one of two buffers according to them. SimpleDbSession creates its handler in the constructor
 * before Reset, and its getters, SetNextToken and part of ApplySetting all work through that
 * handler. The parse callbacks forward to an optional IServiceListener taken from the owner.
 */
using System.Runtime.Versioning;

namespace Records
{
    // Member class
    internal sealed class ErrorXmlHandler : XmlResponseParser
    {
        /// <summary>
        /// Set by an Error start tag; Code and Message tags count only while it is set.
        /// </summary>
        private bool inError;

        private bool inCode;

        private bool inMessage;

        /// <summary>
        /// errorCode and errorMessage receive text only through OnCharacters.
        /// </summary>
        private TextBuffer errorCode = new TextBuffer();

        private TextBuffer errorMessage = new TextBuffer();
    
        public ErrorXmlHandler(object owner):base(null, owner)
        {
            oo();
        }
        
        public override void OnCharacters(string text)
        {
            // only collect text inside an Error tag
            //
            bool flag = inError;
            if (flag)
            {
                // inCode is tested first, so if both flags were set the text would go to errorCode
                // alone.
                flag = inCode;
                if (flag)
                {
                    // put error code in the data element
                    //
                    errorCode.O(text);
                }
                else
                {
                    flag = inMessage;
                    if (flag)
                    {
                        // put error message in the data element
                        //
                        errorMessage.O(text);
                    }
                }
            }
        }
        
        public override void OnEndElement(string uri, string name, string qualifiedName, bool empty)
        {
            // only handle tags inside an Error tag
            //
            bool flag = inError;
            if (flag)
            {
                // Tag names match when v returns 0; only the Code and Message end tags change
                // state here.
                flag = v(name, "Code") == 0;
                if (flag)
                {
                    // clear the flag
                    //
                    inCode = false;
                }
                else
                {
                    flag = v(name, "Message") == 0;
                    if (flag)
                    {
                        // clear the flag
                        //
                        inMessage = false;
                    }
                }
            }
        }
        
        public override void OnStartElement(string uri, string name, string qualifiedName, bool empty)
        {
            // set the error flag
            //
            bool flag = v(name, "Error") == 0;
            if (flag)
            {
                // An Error tag sets inError whatever the other flags hold, and a Code or Message
                // tag is recognized only after it.
                inError = true;
            }
            else
            {
                flag = inError;
                // only handle tags inside an Error tag
                //
                if (flag)
                {
                    // Code and Message tags outside an Error leave every flag unchanged.
                    flag = v(name, "Code") == 0;
                    if (flag)
                    {
                        // set the flag
                        //
                        inCode = true;
                    }
                    else
                    {
                        flag = v(name, "Message") == 0;
                        if (flag)
                        {
                            // set the flag
                            //
                            inMessage = true;
                        }
                    }
                }
            }
        }
    }

    // Member class
    internal sealed class SimpleDbSession : ServiceClientBase
    {
        // Member variables
        //
        private ErrorXmlHandler handler;
        private int pageSize;
        private int pageOffset;
        private int recordCount;
        private int itemCount;
        private int attributeCount;
        /// <summary>
        /// Read and written only through the ThrowExceptionOnError setting in this class; Reset
        /// turns it on.
        /// </summary>
        private bool throwOnError;
        private ObjectList recordList = new ObjectList();
        private TextBuffer domainName = new TextBuffer();
        private TextBuffer itemName = new TextBuffer();
        private TextBuffer queryText = new TextBuffer();
        private TextBuffer statusText = new TextBuffer();
        /// <summary>
        /// Kept apart from the base address: the Url setting reads and writes this buffer only.
        /// </summary>
        private TextBuffer url = new TextBuffer();
        private IServiceListener listener = null;
        
        public SimpleDbSession(object owner, object context):base(owner, context)
        {
            if (owner is IServiceListener)
            {
                this.listener = (IServiceListener) owner;
            }
            // The handler must exist before Reset, which calls handler.I(true).
            handler = new ErrorXmlHandler(this);

            // A SimpleDbException from Reset is caught so construction completes.
            try
            {
                // set the default values for the member variables
                //
                Reset();
            }
            catch (SimpleDbException)
            {
            }
        }
    
        public int SetDomainName(string value)
        {
            int result = this.domainName.k(value);
            return result;
        }
        
        public int SetItemName(string value)
        {
            int result = this.itemName.k(value);
            return result;
        }
        
        public int SetPageSize(int value)
        {
            this.pageSize = value;
            int result = 0;
            return result;
        }
        
        public int SetPageOffset(int value)
        {
            this.pageOffset = value;
            int result = 0;
            return result;
        }
        
        public int SetNextToken(string value)
        {
            // The token is handed to handler.y and not kept in this class.
            this.handler.y(value);
            int result = 0;
            return result;
        }
        
        public ObjectList GetRecords()
        {
            // This and the getters below return whatever the handler holds at the time of the
            // call.
            ObjectList result = this.handler.k();
            return result;
        }
        
        public ObjectList GetPendingRecords()
        {
            ObjectList result = this.handler.J();
            return result;
        }
        
        public string GetResponseXml()
        {
            string result = this.handler.oA();
            return result;
        }
        
        public string GetRequestId()
        {
            string result = this.handler.oi();
            return result;
        }
        
        public string GetErrorCode()
        {
            string result = this.handler.ot();
            return result;
        }
        
        public string GetErrorMessage()
        {
            string result = this.handler.oD();
            return result;
        }
        
        public string GetBoxUsage()
        {
            string result = this.handler.oC();
            return result;
        }
        
        public string GetNextToken()
        {
            string result = this.handler.oQ();
            return result;
        }
        
        public string GetResponseAction()
        {
            string result = this.handler.op();
            return result;
        }
        
        public int Reset()
        {
            // Reset clears the record list and the query, item and domain names, zeroes the
            // counters, page size and offset, and turns throwOnError on; handler.I(true) is the
            // same call the CacheContent setting makes with its flag.
            base.f("2011-08-01");
            base.k();
            r();
            this.recordList.Clear();
            this.queryText.k("");
            this.itemName.k("");
            this.handler.I(true);
            this.recordCount = 0;
            this.itemCount = 0;
            this.attributeCount = 0;
            this.throwOnError = true;
            this.domainName.k("");
            this.pageSize = 0;
            this.pageOffset = 0;
            int result = 0;
            return result;
        }
        
        /// <summary>
        /// Same read-or-write pattern as the service class: when setting.k() is true the current
        /// value is returned as text, otherwise the new value from setting.r() or setting.L() is
        /// applied. CacheContent and ResolveXPathOnSet are passed to the handler, and names not
        /// matched here go to the base class.
        /// </summary>
        protected internal override string ApplySetting(SettingSource setting)
        {
            bool matched = setting.L("CacheContent");
            if (matched)
            {
                matched = setting.k();
                if (matched)
                {
                    return "" + this.handler.M();
                }
                this.handler.I(setting.r());
            }
            else
            {
                matched = setting.L("ResolveXPathOnSet");
                if (matched)
                {
                    matched = setting.k();
                    if (matched)
                    {
                        return "" + this.handler.f();
                    }
                    this.handler.J(setting.r());
                }
                else
                {
                    matched = setting.L("ThrowExceptionOnError");
                    if (matched)
                    {
                        matched = setting.k();
                        if (matched)
                        {
                            return "" + this.throwOnError;
                        }
                        this.throwOnError = setting.r();
                    }
                    else
                    {
                        matched = setting.L("Url");
                        if (matched)
                        {
                            matched = setting.k();
                            if (matched)
                            {
                                return this.url.L();
                            }
                            this.url.k(setting.L());
                        }
                        else
                        {
                            return base.ApplySetting(setting);
                        }
                    }
                }
            }
            return "";
        }
        
        public override void OnServiceError(int code, string message)
        {
            // Errors go only to the listener; the base method is not called here.
            bool missing = this.listener == null;
            if (!missing)
            {
                this.listener.B(code, message);
            }
        }
        
        public override void OnRecordParsed(string name, int index, string value, string extra)
        {
            bool missing = this.listener == null;
            if (!missing)
            {
                this.listener.Y(name, index, value);
            }
        }
        
        public override void OnAttributeParsed(int index, string value)
        {
            // The base handling runs first, then the listener is told.
            base.OnAttributeParsed(index, value);
            bool missing = this.listener == null;
            if (!missing)
            {
                this.listener.H(index, value);
            }
        }
        
        public override void OnItemParsed(string name, string value)
        {
            bool present = this.listener != null;
            if (present)
            {
                // Items reach the listener only while abz is null; with no listener, nothing
                // happens either way.
                bool noFilter = this.abz == null;
                if (noFilter)
                {
                    this.listener.R(name, value);
                }
            }
        }
        
        public override void OnBoxUsageParsed(string name, int index, string value)
        {
            bool missing = this.listener == null;
            if (!missing)
            {
                this.listener.j(name, index, value);
            }
        }
    }
}
