/*
 * Represents an invoice record as a table of 50 field objects. OnReset builds the invoice-specific
 * fields and then places them, together with inherited ones, into Fields by slot. The constructor
 * calls OnReset, so a new object is always populated. The public accessors each forward to a
 * single field. ReadSpecialField handles named properties, most of them per-line ones addressed by
 * an index into InvoiceLines, and sends the rest to the base class. RejectUpdate guards
 * modification with a version check that throws RequestException 752.
 */
namespace QuickBooksAdapter
{
	using System;
	using System.Windows.Forms;
	using cBmx;
	using IXX.bao3;
	using IXX.bao4.b1iW;
	using IXX.bao4.bsHb;

	internal sealed class Invoice : CustomerTransactionRecord
	{
		internal override string EntityTag()
		{
			return "Invoice";
		}

		/// <summary>
		/// Returns 40, the slot in Fields that OnReset gives to InvoiceLines, so the two must
		/// change together.
		/// </summary>
		internal override int GetSecondLineIndex()
		{
			return 40;
		}

		/// <summary>
		/// -1 lies outside the Fields array, so this index names no slot.
		/// </summary>
		internal override int GetFirstLineIndex()
		{
			return -1;
		}

		/// <summary>
		/// Replaces the invoice-specific field objects and the slot table with fresh instances, so
		/// values held in the old objects are not carried over.
		/// </summary>
		protected internal override void OnReset()
		{
			// The base reset runs before any slot is filled, because the table below also stores
			// inherited fields such as TxnId, Customer and the address fields.
			base.OnReset();
			// The array size and FieldCount must stay equal. Slots 0 to 49 each receive exactly
			// one field below, so the table has no null entries.
			Fields = new FieldDescriptor[50];
			this.FieldCount = 50;
			this.AppliedAmount = new DollarAmountField(this, "", "AppliedAmount", "AppliedAmount", 2, 2, 0);
			this.BalanceRemaining = new DollarAmountField(this, "", "BalanceRemaining", "BalanceRemaining", 2, 2, 0);
			this.SuggestedDiscountAmount = new DollarAmountField(this, "", "SuggestedDiscountAmount", "SuggestedDiscountAmount", 2, 2, 0);
			this.SuggestedDiscountDate = new DateField(this, "", "SuggestedDiscountDate", "SuggestedDiscountDate", 2, 2, 0);
			this.LinkedTxn = new TextItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			this.IsPaid = new BoolField(this, false, "IsPaid", "IsPaid", 2, 2, 0);
			this.Reference = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
			this.LinkToTxnId = new LinkToTxnIdList(this, "LinkToTxnID", "", "", "", 1, 2, 2);
			this.Other = new StringField(this, "", "Other", "Other", 1, 1, 2);
			this.IsToBeEmailed = new BoolField(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
			this.IsTaxIncluded = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
			this.InvoiceLines = new LineGroupCollection(this, "InvoiceLine", "InvoiceLineGroup", "InvoiceLineRet", "InvoiceLineGroupRet", 1, 1, 2);
			this.IsFinanceCharge = new TriStateField(this, 0, "FinanceCharge", "IsFinanceCharge", 1, 2, 2);
			this.ExchangeRate = new DecimalField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			this.BalanceRemainingInHomeCurrency = new DollarAmountField(this, "", "BalanceInHomeCurrency", "BalanceRemainingInHomeCurrency", 2, 2, 0);
			this.CreditAggregate = new PlainStringField(this, "", "", "", 1, 1, 1);
			this.Reference.W("3.0");
			this.LinkToTxnId.W("6.0");
			this.Other.W("6.0");
			this.IsToBeEmailed.W("6.0");
			this.IsTaxIncluded.W("6.0");
			this.IsFinanceCharge.W("8.0");
			this.ExchangeRate.W("8.0");
			this.BalanceRemainingInHomeCurrency.W("8.0");
			this.CreditAggregate.W("10.0");
			// Statement order does not matter, only the index does. For example, ExchangeRate is
			// stored after LinkToTxnId yet sits before it, at 37 against 38.
			this.Fields[0] = this.TxnId;
			this.Fields[1] = this.TimeCreated;
			this.Fields[2] = this.TimeModified;
			this.Fields[3] = this.EditSequence;
			this.Fields[4] = this.TransactionNumber;
			this.Fields[5] = this.Customer;
			this.Fields[7] = this.ArAccount;
			this.Fields[10] = this.RefNumber;
			this.Fields[9] = this.TransactionDate;
			this.Fields[20] = this.ShipDate;
			this.Fields[17] = this.DueDate;
			this.Fields[40] = this.InvoiceLines;
			this.Fields[12] = this.ShippingAddress;
			this.Fields[11] = this.BillingAddress;
			this.Fields[21] = this.ShipMethod;
			this.Fields[22] = this.Subtotal;
			this.Fields[23] = this.TaxItem;
			this.Fields[25] = this.SalesTaxTotal;
			this.Fields[26] = this.AppliedAmount;
			this.Fields[27] = this.BalanceRemaining;
			this.Fields[28] = this.Memo;
			this.Fields[29] = this.CustomerMessage;
			this.Fields[30] = this.IsToBePrinted;
			this.Fields[18] = this.SalesRep;
			this.Fields[13] = this.IsPending;
			this.Fields[14] = this.IsFinanceCharge;
			this.Fields[15] = this.PoNumber;
			this.Fields[16] = this.Terms;
			this.Fields[34] = this.SuggestedDiscountAmount;
			this.Fields[35] = this.SuggestedDiscountDate;
			this.Fields[33] = this.CustomerSalesTax;
			this.Fields[24] = this.SalesTaxPercentage;
			this.Fields[19] = this.Fob;
			this.Fields[6] = this.Class;
			this.Fields[41] = this.LinkedTxn;
			this.Fields[42] = this.IsPaid;
			this.Fields[43] = this.TaxRate;
			this.Fields[44] = this.ExchangeRateSource;
			this.Fields[45] = this.ExchangeRateTarget;
			// Reference is the template reference built with the Template and TemplateRef tags.
			// SetCustomerListId, SetTemplateName, GetSubtotal and GetTermsId all act on it.
			this.Fields[8] = this.Reference;
			this.Fields[31] = this.IsToBeEmailed;
			this.Fields[32] = this.IsTaxIncluded;
			this.Fields[36] = this.Other;
			this.Fields[38] = this.LinkToTxnId;
			this.Fields[46] = this.BillingAddressBlock;
			this.Fields[47] = this.ShippingAddressBlock;
			this.Fields[37] = this.ExchangeRate;
			this.Fields[48] = this.Currency;
			this.Fields[49] = this.BalanceRemainingInHomeCurrency;
			// Within this class CreditAggregate is written only by the SetCreditAggregate property
			// in ReadSpecialField and has no getter.
			this.Fields[39] = this.CreditAggregate;
		}

		/// <summary>
		/// The callback is stored only when it is a jq; any other object, including null, leaves
		/// Callback unassigned. The field table is built either way.
		/// </summary>
		public Invoice(object callback, object owner) : base(owner)
		{
			if (callback is jq)
			{
				this.Callback = (jq)callback;
			}
			this.OnReset();
		}

		/// <summary>
		/// Throws RequestException 752 whenever CheckVersion("2.1") returns false, and otherwise
		/// returns without doing anything.
		/// </summary>
		protected internal override void RejectUpdate()
		{
			bool flag = this.CheckVersion("2.1");
			if (!flag)
			{
				throw new RequestException(752, "QBXMLVersion must be 2.1 or higher to modify invoices.");
			}
		}

		public string GetAppliedAmount()
		{
			return this.AppliedAmount.GetText();
		}

		/// <summary>
		/// Despite its name, this returns the text of BalanceRemaining.
		/// </summary>
		public string GetRootElementName()
		{
			return this.BalanceRemaining.GetText();
		}

		/// <summary>
		/// Returns the integer state of the tri-state finance-charge field, which is constructed
		/// with 0. CreateRequestMessage sets the same state.
		/// </summary>
		public int IsExporting()
		{
			return this.IsFinanceCharge.GetState();
		}

		public bool CreateRequestXml()
		{
			return this.IsPaid.GetValue();
		}

		/// <summary>
		/// Returns the template reference's list ID, while GetTermsId returns its full name.
		/// </summary>
		public string GetSubtotal()
		{
			return this.Reference.GetListId();
		}

		public string GetTermsId()
		{
			return this.Reference.GetFullName();
		}

		public string GetMessageFooter()
		{
			return this.LinkToTxnId.GetCurrentValue();
		}

		/// <summary>
		/// Returns the lines of LinkedTxn, whereas GetLineItems returns the lines of InvoiceLines.
		/// </summary>
		public ItemList IsEnforceMaxLength()
		{
			return this.LinkedTxn.GetLines();
		}

		public override ItemList GetLineItems()
		{
			return this.InvoiceLines.GetLines();
		}

		public void CreateRequestMessage(int value)
		{
			this.IsFinanceCharge.SetState(value);
		}

		public void SetCustomerListId(string value)
		{
			this.Reference.SetListId(value);
		}

		public void SetTemplateName(string value)
		{
			this.Reference.SetFullName(value);
		}

		public void SetLinkedTxnId(string value)
		{
			this.LinkToTxnId.SetCurrentValue(value);
		}

		/// <summary>
		/// Tests request.i against each property name in turn and acts on the first match. Names
		/// matched nowhere here get base.ReadSpecialField's answer. In most matched branches, a
		/// false request.m() returns the current value; otherwise request.d() is written and the
		/// method returns an empty string.
		/// </summary>
		protected internal override string ReadSpecialField(ConnectionOptions request)
		{
			bool flag = request.i("LineItems.InventorySiteId");
			int index;
			if (flag)
			{
				// request.c() picks the position in InvoiceLines. The entry fetched with v(index)
				// is cast to the line type each branch uses, so an entry of another type makes the
				// cast throw InvalidCastException.
				index = request.c();
				flag = request.m();
				if (!flag)
				{
					return ((InvoiceLine)this.InvoiceLines.GetLines().v(index)).u();
				}
				((InvoiceLine)this.InvoiceLines.GetLines().v(index)).c(request.d());
			}
			else
			{
				flag = request.i("LineItems.InventorySiteName");
				if (flag)
				{
					index = request.c();
					flag = request.m();
					if (!flag)
					{
						return ((InvoiceLine)this.InvoiceLines.GetLines().v(index)).n();
					}
					((SalesItemLine)this.InvoiceLines.GetLines().v(index)).SetLinkToTxnLabel(request.d());
				}
				else
				{
					flag = request.i("LineItems.InventorySiteLocationId");
					if (flag)
					{
						index = request.c();
						flag = request.m();
						if (!flag)
						{
							return ((ItemLine)this.InvoiceLines.GetLines().v(index)).GetPartNumber();
						}
						((ItemLine)this.InvoiceLines.GetLines().v(index)).i(request.d());
					}
					else
					{
						flag = request.i("LineItems.InventorySiteLocationName");
						if (flag)
						{
							index = request.c();
							flag = request.m();
							if (!flag)
							{
								return ((InvoiceLine)this.InvoiceLines.GetLines().v(index)).t();
							}
							((ItemLine)this.InvoiceLines.GetLines().v(index)).SetMarkupRate(request.d());
						}
						else
						{
							flag = request.i("LineItems.SerialNumber");
							if (flag)
							{
								index = request.c();
								flag = request.m();
								if (!flag)
								{
									return ((InvoiceLine)this.InvoiceLines.GetLines().v(index)).sm();
								}
								((InvoiceLine)this.InvoiceLines.GetLines().v(index)).dC(request.d());
							}
							else
							{
								flag = request.i("LineItems.LotNumber");
								if (flag)
								{
									index = request.c();
									flag = request.m();
									if (!flag)
									{
										return ((InvoiceLine)this.InvoiceLines.GetLines().v(index)).sA();
									}
									((InvoiceLine)this.InvoiceLines.GetLines().v(index)).dM(request.d());
								}
								else
								{
									flag = request.i("LineItems.OverrideUOMSetName");
									if (flag)
									{
										index = request.c();
										flag = request.m();
										if (!flag)
										{
											return ((InvoiceLine)this.InvoiceLines.GetLines().v(index)).h();
										}
										((InvoiceLine)this.InvoiceLines.GetLines().v(index)).i(request.d());
									}
									else
									{
										flag = request.i("LineItems.OverrideUOMSetId");
										if (flag)
										{
											index = request.c();
											flag = request.m();
											if (!flag)
											{
												return ((InvoiceLine)this.InvoiceLines.GetLines().v(index)).K();
											}
											((InvoiceLine)this.InvoiceLines.GetLines().v(index)).SetMarkupRate(request.d());
										}
										else
										{
											// ResetRate and ResetRatePercent act only when
											// request.m() is also true. Otherwise the test fails
											// and the chain moves on to the later tests, ending in
											// the base call if nothing else matches.
											flag = (request.i("LineItems.ResetRate") && request.m());
											if (flag)
											{
												((InvoiceLine)this.InvoiceLines.GetLines().v(request.c())).P();
											}
											else
											{
												flag = (request.i("LineItems.ResetRatePercent") && request.m());
												if (flag)
												{
													((SalesItemLine)this.InvoiceLines.GetLines().v(request.c())).GetUnitOfMeasure();
												}
												else
												{
													flag = request.i("LineItems.Rate");
													if (flag)
													{
														index = request.c();
														flag = request.m();
														if (!flag)
														{
															return ((InvoiceLine)this.InvoiceLines.GetLines().v(index)).f();
														}
														((InvoiceLine)this.InvoiceLines.GetLines().v(index)).SetRate(request.d());
													}
													else
													{
														flag = request.i("LineItems.RatePercent");
														if (flag)
														{
															index = request.c();
															flag = request.m();
															if (!flag)
															{
																return ((InvoiceLine)this.InvoiceLines.GetLines().v(index)).d();
															}
															((InvoiceLine)this.InvoiceLines.GetLines().v(index)).SetRatePercent(request.d());
														}
														else
														{
															// Other is a record-level property, so no line index
															// is read, and writes go through SetLimitedValue.
															flag = request.i("Other");
															if (flag)
															{
																flag = request.m();
																if (!flag)
																{
																	return this.Other.GetValue();
																}
																this.Other.SetLimitedValue(request.d());
															}
															else
															{
																flag = request.i("LinkToTxnIdCount");
																if (flag)
																{
																	flag = request.m();
																	if (!flag)
																	{
																		// The count is returned as text, so three entries
																		// give "3". A write passes request.W() to
																		// EnsureCount instead.
																		return string.Concat(this.LinkToTxnId.Count());
																	}
																	this.LinkToTxnId.EnsureCount(request.W());
																}
																else
																{
																	flag = request.i("LinkToTxnIdIndex");
																	if (flag)
																	{
																		flag = request.m();
																		if (!flag)
																		{
																			return string.Concat(this.LinkToTxnId.GetIndex());
																		}
																		this.LinkToTxnId.SetIndex(request.W());
																	}
																	else
																	{
																		// SetCreditAggregate is write-only: when request.m()
																		// is false this test fails and the request reaches
																		// the base class.
																		flag = (request.i("SetCreditAggregate") && request.m());
																		if (flag)
																		{
																			this.CreditAggregate.SetLimitedValue(request.d());
																		}
																		else
																		{
																			return base.ReadSpecialField(request);
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Every write or reset branch ends here, so it reports an empty string rather than the
			// new value.
			return "";
		}

		/// <summary>
		/// AppliedAmount and BalanceRemaining are read through getters but never set in this class,
		/// and SuggestedDiscountAmount has no accessor here.
		/// </summary>
		internal DollarAmountField AppliedAmount;
		internal DollarAmountField BalanceRemaining;
		internal DollarAmountField SuggestedDiscountAmount;

		internal DateField SuggestedDiscountDate;

		private TriStateField IsFinanceCharge;

		private DollarAmountField BalanceRemainingInHomeCurrency;

		internal BoolField IsPaid;

		private PlainStringField CreditAggregate;

		internal LinkToTxnIdList LinkToTxnId;

		/// <summary>
		/// Holds the lines that ReadSpecialField indexes into and GetLineItems returns, stored in
		/// Fields slot 40.
		/// </summary>
		internal LineGroupCollection InvoiceLines;
	}
}
