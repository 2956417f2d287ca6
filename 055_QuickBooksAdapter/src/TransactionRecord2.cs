/*
 * Defines the fields shared by customer transactions and the accessors that read and write them.
 * OnReset creates every field object, then makes further per-field calls with strings such as
 * "6.0" and tag names. It must run before a subclass places these objects in its Fields array, as
 * CreditMemoRecord does. The accessors wrap single field calls under names that often differ from
 * the field they touch, and several share names with CustomerTransactionRecord members that hide
 * them. ReadSpecialField handles two property names and passes all others to its base class.
 */
namespace QuickBooksAdapter
{
	internal abstract class TransactionRecord2: LineItemContainer
	{
		internal StringField TxnId;

		internal IntField TransactionNumber;

		internal StringField TimeCreated;

		internal StringField TimeModified;

		internal StringField EditSequence;

		internal ReferenceField Customer;

		internal StringField RefNumber;

		internal DateField TransactionDate;

		internal DateField ShipDate;

		internal DateField DueDate;

		internal Address ShippingAddress;

		internal Address BillingAddress;

		internal ReferenceField ShipMethod;

		internal DollarAmountField Subtotal;

		internal ReferenceField TaxItem;

		internal DollarAmountField SalesTaxTotal;

		internal StringField Memo;

		internal ReferenceField CustomerMessage;

		internal BoolField IsToBePrinted;

		internal BoolField IsToBeEmailed;

		internal BoolField IsTaxIncluded;

		internal ReferenceField SalesRep;

		internal ReferenceField CustomerSalesTax;

		internal DecimalField SalesTaxPercentage;

		internal StringField Fob;

		internal ReferenceField Class;

		internal Address BillingAddressBlock;

		internal Address ShippingAddressBlock;

		internal ReferenceField Currency;

		internal StringField Other;

		public TransactionRecord2(object owner): base(owner)
		{
		}

		
		/// <summary>
		/// Customer is not created here; CustomerTransactionRecord.OnReset creates it. TaxRate and
		/// ExchangeRateSource are bound to the Tax1Total and Tax2Total elements. ExchangeRateTarget
		/// is a StringField bound to ExchangeRate, and ExchangeRate is a DecimalField bound to the
		/// same element.
		/// </summary>
		protected internal override void OnReset()
		{
			this.TxnId = new StringField(this, "", "Id", "TxnID", 2, 0, 2);

			this.TimeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);

			this.TimeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);

			this.EditSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);

			this.TransactionNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);

			this.RefNumber = new StringField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);

			this.TransactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);

			this.ShipDate = new DateField(this, "", "ShipDate", "ShipDate", 1, 1, 2);

			this.DueDate = new DateField(this, "", "DueDate", "DueDate", 1, 1, 2);

			ShippingAddress = new Address(this, "", "ShippingAddress", "ShipAddress", 1, 1, 2);

			BillingAddress = new Address(this, "", "BillingAddress", "BillAddress", 1, 1, 2);

			ShipMethod = new ReferenceField(this, "", "ShipMethod", "ShipMethodRef", 1, 1, 2);

			Subtotal = new DollarAmountField(this, "", "Subtotal", "Subtotal", 2, 2, 0);

			SalesTaxTotal = new DollarAmountField(this, "", "SalesTaxTotal", "SalesTaxTotal", 2, 2, 0);

			TaxItem = new ReferenceField(this, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);

			this.Memo = new StringField(this, "", "Memo", "Memo", 1, 1, 2, 4095);

            CustomerMessage = new ReferenceField(this, "", "CustomerMessage", "CustomerMsgRef", 1, 1, 2);

            IsToBePrinted = new BoolField(this, false, "IsToBePrinted", "IsToBePrinted", 1, 1, 2);

			IsToBeEmailed = new BoolField(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);

			IsTaxIncluded = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);

			this.SalesRep = new ReferenceField(this, "", "SalesRep", "SalesRepRef", 1, 1, 2);

			this.CustomerSalesTax = new ReferenceField(this, "", "CustomerSalesTax", "CustomerSalesTaxCodeRef", 1, 1, 2);

			this.SalesTaxPercentage = new DecimalField(this, "", "SalesTaxPercentage", "SalesTaxPercentage", 2, 2, 2);

			this.Fob = new StringField(this, "", "FOB", "FOB", 1, 1, 2, 13);

			this.Class = new ReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);

			TaxRate = new DollarAmountField(this, "", "Tax1Total", "Tax1Total", 1, 1, 2);

			ExchangeRateSource = new DollarAmountField(this, "", "Tax2Total", "Tax2Total", 1, 1, 2);

			ExchangeRateTarget = new StringField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);

			ExchangeRate = new DecimalField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);

			Currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);

			ShippingAddressBlock = new Address(this, "", "ShippingAddressBlock", "ShipAddressBlock", 2, 2, 2);

			BillingAddressBlock = new Address(this, "", "BillingAddressBlock", "BillAddressBlock", 2, 2, 2);

			Other = new StringField(this, "", "Other", "Other", 2, 2, 0);

			// These calls come after all the constructions because they act on the objects just
			// created; placed earlier, they would reach null or the previous reset's objects.
			ExchangeRate.W("8.0");

			ShippingAddressBlock.W("6.0");

			BillingAddressBlock.W("6.0");

			IsToBeEmailed.W("6.0");

			IsTaxIncluded.W("6.0");

			Other.W("6.0");

			TaxRate.W("CA2.0");

			ExchangeRateSource.W("CA2.0");

			ExchangeRateTarget.W("CA2.0");

			Currency.W("8.0");

			TaxRate.t("CA3.0");

			ExchangeRateSource.t("CA3.0");

			ExchangeRateTarget.t("CA3.0");

			IsToBeEmailed.c();

			IsTaxIncluded.c();

			Currency.c();

			CustomerSalesTax.n("CustomerTaxCodeRef");

			TaxItem.n("EXCLUDE");

			SalesTaxTotal.n("EXCLUDE");

			SalesTaxPercentage.n("EXCLUDE");
		}

        /// <summary>
        /// IsAustralianLocale returns the transaction id. The getters that follow likewise read one
        /// field each whatever their names say; for example, GetRootElementName and
        /// CreateRequestXml return the wl() text of the shipping and billing addresses, and IsQbPos
        /// returns the sales tax total text.
        /// </summary>
        public string IsAustralianLocale()
		{
			string vN1 = this.TxnId.GetValue();

			return vN1;
		}	

         public string BuildModRequestClose()
		{
			string vN1 = this.Customer.GetFullName();

			return vN1;
		}	

         /// <summary>
         /// Hidden in CustomerTransactionRecord by a method that returns the terms full name.
         /// </summary>
         public string IsExtendedLocale()
		{
			string vN1 = this.Customer.GetListId();

			return vN1;
		}	

		/// <summary>
		/// CustomerTransactionRecord declares a method with this name and signature that returns
		/// the AR account list id; neither is virtual, so the static type of the reference decides
		/// which runs.
		/// </summary>
		public string RejectWebExport()
		{
			string vN1 = this.RefNumber.GetValue();

			return vN1;
		}	

        /// <summary>
        /// Hidden in CustomerTransactionRecord by a method that returns the AR account full name.
        /// </summary>
        public string HasSessionTickets()
		{
			string vN1 = this.TransactionDate.GetValue();

			return vN1;
		}	

        public string GetShipDate()
		{
			string vN1 = this.ShipDate.GetValue();

			return vN1;
		}	

		public string IsEnforceMaxLength()
		{
			string vN1 = this.ShipMethod.GetFullName();

			return vN1;
		}	

		/// <summary>
		/// Hidden in CustomerTransactionRecord by a bool method of the same name that returns the
		/// pending flag.
		/// </summary>
		public string IsExporting()
		{
			string vN1 = this.ShipMethod.GetListId();

			return vN1;
		}	

        public string GetLastRequestXml()
		{
			string vN1 = this.DueDate.GetValue();

			return vN1;
		}	

         public string GetRootElementName()
		{
			string vN1 = this.ShippingAddress.wl();

			return vN1;
		}	

        public string CreateRequestXml()
		{
			string vN1 = this.BillingAddress.wl();

			return vN1;
		}	

		public string GetSubtotal()
		{
			string vN1 = this.Subtotal.GetText();

			return vN1;
		}	

		public string IsDebugTrace()
		{
			string vN1 = this.TaxItem.GetFullName();

			return vN1;
		}	

		public string BuildIncludeRetElements()
		{
			string vN1 = this.TaxItem.GetListId();

			return vN1;
		}	

		public string IsQbPos()
		{
			string vN1 = this.SalesTaxTotal.GetText();

			return vN1;
		}	

         public string GetMemo()
		{
			string vN1 = this.Memo.GetValue();

			return vN1;
		}	

         public string GetCustomerMessageName()
		{
			string vN1 = this.CustomerMessage.GetFullName();

			return vN1;
		}	

         public string GetCustomerMessageId()
		{
			string vN1 = this.CustomerMessage.GetListId();

			return vN1;
		}	
	
         public bool GetIsToBePrinted()
		{
			bool vN1 = this.IsToBePrinted.GetValue();

			return vN1;
		}	

		public bool GetIsToBeEmailed()
		{
			bool vN1 = this.IsToBeEmailed.GetValue();

			return vN1;
		}	

         public string GetSalesRepName()
		{
			string vN1 = this.SalesRep.GetFullName();

			return vN1;
		}	

		public string GetSalesRepId()
		{
			string vN1 = this.SalesRep.GetListId();

			return vN1;
		}	


		public void SetCustomerName( string p )
		{
			this.Customer.SetFullName( p );
		}	

		public void SetCustomerListId( string p )
		{
			this.Customer.SetListId( p );
		}	

		/// <summary>
		/// The setters below also write one field each. ImportAcctSync sets RefNumber,
		/// FindFieldIndex and ParseDataExt set the ship method name and list id, and NavigateTo
		/// sets the due date. IsVersionSupported sets the shipping address through Xu, and
		/// SendGetById sets the tax item name.
		/// </summary>
		public void ImportAcctSync( string p )
		{
			this.RefNumber.Assign( p );
		}	

         public void SetTransactionDate( string p )
		{
			this.TransactionDate.Assign( p );
		}	

        /// <summary>
        /// Hidden in CustomerTransactionRecord by a method that assigns the PO number instead of
        /// the ship date.
        /// </summary>
        public void HasXPathMatch( string p )
		{
			this.ShipDate.Assign( p );
		}	

		public void FindFieldIndex( string p )
		{
			this.ShipMethod.SetFullName( p );
		}	

		public void ParseDataExt( string p )
		{
			this.ShipMethod.SetListId( p );
		}	

         public void NavigateTo( string p )
		{
			this.DueDate.Assign( p );
		}	

         public void IsVersionSupported( string p )
		{
			this.ShippingAddress.Xu( p );
		}	

        public void SetBillingAddressBlock( string p )
		{
			this.BillingAddress.Xu( p );
		}	

		public void SendGetById( string p )
		{
			this.TaxItem.SetFullName( p );
		}	

		public void SetTaxItemId( string p )
		{
			this.TaxItem.SetListId( p );
		}	

		public void SetMemo( string p )
		{
			this.Memo.Assign( p );
		}	
	
         public void SetCustomerMessageName( string p )
		{
			this.CustomerMessage.SetFullName( p );
		}	

         public void SetIsToBePrinted( bool p )
		{
			this.IsToBePrinted.AssignWithFlag( p );
		}	

		public void SetIsToBeEmailed( bool p )
		{
			this.IsToBeEmailed.AssignWithFlag( p );
		}	

		public void SetCustomerMessageId( string p )
		{
			this.CustomerMessage.SetListId( p );
		}	

		public void SetSalesRepName( string p )
		{
			this.SalesRep.SetFullName( p );
		}	

		public void SetSalesRepId( string p )
		{
			this.SalesRep.SetListId( p );
		}	


		/// <summary>
		/// When options.m() is true, each branch returns the flag as the text True or False;
		/// otherwise it passes options.n() to the setter and the method returns an empty string.
		/// Any other name goes to the base class, so CreditMemoRecord's line properties reach this
		/// method only after its own tests fail.
		/// </summary>
		protected internal override string ReadSpecialField( ConnectionOptions options )
		{
		if( options.i("IsToBeEmailed") )
			{
				if( options.m() )
				{
					return this.GetIsToBeEmailed()?"True":"False";
				}
				else
				{
					// Goes through SetIsToBeEmailed and so through AssignWithFlag, the same path
					// that callers of the public setter take.
					this.SetIsToBeEmailed(options.n());
				}

			}
			else if( options.i("TaxItem.AlteredByUser") )
			{
				if( options.m() )
				{
					return this.TaxItem.Mo()?"True":"False";
				}
				else
				{
					this.TaxItem.f(options.n());
				}

			}
			else
			{
				return base.ReadSpecialField(options);
			}

		return "";
		}



	}
}
