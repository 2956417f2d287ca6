/*
 * Builds customer transaction records on top of TransactionRecord2. CustomerTransactionRecord adds
 * the customer, AR account, PO number, terms and pending flag. CreditMemoRecord lays every field
 * out in a fixed 43-slot Fields array whose slot 34 holds the credit memo lines.
 * CreditMemoRecord.OnReset and CustomerTransactionRecord.OnReset each call base.OnReset first, so
 * TransactionRecord2's fields exist before the rest are added and the array is filled. Per-line
 * values go through ReadSpecialField, which picks a line by index and passes other names down to
 * TransactionRecord2. CreditMemoLine is the type those lines hold.
 */
namespace QuickBooksAdapter
{
	internal abstract class CustomerTransactionRecord: TransactionRecord2
	{
		internal ReferenceField ArAccount;

		internal StringField PoNumber;

		internal ReferenceField Terms;

		internal BoolField IsPending;

		public CustomerTransactionRecord(object owner): base(owner)
		{
		}

		
		/// <summary>
		/// TransactionRecord2 declares Customer, but its OnReset never creates it; this override
		/// creates it after the base fields exist.
		/// </summary>
		protected internal override void OnReset()
		{
			base.OnReset();

			this.Customer = new ReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);

			this.ArAccount = new ReferenceField(this, "", "ARAccount", "ARAccountRef", 1, 1, 2);

			this.PoNumber = new StringField(this, "", "PONumber", "PONumber", 1, 1, 2, 25);

			this.Terms = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);

		 	this.IsPending = new BoolField( this, false, "IsPending", "IsPending", 1, 1, 2 );
		}

		/// <summary>
		/// TransactionRecord2 has a method with the same name and parameters that returns the
		/// transaction date. Neither is virtual, so this one hides it and the static type of the
		/// reference decides which runs; this one returns the AR account's full name.
		/// </summary>
		public string HasSessionTickets()
		{
			string vN1 = this.ArAccount.GetFullName();

			return vN1;
		}	

		/// <summary>
		/// Hides TransactionRecord2.RejectWebExport, which returns RefNumber; this one returns the
		/// AR account list id.
		/// </summary>
		public string RejectWebExport()
		{
			string vN1 = this.ArAccount.GetListId();

			return vN1;
		}	

		public string BuildAddRequestClose()
		{
			string vN1 = this.PoNumber.GetValue();

			return vN1;
		}	

		public string GetTermsId()
		{
			string vN1 = this.Terms.GetListId();

			return vN1;
		}	

		/// <summary>
		/// Hides TransactionRecord2.IsExtendedLocale, which reads the customer list id; this one
		/// returns the terms full name.
		/// </summary>
		public string IsExtendedLocale()
		{
			string vN1 = this.Terms.GetFullName();

			return vN1;
		}	

		/// <summary>
		/// Hides TransactionRecord2.IsExporting, which returns the ship method list id as a string;
		/// this one returns the pending flag as a bool.
		/// </summary>
		public bool IsExporting()
		{
			bool vN1 = this.IsPending.GetValue();

			return vN1;
		}	

		public void SetArAccountName( string p )
		{
			this.ArAccount.SetFullName( p );
		}	

		public void HandleResponse( string p )
		{
			this.ArAccount.SetListId( p );
		}	


		/// <summary>
		/// Hides TransactionRecord2.HasXPathMatch, which assigns ShipDate; this one assigns the PO
		/// number.
		/// </summary>
		public void HasXPathMatch( string p )
		{
			this.PoNumber.Assign( p );
		}	
	

		public void SetTermsId( string p )
		{
			this.Terms.SetListId( p );
		}	

		public void SetTermsName( string p )
		{
			this.Terms.SetFullName( p );
		}

		public void SetIsPending( bool p )
		{
			this.IsPending.AssignWithFlag( p );
		}	
	}


	internal sealed class CreditMemoRecord: CustomerTransactionRecord
	{
		internal DollarAmountField TotalAmount;

		internal DollarAmountField CreditRemaining;

		internal LineItemGroup CreditMemoLines;

		internal override string EntityTag()
		{
			string vN1 = "CreditMemo";

			return vN1;
		}

		/// <summary>
		/// Returns 34, the slot where OnReset stores CreditMemoLines; the two must change together.
		/// </summary>
		internal override int GetSecondLineIndex()
		{
			int vN1 = 34;

			return vN1;
		}

		internal override int GetFirstLineIndex()
		{
			int vN1 = -1;

			return vN1;
		}


		/// <summary>
		/// base.OnReset must run first because the slots below take the field objects it creates;
		/// running it afterwards would leave the array holding replaced instances. Every index from
		/// 0 to 42 is filled exactly once, so FieldCount 43 matches the array length. Adding a
		/// field means growing both and choosing a free slot.
		/// </summary>
		protected internal override void OnReset()
		{
			base.OnReset();

			this.Fields = new FieldDescriptor[ 43 ];
			this.FieldCount = 43;

			TotalAmount = new DollarAmountField(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);

			CreditRemaining = new DollarAmountField(this, "", "CreditRemaining", "CreditRemaining", 2, 2, 0);

			this.Reference = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);

			LinkedTxn = new TextItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);

            CreditMemoLines = new LineItemGroup(this, "CreditMemoLine", "CreditMemoLineGroup", "CreditMemoLineRet", "CreditMemoLineGroupRet"
                , 1, 1, 2);

			this.Reference.W("3.0");

			this.Fields[ 0 ] = this.TxnId;

			this.Fields[ 1 ] = this.TimeCreated;

			this.Fields[ 2 ] = this.TimeModified;

			this.Fields[ 3 ] = this.EditSequence;

			this.Fields[ 4 ] = this.TransactionNumber;

			this.Fields[ 5 ] = this.Customer;

			this.Fields[ 7 ] = this.ArAccount;

			this.Fields[ 10 ] = this.RefNumber;

			this.Fields[ 9 ] = this.TransactionDate;

			this.Fields[ 19 ] = this.ShipDate;

			this.Fields[ 16 ] = this.DueDate;

			this.Fields[ 34 ] = this.CreditMemoLines;

			this.Fields[ 12 ] = this.ShippingAddress;

			this.Fields[ 11 ] = this.BillingAddress;

			this.Fields[ 20 ] = this.ShipMethod;

			this.Fields[ 21 ] = this.Subtotal;

			this.Fields[ 22 ] = this.TaxItem;

			this.Fields[ 24 ] = this.SalesTaxTotal;

			this.Fields[ 25 ] = this.TotalAmount;

			this.Fields[ 26 ] = this.Memo;

			this.Fields[ 27 ] = this.CustomerMessage;

			this.Fields[ 28 ] = this.IsToBePrinted;

			this.Fields[ 29 ] = this.IsToBeEmailed;

			this.Fields[ 30 ] = this.IsTaxIncluded;

			this.Fields[ 17 ] = this.SalesRep;

			this.Fields[ 13 ] = this.IsPending;

			this.Fields[ 14 ] = this.PoNumber;

			this.Fields[ 15 ] = this.Terms;

			this.Fields[ 31 ] = this.CustomerSalesTax;

			this.Fields[ 32 ] = this.Other;

			this.Fields[ 23 ] = this.SalesTaxPercentage;

			this.Fields[ 18 ] = this.Fob;

			this.Fields[ 6 ] = this.Class;

			this.Fields[ 35 ] = this.LinkedTxn;

            this.Fields[36] = this.TaxRate;

            this.Fields[37] = this.ExchangeRateSource;

            this.Fields[38] = this.ExchangeRateTarget;

			this.Fields[ 8 ] = this.Reference;

			this.Fields[ 39 ] = CreditRemaining;

			this.Fields[ 40 ] = this.Currency;

			this.Fields[ 41 ] = this.BillingAddressBlock;

			this.Fields[ 42 ] = this.ShippingAddressBlock;

            this.Fields[33] = this.ExchangeRate;
		}



		public CreditMemoRecord( object context, object owner )
			: base( owner )
		{
			// Any other context, including null, leaves Callback unchanged.
			if( context is QbCreditMemoContext )
			{
				this.Callback = (QbCreditMemoContext)context;
			}

			// OnReset runs last, so every field exists once construction ends.
			OnReset();
		}



		public string GetLines()
		{
			string vN1 = this.TotalAmount.GetText();

			return vN1;
		}	


		public override ItemList GetLineItems()
		{
			ItemList vN1 = this.CreditMemoLines.GetLines();

			return vN1;
		}	

		
		public ItemList GetLinkedTxns()
		{
			ItemList vN1 = this.LinkedTxn.GetLines();

			return vN1;
		}	


		protected internal override void RejectUpdate()
		{
			if( !this.CheckVersion("3.0") )
			{
					throw new RequestException(752, "QBXMLVersion must be 3.0 or higher to modify Credit Memos.");
			}
			
		}

		/// <summary>
		/// Each branch is taken when options.i returns true for its property name. It takes the
		/// line at index options.c() from CreditMemoLines and casts it to CreditMemoLine, which
		/// matches the objects LineItemGroup.AddItem adds. When options.m() is true the branch
		/// returns the line's value; otherwise it passes options.d() to the line and the method
		/// returns an empty string. Names no branch matches go to the base ReadSpecialField.
		/// </summary>
		protected internal override string ReadSpecialField( ConnectionOptions options )
		{
			CreditMemoLine line;

			if( options.i("LineItems.InventorySiteId") )
			{
				line = (CreditMemoLine)this.CreditMemoLines.GetLines().v(options.c());
				if( options.m() )
				{
					return line.u();
				}
				else
				{
					line.c(options.d());
				}
			}
			else if( options.i("LineItems.InventorySiteName") )
			{
				line = (CreditMemoLine)this.CreditMemoLines.GetLines().v(options.c());
				if( options.m() )
				{
					return line.n();
				}
				else
				{
					line.SetLinkToTxnLabel(options.d());
				}
			}
			else if( options.i("LineItems.InventorySiteLocationId") )
			{
				line = (CreditMemoLine)this.CreditMemoLines.GetLines().v(options.c());
				if( options.m() )
				{
					return ((ItemLine)line).GetPartNumber();
				}
				else
				{
					((ItemLine)line).i(options.d());
				}
			}
			else if( options.i("LineItems.InventorySiteLocationName") )
			{
				line = (CreditMemoLine)this.CreditMemoLines.GetLines().v(options.c());
				if( options.m() )
				{
					return line.t();
				}
				else
				{
					((ItemLine)line).SetMarkupRate(options.d());
				}
			}
			else if( options.i("LineItems.SerialNumber") )
			{
				line = (CreditMemoLine)this.CreditMemoLines.GetLines().v(options.c());
				if( options.m() )
				{
					return line.sm();
				}
				else
				{
					line.dC(options.d());
				}
			}
			else if( options.i("LineItems.LotNumber") )
			{
				line = (CreditMemoLine)this.CreditMemoLines.GetLines().v(options.c());
				if( options.m() )
				{
					return line.sA();
				}
				else
				{
					line.dM(options.d());
				}
			}
			else if( options.i("LineItems.OverrideUOMSetName") )
			{
				line = (CreditMemoLine)this.CreditMemoLines.GetLines().v(options.c());
				if( options.m() )
				{
					return line.h();
				}
				else
				{
					line.i(options.d());
				}
			}
			else if( options.i("LineItems.OverrideUOMSetId") )
			{
				line = (CreditMemoLine)this.CreditMemoLines.GetLines().v(options.c());
				if( options.m() )
				{
					return line.K();
				}
				else
				{
					line.SetMarkupRate(options.d());
				}
			}
			else if( options.i("LineItems.ResetRate") && options.m() )
			{
				((CreditMemoLine)this.CreditMemoLines.GetLines().v(options.c())).P();
			}
			else if( options.i("LineItems.ResetRatePercent") && options.m() )
			{
				((CreditMemoLine)this.CreditMemoLines.GetLines().v(options.c())).GetUnitOfMeasure();
			}
			else if( options.i("LineItems.Rate") )
			{
				// The ResetRate and ResetRatePercent tests above match only when options.m() is
				// also true; otherwise those names fall through to these tests and end in the base
				// call.
				line = (CreditMemoLine)this.CreditMemoLines.GetLines().v(options.c());
				if( options.m() )
				{
					return line.f();
				}
				else
				{
					line.SetRate(options.d());
				}
			}
			else if( options.i("LineItems.RatePercent") )
			{
				line = (CreditMemoLine)this.CreditMemoLines.GetLines().v(options.c());
				if( options.m() )
				{
					return line.d();
				}
				else
				{
					line.SetRatePercent(options.d());
				}
			}
			else
			{
				return base.ReadSpecialField(options);
			}

			return "";
		}


	}


	/// <summary>
	/// A SalesItemLine whose constructors and InitializeFields pass fixed CreditMemoLine strings to
	/// the inherited g, l, A and O calls; the string constructor also keeps its argument in base.J.
	/// </summary>
	internal sealed class CreditMemoLine: SalesItemLine
	{
		public CreditMemoLine()
            : base() { g("CreditMemoLine", 1, 1, 2); }

		public CreditMemoLine( string p): base()
		{
			g( "CreditMemoLine", 1, 1, 2 );

			this.kr( p );

			base.J = p;
		}


		protected internal override void InitializeFields()
		{
			base.InitializeFields();

			l("CreditMemoLine");

			g( "CreditMemoLineGroup" );

			A( "CreditMemoLineRet" );

			((LineBase)this).O( "CreditMemoLineGroupRet" );
		}

	}
}
