/*
 * Provides twenty-eight shared transaction-type filter instances, each built once in the static
 * constructor with its text and handed to the TagElement base under the tag TxnTypeFilter. Parse
 * maps caller text to the matching shared object by comparing whole strings with case ignored. Its
 * results can therefore be added to a ReportTxnTypeFilter and compared against the named fields.
 * Null or unknown text ends in a bad-request error from QueryErrorFactory. ToString returns the
 * same text as GetValue, and the static constructor also builds an upper-case list of every value.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class TxnTypeFilter : TagElement
	{
		/// <summary>
		/// All static fields are null until the static constructor runs. C# runs it before the
		/// first use of any static member, so Parse and outside readers always see the fields
		/// assigned.
		/// </summary>
		public static readonly TxnTypeFilter All;

		/// <summary>
		/// The text keeps its capitals as written, "ARRefundCreditCard". Parse lowercases it to
		/// "arrefundcreditcard" when comparing, so a caller's "ArRefundCreditCard" matches too.
		/// </summary>
		public static readonly TxnTypeFilter ARRefundCreditCard;

		public static readonly TxnTypeFilter Bill;

		public static readonly TxnTypeFilter BillPaymentCheck;

		public static readonly TxnTypeFilter BillPaymentCreditCard;

		public static readonly TxnTypeFilter BuildAssembly;

		public static readonly TxnTypeFilter Charge;

		public static readonly TxnTypeFilter Check;

		public static readonly TxnTypeFilter CreditCardCharge;

		public static readonly TxnTypeFilter CreditCardCredit;

		public static readonly TxnTypeFilter CreditMemo;

		public static readonly TxnTypeFilter Deposit;

		public static readonly TxnTypeFilter Estimate;

		public static readonly TxnTypeFilter InventoryAdjustment;

		public static readonly TxnTypeFilter Invoice;

		public static readonly TxnTypeFilter ItemReceipt;

		public static readonly TxnTypeFilter JournalEntry;

		public static readonly TxnTypeFilter LiabilityAdjustment;

		public static readonly TxnTypeFilter Paycheck;

		public static readonly TxnTypeFilter PayrollLiabilityCheck;

		public static readonly TxnTypeFilter PurchaseOrder;

		public static readonly TxnTypeFilter ReceivePayment;

		public static readonly TxnTypeFilter SalesOrder;

		public static readonly TxnTypeFilter SalesReceipt;

		public static readonly TxnTypeFilter SalesTaxPaymentCheck;

		public static readonly TxnTypeFilter Transfer;

		public static readonly TxnTypeFilter VendorCredit;

		/// <summary>
		/// Appears in the valid-values list as "YTDADJUSTMENT". In Parse, "YtdAdjustment"
		/// lowercases to the same "ytdadjustment" and matches.
		/// </summary>
		public static readonly TxnTypeFilter YTDAdjustment;

		/// <summary>
		/// Holds all twenty-eight values, upper-cased and joined by ", " in declaration order. It
		/// runs from "ALL, ARREFUNDCREDITCARD, BILL" through to "VENDORCREDIT, YTDADJUSTMENT".
		/// </summary>
		private static readonly string validValues;

		/// <summary>
		/// Starts out null, but the constructor can only be called inside this class. Each of its
		/// twenty-eight calls passes a non-null literal, so every shared instance ends up with
		/// text.
		/// </summary>
		private string value = null;

		/// <summary>
		/// The constructor is private, so the twenty-eight static fields are the only instances.
		/// The text goes both to the base as the tag value and to the field that GetValue reads.
		/// </summary>
		private TxnTypeFilter(string value) : base("TxnTypeFilter", value)
		{
			this.value = value;
		}

		public string GetValue()
		{
			string result = this.value;
			return result;
		}

		/// <summary>
		/// Returns the static instance whose text equals the input when case is ignored, with no
		/// trimming and no partial matching. Example: "creditcardcredit" fails Check and
		/// CreditCardCharge, whose lowercased texts differ, and returns CreditCardCredit. "Credit"
		/// matches nothing and throws with [Credit] in the message, and an empty string throws with
		/// [].
		/// </summary>
		public static TxnTypeFilter Parse(string name)
		{
			string text;
			bool flag = name == null;
			checked
			{
				TxnTypeFilter result;
				// Null is rejected before ToLower, which would throw on a null reference. This
				// message uses the label TxnTypeFilterType and carries no value.
				if (flag)
				{
					string text2 = "500";
					string builder = "{0} parsing error. The value cannot be null.";
					object[] args = new object[1];
					args[0] = "TxnTypeFilterType";
					throw QueryErrorFactory.CreateBadRequest(text2, builder, args);
				}
				// The input is lowercased once here; each test lowercases only the candidate's
				// stored text.
				text = name.ToLower();
				// Candidates follow declaration order and the first equal one wins. All
				// twenty-eight texts differ, so the order only affects cost; for example,
				// "ytdadjustment" reaches the last test after twenty-seven misses.
				bool flag2 = TxnTypeFilter.All.GetValue().ToLower().Equals(text);
				if (flag2)
				{
					result = TxnTypeFilter.All;
				}
				else
				{
					flag2 = TxnTypeFilter.ARRefundCreditCard.GetValue().ToLower().Equals(text);
					if (flag2)
					{
						result = TxnTypeFilter.ARRefundCreditCard;
					}
					else
					{
						flag2 = TxnTypeFilter.Bill.GetValue().ToLower().Equals(text);
						if (flag2)
						{
							result = TxnTypeFilter.Bill;
						}
						else
						{
							// "billpaymentcheck" has already failed the Bill test, because Equals
							// compares whole strings. Shorter names tested earlier therefore never
							// capture longer ones.
							flag2 = TxnTypeFilter.BillPaymentCheck.GetValue().ToLower().Equals(text);
							if (flag2)
							{
								result = TxnTypeFilter.BillPaymentCheck;
							}
							else
							{
								flag2 = TxnTypeFilter.BillPaymentCreditCard.GetValue().ToLower().Equals(text);
								if (flag2)
								{
									result = TxnTypeFilter.BillPaymentCreditCard;
								}
								else
								{
									flag2 = TxnTypeFilter.BuildAssembly.GetValue().ToLower().Equals(text);
									if (flag2)
									{
										result = TxnTypeFilter.BuildAssembly;
									}
									else
									{
										flag2 = TxnTypeFilter.Charge.GetValue().ToLower().Equals(text);
										if (flag2)
										{
											result = TxnTypeFilter.Charge;
										}
										else
										{
											flag2 = TxnTypeFilter.Check.GetValue().ToLower().Equals(text);
											if (flag2)
											{
												result = TxnTypeFilter.Check;
											}
											else
											{
												flag2 = TxnTypeFilter.CreditCardCharge.GetValue().ToLower().Equals(text);
												if (flag2)
												{
													result = TxnTypeFilter.CreditCardCharge;
												}
												else
												{
													flag2 = TxnTypeFilter.CreditCardCredit.GetValue().ToLower().Equals(text);
													if (flag2)
													{
														result = TxnTypeFilter.CreditCardCredit;
													}
													else
													{
														flag2 = TxnTypeFilter.CreditMemo.GetValue().ToLower().Equals(text);
														if (flag2)
														{
															result = TxnTypeFilter.CreditMemo;
														}
														else
														{
															flag2 = TxnTypeFilter.Deposit.GetValue().ToLower().Equals(text);
															if (flag2)
															{
																result = TxnTypeFilter.Deposit;
															}
															else
															{
																flag2 = TxnTypeFilter.Estimate.GetValue().ToLower().Equals(text);
																if (flag2)
																{
																	result = TxnTypeFilter.Estimate;
																}
																else
																{
																	flag2 = TxnTypeFilter.InventoryAdjustment.GetValue().ToLower().Equals(text);
																	if (flag2)
																	{
																		result = TxnTypeFilter.InventoryAdjustment;
																	}
																	else
																	{
																		flag2 = TxnTypeFilter.Invoice.GetValue().ToLower().Equals(text);
																		if (flag2)
																		{
																			result = TxnTypeFilter.Invoice;
																		}
																		else
																		{
																			flag2 = TxnTypeFilter.ItemReceipt.GetValue().ToLower().Equals(text);
																			if (flag2)
																			{
																				result = TxnTypeFilter.ItemReceipt;
																			}
																			else
																			{
																				flag2 = TxnTypeFilter.JournalEntry.GetValue().ToLower().Equals(text);
																				if (flag2)
																				{
																					result = TxnTypeFilter.JournalEntry;
																				}
																				else
																				{
																					flag2 = TxnTypeFilter.LiabilityAdjustment.GetValue().ToLower().Equals(text);
																					if (flag2)
																					{
																						result = TxnTypeFilter.LiabilityAdjustment;
																					}
																					else
																					{
																						// "paycheck" and "payrollliabilitycheck" are
																						// separate whole strings, so each input reaches only
																						// its own branch.
																						flag2 = TxnTypeFilter.Paycheck.GetValue().ToLower().Equals(text);
																						if (flag2)
																						{
																							result = TxnTypeFilter.Paycheck;
																						}
																						else
																						{
																							flag2 = TxnTypeFilter.PayrollLiabilityCheck.GetValue().ToLower().Equals(text);
																							if (flag2)
																							{
																								result = TxnTypeFilter.PayrollLiabilityCheck;
																							}
																							else
																							{
																								flag2 = TxnTypeFilter.PurchaseOrder.GetValue().ToLower().Equals(text);
																								if (flag2)
																								{
																									result = TxnTypeFilter.PurchaseOrder;
																								}
																								else
																								{
																									flag2 = TxnTypeFilter.ReceivePayment.GetValue().ToLower().Equals(text);
																									if (flag2)
																									{
																										result = TxnTypeFilter.ReceivePayment;
																									}
																									else
																									{
																										flag2 = TxnTypeFilter.SalesOrder.GetValue().ToLower().Equals(text);
																										if (flag2)
																										{
																											result = TxnTypeFilter.SalesOrder;
																										}
																										else
																										{
																											flag2 = TxnTypeFilter.SalesReceipt.GetValue().ToLower().Equals(text);
																											if (flag2)
																											{
																												result = TxnTypeFilter.SalesReceipt;
																											}
																											else
																											{
																												flag2 = TxnTypeFilter.SalesTaxPaymentCheck.GetValue().ToLower().Equals(text);
																												if (flag2)
																												{
																													result = TxnTypeFilter.SalesTaxPaymentCheck;
																												}
																												else
																												{
																													flag2 = TxnTypeFilter.Transfer.GetValue().ToLower().Equals(text);
																													if (flag2)
																													{
																														result = TxnTypeFilter.Transfer;
																													}
																													else
																													{
																														flag2 = TxnTypeFilter.VendorCredit.GetValue().ToLower().Equals(text);
																														if (flag2)
																														{
																															result = TxnTypeFilter.VendorCredit;
																														}
																														else
																														{
																															// The final candidate uses the inverted test: a miss
																															// throws, and a match falls through to assign
																															// YTDAdjustment.
																															flag2 = TxnTypeFilter.YTDAdjustment.GetValue().ToLower().Equals(text);
																															if (!flag2)
																															{
																																string text2 = "500";
																																string builder = "{0} parsing error. The value [{1}] is not recognized as a valid value.";
																																object[] args = new object[2];
																																args[0] = "TxnTypeFilterType";
																																// The caller's original text, before lowercasing,
																																// goes into the message.
																																args[1] = name;
																																throw QueryErrorFactory.CreateBadRequest(text2, builder, args);
																															}
																															result = TxnTypeFilter.YTDAdjustment;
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
				// Reached only when result holds one of the shared instances; every other path has
				// thrown.
				return result;
			}
		}

		/// <summary>
		/// Returns the same text as GetValue, so formatting a filter as a string shows, for
		/// example, "SalesReceipt".
		/// </summary>
		public override string ToString()
		{
			string result = this.GetValue();
			return result;
		}

		/// <summary>
		/// The instances are built first because the valid-values list below reads each one through
		/// GetValue. Building the list before the instances would dereference null fields.
		/// </summary>
		static TxnTypeFilter()
		{
			// Each text is spelled exactly like its field name; Parse compares against these
			// texts, not the field names.
			TxnTypeFilter.All = new TxnTypeFilter("All");
			TxnTypeFilter.ARRefundCreditCard = new TxnTypeFilter("ARRefundCreditCard");
			TxnTypeFilter.Bill = new TxnTypeFilter("Bill");
			TxnTypeFilter.BillPaymentCheck = new TxnTypeFilter("BillPaymentCheck");
			TxnTypeFilter.BillPaymentCreditCard = new TxnTypeFilter("BillPaymentCreditCard");
			TxnTypeFilter.BuildAssembly = new TxnTypeFilter("BuildAssembly");
			TxnTypeFilter.Charge = new TxnTypeFilter("Charge");
			TxnTypeFilter.Check = new TxnTypeFilter("Check");
			TxnTypeFilter.CreditCardCharge = new TxnTypeFilter("CreditCardCharge");
			TxnTypeFilter.CreditCardCredit = new TxnTypeFilter("CreditCardCredit");
			TxnTypeFilter.CreditMemo = new TxnTypeFilter("CreditMemo");
			TxnTypeFilter.Deposit = new TxnTypeFilter("Deposit");
			TxnTypeFilter.Estimate = new TxnTypeFilter("Estimate");
			TxnTypeFilter.InventoryAdjustment = new TxnTypeFilter("InventoryAdjustment");
			TxnTypeFilter.Invoice = new TxnTypeFilter("Invoice");
			TxnTypeFilter.ItemReceipt = new TxnTypeFilter("ItemReceipt");
			TxnTypeFilter.JournalEntry = new TxnTypeFilter("JournalEntry");
			TxnTypeFilter.LiabilityAdjustment = new TxnTypeFilter("LiabilityAdjustment");
			TxnTypeFilter.Paycheck = new TxnTypeFilter("Paycheck");
			TxnTypeFilter.PayrollLiabilityCheck = new TxnTypeFilter("PayrollLiabilityCheck");
			TxnTypeFilter.PurchaseOrder = new TxnTypeFilter("PurchaseOrder");
			TxnTypeFilter.ReceivePayment = new TxnTypeFilter("ReceivePayment");
			TxnTypeFilter.SalesOrder = new TxnTypeFilter("SalesOrder");
			TxnTypeFilter.SalesReceipt = new TxnTypeFilter("SalesReceipt");
			TxnTypeFilter.SalesTaxPaymentCheck = new TxnTypeFilter("SalesTaxPaymentCheck");
			TxnTypeFilter.Transfer = new TxnTypeFilter("Transfer");
			TxnTypeFilter.VendorCredit = new TxnTypeFilter("VendorCredit");
			TxnTypeFilter.YTDAdjustment = new TxnTypeFilter("YTDAdjustment");
			// Twenty-eight values and twenty-seven separators need 55 slots: even indexes take
			// values and odd indexes take ", ".
			string[] parts = new string[55];
			parts[0] = TxnTypeFilter.All.GetValue().ToUpper();
			parts[1] = ", ";
			parts[2] = TxnTypeFilter.ARRefundCreditCard.GetValue().ToUpper();
			parts[3] = ", ";
			parts[4] = TxnTypeFilter.Bill.GetValue().ToUpper();
			parts[5] = ", ";
			parts[6] = TxnTypeFilter.BillPaymentCheck.GetValue().ToUpper();
			parts[7] = ", ";
			parts[8] = TxnTypeFilter.BillPaymentCreditCard.GetValue().ToUpper();
			parts[9] = ", ";
			parts[10] = TxnTypeFilter.BuildAssembly.GetValue().ToUpper();
			parts[11] = ", ";
			parts[12] = TxnTypeFilter.Charge.GetValue().ToUpper();
			parts[13] = ", ";
			parts[14] = TxnTypeFilter.Check.GetValue().ToUpper();
			parts[15] = ", ";
			parts[16] = TxnTypeFilter.CreditCardCharge.GetValue().ToUpper();
			parts[17] = ", ";
			parts[18] = TxnTypeFilter.CreditCardCredit.GetValue().ToUpper();
			parts[19] = ", ";
			parts[20] = TxnTypeFilter.CreditMemo.GetValue().ToUpper();
			parts[21] = ", ";
			parts[22] = TxnTypeFilter.Deposit.GetValue().ToUpper();
			parts[23] = ", ";
			parts[24] = TxnTypeFilter.Estimate.GetValue().ToUpper();
			parts[25] = ", ";
			parts[26] = TxnTypeFilter.InventoryAdjustment.GetValue().ToUpper();
			parts[27] = ", ";
			parts[28] = TxnTypeFilter.Invoice.GetValue().ToUpper();
			parts[29] = ", ";
			parts[30] = TxnTypeFilter.ItemReceipt.GetValue().ToUpper();
			parts[31] = ", ";
			parts[32] = TxnTypeFilter.JournalEntry.GetValue().ToUpper();
			parts[33] = ", ";
			parts[34] = TxnTypeFilter.LiabilityAdjustment.GetValue().ToUpper();
			parts[35] = ", ";
			parts[36] = TxnTypeFilter.Paycheck.GetValue().ToUpper();
			parts[37] = ", ";
			parts[38] = TxnTypeFilter.PayrollLiabilityCheck.GetValue().ToUpper();
			parts[39] = ", ";
			parts[40] = TxnTypeFilter.PurchaseOrder.GetValue().ToUpper();
			parts[41] = ", ";
			parts[42] = TxnTypeFilter.ReceivePayment.GetValue().ToUpper();
			parts[43] = ", ";
			parts[44] = TxnTypeFilter.SalesOrder.GetValue().ToUpper();
			parts[45] = ", ";
			parts[46] = TxnTypeFilter.SalesReceipt.GetValue().ToUpper();
			parts[47] = ", ";
			parts[48] = TxnTypeFilter.SalesTaxPaymentCheck.GetValue().ToUpper();
			parts[49] = ", ";
			parts[50] = TxnTypeFilter.Transfer.GetValue().ToUpper();
			parts[51] = ", ";
			parts[52] = TxnTypeFilter.VendorCredit.GetValue().ToUpper();
			parts[53] = ", ";
			parts[54] = TxnTypeFilter.YTDAdjustment.GetValue().ToUpper();
			// The last slot holds a value, so the joined string has no trailing separator.
			TxnTypeFilter.validValues = string.Concat(parts);
		}
	}
}
