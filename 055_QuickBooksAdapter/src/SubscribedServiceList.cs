/*
 * Parses the subscribed-services part of a company response into SubscribedService objects, and
 * defines CompanyRecord, which sends the company query and exposes the parsed company values.
 * CompanyRecord registers its nineteen fields, SubscribedServices among them, in a fixed order in
 * OnReset. IsEnforceMaxLength connects, sends the query built by BuildCompanyQuery and closes the
 * session, and OnAfterParse takes the owner id and file id from the parsed response. The list
 * field reports no value and empty XML and display text, so its data is reached only through
 * GetServices.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class SubscribedServiceList : FieldDescriptor
	{
		private ItemList services = new ItemList();

		#region Constructors

		internal SubscribedServiceList( object owner
			, string name, string xmlTag, int addUsage, int modUsage, int queryUsage
			)
			: base( owner, name, xmlTag, addUsage, modUsage, queryUsage)
		{}


		#endregion


		#region Get/Set Methods

	     internal override string ToXmlValue()
		{
			string vN1 = "";

			return vN1;
		}	


		internal override bool HasValue()
		{
			bool vN1 = false;

			return vN1;
		}	


	     internal override string ToDisplayValue()
		{
			string vN1 = "";

			return vN1;
		}	


		/// <summary>
		/// services is replaced before parsing, so each call discards earlier results. The fragment
		/// is wrapped in a SubscribedServices root before it reaches parser.SI, and each node from
		/// parser.ui() becomes one SubscribedService. Children whose u() is Name, Domain or
		/// ServiceStatus supply J() for that slot. A missing child leaves an empty string, and a
		/// repeated one keeps the last value. An AccountingException is swallowed, leaving whatever
		/// services were added before it.
		/// </summary>
		internal override void ParseResponse( string p )
		{
			services = new ItemList();

			try
			{
				QbXmlParser parser = new QbXmlParser();

				parser.Sy( true );

				parser.SI( "<SubscribedServices>" + p + "</SubscribedServices>" );

				parser.Sn( "/SubscribedServices" );

				ItemList serviceNodes = parser.ui();

                for (int i = 0; i < serviceNodes.v(); ++i)
                {
                    ItemList childNodes = ((XmlNode)serviceNodes.v(i)).m();

                    string ServiceName = "";
                    string ServiceDomain = "";
                    string ServiceStatus = "";

                    for (int j = 0; j < childNodes.v(); ++j)
                    {
                        XmlNode child = (XmlNode)childNodes.v(j);

                        if (child.u().Equals("Name"))
                        {
                            ServiceName = child.J();
                        }
                        else if (child.u().Equals("Domain"))
                        {
                            ServiceDomain = child.J();
                        }
                        else if (child.u().Equals("ServiceStatus"))
                        {
                            ServiceStatus = child.J();
                        }
                    }

                    SubscribedService subscribedService = new SubscribedService(ServiceName, ServiceDomain, ServiceStatus);

                    services.Add(subscribedService);
                }
			}
			catch( AccountingException )
			{
			}
		}	

		public ItemList GetServices()
		{
			ItemList vN1 = services;

			return vN1;
		}	
		#endregion
	}


	internal sealed class CompanyRecord : QbRequestBase
	{
		internal StringField CompanyName = null;

		internal StringField LegalName = null;

		internal Address Address = null;

		internal Address LegalAddress = null;

		internal Address ShipToAddress = null;

		internal StringField Phone = null;

		internal StringField Fax = null;

		internal StringField Email = null;

		internal StringField Website = null;

		internal StringField FirstMonthFiscalYear = null;

		internal StringField FirstMonthIncomeTaxYear = null;

		internal StringField CompanyType = null;

		internal StringField Ein = null;

		internal StringField Ssn = null;

		internal StringField TaxForm = null;

		internal BoolField IsSampleCompany = null;

		internal Address AddressBlock;

		internal Address ShipToAddressBlock;

		internal SubscribedServiceList SubscribedServices;

		/// <summary>
		/// ownerId goes into the query when it is non-empty, and OnAfterParse overwrites it from
		/// each parsed response, so a value set with SetOwnerId lasts only until the next parse.
		/// </summary>
		internal string ownerId="";

		internal string fileId="";


		internal override string EntityTag()
		{
			string vN1 = "Company";

			return vN1;
		}


		#region Extended keys support

		internal override string GetOpenTag()
		{
			string vN1 = "";

			return vN1;
		}
		internal override string GetCloseTag()
		{
			string vN1 = "";

			return vN1;
		}
		internal override string DeleteOpenTag()
		{
			string vN1 = "";

			return vN1;
		}
		internal override string DeleteCloseTag()
		{
			string vN1 = "";

			return vN1;
		}
		#endregion


		#region Init Methods

		protected internal override void OnReset()
		{
			// Exactly 19 slots, filled in the order below by FieldCount++, so FieldCount ends at
			// 19 and a new field needs a larger array. Ssn is created before Ein but stored after
			// it.
			base.Fields = new FieldDescriptor[ 19 ];

			IsSampleCompany = new BoolField( this, false, "IsSampleCompany", "IsSampleCompany", 2, 2, 0 );

			CompanyName = new StringField( this, "", "CompanyName", "CompanyName", 2, 2, 0 );

			LegalName = new StringField( this, "", "LegalName", "LegalCompanyName", 2, 2, 0 );

			// [NOTE: address]
			Address = new Address( this, "", "Address", "Address", 2, 2, 0 );

			// [NOTE: address]
			LegalAddress = new Address( this, "", "LegalAddress", "LegalAddress", 2, 2, 0 );

			// [NOTE: address]
			ShipToAddress = new Address( this, "", "ShipToAddress", "CompanyAddressForCustomer", 2, 2, 0 );

			Phone = new StringField( this, "", "Phone", "Phone", 2, 2, 0 );

			Fax = new StringField( this, "", "Fax", "Fax", 2, 2, 0 );

			Email = new StringField( this, "", "Email", "Email", 2, 2, 0 );

			Website = new StringField( this, "", "Website", "CompanyWebSite", 2, 2, 0 );

			FirstMonthFiscalYear = new StringField( this, "", "FirstMonthFiscal", "FirstMonthFiscalYear", 2, 2, 0 );

			FirstMonthIncomeTaxYear = new StringField( this, "", "FirstMonthTax", "FirstMonthIncomeTaxYear", 2, 2, 0 );

			CompanyType = new StringField( this, "", "CompanyType", "CompanyType", 2, 2, 0 );

			Ssn = new StringField( this, "", "SSN", "SSN", 2, 2, 0 );

			Ein = new StringField( this, "", "EIN", "EIN", 2, 2, 0 );

			TaxForm = new StringField( this, "", "TaxForm", "TaxForm", 2, 2, 0 );

			AddressBlock = new Address( this, "", "AddressBlock", "AddressBlock", 2, 2, 0 );

			ShipToAddressBlock = new Address( this, "", "ShipToAddressBlock", "CompanyAddressBlockForCustomer", 2, 2, 0 );

			SubscribedServices = new SubscribedServiceList( this, "SubscribedServices", "SubscribedServices", 2, 2, 0 );

			ShipToAddressBlock.XX(true);

			AddressBlock.XX(true);

			FieldCount = 0;

			base.Fields[ FieldCount ++ ] = IsSampleCompany;

			base.Fields[ FieldCount ++ ] = CompanyName;

			base.Fields[ FieldCount ++ ] = LegalName;

			base.Fields[ FieldCount ++ ] = Address;

			base.Fields[ FieldCount ++ ] = LegalAddress;

			base.Fields[ FieldCount ++ ] = ShipToAddress;

			base.Fields[ FieldCount ++ ] = Phone;

			base.Fields[ FieldCount ++ ] = Fax;

			base.Fields[ FieldCount ++ ] = Email;

			base.Fields[ FieldCount ++ ] = Website;

			base.Fields[ FieldCount ++ ] = FirstMonthFiscalYear;

			base.Fields[ FieldCount ++ ] = FirstMonthIncomeTaxYear;

			base.Fields[ FieldCount ++ ] = CompanyType;

			base.Fields[ FieldCount ++ ] = Ein;

			base.Fields[ FieldCount ++ ] = Ssn;

			base.Fields[ FieldCount ++ ] = TaxForm;

			base.Fields[ FieldCount ++ ] = AddressBlock;

			base.Fields[ FieldCount ++ ] = ShipToAddressBlock;

			base.Fields[ FieldCount ++ ] = SubscribedServices;
		}
		#endregion


		#region Constructors

		public CompanyRecord( object context, object owner )
			: base( owner )
		{
			// Any other context leaves Callback unchanged; OnReset runs last so the fields exist
			// before any request.
			if( context is QbSessionContext )
			{
				Callback = (QbSessionContext)context;
			}

			OnReset();
		}
		#endregion


		#region Get/Set Methods

		/// <summary>
		/// Connect must come before the send, and CloseSession follows it. The message is
		/// CreateRequestMessage(3), then the company query, then base.GetMessageFooter(). The
		/// explicit base call matters because this class's own GetMessageFooter returns the email
		/// value.
		/// </summary>
		public void IsEnforceMaxLength()
		{
			this.Connect();

			string sBuf = this.CreateRequestMessage(3) + BuildCompanyQuery()+ base.GetMessageFooter();
			base.SendRequest( sBuf, 3 );

			this.CloseSession();
		}
		/// <summary>
		/// Each getter below returns one parsed value. GetRootElementName returns the company name
		/// and BuildAddRequestClose the legal name. BuildModRequestOpen, GetLastRequestXml and
		/// BuildIncludeRetElements return the wl() text of the address, legal address and ship-to
		/// address. GetMessageFooter returns the email, CreateRequestXml the website,
		/// BuildExportXml and IsExporting the fiscal and income tax first months, and IsQbPos the
		/// EIN.
		/// </summary>
		public string GetRootElementName()
		{
			string vN1 = CompanyName.GetValue();

			return vN1;
		}	


		public string BuildAddRequestClose()
		{
			string vN1 = this.LegalName.GetValue();

			return vN1;
		}	


		public string BuildModRequestOpen()
		{
			string vN1 = Address.wl();

			return vN1;
		}	


		public string GetLastRequestXml()
		{
			string vN1 = LegalAddress.wl();

			return vN1;
		}	


		public string BuildIncludeRetElements()
		{
			string vN1 = this.ShipToAddress.wl();

			return vN1;
		}	


		public string GetPhone()
		{
			string vN1 = Phone.GetValue();

			return vN1;
		}	


		public string GetFax()
		{
			string vN1 = Fax.GetValue();

			return vN1;
		}	


		public string GetMessageFooter()
		{
			string vN1 = Email.GetValue();

			return vN1;
		}	


		public string CreateRequestXml()
		{
			string vN1 = Website.GetValue();

			return vN1;
		}	


		public string BuildExportXml()
		{
			string vN1 = this.FirstMonthFiscalYear.GetValue();

			return vN1;
		}


		public string IsExporting()
		{
			string vN1 = FirstMonthIncomeTaxYear.GetValue();

			return vN1;
		}	


		public string GetCompanyType()
		{
			string vN1 = this.CompanyType.GetValue();

			return vN1;
		}	


		public string IsQbPos()
		{
			string vN1 = Ein.GetValue();

			return vN1;
		}	


		public string GetSsn()
		{
			string vN1 = Ssn.GetValue();

			return vN1;
		}	


		public string GetTaxForm()
		{
			string vN1 = this.TaxForm.GetValue();

			return vN1;
		}	


		public ItemList GetSubscribedServices()
		{
			ItemList vN1 = SubscribedServices.GetServices();

			return vN1;
		}


		public void SetOwnerId( string ownerId )
		{
			this.ownerId = ownerId;
		}	


		/// <summary>
		/// Calls base.BuildIncludeRetElements, not this class's method of the same name, which
		/// returns ship-to address text. Without an owner id, the query is wrapped only when
		/// NavigateTo(query) is positive; otherwise a self-closing CompanyQueryRq is sent. With an
		/// owner id, an OwnerID element escaped by SecurityElement.Escape is appended, so an id of
		/// a&amp;b is sent as a&amp;amp;b.
		/// </summary>
		private string BuildCompanyQuery()
		{
			string query = base.BuildIncludeRetElements();

			string s;
			if( this.ownerId == null || this.ownerId.Length == 0 )
			{
				s = (this.NavigateTo( query ) > 0 )?"<CompanyQueryRq>" + query + "</CompanyQueryRq>":"<CompanyQueryRq />";
			}
			else
			{
				s = "<CompanyQueryRq>" 
					+ query
					+ "<OwnerID>" 
					+ System.Security.SecurityElement.Escape( this.ownerId )
					+ "</OwnerID></CompanyQueryRq>";
			}

			return s;
		}	


		/// <summary>
		/// Both ids are cleared first, so a response without an OwnerID match leaves them empty;
		/// fileId is read from the FileID custom field only when an owner id was found.
		/// </summary>
		protected internal override void OnAfterParse(QbXmlParser parser)
		{
			this.ownerId = "";

			this.fileId = "";

			if (parser.SM("/[1]/DataExtRet/OwnerID"))
			{
				parser.Sn("/[1]/DataExtRet/OwnerID");

				this.ownerId = parser.uW();
			}

			if (this.ownerId != null && this.ownerId.Length > 0)
			{
				this.fileId = this.GetCustomField("FileID");
			}

		}

		#endregion
	}
}
