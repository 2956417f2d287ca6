/*
 * Defines the company information request and its helpers. CompanyRequest fills a 19-slot
 * FieldTable of response fields. Its AddDataExtQuery puts a CompanyQueryRq, with an optional
 * OwnerID, and a DataExt query into request section 3. After a response, PropagateRequest captures
 * the returned OwnerID and FileID. SubscribedServicesField turns subscribed-services XML from a
 * response into a list of SubscribedService values and adds nothing to outgoing requests.
 * InvoiceLineListBase and CreditMemoLineList are line containers whose AddLine creates the list on
 * first use and appends one item per call.
 */
using System;
using System.Text;

namespace QbXmlRequests
{
    //////////////////////////////////////////////////////////////////////////////
    internal sealed class SubscribedServicesField : RequestField
    {

        //---------------------------------------------------
        // Field declarations.
        //---------------------------------------------------
        private ObjectList services = new ObjectList();


            //---------------------------------------------------
            // Constructor.
            //--------------------------------------------------- 
            internal SubscribedServicesField(object owner, string name, string xmlName, int addMode, int modMode, int queryMode) :
                base(owner, name, xmlName, addMode, modMode, queryMode)
            {
            }


        //-------------------------------------------------------
        internal override string BuildXml()
        {
            // This override and the two below give the field no request XML and never report a
            // value. The field therefore only carries data that SetValue parses from responses.
            string result = "";
            return result;
        }


        //-------------------------------------------------------
        internal override bool HasAnyValue()
        {
            bool result = false;
            return result;
        }


        //-------------------------------------------------------
        internal override string GetSafeXml()
        {
            string result = "";
            return result;
        }


        //-------------------------------------------------------
        internal override void SetValue(string value)
        {
            // The list is replaced before parsing, so each call discards earlier services. If
            // parsing fails partway, the services added before the failure stay in the new list.
            services = new ObjectList();

            try
            {
                XmlMessageParser parser = new XmlMessageParser();
                parser.SetBuildTree(true);
                // The value is wrapped in a SubscribedServices root so that a run of sibling
                // elements parses as one document. An empty value gives
                // "<SubscribedServices></SubscribedServices>".
                parser.LoadXml("<SubscribedServices>" + value + "</SubscribedServices>");
                parser.SelectPath("/SubscribedServices");

                // Each direct child of the root becomes one SubscribedService, whatever its
                // element name.
                ObjectList nodes = parser.GetChildNodes();
                for (int i = 0; i < nodes.Size(); ++i)
                {

                    ObjectList children = ((XmlNode)nodes.ItemAt(i)).GetChildren();

                    // Values not found among a node's children stay empty strings, and if a name
                    // repeats, the last occurrence wins.
                    string name = "";
                    string domain = "";
                    string status = "";
                    for (int k = 0; k < children.Size(); k++)
                    {

                        XmlNode child = (XmlNode)children.ItemAt(k);


                        // Only Name, Domain and ServiceStatus are read; other child elements are
                        // skipped.
                        bool notMatched = !child.GetName().Equals("Name");
                        if (!notMatched)
                        {
                            name = child.GetText();
                        }
                        else
                        {
                            notMatched = !child.GetName().Equals("Domain");
                            if (!notMatched)
                            {
                                domain = child.GetText();
                            }
                            else
                            {
                                notMatched = !child.GetName().Equals("ServiceStatus");
                                if (!notMatched)
                                {
                                    status = child.GetText();
                                }
                            }
                        }
                    }

                    // Exceptions other than QbSdkException are not caught here, and they propagate
                    // with services holding only the entries added so far.
                    services.Add(new SubscribedService(name, domain, status));
                }
            }
            catch (QbSdkException)
            {
                //ignore error - the 'SubscribedService' node probably just was not returned (ie, all corresponding services are disabled)
            }

        }


        //------------------------------------------------------------------------
        // Exposed properties and methods.
        //------------------------------------------------------------------------


        //------------------------------------------------------------------------
        public ObjectList IsOwnerSerializable()
        {
            // Returns the field's own list object. Because SetValue assigns a new list instead of
            // modifying this one, a list a caller already holds is left as it was.
            ObjectList result = services;
            return result;
        }


    }   // End of Subclass 


    //////////////////////////////////////////////////////////////////////////////
    internal sealed class CompanyRequest : FieldTableBase
    {

        //---------------------------------------------------
        // Field declarations.
        //---------------------------------------------------
        internal StringField CompanyName = null;
        internal StringField LegalName = null;
        internal Address CompanyAddress = null;
        internal Address LegalAddress = null;
        internal Address ShipToAddress = null;
        internal StringField Phone = null;
        internal StringField Fax = null;
        internal StringField Email = null;
        internal StringField Website = null;
        internal StringField FirstMonthFiscal = null;
        internal StringField FirstMonthTax = null;
        internal StringField CompanyType = null;
        internal StringField Ein = null;
        internal StringField Ssn = null;
        internal StringField TaxForm = null;
        internal BooleanField IsSampleCompany = null;

        /// <summary>
        /// ownerId is set through SetOwnerId for the next query and overwritten by PropagateRequest
        /// from each response. fileId is filled only when a response carries a non-empty OwnerID.
        /// </summary>
        internal string ownerId = "";
        internal string fileId = "";
        internal Address AddressBlock;
        internal Address ShipToAddressBlock;
        internal SubscribedServicesField SubscribedServices;


            //---------------------------------------------------
            internal override string GetTypeName()
            {
                string result = "Company";
                return result;
            }


            //---------------------------------------------------
            internal override string OpenQueryRequest()
            {
                // This override, BuildQueryBody and the two delete overrides all return empty
                // strings. The query text this class sends is composed by BuildCompanyQuery,
                // called from AddDataExtQuery.
                string result = "";
                return result;
            }


            //---------------------------------------------------
            internal override string BuildQueryBody()
            {
                string result = "";
                return result;
            }


            //---------------------------------------------------
            internal override string OpenDeleteRequest()
            {
                string result = "";
                return result;
            }


            //---------------------------------------------------
            internal override string CloseDeleteRequest()
            {
                string result = "";
                return result;
            }


            //---------------------------------------------------
            protected internal override void InitializeFields()
            {

                // The table has 19 slots, filled below by appending in order so that
                // FieldTableCount ends at 19. One more append would overflow the array.
                base.FieldTable = new RequestField[19];

                IsSampleCompany = new BooleanField(this, false, "IsSampleCompany", "IsSampleCompany", 2, 2, 0);
                CompanyName = new StringField(this, "", "CompanyName", "CompanyName", 2, 2, 0);
                LegalName = new StringField(this, "", "LegalName", "LegalCompanyName", 2, 2, 0);
                CompanyAddress = new Address(this, "", "Address", "Address", 2, 2, 0);
                LegalAddress = new Address(this, "", "LegalAddress", "LegalAddress", 2, 2, 0);
                ShipToAddress = new Address(this, "", "ShipToAddress", "CompanyAddressForCustomer", 2, 2, 0);
                Phone = new StringField(this, "", "Phone", "Phone", 2, 2, 0);
                Fax = new StringField(this, "", "Fax", "Fax", 2, 2, 0);
                Email = new StringField(this, "", "Email", "Email", 2, 2, 0);
                Website = new StringField(this, "", "Website", "CompanyWebSite", 2, 2, 0);
                FirstMonthFiscal = new StringField(this, "", "FirstMonthFiscal", "FirstMonthFiscalYear", 2, 2, 0);
                FirstMonthTax = new StringField(this, "", "FirstMonthTax", "FirstMonthIncomeTaxYear", 2, 2, 0);
                CompanyType = new StringField(this, "", "CompanyType", "CompanyType", 2, 2, 0);
                Ssn = new StringField(this, "", "SSN", "SSN", 2, 2, 0);
                Ein = new StringField(this, "", "EIN", "EIN", 2, 2, 0);
                TaxForm = new StringField(this, "", "TaxForm", "TaxForm", 2, 2, 0);
                AddressBlock = new Address(this, "", "AddressBlock", "AddressBlock", 2, 2, 0);
                ShipToAddressBlock = new Address(this, "", "ShipToAddressBlock", "CompanyAddressBlockForCustomer", 2, 2, 0);
                // SubscribedServices is registered like the other fields, but its overrides give
                // it no request XML.
                SubscribedServices = new SubscribedServicesField(this, "SubscribedServices", "SubscribedServices", 2, 2, 0);

                // Only the two block addresses switch to block format; CompanyAddress,
                // LegalAddress and ShipToAddress keep the default.
                ShipToAddressBlock.SetBlockFormat(true);
                AddressBlock.SetBlockFormat(true);

                // Counting restarts at 0, and slot order follows the append order below.
                FieldTableCount = 0;
                base.FieldTable[FieldTableCount++] = IsSampleCompany;
                base.FieldTable[FieldTableCount++] = CompanyName;
                base.FieldTable[FieldTableCount++] = LegalName;
                base.FieldTable[FieldTableCount++] = CompanyAddress;
                base.FieldTable[FieldTableCount++] = LegalAddress;
                base.FieldTable[FieldTableCount++] = ShipToAddress;
                base.FieldTable[FieldTableCount++] = Phone;
                base.FieldTable[FieldTableCount++] = Fax;
                base.FieldTable[FieldTableCount++] = Email;
                base.FieldTable[FieldTableCount++] = Website;
                base.FieldTable[FieldTableCount++] = FirstMonthFiscal;
                base.FieldTable[FieldTableCount++] = FirstMonthTax;
                base.FieldTable[FieldTableCount++] = CompanyType;
                base.FieldTable[FieldTableCount++] = Ein;
                base.FieldTable[FieldTableCount++] = Ssn;
                base.FieldTable[FieldTableCount++] = TaxForm;
                base.FieldTable[FieldTableCount++] = AddressBlock;
                base.FieldTable[FieldTableCount++] = ShipToAddressBlock;
                base.FieldTable[FieldTableCount++] = SubscribedServices;
            }


            //---------------------------------------------------
            // Constructor.
            //--------------------------------------------------- 
            public CompanyRequest(object owner, object context) :
                base(context)
            {

                // Any other owner type leaves OwnerComponent unchanged.
                if (owner is CompanyComponent)
                {
                    OwnerComponent = (CompanyComponent)owner;
                }

                InitializeFields();

            }

        /// <summary> 
        /// If requested, adds a tag returning 'DataExtRets' related to the QBXML 'company' aggregate.
        /// </summary>
        //------------------------------------------------------------------------
        /// <exclude />
#pragma warning disable 1591
        public void AddDataExtQuery()
        {
            // BeginUpdate and EndUpdate bracket the change to section 3. The company and DataExt
            // queries are appended after whatever the section already held, so calling this twice
            // appends two copies.
            BeginUpdate();

            StringBuilder request = new StringBuilder(GetRequestSection(3) + BuildCompanyQuery() + BuildDataExtQuery());
            SetRequestSection(request.ToString(), 3);

            EndUpdate();
        }

        // -----------------------------------------------------------
        // Exposed Properties and methods.
        // -----------------------------------------------------------
        //------------------------------------------------------------------------
        /// <exclude />
        public string GetCompanyName()
        {
            string result = CompanyName.GetValue();
            return result;
        }

        /// <exclude />
        public string GetLegalName()
        {
            string result = LegalName.GetValue();
            return result;
        }

        /// <exclude />
        public string GetAddress()
        {
            string result = CompanyAddress.GetAddressText();
            return result;
        }

        /// <exclude />
        public string GetLegalAddress()
        {
            string result = LegalAddress.GetAddressText();
            return result;
        }

        /// <exclude />
        public string GetShipToAddress()
        {
            string result = ShipToAddress.GetAddressText();
            return result;
        }

        /// <exclude />
        public string GetPhone()
        {
            string result = Phone.GetValue();
            return result;
        }

        /// <exclude />
        public string GetFax()
        {
            string result = Fax.GetValue();
            return result;
        }

        /// <exclude />
        public string GetEmail()
        {
            string result = Email.GetValue();
            return result;
        }

        /// <exclude />
        public string GetWebsite()
        {
            string result = Website.GetValue();
            return result;
        }

        /// <exclude />
        public string GetFirstMonthFiscal()
        {
            string result = FirstMonthFiscal.GetValue();
            return result;
        }

        /// <exclude />
        public string GetFirstMonthTax()
        {
            string result = FirstMonthTax.GetValue();
            return result;
        }

        /// <exclude />
        public string GetCompanyType()
        {
            string result = CompanyType.GetValue();
            return result;
        }

        /// <exclude />
        public string GetEin()
        {
            string result = Ein.GetValue();
            return result;
        }

        /// <exclude />
        public string GetSsn()
        {
            string result = Ssn.GetValue();
            return result;
        }

        /// <exclude />
        public string GetTaxForm()
        {
            string result = TaxForm.GetValue();
            return result;
        }


        //------------------------------------------------------------------------
        public ObjectList GetSubscribedServices()
        {

            // Returns the list held by SubscribedServices, which stays empty until
            // SubscribedServicesField.SetValue has parsed a value.
            ObjectList result = SubscribedServices.IsOwnerSerializable();
            return result;
        }


        //------------------------------------------------------------------------
        // OwnerID property.
        //------------------------------------------------------------------------
        /// <exclude />
        public void SetOwnerId(string value)
        {
            // BuildCompanyQuery uses the value as given, and both null and an empty string mean no
            // OwnerID element is added.
            ownerId = value;
        }


        //-------------------------------------------------------
        /// <summary>
        /// Returns a qbxml 'CompanyQueryRq', adding the 'OwnerID' when one is set.
        /// </summary>
        //-------------------------------------------------------
        private string BuildCompanyQuery()
        {
            // In both forms the filters come first, and OwnerID, when present, follows them inside
            // CompanyQueryRq.
            string filters = BuildQueryFilters();

            // If no ownerID provided then just call default company qbxml
            bool noOwnerId = !(ownerId != null && ownerId.Length != 0);
            string query;
            if (noOwnerId)
            {
                // Example: an empty ownerId with filters that contain no elements gives
                // "<CompanyQueryRq />", and with one filter element it gives the filters wrapped
                // in open and close tags. With ownerId "abc" the open/close form is used even for
                // empty filters, ending in "<OwnerID>abc</OwnerID></CompanyQueryRq>".
                query = CountElements(filters) > 0 ? ("<CompanyQueryRq>" + filters + "</CompanyQueryRq>") : "<CompanyQueryRq />";
            }
            else
            {
                // If OwnerID provided then add ownerID to company query
                query = "<CompanyQueryRq>" + filters + "<OwnerID>" + ownerId + "</OwnerID></CompanyQueryRq>";
            }

            return query;
        }


        //-------------------------------------------------------
        /// <summary>
        /// Captures the 'OwnerID' of a returned DataExt node and the matching 'FileID'
        /// </summary>
        //-------------------------------------------------------
        protected internal override void PropagateRequest(XmlMessageParser parser)
        {
            // Both values are cleared first, so a response without the OwnerID path leaves them
            // empty and discards any OwnerID set through SetOwnerId.
            ownerId = "";
            fileId = "";

            // The path is tested with PathExists before SelectPath, so a response lacking it skips
            // the selection and ownerId stays empty.
            bool notFound = !parser.PathExists("/[1]/DataExtRet/OwnerID");
            if (!notFound)
            {
                parser.SelectPath("/[1]/DataExtRet/OwnerID");
                ownerId = parser.GetNodeText();
            }

            //--------------------------------------------------
            notFound = (ownerId == null || !(ownerId.Length > 0));
            if (!notFound)
            {
                fileId = GetResponseValue("FileID");
            }
        }


#pragma warning restore 1591

    }   // End of Subclass 


    //////////////////////////////////////////////////////////////////////////////
    internal sealed class SubscribedService : ICloneable
    {

        //---------------------------------------------------
        // Field declarations.
        //---------------------------------------------------
        private string name = "";
        private string domain = "";
        private string status = "";
            //---------------------------------------------------
            /// <exclude />
            // constructor
            //---------------------------------------------------
            public SubscribedService()
            {
                // The parameterless constructor leaves all three values empty, while
                // SubscribedServicesField uses the three-argument constructor.
                this.name = "";
                this.domain = "";
                this.status = "";

            }

            //---------------------------------------------------
            // constructor
            //---------------------------------------------------
            public SubscribedService(String name, String domain, String status)
            {
                // Values are stored as passed, and SubscribedServicesField passes empty strings
                // for elements it did not find.
                this.name = name;
                this.domain = domain;
                this.status = status;

            }

        //---------------------------------------------------
        /// <exclude />
        // clone
        //---------------------------------------------------
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy, and since all three fields are immutable
            // strings, the copy shares nothing changeable with the original.
            object copy = MemberwiseClone();
            return copy;
        }


            //---------------------------------------------------
            // get
            //---------------------------------------------------
            public string GetDomain()
            {
                string result = domain;
                return result;
            }
            public string GetServiceStatus()
            {
                string result = status;
                return result;
            }

            public string GetName()
            {
                string result = name;
                return result;
            }


    }


    //////////////////////////////////////////////////////////////////////////////
    internal class InvoiceLineListBase : LineContainer
    {
          //---------------------------------------------------
            // constructor
            //---------------------------------------------------
            internal InvoiceLineListBase(object owner, string name, string prefix, string xmlName, string itemPrefix, int addMode, int modMode, int queryMode) :
                base(owner, name, prefix, xmlName, itemPrefix, addMode, modMode, queryMode)
            {
            }


        //-------------------------------------------------------------
        public override void AddLine(string value)
        {
            // Lines is created on the first call, so a container that never receives a line keeps
            // Lines null.
            bool hasLines = !(Lines == null);
            if (!hasLines)
            {
                Lines = new ObjectList();
            }
            // After appending, the new last item gets this container's Name as its prefix and its
            // ValueText. It then receives SetExtraVersion(Type) and SetParentPrefix(minVersion)
            // calls. The casts hold because the item just added is a ServiceLineItem.
            Lines.Add(new ServiceLineItem(value));

            ((ServiceLineItem)Lines.GetLast()).SetPrefix(Name);
            ((ServiceLineItem)Lines.GetLast()).SetValueText(this.ValueText);
            ((AddModField)(ServiceLineItem)Lines.GetLast()).SetExtraVersion(this.Type);
            ((AddModField)(ServiceLineItem)Lines.GetLast()).SetParentPrefix(minVersion);
        }



    }   // End of Subclass 


    //////////////////////////////////////////////////////////////////////////////
    internal sealed class CreditMemoLineList : InvoiceLineListBase
    {
                internal CreditMemoLineList(object owner, string name, string prefix, string xmlName, string itemPrefix, int addMode, int modMode, int queryMode) :
                base(owner, name, prefix, xmlName, itemPrefix, addMode, modMode, queryMode)
            {
            }


        //-------------------------------------------------------------
        public override void AddLine(string value)
        {
            // Unlike the base AddLine, this override only appends a CreditMemoLine and makes no
            // prefix, ValueText or version calls on the new line.
            bool hasLines = !(Lines == null);
            if (!hasLines)
            {
                Lines = new ObjectList();
            }
            Lines.Add(new CreditMemoLine(value));
        }


    }   // End of Subclass 



}
