/*
 * Builds and sends domain, attribute and select requests for the sdb.amazonaws.com endpoint, then
 * reads the response by path to fill local state and notify an optional listener. Every action
 * method keeps the same order: r() first, then parameters added through ain.R starting with an
 * Action name, then M(), then reading the reply through p, and last ReadResponseMetadata. Domain
 * names collect in the results array, item attributes in attributes, and Select results in items,
 * which BatchPutAttributes later sends. nextToken carries paging state between ListDomains and
 * Select calls, and ApplySetting reads or writes a few values by name.
 */
using System;
using System.Runtime.Versioning;

namespace Records
{
    internal sealed class SimpleDbService : ServiceClientBase
    {
        //**** Member variables **********************************************************************
        //
        private int maxDomains;
        /// <summary>
        /// Chooses the https or http form of the address in UpdateUrl; Reset turns it on.
        /// </summary>
        private bool secure;
        private bool reservedFlag;
        /// <summary>
        /// Filled by Select with one SimpleDbItem per returned item, and read by BatchPutAttributes
        /// and the Items.AttrReplace setting.
        /// </summary>
        private ObjectList items = new ObjectList();
        /// <summary>
        /// Serves as both input and output: PutAttributes and DeleteAttributes send its entries,
        /// and GetAttributes replaces them with the ones it reads.
        /// </summary>
        private ObjectList attributes = new ObjectList();
        /// <summary>
        /// Domain names from ListDomains; it starts empty and grows one slot per name through
        /// SetResultCount.
        /// </summary>
        private string[] results = new string[0];
        private TextBuffer region = new TextBuffer();
        private TextBuffer spareText1 = new TextBuffer();
        private TextBuffer spareText2 = new TextBuffer();
        private TextBuffer domainName = new TextBuffer();
        /// <summary>
        /// A single paging token is shared by ListDomains and Select, so a token left by one of
        /// them is sent by the next call of either unless SetNextToken changes it.
        /// </summary>
        private TextBuffer nextToken = new TextBuffer();
        private IDomainServiceListener listener = null;
        
        //***** Instance methods *********************************************************************
        //
        
        public SimpleDbService(object owner, object context):base(owner, context)
        {
            // The owner also serves as the listener when it implements IDomainServiceListener;
            // otherwise every Notify method does nothing.
            if (owner is IDomainServiceListener)
            {
                listener = (IDomainServiceListener) owner;
            }

            // Set the member variables
            //
            this.afe = true;
            this.reservedFlag = false;
            // A SimpleDbException thrown by Reset is caught so that construction still finishes,
            // keeping whatever Reset had set before it threw.
            try
            {
                this.Reset();
            }
            catch (SimpleDbException)
            {
            }
        }

        public int SetNextToken(string value)
        {
            int result = this.nextToken.k(value);
            return result;
        }
        
        public int SetDomainName(string value)
        {
            int result = this.domainName.k(value);
            return result;
        }
        
        public int SetSecure(bool value)
        {
            this.secure = value;
            // The address is rebuilt at once, so the secure flag and the region can be set in
            // either order.
            this.UpdateUrl();
            int result = 0;
            return result;
        }
        
        public string GetNextToken()
        {
            string result = this.nextToken.L();
            return result;
        }
        
        public ObjectList GetAttributeList()
        {
            // The list itself is returned, so edits by the caller change what the next
            // PutAttributes or DeleteAttributes sends.
            ObjectList result = this.attributes;
            return result;
        }
        
        internal int GetResultCount()
        {
            int result = this.results.Length;
            return result;
        }
        
        internal int IsValidIndex(int index)
        {
            // Gives 0 for an index from 0 to length - 1 and -1 otherwise; with three results, 2
            // gives 0 and 3 gives -1.
            bool outOfRange = index < 0 || index >= this.GetResultCount();
            int result = ((!outOfRange) ? 0: -1);
            return result;
        }
        
        internal int SetResultCount(int count)
        {
            string[] resized = new string[count];
            // Only the shorter of the old and new lengths is copied, so growing keeps every name
            // and leaves null in the new slots, while shrinking keeps just the first count names;
            // a negative count makes the allocation throw OverflowException.
            Array.Copy(this.results, resized, Math.Min(this.results.Length, count));
            this.results = resized;
            int result = 0;
            return result;
        }
        
        internal int SetResultAt(int index, string value)
        {
            int result;
            // An out-of-range index leaves the array unchanged and returns -1 instead of throwing.
            bool valid = this.IsValidIndex(index) == 0;
            if (valid)
            {
                this.results[index] = value;
                result = 0;
            }
            else
            {
                result = -1;
            }
            return result;
        }
        
        public void SetRegion(string value)
        {
            this.region.k(value);
            // The base address is rebuilt with the new region immediately.
            this.UpdateUrl();
        }
        
        public int Reset()
        {
            // region.I() runs before SetSecure, because SetSecure calls UpdateUrl, which reads
            // region to choose the host.
            this.region.I();
            this.SetSecure(true);
            this.f("2009-04-15");
            this.u("/Response/Errors/Error/Code");
            base.w("/Response/Errors/Error/Message");
            this.k();
            this.r();
            this.attributes.Clear();
            this.SetResultCount(0);
            this.items.Clear();
            this.reservedFlag = false;
            // ListDomains sends this value as MaxNumberOfDomains until the MaxNumberOfDomains
            // setting changes it.
            this.maxDomains = 100;
            int result = 0;
            return result;
        }
        
        /// <summary>
        /// nextToken is sent if set and replaced by the token in the response, so repeated calls
        /// move through the pages. A response without a token clears it.
        /// </summary>
        public int ListDomains()
        {
            int status = 0;
            this.r();
            this.ain.R("Action","ListDomains");
            bool flag = this.nextToken.t() > 0;
            if (flag)
            {
                this.ain.R("NextToken",this.nextToken.L());
            }
            TextBuffer maxText = new TextBuffer();
            // maxDomains goes through a TextBuffer to become the parameter text.
            maxText.L(this.maxDomains);
            this.ain.R("MaxNumberOfDomains",maxText.L());
            this.M();
            this.nextToken.I();
            this.p.y("/ListDomainsResponse/ListDomainsResult");
            TextBuffer path = new TextBuffer();
            // The results array restarts empty for each page, so after the call it holds only the
            // names from this response.
            this.SetResultCount(0);
            int count = this.p.oN();
            // Children are addressed from 1: index 1 gives the path "[1]", and the loop runs up to
            // and including the count returned by p.oN().
            int index = 1;
            for (;index <= count;index++)
            {
                path.k("[");
                path.L(index);
                path.O("]");
                this.p.y(path.L());
                // A child that gives 0 from v for "NextToken" supplies the next token; one
                // matching "DomainName" adds a result and is reported; any other child is skipped.
                flag = this.v("NextToken",this.p.oi()) == 0;
                if (flag)
                {
                    this.nextToken.k(this.p.op());
                }
                else
                {
                    flag = this.v("DomainName",this.p.oi()) == 0;
                    if (flag)
                    {
                        // For the third domain, position is 2: results grows to length 3 and the
                        // name goes into slot 2.
                        int position = this.GetResultCount();
                        this.SetResultCount(position + 1);
                        this.SetResultAt(position,this.p.op());
                        this.NotifyDomain(this.p.op());
                    }
                }
                // The "../" step after each child means each new "[n]" path starts from the same
                // level as the first one.
                this.p.y("../");
            }
            this.ReadResponseMetadata("ListDomainsResponse");
            int result = status;
            return result;
        }
        
        public int DeleteDomain()
        {
            int status = 0;
            this.r();
            // When the u("") check on domainName is true, error 601 is thrown before any parameter
            // is added, though r() has already run.
            bool missing = this.domainName.u("");
            if (missing)
            {
                throw new SimpleDbException(601,"You must set the DomainName property before attempting to delete a Domain.");
            }
            this.ain.R("Action","DeleteDomain");
            this.ain.R("DomainName",this.domainName.L());
            this.M();
            this.ReadResponseMetadata("DeleteDomainResponse");
            int result = status;
            return result;
        }
        
        public int CreateDomain()
        {
            int status = 0;
            this.r();
            // Same guard as DeleteDomain; besides Action, the domain name is the only parameter.
            bool missing = this.domainName.u("");
            if (missing)
            {
                throw new SimpleDbException(601,"You must set the DomainName property before attempting to create a Domain.");
            }
            this.ain.R("Action","CreateDomain");
            this.ain.R("DomainName",this.domainName.L());
            this.M();
            this.ReadResponseMetadata("CreateDomainResponse");
            int result = status;
            return result;
        }
        
        public int PutAttributes(string itemName)
        {
            int status = 0;
            this.r();
            bool flag = this.domainName.u("");
            if (flag)
            {
                throw new SimpleDbException(601,"You must set the DomainName property before attempting to put attributes.");
            }
            this.ain.R("Action","PutAttributes");
            this.ain.R("ItemName",itemName);
            this.ain.R("DomainName",this.domainName.L());
            // Keys use the zero-based list position: the first entry's keys are built from
            // "Attribute.", 0 and ".Name" or ".Value".
            int index = 0;
            for (;index < this.attributes.J();index++)
            {
                TextBuffer key = new TextBuffer();
                key.k("Attribute.");
                key.L(index);
                key.O(".Name");
                SimpleDbAttribute attribute = (SimpleDbAttribute) this.attributes.I(index);
                this.ain.R(key.L(),attribute.GetName());
                key.k("Attribute.");
                key.L(index);
                key.O(".Value");
                this.ain.R(key.L(),attribute.GetValue());
                // A Replace key with the text "true" is added only for entries whose flag is set;
                // other entries send no Replace key at all.
                flag = attribute.IsReplace();
                if (flag)
                {
                    key.k("Attribute.");
                    key.L(index);
                    key.O(".Replace");
                    this.ain.R(key.L(),"true");
                }
            }
            this.M();
            this.ReadResponseMetadata("PutAttributesResponse");
            int result = status;
            return result;
        }
        
        public int BatchPutAttributes()
        {
            int status = 0;
            this.r();
            bool flag = this.domainName.u("");
            if (flag)
            {
                throw new SimpleDbException(601,"You must set the DomainName property before attempting to put attributes.");
            }
            // The items sent are the ones held in items, which Select fills.
            this.ain.R("Action","BatchPutAttributes");
            this.ain.R("DomainName",this.domainName.L());
            // Item and attribute positions are both zero-based, so the second attribute of the
            // first item gets keys built from "Item.", 0, ".Attribute.", 1 and a suffix.
            int itemIndex = 0;
            for (;itemIndex < this.items.J();itemIndex++)
            {
                SimpleDbItem item = (SimpleDbItem) this.items.I(itemIndex);
                TextBuffer itemKey = new TextBuffer();
                itemKey.k("Item.");
                itemKey.L(itemIndex);
                itemKey.O(".ItemName");
                this.ain.R(itemKey.L(),item.GetItemName());
                int attributeIndex = 0;
                for (;attributeIndex < item.GetAttributeCount();attributeIndex++)
                {
                    TextBuffer prefix = new TextBuffer();
                    TextBuffer nameKey = new TextBuffer();
                    TextBuffer valueKey = new TextBuffer();
                    // The cursor has to move before the GetCurrent calls, since they read through
                    // it; the loop leaves each item's cursor on its last attribute, which is the
                    // one the Items.AttrReplace setting then reads or changes.
                    item.SetCurrentIndex(attributeIndex);
                    prefix.k("Item.");
                    prefix.L(itemIndex);
                    prefix.O(".Attribute.");
                    prefix.L(attributeIndex);
                    nameKey.k(prefix.L());
                    nameKey.O(".Name");
                    this.ain.R(nameKey.L(),item.GetCurrentName());
                    valueKey.k(prefix.L());
                    valueKey.O(".Value");
                    this.ain.R(valueKey.L(),item.GetCurrentValue());
                    flag = item.IsCurrentReplace();
                    if (flag)
                    {
                        // The Replace key is built by extending prefix itself, which the name and
                        // value keys no longer need by this point.
                        prefix.O(".Replace");
                        this.ain.R(prefix.L(),"true");
                    }
                }
            }
            this.M();
            this.ReadResponseMetadata("BatchPutAttributesResponse");
            int result = status;
            return result;
        }
        
        public int GetAttributes(string itemName)
        {
            int status = 0;
            this.r();
            // Unlike the other actions, this guard tests domainName.t() instead of u(""), but it
            // throws the same error 601.
            bool missing = this.domainName.t() <= 0;
            if (missing)
            {
                throw new SimpleDbException(601,"You must set the DomainName property before attempting to get attributes.");
            }
            this.ain.R("Action","GetAttributes");
            this.ain.R("DomainName",this.domainName.L());
            this.ain.R("ItemName",itemName);
            this.M();
            this.p.y("/GetAttributesResponse/GetAttributesResult");
            int count = this.p.oN();
            TextBuffer path = new TextBuffer();
            TextBuffer name = new TextBuffer();
            TextBuffer value = new TextBuffer();
            // The shared list is replaced, not merged, so entries prepared for an earlier
            // PutAttributes are gone after this call.
            this.attributes.Clear();
            int index = 1;
            for (;index <= count;index++)
            {
                // These paths are absolute, so no step back is needed between reads; index 2 reads
                // "/GetAttributesResponse/GetAttributesResult/[2]/Name" and then the matching
                // Value.
                path.k("/GetAttributesResponse/GetAttributesResult/[");
                path.L(index);
                path.O("]/Name");
                this.p.y(path.L());
                name.k(this.p.op());
                path.k("/GetAttributesResponse/GetAttributesResult/[");
                path.L(index);
                path.O("]/Value");
                this.p.y(path.L());
                value.k(this.p.op());
                // Attributes built here keep replace false.
                SimpleDbAttribute attribute = new SimpleDbAttribute();
                attribute.SetName(name.L());
                attribute.SetValue(value.L());
                this.attributes.Add(attribute);
                this.NotifyAttribute(itemName,name.L(),value.L());
            }
            this.ReadResponseMetadata("GetAttributesResponse");
            int result = status;
            return result;
        }
    
        public int DeleteAttributes(string itemName)
        {
            int status = 0;
            this.r();
            bool flag = this.domainName.u("");
            if (flag)
            {
                throw new SimpleDbException(601,"You must set the DomainName property before attempting to delete attributes.");
            }
            this.ain.R("Action","DeleteAttributes");
            this.ain.R("DomainName",this.domainName.L());
            this.ain.R("ItemName",itemName);
            int index = 0;
            // Each entry sends its name or value only when the f check on that text is above 0, so
            // an entry with a name but no value sends the name alone; a skipped entry still uses
            // its position, so entries 0 and 2 can be sent without a 1.
            for (;index < this.attributes.J();index++)
            {
                TextBuffer key = new TextBuffer();
                SimpleDbAttribute attribute = (SimpleDbAttribute) this.attributes.I(index);
                flag = ((ParameterBuilder)this).f(attribute.GetName()) > 0;
                if (flag)
                {
                    key.k("Attribute.");
                    key.L(index);
                    key.O(".Name");
                    this.ain.R(key.L(),attribute.GetName());
                }
                flag = ((ParameterBuilder)this).f(attribute.GetValue()) > 0;
                if (flag)
                {
                    key.k("Attribute.");
                    key.L(index);
                    key.O(".Value");
                    this.ain.R(key.L(),attribute.GetValue());
                }
            }
            this.M();
            this.ReadResponseMetadata("DeleteAttributesResponse");
            int result = status;
            return result;
        }
    
        public int Select(string expression)
        {
            int status = 0;
            this.r();
            this.ain.R("Action","Select");
            this.ain.R("SelectExpression",expression);
            // items is cleared before the request goes out, so if the call throws it is left empty
            // instead of holding the previous page.
            this.items.Clear();
            // The token is sent only when nextToken.t() is above 0.
            bool flag = this.nextToken.t() <= 0;
            if (!flag)
            {
                this.ain.R("NextToken",this.nextToken.L());
            }
            this.M();
            // As in ListDomains, the token is reset before parsing and set again only by a
            // NextToken child in this response.
            this.nextToken.I();
            TextBuffer path = new TextBuffer();
            this.p.y("/SelectResponse/SelectResult");
            int count = this.p.oN();
            int index = 1;
            for (;index <= count;index++)
            {
                path.k("[");
                path.L(index);
                path.O("]");
                this.p.y(path.L());
                flag = this.v("NextToken",this.p.oi()) == 0;
                if (flag)
                {
                    this.nextToken.k(this.p.op());
                }
                else
                {
                    flag = this.v("Item",this.p.oi()) == 0;
                    if (flag)
                    {
                        TextBuffer name = new TextBuffer();
                        // After moving to the item's Name, attribute paths start with "../" to
                        // reach its siblings; attributeIndex starts at 1 to match the 1-based
                        // child paths.
                        this.p.y("Name");
                        name.k(this.p.op());
                        SimpleDbItem item = new SimpleDbItem(); 
                        item.SetItemName(name.L());
                        this.items.Add(item);
                        this.NotifyItem(name.L());
                        int attributeIndex = 1;
                        for (;flag;)
                        {
                            path.k("../Attribute[");
                            path.L(attributeIndex++);
                            path.O("]");
                            // p.E is checked before moving, so the loop ends at the first
                            // attribute number that has no match instead of stepping into a
                            // missing node.
                            flag = this.p.E(path.L());
                            if (!flag)
                            {
                                break;
                            }
                            TextBuffer attributeName = new TextBuffer();
                            TextBuffer attributeValue = new TextBuffer();
                            path.O("/Name");
                            this.p.y(path.L());
                            attributeName.k(this.p.op());
                            this.p.y("../Value");
                            attributeValue.k(this.p.op());
                            // The listener hears about each attribute before it is stored in the
                            // item.
                            this.NotifyAttribute(name.L(),attributeName.L(),attributeValue.L());
                            this.p.y("..");
                            SimpleDbItem current = (SimpleDbItem) this.items.x();
                            // Advance adds a slot and points the cursor at it, so the two
                            // SetCurrent calls fill the new attribute instead of overwriting an
                            // earlier one.
                            current.Advance();
                            current.SetCurrentName(attributeName.L());
                            current.SetCurrentValue(attributeValue.L());
                        }
                    }
                }
                // For an item, these two steps go back up from its Name or last Attribute to the
                // result level before the next "[n]" path.
                this.p.y("..");
                this.p.y("..");
            }
            this.ReadResponseMetadata("SelectResponse");
            int result = status;
            return result;
        }
        
        /// <summary>
        /// The paths are built from "/", the action name and a fixed tail: "SelectResponse" gives
        /// "/SelectResponse/ResponseMetadata/RequestId". BoxUsage is looked for only when RequestId
        /// exists, and the listener is called only when both u("") checks come out false.
        /// </summary>
        private int ReadResponseMetadata(string action)
        {
            int status = 0;
            TextBuffer requestId = new TextBuffer();
            TextBuffer boxUsage = new TextBuffer();
            TextBuffer path = new TextBuffer();
            path.k("/");
            path.O(action);
            path.O("/ResponseMetadata/RequestId");
            bool flag = this.p.E(path.L());
            if (flag)
            {
                this.p.y(path.L());
                requestId.k(this.p.op());
                path.k("/");
                path.O(action);
                path.O("/ResponseMetadata/BoxUsage");
                flag = this.p.E(path.L());
                if (flag)
                {
                    this.p.y(path.L());
                    boxUsage.k(this.p.op());
                }
                flag = requestId.u("") || boxUsage.u("");
                if (!flag)
                {
                    this.NotifyMetadata(requestId.L(),boxUsage.L());
                }
            }
            int result = status;
            return result;
        }
        
        private void UpdateUrl()
        {
            bool noRegion = this.region.t() == 0;
            if (noRegion)
            {
                base.k(this.secure? "https://sdb.amazonaws.com/": "http://sdb.amazonaws.com/");
            }
            else
            {
                TextBuffer address = new TextBuffer();
                address.k(this.secure? "https://sdb.": "http://sdb.");
                address.O(this.region.L());
                address.O(".amazonaws.com/");
                base.k(address.L());
            }
        }
        
        /// <summary>
        /// Each branch matches a setting name with setting.L(name); when setting.k() is true the
        /// branch returns the current value as text, otherwise it applies the new value and the
        /// method ends by returning an empty string. Names not matched here go to the base class.
        /// </summary>
        protected internal override string ApplySetting(SettingSource setting)
        {
            bool matched = setting.L("MaxNumberOfDomains");
            if (matched)
            {
                matched = setting.k();
                if (matched)
                {
                    return "" + this.maxDomains;   
                }
                this.maxDomains = setting.h();
            }
            else
            {
                matched = setting.L("Url");
                if (matched)
                {
                    matched = setting.k();
                    if (matched)
                    {
                        return "";   
                    }
                    // Url writes the base address directly, and a later SetRegion or SetSecure
                    // replaces it through UpdateUrl.
                    base.k(setting.L());
                }
                else
                {
                    matched = setting.L("Region");
                    if (matched)
                    {
                        matched = setting.k();
                        if (matched)
                        {
                            return this.region.L();   
                        }
                        this.SetRegion(setting.L());
                    }
                    else
                    {
                        // BatchPutAttributes is an action, not a value: it runs only when
                        // setting.k() is true, and the setting returns an empty string either way.
                        matched = setting.L("BatchPutAttributes");
                        if (matched)
                        {
                            matched = setting.k();
                            if (matched)
                            {
                                this.BatchPutAttributes();
                            }
                        } 
                        else
                        {
                            matched = setting.L("Items.AttrReplace");
                            if (matched)
                            {
                                // setting.t() picks the item, and the flag read or set belongs to
                                // whichever attribute that item's cursor was left on, such as its
                                // last attribute after BatchPutAttributes or Select.
                                SimpleDbItem item = (SimpleDbItem) this.items.I(setting.t());
                                matched = setting.k();
                                if (matched)
                                {
                                    return "" + item.IsCurrentReplace();   
                                }
                                item.SetCurrentReplace(setting.r());
                            }
                            else
                            {
                                return base.ApplySetting(setting); 
                            }
                        }
                    }
                }
            }
            return "";
        }
        
        /// <summary>
        /// Each Notify helper returns without doing anything when no listener was found in the
        /// constructor.
        /// </summary>
        private void NotifyDomain(string name)
        {
            bool present = this.listener != null;
            if (present)
            {
                this.listener.eP(name);
            }
        }
        
        private void NotifyAttribute(string itemName, string name, string value)
        {
            bool present = this.listener != null;
            if (present)
            {
                this.listener.s(itemName, name, value);
            }
        }

        private void NotifyItem(string name)
        {
            bool present = this.listener != null;
            if (present)
            {
                this.listener.eZ(name);
            }
        }

        private void NotifyMetadata(string requestId, string boxUsage)
        {
            bool present = this.listener != null;
            if (present)
            {
                this.listener.D(requestId, boxUsage);
            }
        }

        public override void OnErrorReceived(int code, string message)
        {
            // The base handling runs before the listener hears about the error.
            base.OnErrorReceived(code, message);
            bool present = this.listener != null;
            if (present)
            {
                this.listener.i(code, message);
            }
        }
    }
}
