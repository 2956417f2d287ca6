/*
 * Models estimate and invoice transactions and their line items as arrays of typed request fields,
 * and adds a small checksum routine. Each transaction's InitializeFields builds its fields, gives
 * some of them minimum or supported versions and filter modes, and stores each one at a fixed
 * index of the j array. LineGroupIndex reports the slot that holds the line list. Typed getters
 * and setters read and write single fields. ResolveQueryValue sends named properties either to one
 * line item, picked by an index from the ConfigReader, or on to the base class. Line lists build
 * EstimateLine or InvoiceLine objects from text through AddLine, and each line item collects its
 * own fields in OnInitialize.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.ComponentModel.Design;
using System.Management;

namespace QbXmlRequests
{
	/// <summary>
	/// Line container for estimates. Every constructor argument goes unchanged to LineContainer,
	/// and each added line becomes an EstimateLine.
	/// </summary>
	internal sealed class EstimateLineList : LineContainer
	{
		internal EstimateLineList(Object j, String y, String z, String aa, String ab, Int32 ac, Int32 ad, Int32 ae) : base(j, y, z, aa, ab, ac, ad, ae)
		{
		}

		/// <summary>
		/// Adds to Lines with no null check, so Lines must be non-null before the first call.
		/// InvoiceLineList.AddLine instead creates the list when it is missing.
		/// </summary>
		public override void AddLine(String j)
		{
			this.Lines.Add(new EstimateLine(j));
		}
	}

	internal sealed class Estimate : ExpenseLineTransaction
	{
		internal StringField TxnId;

		internal IntField TxnNumber;

		internal StringField TimeCreated;

		internal StringField TimeModified;

		internal StringField EditSequence;

		internal ReferenceField Customer;

		internal StringField RefNumber;

		internal DateField TransactionDate;

		internal DateField DueDate;

		internal Address BillingAddress;

		internal AmountField Subtotal;

		internal ReferenceField TaxItem;

		internal AmountField SalesTaxTotal;

		internal StringField Memo;

		internal ReferenceField CustomerMessage;

		internal ReferenceField SalesRep;

		internal ReferenceField CustomerSalesTax;

		internal RateField SalesTaxPercentage;

		internal StringField FOB;

		internal ReferenceField Class;

		internal StringField PoNumber;

		internal ReferenceField Terms;

		internal AmountField TotalAmount;

		internal BooleanField IsActive;

		internal BooleanField IsToBeEmailed;

		internal BooleanField IsTaxIncluded;

		internal StringField Other;

		internal Address BillingAddressBlock;

		internal Address ShippingAddress;

		internal Address ShippingAddressBlock;

		/// <summary>
		/// Stored in slot 31 of j, which is the index LineGroupIndex returns.
		/// </summary>
		internal EstimateLineList EstimateLines;

		internal ReferenceField Currency;

		internal override String Ir()
		{
			String aa = "Estimate";
			return aa;
		}

		/// <summary>
		/// Must equal the slot where InitializeFields stores EstimateLines (31). If the fields are
		/// renumbered, this value has to move with them.
		/// </summary>
		internal override Int32 LineGroupIndex()
		{
			Int32 aa = 31;
			return aa;
		}

		/// <summary>
		/// Returns -1, which lies outside the 0 to 37 index range of j.
		/// </summary>
		internal override Int32 PrimaryChildIndex()
		{
			Int32 aa = -1;
			return aa;
		}

		/// <summary>
		/// Creates every field with this estimate as owner, sets version gates and filter modes,
		/// then places each field at its slot. Unlike Invoice, it does not call
		/// base.InitializeFields first, so it builds inherited fields such as Tax1Total,
		/// ExchangeRateText and AccountRef itself.
		/// </summary>
		protected internal override void InitializeFields()
		{
			// The array length and afg are both 38 and must stay equal. Adding a field means
			// raising both and giving it an unused index below.
			j = new RequestField[38];
			afg = 38;
			// Property names and element names differ for several fields, such as Id versus TxnID
			// and TransactionNumber versus TxnNumber. A lookup by one name cannot assume the
			// other.
			TxnId = new StringField(this, "", "Id", "TxnID", 2, 0, 2);
			TimeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			TimeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			EditSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			TxnNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			Customer = new ReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
			RefNumber = new StringField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
			TransactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			DueDate = new DateField(this, "", "DueDate", "DueDate", 1, 1, 2);
			BillingAddress = new Address(this, "", "BillingAddress", "BillAddress", 1, 1, 2);
			ShippingAddress = new Address(this, "", "ShippingAddress", "ShipAddress", 1, 1, 2);
			TotalAmount = new AmountField(this, "", "Amount", "TotalAmount", 2, 2, 0);
			Subtotal = new AmountField(this, "", "Subtotal", "Subtotal", 2, 2, 0);
			TaxItem = new ReferenceField(this, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);
			SalesTaxTotal = new AmountField(this, "", "SalesTaxTotal", "SalesTaxTotal", 2, 2, 0);
			Memo = new StringField(this, "", "Memo", "Memo", 1, 1, 2, 4095);
			CustomerMessage = new ReferenceField(this, "", "CustomerMessage", "CustomerMsgRef", 1, 1, 2);
			SalesRep = new ReferenceField(this, "", "SalesRep", "SalesRepRef", 1, 1, 2);
			CustomerSalesTax = new ReferenceField(this, "", "CustomerSalesTax", "CustomerSalesTaxCodeRef", 1, 1, 2);
			FOB = new StringField(this, "", "FOB", "FOB", 1, 1, 2, 13);
			Class = new ReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
			PoNumber = new StringField(this, "", "PONumber", "PONumber", 1, 1, 2, 25);
			Terms = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
			IsActive = new BooleanField(this, true, "IsActive", "IsActive", 1, 1, 2);
			Tax1Total = new AmountField(this, "", "Tax1Total", "Tax1Total", 1, 1, 2);
			Tax2Total = new AmountField(this, "", "Tax2Total", "Tax2Total", 1, 1, 2);
			// ExchangeRate is created twice, as text and as a rate. The two copies get different
			// version gates below and sit in slots 35 and 30.
			ExchangeRateText = new StringField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			ExchangeRateDecimal = new RateField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			// The inherited AccountRef holds the Template property and its TemplateRef element
			// here.
			AccountRef = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
			// The container receives four element names: the plain and Ret forms for single lines
			// and for line groups.
			this.EstimateLines = new EstimateLineList(this, "EstimateLine", "EstimateLineGroup", "EstimateLineRet", "EstimateLineGroupRet", 0, 1, 2);
			// ChildLines holds LinkedTxn entries. GetEstimateLines returns this list, not
			// EstimateLines.
			ChildLines = new TextItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			IsToBeEmailed = new BooleanField(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
			this.IsTaxIncluded = new BooleanField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
			this.Other = new StringField(this, "", "Other", "Other", 1, 1, 2, 29);
			this.BillingAddressBlock = new Address(this, "", "BillingAddressBlock", "BillAddressBlock", 2, 2, 0);
			ShippingAddressBlock = new Address(this, "", "ShippingAddressBlock", "ShipAddressBlock", 2, 2, 0);
			this.SalesTaxPercentage = new RateField(this, "", "SalesTaxPercentage", "SalesTaxPercentage", 2, 2, 2);
			Currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
			// Version calls must come after every field exists. The version strings are passed
			// exactly as written, with or without the CA prefix.
			Tax1Total.SetMinVersion("CA2.0");
			Tax2Total.SetMinVersion("CA2.0");
			ExchangeRateText.SetMinVersion("CA2.0");
			AccountRef.SetMinVersion("3.0");
			IsActive.SetMinVersion("3.0");
			IsToBeEmailed.SetMinVersion("6.0");
			this.IsTaxIncluded.SetMinVersion("6.0");
			this.Other.SetMinVersion("6.0");
			Tax1Total.SetSupportedVersion("CA3.0");
			Tax2Total.SetSupportedVersion("CA3.0");
			ExchangeRateText.SetSupportedVersion("CA3.0");
			ExchangeRateDecimal.SetMinVersion("8.0");
			Currency.SetMinVersion("8.0");
			Currency.MarkValidated();
			// TaxItem, SalesTaxTotal and SalesTaxPercentage get EXCLUDE. CustomerSalesTax gets
			// CustomerTaxCodeRef, which differs from its own CustomerSalesTaxCodeRef element name.
			TaxItem.SetFilterMode("EXCLUDE");
			SalesTaxTotal.SetFilterMode("EXCLUDE");
			CustomerSalesTax.SetFilterMode("CustomerTaxCodeRef");
			SalesTaxPercentage.SetFilterMode("EXCLUDE");
			// The index, not the order of these statements, fixes each field's slot. Every index
			// from 0 to 37 is assigned exactly once, so no slot stays null.
			this.j[0] = TxnId;
			this.j[1] = TimeCreated;
			this.j[2] = TimeModified;
			this.j[3] = EditSequence;
			this.j[4] = TxnNumber;
			this.j[5] = Customer;
			this.j[9] = RefNumber;
			this.j[8] = TransactionDate;
			this.j[15] = DueDate;
			this.j[31] = this.EstimateLines;
			this.j[10] = BillingAddress;
			this.j[18] = Subtotal;
			this.j[19] = TaxItem;
			this.j[21] = SalesTaxTotal;
			this.j[24] = Memo;
			this.j[25] = CustomerMessage;
			this.j[16] = SalesRep;
			this.j[13] = PoNumber;
			this.j[14] = Terms;
			this.j[28] = CustomerSalesTax;
			this.j[20] = SalesTaxPercentage;
			this.j[17] = FOB;
			this.j[6] = Class;
			this.j[22] = TotalAmount;
			this.j[23] = Currency;
			this.j[32] = ChildLines;
			this.j[33] = Tax1Total;
			this.j[34] = Tax2Total;
			this.j[35] = ExchangeRateText;
			this.j[7] = AccountRef;
			this.j[12] = IsActive;
			this.j[26] = IsToBeEmailed;
			this.j[27] = this.IsTaxIncluded;
			this.j[30] = ExchangeRateDecimal;
			this.j[29] = this.Other;
			this.j[36] = this.BillingAddressBlock;
			this.j[11] = ShippingAddress;
			this.j[37] = ShippingAddressBlock;
		}

		/// <summary>
		/// G is set only when aa is an EstimateRet. Any other object, null included, leaves G
		/// unassigned. InitializeFields runs after that test, and ab goes straight to the base
		/// constructor.
		/// </summary>
		public Estimate(Object aa, Object ab) : base(ab)
		{
			bool ac = !(aa is EstimateRet);
			if (!ac)
			{
				this.G = (EstimateRet) aa;
			}
			this.InitializeFields();
		}

		/// <summary>
		/// Throws QbRequestException code 752 when base.w returns false for "3.0". Nothing is
		/// thrown when the check passes.
		/// </summary>
		protected internal override void IM()
		{
			bool aa = base.w("3.0");
			if (!aa)
			{
				throw new QbRequestException(752, "QBXMLVersion must be 3.0 or higher to modify Estimates.");
			}
		}

		public String GetTxnId()
		{
			String aa = this.TxnId.t();
			return aa;
		}

		public String GetCustomerFullName()
		{
			String aa = this.Customer.X();
			return aa;
		}

		public String GetCustomerListId()
		{
			String aa = this.Customer.h();
			return aa;
		}

		public String GetRefNumber()
		{
			String aa = this.RefNumber.t();
			return aa;
		}

		public String GetTransactionDate()
		{
			String aa = this.TransactionDate.t();
			return aa;
		}

		public String GetDueDate()
		{
			String aa = this.DueDate.t();
			return aa;
		}

		public String GetBillingAddressText()
		{
			// The billing address comes back as one string through U. SetBillingAddress writes it
			// through Ub with one string.
			String aa = this.BillingAddress.U();
			return aa;
		}

		/// <summary>
		/// Returns the ShippingAddress text. ResolveQueryValue's ShippingAddress read calls this
		/// method, while the IncludeLinkedTxns property uses base.IsIncludeLinkedTxns instead.
		/// </summary>
		public String IsIncludeLinkedTxns()
		{
			String aa = this.ShippingAddress.U();
			return aa;
		}

		public String GetSubtotal()
		{
			String aa = this.Subtotal.m();
			return aa;
		}

		public String GetTaxItemFullName()
		{
			String aa = this.TaxItem.X();
			return aa;
		}

		public String GetTaxItemListId()
		{
			String aa = this.TaxItem.h();
			return aa;
		}

		public String GetSalesTaxTotal()
		{
			String aa = this.SalesTaxTotal.m();
			return aa;
		}

		public String GetMemo()
		{
			String aa = this.Memo.t();
			return aa;
		}

		public String GetCustomerMessageFullName()
		{
			String aa = this.CustomerMessage.X();
			return aa;
		}

		public String GetCustomerMessageListId()
		{
			String aa = this.CustomerMessage.h();
			return aa;
		}

		public String GetSalesRepFullName()
		{
			String aa = this.SalesRep.X();
			return aa;
		}

		public String GetSalesRepListId()
		{
			String aa = this.SalesRep.h();
			return aa;
		}

		public String GetPoNumber()
		{
			String aa = this.PoNumber.t();
			return aa;
		}

		public String GetTermsListId()
		{
			String aa = this.Terms.h();
			return aa;
		}

		public String GetTermsFullName()
		{
			String aa = this.Terms.X();
			return aa;
		}

		public String GetTotalAmount()
		{
			String aa = this.TotalAmount.m();
			return aa;
		}

		/// <summary>
		/// Returns the list held by EstimateLines, the slot-31 field.
		/// </summary>
		public override ObjectList GetLineItems()
		{
			ObjectList aa = this.EstimateLines.GetAdditionalNoteCount();
			return aa;
		}

		/// <summary>
		/// Returns the list from ChildLines, the LinkedTxn entries in slot 32.
		/// </summary>
		public ObjectList GetEstimateLines()
		{
			ObjectList aa = this.ChildLines.GetAdditionalNoteCount();
			return aa;
		}

		public Boolean GetIsActive()
		{
			Boolean aa = this.IsActive.X();
			return aa;
		}

		/// <summary>
		/// On the reference fields of this class, full names go through i and list ids through X.
		/// SetTermsFullName and the other setter pairs follow the same pattern.
		/// </summary>
		public void SetCustomerFullName(String aa)
		{
			this.Customer.i(aa);
		}

		public void SetCustomerListId(String aa)
		{
			this.Customer.X(aa);
		}

		public void SetRefNumber(String aa)
		{
			this.RefNumber.U(aa);
		}

		public void SetTransactionDate(String aa)
		{
			this.TransactionDate.U(aa);
		}

		public void SetDueDate(String aa)
		{
			this.DueDate.U(aa);
		}

		public void SetBillingAddress(String aa)
		{
			this.BillingAddress.Ub(aa);
		}

		public void SetShippingAddress(String aa)
		{
			this.ShippingAddress.Ub(aa);
		}

		public void SetTaxItemFullName(String aa)
		{
			this.TaxItem.i(aa);
		}

		public void SetTaxItemListId(String aa)
		{
			this.TaxItem.X(aa);
		}

		public void SetMemo(String aa)
		{
			this.Memo.U(aa);
		}

		public void SetCustomerMessageFullName(String aa)
		{
			this.CustomerMessage.i(aa);
		}

		public void SetCustomerMessageListId(String aa)
		{
			this.CustomerMessage.X(aa);
		}

		public void SetSalesRepFullName(String aa)
		{
			this.SalesRep.i(aa);
		}

		public void SetSalesRepListId(String aa)
		{
			this.SalesRep.X(aa);
		}

		public void SetPoNumber(String aa)
		{
			this.PoNumber.U(aa);
		}

		public void SetTermsListId(String aa)
		{
			this.Terms.X(aa);
		}

		public void SetTermsFullName(String aa)
		{
			this.Terms.i(aa);
		}

		/// <summary>
		/// IsActive takes effect only where the 3.0 gate set in InitializeFields allows it.
		/// </summary>
		public void SetIsActive(Boolean aa)
		{
			this.IsActive.X(aa);
		}

		/// <summary>
		/// Each branch is selected by aa.L with a property name. When aa.y() is true, the branch
		/// returns a value; otherwise it passes aa.o() to a setter. Handled setters end with an
		/// empty result, and any unmatched name goes to the base.
		/// </summary>
		protected internal override String ResolveQueryValue(ConfigReader aa)
		{
			Int32 ab;
			String ac;
			// The name is rewritten rather than handled here. If aa.o() gives "123-ABC", the base
			// receives a new ConfigReader("Id=123-ABC"). The other path sends just "Id".
			if (aa.L("TransactionId"))
			{
				if (aa.y())
				{
					aa = new ConfigReader("Id");
					ac = base.ResolveQueryValue(aa);
				}
				else
				{
					aa = new ConfigReader("Id" + "=" + aa.o());
					ac = base.ResolveQueryValue(aa);
				}
			}
			else
			{
				// Same rewrite with the "ro-" prefix kept: "ro-TransactionId" becomes "ro-Id" or
				// "ro-Id=" followed by aa.o().
				if (aa.L("ro-TransactionId"))
				{
					if (aa.y())
					{
						aa = new ConfigReader("ro-Id");
						ac = base.ResolveQueryValue(aa);
					}
					else
					{
						aa = new ConfigReader("ro-Id" + "=" + aa.o());
						ac = base.ResolveQueryValue(aa);
					}
				}
				else
				{
					// A read returns the literal strings "True" or "False" from the base flag. A
					// write passes aa.j() to base.SetIncludeLinkedTxns.
					if (aa.L("IncludeLinkedTxns"))
					{
						if (aa.y())
						{
							return (base.IsIncludeLinkedTxns() ? "True" : "False");
						}
						base.SetIncludeLinkedTxns(aa.j());
					}
					else
					{
						// ab, taken from aa.X(), picks an entry through k on the list from
						// EstimateLines. Each entry is cast to EstimateLine, so the list must hold
						// only that type for this cast to succeed.
						if (aa.L("LineItems.InventorySiteId"))
						{
							ab = aa.X();
							if (aa.y())
							{
								return ((EstimateLine) this.EstimateLines.GetAdditionalNoteCount().k(ab)).o();
							}
							((EstimateLine) this.EstimateLines.GetAdditionalNoteCount().k(ab)).w(aa.o());
						}
						else
						{
							if (aa.L("LineItems.InventorySiteName"))
							{
								ab = aa.X();
								if (aa.y())
								{
									return ((EstimateLine) this.EstimateLines.GetAdditionalNoteCount().k(ab)).MarkDirty();
								}
								((EstimateLine) this.EstimateLines.GetAdditionalNoteCount().k(ab)).S(aa.o());
							}
							else
							{
								if (aa.L("LineItems.OverrideUOMSetName"))
								{
									ab = aa.X();
									if (aa.y())
									{
										return ((EstimateLine) this.EstimateLines.GetAdditionalNoteCount().k(ab)).IsOwnerFlagged();
									}
									((EstimateLine) this.EstimateLines.GetAdditionalNoteCount().k(ab)).SetTxnType(aa.o());
								}
								else
								{
									// A read uses GetCategory on the line. A write casts the entry
									// to ServiceLineItem and calls SetParentPrefix through that
									// type.
									if (aa.L("LineItems.OverrideUOMSetId"))
									{
										ab = aa.X();
										if (aa.y())
										{
											return ((EstimateLine) this.EstimateLines.GetAdditionalNoteCount().k(ab)).GetCategory();
										}
										((ServiceLineItem) this.EstimateLines.GetAdditionalNoteCount().k(ab)).SetParentPrefix(aa.o());
									}
									else
									{
										// Reads go through IsIncludeLinkedTxns, which returns the
										// shipping address text. Writes go through
										// SetShippingAddress.
										if (aa.L("ShippingAddress"))
										{
											if (aa.y())
											{
												return this.IsIncludeLinkedTxns();
											}
											this.SetShippingAddress(aa.o());
										}
										else
										{
											// Unrecognised names pass to the base with aa
											// unchanged, and its result is returned as is.
											return base.ResolveQueryValue(aa);
										}
									}
								}
							}
						}
					}
					// Reached after any handled write, so writes return an empty string.
					ac = "";
				}
			}
			return ac;
		}
	}

	/// <summary>
	/// Service line used inside estimates. It adds markup amount and markup percent fields to the
	/// inherited line fields.
	/// </summary>
	internal sealed class EstimateLine : ServiceLineItem, ICloneable
	{
		private AmountField MarkupRate;

		private RateField MarkupRatePercent;

		public EstimateLine()
		{
			this.Configure("Items Undefined", 1, 1, 2);
		}

		/// <summary>
		/// Besides SetValue, keeps the raw text in fallbackText.
		/// </summary>
		public EstimateLine(String g)
		{
			this.Configure("Items Undefined", 1, 1, 2);
			this.SetValue(g);
			this.fallbackText = g;
		}

		/// <summary>
		/// Runs base.OnInitialize first, because the inherited fields appended below (ItemRef,
		/// Rate, PriceLevelRef and the rest) must already exist. It then rebuilds Fields from
		/// scratch.
		/// </summary>
		protected internal override void OnInitialize()
		{
			base.OnInitialize();
			// Both markup fields are created with a null owner, unlike the Estimate fields, which
			// take the transaction as owner.
			this.MarkupRate = new AmountField(null, "", "MarkupRate", "MarkupRate", 1, 1, 2);
			this.MarkupRatePercent = new RateField(null, "", "MarkupRatePercent", "MarkupRatePercent", 1, 1, 2);
			this.PriceLevelRef.SetMinVersion("7.0");
			// Each step stores at the current FieldCount and then increments it. The first field
			// lands at 0 and the count becomes 1, so after 19 appends FieldCount is 19 and the
			// 19-slot array is full. A new field needs the array size raised.
			this.FieldCount = 0;
			this.Fields = new RequestField[19];
			RequestField[] z = this.Fields;
			Int32 g;
			this.FieldCount = (g = this.FieldCount) + 1;
			z[g] = this.ValueField2;
			RequestField[] ac = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			ac[g] = this.ItemRef;
			RequestField[] af = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			af[g] = this.ReferenceValue;
			RequestField[] ai = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			ai[g] = this.Description;
			RequestField[] al = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			al[g] = this.ChildList;
			RequestField[] ao = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			ao[g] = this.ExtraField;
			RequestField[] ar = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			ar[g] = this.OverrideUomSetRef;
			RequestField[] au = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			au[g] = this.Rate;
			RequestField[] ax = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			ax[g] = this.RatePercent;
			RequestField[] ba = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			ba[g] = this.ClassRef;
			RequestField[] bh = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			bh[g] = this.Amount;
			RequestField[] bl = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			bl[g] = this.InventorySiteRef;
			RequestField[] bt = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			bt[g] = this.SalesTaxCodeRef;
			RequestField[] ca = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			ca[g] = this.MarkupRate;
			RequestField[] cd = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			cd[g] = this.MarkupRatePercent;
			RequestField[] cg = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			cg[g] = this.PriceLevelRef;
			RequestField[] cj = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			cj[g] = this.OverrideItemAccountRef;
			RequestField[] cn = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			cn[g] = this.Other1;
			RequestField[] cq = this.Fields;
			this.FieldCount = (g = this.FieldCount) + 1;
			cq[g] = this.Other2;
		}

		/// <summary>
		/// Returns the MarkupRate amount through m.
		/// </summary>
		public String HasReferenceValue()
		{
			String g = this.MarkupRate.m();
			return g;
		}

		/// <summary>
		/// Returns the MarkupRatePercent value through b.
		/// </summary>
		public String MarkValidated()
		{
			String g = this.MarkupRatePercent.b();
			return g;
		}

		/// <summary>
		/// EnsureEditable runs before any write. Rate receives g, and RatePercent is handed an
		/// empty string at the same time.
		/// </summary>
		public override void IF(String g)
		{
			this.EnsureEditable();
			this.Rate.S(g);
			this.RatePercent.i("");
		}

		/// <summary>
		/// Mirror of IF: RatePercent receives g and Rate is handed an empty string.
		/// </summary>
		public override void Id(String g)
		{
			this.EnsureEditable();
			this.RatePercent.f(g);
			this.Rate.b("");
		}

		/// <summary>
		/// Sets the markup amount and hands empty strings to MarkupRatePercent and PriceLevelRef.
		/// </summary>
		public void SetFirstValue(String g)
		{
			this.EnsureEditable();
			this.MarkupRate.S(g);
			this.MarkupRatePercent.i("");
			this.PriceLevelRef.SetValue("");
		}

		/// <summary>
		/// Sets the markup percent and hands empty strings to MarkupRate and PriceLevelRef.
		/// </summary>
		public void SetParentPrefix(String g)
		{
			this.EnsureEditable();
			this.MarkupRatePercent.f(g);
			this.MarkupRate.b("");
			this.PriceLevelRef.SetValue("");
		}

		/// <summary>
		/// Passes g to PriceLevelRef through i and an empty string through X. Both markup fields
		/// are also handed empty strings.
		/// </summary>
		public override void IT(String g)
		{
			this.EnsureEditable();
			this.PriceLevelRef.i(g);
			this.PriceLevelRef.X("");
			this.MarkupRate.b("");
			this.MarkupRatePercent.i("");
		}

		/// <summary>
		/// Reverse of IT: g goes to PriceLevelRef through X and an empty string through i, and both
		/// markup fields are emptied the same way.
		/// </summary>
		public override void IM(String g)
		{
			this.EnsureEditable();
			this.PriceLevelRef.X(g);
			this.PriceLevelRef.i("");
			this.MarkupRate.b("");
			this.MarkupRatePercent.i("");
		}
	}

	/// <summary>
	/// Expense line with account, amount, memo, customer, class, tax code and billable status
	/// fields. It reports its element name as ExpenseLineRet.
	/// </summary>
	internal sealed class ExpenseLine : AddModField, ICloneable
	{
		internal StringField Memo;

		internal ReferenceField Account;

		internal ReferenceField Customer;

		internal ReferenceField Class;

		internal ReferenceField SalesTaxCode;

		internal ReferenceField TaxCode;

		internal AmountField Amount;

		internal BillableStatusField BillableStatus;

		internal Boolean IsModified = false;

		public ExpenseLine()
		{
			this.Configure("ExpenseLine", 1, 1, 2);
		}

		public ExpenseLine(String z)
		{
			this.Configure("ExpenseLine", 1, 1, 2);
			this.SetValue(z);
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone shares the same field objects as the
		/// original.
		/// </summary>
		public Object Clone()
		{
			Object z = this.MemberwiseClone();
			return z;
		}

		public override String GetElementName()
		{
			String z = "ExpenseLineRet";
			return z;
		}

		/// <summary>
		/// All fields get a null owner. Both SalesTaxCode and TaxCode exist, and the version calls
		/// decide which one applies: TaxCode from CA2.0 with CA5.0 as its supported version, and
		/// SalesTaxCode from 6.0.
		/// </summary>
		protected internal override void OnInitialize()
		{
			this.ValueField2 = new StringField(null, "", "LineId", "TxnLineID", 2, 0, 0);
			this.Account = new ReferenceField(null, "", "Account", "AccountRef", 1, 1, 2);
			this.Amount = new AmountField(null, "", "Amount", "Amount", 1, 1, 2);
			this.Memo = new StringField(null, "", "Memo", "Memo", 1, 1, 2);
			this.Customer = new ReferenceField(null, "", "Customer", "CustomerRef", 1, 1, 2);
			this.Class = new ReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
			this.SalesTaxCode = new ReferenceField(null, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			this.BillableStatus = new BillableStatusField(null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
			this.TaxCode = new ReferenceField(null, "", "TaxCode", "TaxCodeRef", 1, 1, 2);
			this.BillableStatus.SetMinVersion("2.0");
			this.TaxCode.SetMinVersion("CA2.0");
			this.TaxCode.SetSupportedVersion("CA5.0");
			this.SalesTaxCode.SetMinVersion("6.0");
			// Registers three named values, Billable 1, NotBillable 2 and HasBeenBilled 3. The
			// field's initial value of 0 matches none of these names.
			this.BillableStatus.f(false);
			this.BillableStatus.f("Billable", 1);
			this.BillableStatus.f("NotBillable", 2);
			this.BillableStatus.f("HasBeenBilled", 3);
			// Nine slots for the nine appends below; each stores at FieldCount and then increments
			// it.
			this.Fields = new RequestField[9];
			this.FieldCount = 0;
			RequestField[] aa = this.Fields;
			Int32 z;
			this.FieldCount = (z = this.FieldCount) + 1;
			aa[z] = this.ValueField2;
			RequestField[] ad = this.Fields;
			this.FieldCount = (z = this.FieldCount) + 1;
			ad[z] = this.Account;
			RequestField[] ag = this.Fields;
			this.FieldCount = (z = this.FieldCount) + 1;
			ag[z] = this.Amount;
			RequestField[] aj = this.Fields;
			this.FieldCount = (z = this.FieldCount) + 1;
			aj[z] = this.Memo;
			RequestField[] am = this.Fields;
			this.FieldCount = (z = this.FieldCount) + 1;
			am[z] = this.Customer;
			RequestField[] ap = this.Fields;
			this.FieldCount = (z = this.FieldCount) + 1;
			ap[z] = this.Class;
			RequestField[] @as = this.Fields;
			this.FieldCount = (z = this.FieldCount) + 1;
			@as[z] = this.SalesTaxCode;
			RequestField[] av = this.Fields;
			this.FieldCount = (z = this.FieldCount) + 1;
			av[z] = this.BillableStatus;
			RequestField[] ay = this.Fields;
			this.FieldCount = (z = this.FieldCount) + 1;
			ay[z] = this.TaxCode;
		}

		public void SetElementName(String z)
		{
			this.Account.X(z);
		}

		public void SetAccountListId(String z)
		{
			this.Account.i(z);
		}

		public void SetValueText(String z)
		{
			this.Amount.S(z);
		}

		public void SetMemo(String z)
		{
			this.Memo.U(z);
		}

		public void SetCustomerFullName(String z)
		{
			this.Customer.X(z);
		}

		public void SetCustomerListId(String z)
		{
			this.Customer.i(z);
		}

		public void SetClassFullName(String z)
		{
			this.Class.X(z);
		}

		public void SetPrefix(String z)
		{
			this.Class.i(z);
		}

		/// <summary>
		/// Writes the same name to SalesTaxCode and TaxCode, so whichever one the version allows
		/// carries the value.
		/// </summary>
		public void SetSalesTaxCodeFullName(String z)
		{
			this.SalesTaxCode.X(z);
			this.TaxCode.X(z);
		}

		/// <summary>
		/// Passes z to both tax code fields through i, the same call that SetAccountListId and
		/// SetCustomerListId use.
		/// </summary>
		public void SetSupportedVersion(String z)
		{
			this.SalesTaxCode.i(z);
			this.TaxCode.i(z);
		}

		/// <summary>
		/// The cast makes the call go to IntField.f(Int32) rather than any other f overload on
		/// BillableStatusField.
		/// </summary>
		public void SetBillableStatus(Int32 z)
		{
			((IntField) this.BillableStatus).f(z);
		}

		public String GetCategory()
		{
			String z = this.Account.h();
			return z;
		}

		public String GetAccountFullName()
		{
			String z = this.Account.X();
			return z;
		}

		public String GetAmount()
		{
			String z = this.Amount.m();
			return z;
		}

		public String GetMemo()
		{
			String z = this.Memo.t();
			return z;
		}

		public String GetAlternateCode()
		{
			String z = this.Customer.h();
			return z;
		}

		public String GetCustomerFullName()
		{
			String z = this.Customer.X();
			return z;
		}

		public String GetPrefix()
		{
			String z = this.Class.h();
			return z;
		}

		public String HasReferenceValue()
		{
			String z = this.Class.X();
			return z;
		}

		public Int32 GetBillableStatus()
		{
			Int32 z = this.BillableStatus.m();
			return z;
		}

		/// <summary>
		/// Prefers SalesTaxCode when its value is non-empty and otherwise falls back to TaxCode. If
		/// SalesTaxCode.h() gives "" and TaxCode.h() gives "80-1", the result is "80-1".
		/// </summary>
		public String GetSalesTaxCodeListId()
		{
			String z = (this.SalesTaxCode.h().Length > 0 ? this.SalesTaxCode.h() : this.TaxCode.h());
			return z;
		}

		/// <summary>
		/// Same fallback as GetSalesTaxCodeListId, applied to the values from X.
		/// </summary>
		public String IsOwnerEmpty()
		{
			String z = (this.SalesTaxCode.X().Length > 0 ? this.SalesTaxCode.X() : this.TaxCode.X());
			return z;
		}
	}

	/// <summary>
	/// Static helper that reduces a string to one Int32 checksum.
	/// </summary>
	internal sealed class Checksum
	{
		/// <summary>
		/// Runs two running sums modulo 65521 over each character after XOR with a repeating
		/// 12-entry table. It packs them into one Int32.
		/// </summary>
		internal static Int32 ComputeChecksum(String a)
		{
			Int32[] c = new Int32[]
			{
				23,
				45,
				67,
				85,
				34,
				23,
				22,
				45,
				76,
				88,
				90,
				12
			};
			Int32 e = 1;
			Int32 f = 0;
			// Characters outside 32 to 127 are skipped, but g still advances, so the table
			// position for later characters still shifts. For "A" (65) at position 0: 65 XOR 23 =
			// 86, so e = 87 and f = 87.
			for (Int32 g = 0; g < a.Length; g++)
			{
				Int32 h = (int) a[g];
				if (h >= 32 && h <= 127)
				{
					e = (e + (h ^ c[g % c.Length])) % 65521;
					f = (f + e) % 65521;
				}
			}
			// Both sums stay below 65521, so e shifted by 12 plus f stays below 2^31 and cannot
			// overflow. For "A" the result is 87*4096 + 87 = 356439.
			Int32 i = (e << 12) + f;
			return i;
		}
	}

	/// <summary>
	/// Invoice line container; all constructor arguments go unchanged to InvoiceLineListBase.
	/// </summary>
	internal sealed class InvoiceLineList : InvoiceLineListBase
	{
		internal InvoiceLineList(Object j, String y, String z, String aa, String ab, Int32 ac, Int32 ad, Int32 ae) : base(j, y, z, aa, ab, ac, ad, ae)
		{
		}

		/// <summary>
		/// Creates Lines on the first add if it is null, then appends an InvoiceLine built from the
		/// text.
		/// </summary>
		public override void AddLine(String j)
		{
			bool y = this.Lines == null;
			if (y)
			{
				this.Lines = new ObjectList();
			}
			this.Lines.Add(new InvoiceLine(j));
		}
	}

	/// <summary>
	/// Invoice transaction. It builds on the fields of ArTransactionBase and adds payment, balance,
	/// discount, linked-transaction, finance-charge and credit-aggregate fields.
	/// </summary>
	internal sealed class Invoice : ArTransactionBase
	{
		internal AmountField AppliedAmount;

		internal AmountField BalanceRemaining;

		internal AmountField SuggestedDiscountAmount;

		internal DateField SuggestedDiscountDate;

		internal BooleanField IsPaid;

		internal LinkToTxnIdList LinkToTxnIds;

		internal InvoiceLineList InvoiceLines;

		/// <summary>
		/// These three fields are reached only through GetFinanceCharge, SetFinanceCharge and
		/// SetCreditAggregate in ResolveQueryValue.
		/// </summary>
		private BooleanField2 financeCharge;

		private AmountField balanceInHomeCurrency;

		private CreditAggregateField creditAggregate;

		internal override String Ir()
		{
			String aa = "Invoice";
			return aa;
		}

		/// <summary>
		/// Must match the slot where InitializeFields stores InvoiceLines (40).
		/// </summary>
		internal override Int32 LineGroupIndex()
		{
			Int32 aa = 40;
			return aa;
		}

		internal override Int32 PrimaryChildIndex()
		{
			Int32 aa = -1;
			return aa;
		}

		/// <summary>
		/// Calls base.InitializeFields first, because fields such as TxnId, CustomerRef and
		/// Subtotal are read from the base to fill the slots. It then replaces j with a new 50-slot
		/// array.
		/// </summary>
		protected internal override void InitializeFields()
		{
			base.InitializeFields();
			this.j = new RequestField[50];
			afg = 50;
			this.AppliedAmount = new AmountField(this, "", "AppliedAmount", "AppliedAmount", 2, 2, 0);
			this.BalanceRemaining = new AmountField(this, "", "BalanceRemaining", "BalanceRemaining", 2, 2, 0);
			this.SuggestedDiscountAmount = new AmountField(this, "", "SuggestedDiscountAmount", "SuggestedDiscountAmount", 2, 2, 0);
			this.SuggestedDiscountDate = new DateField(this, "", "SuggestedDiscountDate", "SuggestedDiscountDate", 2, 2, 0);
			this.ChildLines = new TextItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			this.IsPaid = new BooleanField(this, false, "IsPaid", "IsPaid", 2, 2, 0);
			this.AccountRef = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
			// LinkToTxnIds is set up with the element name LinkToTxnID and empty group and return
			// names, and is gated at 6.0 below.
			this.LinkToTxnIds = new LinkToTxnIdList(this, "LinkToTxnID", "", "", "", 1, 2, 2);
			this.Other = new StringField(this, "", "Other", "Other", 1, 1, 2);
			this.IsToBeEmailed = new BooleanField(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
			this.IsTaxIncluded = new BooleanField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
			this.InvoiceLines = new InvoiceLineList(this, "InvoiceLine", "InvoiceLineGroup", "InvoiceLineRet", "InvoiceLineGroupRet", 1, 1, 2);
			this.financeCharge = new BooleanField2(this, 0, "FinanceCharge", "IsFinanceCharge", 1, 2, 2);
			this.ExchangeRateDecimal = new RateField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			this.balanceInHomeCurrency = new AmountField(this, "", "BalanceInHomeCurrency", "BalanceRemainingInHomeCurrency", 2, 2, 0);
			// creditAggregate gets empty names and is gated at version 10.0. It is written only
			// through the SetCreditAggregate property.
			this.creditAggregate = new CreditAggregateField(this, "", "", "", 1, 1, 1);
			this.AccountRef.SetMinVersion("3.0");
			this.LinkToTxnIds.SetMinVersion("6.0");
			this.Other.SetMinVersion("6.0");
			this.IsToBeEmailed.SetMinVersion("6.0");
			this.IsTaxIncluded.SetMinVersion("6.0");
			this.financeCharge.SetMinVersion("8.0");
			this.ExchangeRateDecimal.SetMinVersion("8.0");
			this.balanceInHomeCurrency.SetMinVersion("8.0");
			this.creditAggregate.SetMinVersion("10.0");
			// Every index from 0 to 49 is assigned exactly once. The index, not the statement
			// order, places each field.
			this.j[0] = this.TxnId;
			this.j[1] = this.TimeCreated;
			this.j[2] = this.TimeModified;
			this.j[3] = this.EditSequence;
			this.j[4] = this.TransactionNumber;
			this.j[5] = this.CustomerRef;
			this.j[7] = this.ArAccount;
			this.j[10] = this.RefNumber;
			this.j[9] = this.TransactionDate;
			this.j[20] = this.ShipDate;
			this.j[17] = this.DueDate;
			this.j[40] = this.InvoiceLines;
			this.j[12] = this.ShippingAddress;
			this.j[11] = this.BillingAddress;
			this.j[21] = this.ShipMethod;
			this.j[22] = this.Subtotal;
			this.j[23] = this.TaxItem;
			this.j[25] = this.SalesTaxTotal;
			this.j[26] = this.AppliedAmount;
			this.j[27] = this.BalanceRemaining;
			this.j[28] = this.Memo;
			this.j[29] = this.CustomerMessage;
			this.j[30] = this.IsToBePrinted;
			this.j[18] = this.SalesRep;
			this.j[13] = this.IsPending;
			this.j[14] = this.financeCharge;
			this.j[15] = this.PoNumber;
			this.j[16] = this.Terms;
			this.j[34] = this.SuggestedDiscountAmount;
			this.j[35] = this.SuggestedDiscountDate;
			this.j[33] = this.CustomerSalesTax;
			this.j[24] = this.SalesTaxPercentage;
			this.j[19] = this.Fob;
			this.j[6] = this.Class;
			this.j[41] = this.ChildLines;
			this.j[42] = this.IsPaid;
			this.j[43] = this.Tax1Total;
			this.j[44] = this.Tax2Total;
			this.j[45] = this.ExchangeRateText;
			this.j[8] = this.AccountRef;
			this.j[31] = this.IsToBeEmailed;
			this.j[32] = this.IsTaxIncluded;
			this.j[36] = this.Other;
			this.j[38] = this.LinkToTxnIds;
			this.j[46] = this.BillingAddressBlock;
			this.j[47] = this.ShippingAddressBlock;
			this.j[37] = this.ExchangeRateDecimal;
			this.j[48] = this.Currency;
			this.j[49] = this.balanceInHomeCurrency;
			this.j[39] = this.creditAggregate;
		}

		/// <summary>
		/// G is set only when aa is an InvoiceRet; otherwise it stays unassigned. InitializeFields
		/// runs after that, and ab goes to the base.
		/// </summary>
		public Invoice(Object aa, Object ab) : base(ab)
		{
			bool ac = aa is InvoiceRet;
			if (ac)
			{
				this.G = (InvoiceRet) aa;
			}
			this.InitializeFields();
		}

		/// <summary>
		/// Throws QbRequestException 752 when this.w rejects "2.1". Invoices allow an earlier
		/// version than estimates, which need 3.0.
		/// </summary>
		protected internal override void IM()
		{
			bool aa = this.w("2.1");
			if (!aa)
			{
				throw new QbRequestException(752, "QBXMLVersion must be 2.1 or higher to modify invoices.");
			}
		}

		public String GetAppliedAmountText()
		{
			String aa = this.AppliedAmount.m();
			return aa;
		}

		/// <summary>
		/// Returns the BalanceRemaining amount.
		/// </summary>
		public String GetTermsFullName()
		{
			String aa = this.BalanceRemaining.m();
			return aa;
		}

		/// <summary>
		/// The finance charge is read and written as an Int32 through BooleanField2, starting at 0.
		/// </summary>
		public Int32 GetFinanceCharge()
		{
			Int32 aa = this.financeCharge.i();
			return aa;
		}

		public Boolean GetIsPaid()
		{
			Boolean aa = this.IsPaid.X();
			return aa;
		}

		public String GetTemplateListId()
		{
			String aa = this.AccountRef.h();
			return aa;
		}

		public String GetTemplateFullName()
		{
			String aa = this.AccountRef.X();
			return aa;
		}

		public String GetLinkToTxnIdText()
		{
			String aa = this.LinkToTxnIds.GetCurrent();
			return aa;
		}

		public ObjectList GetLinkedTxns()
		{
			ObjectList aa = this.ChildLines.GetAdditionalNoteCount();
			return aa;
		}

		public override ObjectList GetLineItems()
		{
			ObjectList aa = this.InvoiceLines.GetAdditionalNoteCount();
			return aa;
		}

		public void SetFinanceCharge(Int32 aa)
		{
			this.financeCharge.U(aa);
		}

		/// <summary>
		/// Writes to AccountRef, which holds the Template reference on invoices.
		/// </summary>
		public void SetTaxItemFullName(String aa)
		{
			this.AccountRef.X(aa);
		}

		public void SetTemplateListId(String aa)
		{
			this.AccountRef.i(aa);
		}

		/// <summary>
		/// Passes the value to LinkToTxnIds.SetExtraVersion.
		/// </summary>
		public void SetArAccountListId(String aa)
		{
			this.LinkToTxnIds.SetExtraVersion(aa);
		}

		/// <summary>
		/// Follows the same read/write pattern as the Estimate version, but without the
		/// TransactionId renames. Per-line names use the index from aa.X() on InvoiceLines, and
		/// unmatched names go to the base.
		/// </summary>
		protected internal override String ResolveQueryValue(ConfigReader aa)
		{
			Int32 ab;
			String ac;
			if (aa.L("LineItems.InventorySiteId"))
			{
				ab = aa.X();
				if (aa.y())
				{
					return ((InvoiceLine) this.InvoiceLines.GetAdditionalNoteCount().k(ab)).o();
				}
				((InvoiceLine) this.InvoiceLines.GetAdditionalNoteCount().k(ab)).w(aa.o());
			}
			else
			{
				if (aa.L("LineItems.InventorySiteName"))
				{
					ab = aa.X();
					if (aa.y())
					{
						return ((ServiceLineItem) this.InvoiceLines.GetAdditionalNoteCount().k(ab)).MarkDirty();
					}
					((InvoiceLine) this.InvoiceLines.GetAdditionalNoteCount().k(ab)).S(aa.o());
				}
				else
				{
					// SerialNumber and LotNumber are read through SerialNumberText and
					// LotNumberText on the indexed InvoiceLine, and written through CQ and CI.
					if (aa.L("LineItems.SerialNumber"))
					{
						ab = aa.X();
						if (aa.y())
						{
							return ((InvoiceLine) this.InvoiceLines.GetAdditionalNoteCount().k(ab)).SerialNumberText();
						}
						((InvoiceLine) this.InvoiceLines.GetAdditionalNoteCount().k(ab)).CQ(aa.o());
					}
					else
					{
						if (aa.L("LineItems.LotNumber"))
						{
							ab = aa.X();
							if (aa.y())
							{
								return ((InvoiceLine) this.InvoiceLines.GetAdditionalNoteCount().k(ab)).LotNumberText();
							}
							((InvoiceLine) this.InvoiceLines.GetAdditionalNoteCount().k(ab)).CI(aa.o());
						}
						else
						{
							if (aa.L("LineItems.OverrideUOMSetName"))
							{
								ab = aa.X();
								if (aa.y())
								{
									return ((InvoiceLine) this.InvoiceLines.GetAdditionalNoteCount().k(ab)).IsOwnerFlagged();
								}
								((ServiceLineItem) this.InvoiceLines.GetAdditionalNoteCount().k(ab)).SetTxnType(aa.o());
							}
							else
							{
								if (aa.L("LineItems.OverrideUOMSetId"))
								{
									ab = aa.X();
									if (aa.y())
									{
										return ((InvoiceLine) this.InvoiceLines.GetAdditionalNoteCount().k(ab)).GetCategory();
									}
									((InvoiceLine) this.InvoiceLines.GetAdditionalNoteCount().k(ab)).SetParentPrefix(aa.o());
								}
								else
								{
									// A read returns GetValueCode() turned into a string. A write
									// passes aa.k() to EnsureCount.
									if (aa.L("LinkToTxnIdCount"))
									{
										if (aa.y())
										{
											return this.LinkToTxnIds.GetValueCode() + "";
										}
										this.LinkToTxnIds.EnsureCount(aa.k());
									}
									else
									{
										// A read returns IsValidated() as a string. A write passes
										// aa.k() to SetIndex, the companion of LinkToTxnIdCount.
										if (aa.L("LinkToTxnIdIndex"))
										{
											if (aa.y())
											{
												return this.LinkToTxnIds.IsValidated() + "";
											}
											this.LinkToTxnIds.SetIndex(aa.k());
										}
										else
										{
											// Handled here only when aa.y() is false. When aa.y()
											// is true, the call falls through to the base.
											if (aa.L("SetCreditAggregate") && !aa.y())
											{
												this.creditAggregate.IK(aa.o());
											}
											else
											{
												return base.ResolveQueryValue(aa);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Every handled write ends here and returns an empty string.
			ac = "";
			return ac;
		}
	}
}
