/*
 * Represents an Estimate transaction as a table of field objects. OnReset builds every field, sets
 * its version limits and alternate names, and puts each one at a fixed slot in Fields, with the
 * line collection at slot 31. The constructor links a ParentTransaction owner if one is given and
 * then calls OnReset. The public getters and setters forward to single field objects, and
 * ReadSpecialField routes named options to those fields, to single estimate lines or to the base
 * class. RejectUpdate refuses changes below QBXML version 3.0.
 */
namespace QuickBooksAdapter
{
	using System.Runtime.CompilerServices;
	internal sealed class Estimate : LineItemContainer
	{
		/// <summary>
		/// These field objects are created in OnReset, so they stay null until it runs; the
		/// constructor calls it.
		/// </summary>
		internal StringField TxnId;
		internal IntField TransactionNumber;
		internal StringField TimeCreated;
		internal StringField TimeModified;
		internal StringField EditSequence;
		internal ReferenceField Customer;
		internal StringField RefNumber;
		internal DateField TransactionDate;
		internal DateField DueDate;
		internal Address BillingAddress;
		internal DollarAmountField Subtotal;
		internal ReferenceField SalesTaxItem;
		internal DollarAmountField SalesTaxTotal;
		internal StringField Memo;
		internal ReferenceField CustomerMessage;
		internal ReferenceField SalesRep;
		internal ReferenceField CustomerSalesTax;
		internal DecimalField SalesTaxPercentage;
		internal StringField FOB;
		internal ReferenceField Class;
		internal StringField PONumber;
		internal ReferenceField Terms;
		internal DollarAmountField TotalAmount;
		internal BoolField IsActive;
		internal BoolField IsToBeEmailed;
		internal BoolField IsTaxIncluded;
		internal StringField Other;
		internal Address BillingAddressBlock;
		internal Address ShippingAddress;
		internal Address ShippingAddressBlock;
		internal EstimateLineCollection EstimateLines;
		internal ReferenceField Currency;

		internal override string EntityTag()
		{
			string result = "Estimate";
			return result;
		}

		/// <summary>
		/// Slot 31 of Fields holds EstimateLines, so this index points the base code at the
		/// estimate's line collection.
		/// </summary>
		internal override int GetSecondLineIndex()
		{
			int result = 31;
			return result;
		}

		/// <summary>
		/// -1 marks that Fields holds no other line collection.
		/// </summary>
		internal override int GetFirstLineIndex()
		{
			int result = -1;
			return result;
		}

		/// <summary>
		/// Every field is replaced with a new object, so any values set before a call are
		/// discarded. The array is sized to 38, and the assignments below fill each slot from 0 to
		/// 37.
		/// </summary>
		protected internal override void OnReset()
		{
			Fields = new FieldDescriptor[38];
			FieldCount = 38;
			TxnId = new StringField((object)this, "", "Id", "TxnID", 2, 0, 2);
			TimeCreated = new StringField((object)this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			TimeModified = new StringField((object)this, "", "TimeModified", "TimeModified", 2, 2, 0);
			EditSequence = new StringField((object)this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			TransactionNumber = new IntField((object)this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			Customer = new ReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
			RefNumber = new StringField((object)this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
			TransactionDate = new DateField((object)this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			DueDate = new DateField((object)this, "", "DueDate", "DueDate", 1, 1, 2);
			BillingAddress = new Address((object)this, "", "BillingAddress", "BillAddress", 1, 1, 2);
			ShippingAddress = new Address((object)this, "", "ShippingAddress", "ShipAddress", 1, 1, 2);
			TotalAmount = new DollarAmountField((object)this, "", "Amount", "TotalAmount", 2, 2, 0);
			Subtotal = new DollarAmountField((object)this, "", "Subtotal", "Subtotal", 2, 2, 0);
			SalesTaxItem = new ReferenceField(this, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);
			SalesTaxTotal = new DollarAmountField((object)this, "", "SalesTaxTotal", "SalesTaxTotal", 2, 2, 0);
			Memo = new StringField((object)this, "", "Memo", "Memo", 1, 1, 2, 4095);
			CustomerMessage = new ReferenceField(this, "", "CustomerMessage", "CustomerMsgRef", 1, 1, 2);
			SalesRep = new ReferenceField(this, "", "SalesRep", "SalesRepRef", 1, 1, 2);
			CustomerSalesTax = new ReferenceField(this, "", "CustomerSalesTax", "CustomerSalesTaxCodeRef", 1, 1, 2);
			FOB = new StringField((object)this, "", "FOB", "FOB", 1, 1, 2, 13);
			Class = new ReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
			PONumber = new StringField((object)this, "", "PONumber", "PONumber", 1, 1, 2, 25);
			Terms = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
			IsActive = new BoolField(this, true, "IsActive", "IsActive", 1, 1, 2);
			// These inherited slots are reused under the element names Tax1Total, Tax2Total,
			// ExchangeRate and TemplateRef. ExchangeRateTarget and ExchangeRate both use the name
			// ExchangeRate but get different version marks below.
			base.TaxRate = new DollarAmountField((object)this, "", "Tax1Total", "Tax1Total", 1, 1, 2);
			ExchangeRateSource = new DollarAmountField((object)this, "", "Tax2Total", "Tax2Total", 1, 1, 2);
			base.ExchangeRateTarget = new StringField((object)this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			base.ExchangeRate = new DecimalField((object)this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			base.Reference = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
			EstimateLines = new EstimateLineCollection(this, "EstimateLine", "EstimateLineGroup", "EstimateLineRet", "EstimateLineGroupRet", 0, 1, 2);
			LinkedTxn = new TextItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			IsToBeEmailed = new BoolField(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
			IsTaxIncluded = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
			Other = new StringField((object)this, "", "Other", "Other", 1, 1, 2, 29);
			BillingAddressBlock = new Address((object)this, "", "BillingAddressBlock", "BillAddressBlock", 2, 2, 0);
			ShippingAddressBlock = new Address((object)this, "", "ShippingAddressBlock", "ShipAddressBlock", 2, 2, 0);
			SalesTaxPercentage = new DecimalField((object)this, "", "SalesTaxPercentage", "SalesTaxPercentage", 2, 2, 2);
			Currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
			// Version marks: the Tax1Total, Tax2Total and ExchangeRateTarget fields are bounded to
			// CA2.0 through CA3.0. The template and IsActive need 3.0; IsToBeEmailed,
			// IsTaxIncluded and Other need 6.0; ExchangeRate and Currency need 8.0.
			base.TaxRate.SetMinVersion("CA2.0");
			ExchangeRateSource.SetMinVersion("CA2.0");
			base.ExchangeRateTarget.SetMinVersion("CA2.0");
			base.Reference.SetMinVersion("3.0");
			IsActive.SetMinVersion("3.0");
			IsToBeEmailed.SetMinVersion("6.0");
			IsTaxIncluded.SetMinVersion("6.0");
			Other.SetMinVersion("6.0");
			base.TaxRate.SetMaxVersion("CA3.0");
			ExchangeRateSource.SetMaxVersion("CA3.0");
			base.ExchangeRateTarget.SetMaxVersion("CA3.0");
			base.ExchangeRate.SetMinVersion("8.0");
			Currency.SetMinVersion("8.0");
			// Currency is also marked conditional, on top of its 8.0 minimum.
			Currency.MarkConditional();
			// Three sales-tax fields get the alternate name EXCLUDE, while the customer tax code
			// reference gets CustomerTaxCodeRef.
			SalesTaxItem.SetAlternateName("EXCLUDE");
			SalesTaxTotal.SetAlternateName("EXCLUDE");
			CustomerSalesTax.SetAlternateName("CustomerTaxCodeRef");
			SalesTaxPercentage.SetAlternateName("EXCLUDE");
			// Slots are filled out of declaration order, and the slot number, not the order of
			// these lines, sets each field's position. Slot 31 must stay EstimateLines to match
			// GetSecondLineIndex.
			Fields[0] = TxnId;
			Fields[1] = TimeCreated;
			Fields[2] = TimeModified;
			Fields[3] = EditSequence;
			Fields[4] = TransactionNumber;
			Fields[5] = Customer;
			Fields[9] = RefNumber;
			Fields[8] = TransactionDate;
			Fields[15] = DueDate;
			Fields[31] = EstimateLines;
			Fields[10] = BillingAddress;
			Fields[18] = Subtotal;
			Fields[19] = SalesTaxItem;
			Fields[21] = SalesTaxTotal;
			Fields[24] = Memo;
			Fields[25] = CustomerMessage;
			Fields[16] = SalesRep;
			Fields[13] = PONumber;
			Fields[14] = Terms;
			Fields[28] = CustomerSalesTax;
			Fields[20] = SalesTaxPercentage;
			Fields[17] = FOB;
			Fields[6] = Class;
			Fields[22] = TotalAmount;
			Fields[23] = Currency;
			Fields[32] = LinkedTxn;
			Fields[33] = base.TaxRate;
			Fields[34] = ExchangeRateSource;
			Fields[35] = base.ExchangeRateTarget;
			Fields[7] = base.Reference;
			Fields[12] = IsActive;
			Fields[26] = IsToBeEmailed;
			Fields[27] = IsTaxIncluded;
			Fields[30] = base.ExchangeRate;
			Fields[29] = Other;
			Fields[36] = BillingAddressBlock;
			Fields[11] = ShippingAddress;
			Fields[37] = ShippingAddressBlock;
		}

		/// <summary>
		/// The parent becomes Callback only when it is a ParentTransaction; any other object, null
		/// included, leaves Callback as the base constructor left it. OnReset runs last so that
		/// every field exists before the object is used.
		/// </summary>
		public Estimate(object parent, object connection) : base(connection)
		{
			bool notParent = !(parent is ParentTransaction);
			if (!notParent)
			{
				Callback = (ParentTransaction)parent;
			}
			OnReset();
		}

		/// <summary>
		/// base.CheckVersion is named explicitly because this class declares its own void
		/// CheckVersion(string), which sets the customer message name. Error 752 is thrown when the
		/// version check fails.
		/// </summary>
		protected internal override void RejectUpdate()
		{
			bool supported = base.CheckVersion("3.0");
			if (!supported)
			{
				throw new RequestException(752, "QBXMLVersion must be 3.0 or higher to modify Estimates.");
			}
		}

		public string GetTxnId()
		{
			string result = TxnId.GetValue();
			return result;
		}

		/// <summary>
		/// Each reference field has a pair of accessors, one for the full name and one for the list
		/// id. GetRootElementName returns the customer's full name and IsExporting its list id; the
		/// ...Ref and ...Name accessors further down follow the same split.
		/// </summary>
		public string GetRootElementName()
		{
			string result = Customer.GetFullName();
			return result;
		}

		public string IsExporting()
		{
			string result = Customer.GetListId();
			return result;
		}

		/// <summary>
		/// Returns RefNumber's value; IsEnforceMaxLength below returns DueDate in the same way.
		/// </summary>
		public string IsExtendedLocale()
		{
			string result = RefNumber.GetValue();
			return result;
		}

		public string GetTransactionDate()
		{
			string result = TransactionDate.GetValue();
			return result;
		}

		public string IsEnforceMaxLength()
		{
			string result = DueDate.GetValue();
			return result;
		}

		/// <summary>
		/// CreateRequestXml returns the billing address text and BuildModRequestOpen the shipping
		/// address text. ReadSpecialField uses the second for ShippingAddress reads.
		/// </summary>
		public string CreateRequestXml()
		{
			string result = BillingAddress.GetAddressText();
			return result;
		}

		public string BuildModRequestOpen()
		{
			string result = ShippingAddress.GetAddressText();
			return result;
		}

		/// <summary>
		/// Dollar amounts are read through GetText: Subtotal here, SalesTaxTotal through
		/// BuildIncludeRetElements and TotalAmount through GetTotalAmount.
		/// </summary>
		public string GetSubtotal()
		{
			string result = Subtotal.GetText();
			return result;
		}

		/// <summary>
		/// GetMessageFooter gives the sales tax item's full name and GetSalesTaxItemName its list
		/// id.
		/// </summary>
		public string GetMessageFooter()
		{
			string result = SalesTaxItem.GetFullName();
			return result;
		}

		public string GetSalesTaxItemName()
		{
			string result = SalesTaxItem.GetListId();
			return result;
		}

		public string BuildIncludeRetElements()
		{
			string result = SalesTaxTotal.GetText();
			return result;
		}

		public string GetMemo()
		{
			string result = Memo.GetValue();
			return result;
		}

		public string GetCustomerMessageRef()
		{
			string result = CustomerMessage.GetFullName();
			return result;
		}

		public string GetCustomerMessageName()
		{
			string result = CustomerMessage.GetListId();
			return result;
		}

		public string GetSalesRepRef()
		{
			string result = SalesRep.GetFullName();
			return result;
		}

		public string GetSalesRepName()
		{
			string result = SalesRep.GetListId();
			return result;
		}

		public string GetPONumber()
		{
			string result = PONumber.GetValue();
			return result;
		}

		public string GetTermsName()
		{
			string result = Terms.GetListId();
			return result;
		}

		public string GetTermsRef()
		{
			string result = Terms.GetFullName();
			return result;
		}

		public string GetTotalAmount()
		{
			string result = TotalAmount.GetText();
			return result;
		}

		/// <summary>
		/// Overrides the base line accessor with EstimateLines' list; ReadSpecialField indexes into
		/// this same list for LineItems options.
		/// </summary>
		public override ItemList GetLineItems()
		{
			ItemList result = EstimateLines.GetLines();
			return result;
		}

		/// <summary>
		/// Linked transactions come from LinkedTxn, which OnReset builds as a TextItemList.
		/// </summary>
		public ItemList GetLinkedTxns()
		{
			ItemList result = LinkedTxn.GetLines();
			return result;
		}

		public bool GetIsActive()
		{
			bool result = IsActive.GetValue();
			return result;
		}

		/// <summary>
		/// The setters mirror the getters: NavigateTo sets the customer's full name and
		/// IsVersionSupported its list id.
		/// </summary>
		public void NavigateTo(string value)
		{
			Customer.SetFullName(value);
			return;
		}

		public void IsVersionSupported(string value)
		{
			Customer.SetListId(value);
			return;
		}

		/// <summary>
		/// StripEnvelope assigns RefNumber and FindFieldIndex assigns the transaction date, each
		/// through the field's Assign.
		/// </summary>
		public void StripEnvelope(string value)
		{
			RefNumber.Assign(value);
			return;
		}

		public void FindFieldIndex(string value)
		{
			TransactionDate.Assign(value);
			return;
		}

		public void SetDueDate(string value)
		{
			DueDate.Assign(value);
			return;
		}

		public void SetBillingAddress(string value)
		{
			BillingAddress.SetAddressText(value);
			return;
		}

		public void SetShippingAddress(string value)
		{
			ShippingAddress.SetAddressText(value);
			return;
		}

		public void SetSalesTaxItemRef(string value)
		{
			SalesTaxItem.SetFullName(value);
			return;
		}

		/// <summary>
		/// HandleResponse sets the sales tax item's list id; HasXPathMatch assigns the memo.
		/// </summary>
		public void HandleResponse(string value)
		{
			SalesTaxItem.SetListId(value);
			return;
		}

		public void HasXPathMatch(string value)
		{
			Memo.Assign(value);
			return;
		}

		/// <summary>
		/// Sets the customer message's full name. Because this method exists, RejectUpdate has to
		/// name base.CheckVersion.
		/// </summary>
		public void CheckVersion(string value)
		{
			CustomerMessage.SetFullName(value);
			return;
		}

		public void ParseDataExt(string value)
		{
			CustomerMessage.SetListId(value);
			return;
		}

		public void SetSalesRepRef(string value)
		{
			SalesRep.SetFullName(value);
			return;
		}

		public void SetSalesRepName(string value)
		{
			SalesRep.SetListId(value);
			return;
		}

		public void SetPONumber(string value)
		{
			PONumber.Assign(value);
			return;
		}

		public void SetTermsName(string value)
		{
			Terms.SetListId(value);
			return;
		}

		public void SetTermsRef(string value)
		{
			Terms.SetFullName(value);
			return;
		}

		/// <summary>
		/// Uses AssignWithFlag rather than the Assign used by the string setters above.
		/// </summary>
		public void SetIsActive(bool value)
		{
			IsActive.AssignWithFlag(value);
			return;
		}

		/// <summary>
		/// Checks option names in a fixed order, and for each match IsRead picks between returning
		/// the current value and writing option.GetValue(). Writes and line actions end with an
		/// empty string. Names not listed go to the base implementation, and its result is
		/// returned.
		/// </summary>
		protected internal override string ReadSpecialField(ConnectionOptions option)
		{
			int index;
			string text;
			// TransactionId is translated to the base option Id: a write of 42 becomes a new
			// option "Id=42". Both reads and writes return whatever the base returns.
			bool flag = !option.Matches("TransactionId");
			if (!flag)
			{
				flag = !option.IsRead();
				if (!flag)
				{
					option = new ConnectionOptions("Id");
					text = base.ReadSpecialField(option);
				}
				else
				{
					option = new ConnectionOptions("Id=" + option.GetValue());
					text = base.ReadSpecialField(option);
				}
			}
			else
			{
				// The read-only variant is translated the same way, to ro-Id.
				flag = !option.Matches("ro-TransactionId");
				if (!flag)
				{
					flag = !option.IsRead();
					if (!flag)
					{
						option = new ConnectionOptions("ro-Id");
						text = base.ReadSpecialField(option);
					}
					else
					{
						option = new ConnectionOptions("ro-Id=" + option.GetValue());
						text = base.ReadSpecialField(option);
					}
				}
				else
				{
					// IncludeLinkedTxns reads as the text True or False from
					// GetCreditCardAccountId, and writes go through GetLocalAuth with the option's
					// boolean value.
					flag = !option.Matches("IncludeLinkedTxns");
					if (!flag)
					{
						flag = !option.IsRead();
						if (!flag)
						{
							text = GetCreditCardAccountId() ? "True" : "False";
							return text;
						}
						this.GetLocalAuth(option.GetBoolValue());
					}
					else
					{
						flag = !option.Matches("LineItems.InventorySiteId");
						if (!flag)
						{
							// LineItems options take the line position from option.GetIndex() and
							// cast that item of EstimateLines to EstimateLine; GetItem receives
							// the index with no range check here.
							index = option.GetIndex();
							flag = !option.IsRead();
							if (!flag)
							{
								text = ((EstimateLine)EstimateLines.GetLines().GetItem(index)).GetInventorySiteId();
								return text;
							}
							((EstimateLine)EstimateLines.GetLines().GetItem(index)).SetInventorySiteId(option.GetValue());
						}
						else
						{
							flag = !option.Matches("LineItems.InventorySiteName");
							if (!flag)
							{
								index = option.GetIndex();
								flag = !option.IsRead();
								if (!flag)
								{
									text = ((EstimateLine)EstimateLines.GetLines().GetItem(index)).GetInventorySiteName();
									return text;
								}
								((EstimateLine)EstimateLines.GetLines().GetItem(index)).SetLinkToTxnLabel(option.GetValue());
							}
							else
							{
								flag = !option.Matches("LineItems.OverrideUOMSetName");
								if (!flag)
								{
									index = option.GetIndex();
									flag = !option.IsRead();
									if (!flag)
									{
										text = ((EstimateLine)EstimateLines.GetLines().GetItem(index)).GetOverrideUOMSetName();
										return text;
									}
									((EstimateLine)EstimateLines.GetLines().GetItem(index)).SetOverrideUOMSetName(option.GetValue());
								}
								else
								{
									flag = !option.Matches("LineItems.OverrideUOMSetId");
									if (!flag)
									{
										index = option.GetIndex();
										flag = !option.IsRead();
										if (!flag)
										{
											text = ((EstimateLine)EstimateLines.GetLines().GetItem(index)).GetOverrideUOMSetId();
											return text;
										}
										((SalesItemLine)((EstimateLine)EstimateLines.GetLines().GetItem(index))).SetMarkupRate(option.GetValue());
									}
									else
									{
										// ResetRate and ResetRatePercent act only on a read. A
										// write under either name fails this test and continues
										// down the chain until base.ReadSpecialField.
										flag = !option.Matches("LineItems.ResetRate") || !option.IsRead();
										if (!flag)
										{
											((EstimateLine)EstimateLines.GetLines().GetItem(option.GetIndex())).ResetRate();
										}
										else
										{
											flag = !option.Matches("LineItems.ResetRatePercent") || !option.IsRead();
											if (!flag)
											{
												((EstimateLine)EstimateLines.GetLines().GetItem(option.GetIndex())).GetUnitOfMeasure();
											}
											else
											{
												// Rate and RatePercent go to the line's setters, and
												// each of those clears the other field of the pair.
												flag = !option.Matches("LineItems.Rate");
												if (!flag)
												{
													index = option.GetIndex();
													flag = !option.IsRead();
													if (!flag)
													{
														text = ((EstimateLine)EstimateLines.GetLines().GetItem(index)).GetRate();
														return text;
													}
													((EstimateLine)EstimateLines.GetLines().GetItem(index)).SetRate(option.GetValue());
												}
												else
												{
													flag = !option.Matches("LineItems.RatePercent");
													if (!flag)
													{
														index = option.GetIndex();
														flag = !option.IsRead();
														if (!flag)
														{
															text = ((EstimateLine)EstimateLines.GetLines().GetItem(index)).GetRatePercent();
															return text;
														}
														((EstimateLine)EstimateLines.GetLines().GetItem(index)).SetRatePercent(option.GetValue());
													}
													else
													{
														// ShippingAddress reads and writes the estimate's
														// own shipping address text.
														flag = !option.Matches("ShippingAddress");
														if (!flag)
														{
															flag = !option.IsRead();
															if (!flag)
															{
																text = BuildModRequestOpen();
																return text;
															}
															SetShippingAddress(option.GetValue());
														}
														else
														{
															// Any other name is left to the base class, and its
															// result is returned as is.
															text = base.ReadSpecialField(option);
															return text;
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
					// Every write or action that has not returned earlier ends here with an empty
					// result.
					text = "";
				}
			}
			return text;
		}
	}
}
