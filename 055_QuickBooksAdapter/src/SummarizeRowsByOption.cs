/*
 * Lists the grouping choices shared by the row and column summarize filters as twenty-nine static
 * instances, each holding only its text. Unlike the filter classes, it does not derive from
 * TagElement, so it carries no tag of its own. SummarizeRowsByFilter and SummarizeColumnsByFilter
 * wrap it and pass its GetValue text to the writer. Parse turns caller text into the matching
 * shared instance by comparing whole strings with case ignored, and throws a QueryErrorFactory
 * bad-request error otherwise. Both wrappers treat None as the inactive value.
 */
using System;

namespace QuickBooksAdapter
{
	/// <summary>
	/// No equality operator is defined, so the wrappers' != None checks compare references. Only
	/// the shared None field, such as the one Parse returns for "none", counts as inactive; an
	/// object made with new SummarizeRowsByOption("None") is a different reference and counts as
	/// active.
	/// </summary>
	internal sealed class SummarizeRowsByOption
	{
		/// <summary>
		/// Static field initializers run in textual order before any static member is used, so
		/// every field below is set by the time Parse reads it. Both wrappers start out holding
		/// None.
		/// </summary>
		public static readonly SummarizeRowsByOption None = new SummarizeRowsByOption("None");

		public static readonly SummarizeRowsByOption Account = new SummarizeRowsByOption("Account");

		public static readonly SummarizeRowsByOption BalanceSheet = new SummarizeRowsByOption("BalanceSheet");

		public static readonly SummarizeRowsByOption Class = new SummarizeRowsByOption("Class");

		public static readonly SummarizeRowsByOption Customer = new SummarizeRowsByOption("Customer");

		public static readonly SummarizeRowsByOption CustomerType = new SummarizeRowsByOption("CustomerType");

		public static readonly SummarizeRowsByOption Day = new SummarizeRowsByOption("Day");

		public static readonly SummarizeRowsByOption Employee = new SummarizeRowsByOption("Employee");

		/// <summary>
		/// Each text keeps its capitals exactly as written. Parse lowercases both sides when
		/// comparing, so "fourweek" and "FOURWEEK" both return FourWeek.
		/// </summary>
		public static readonly SummarizeRowsByOption FourWeek = new SummarizeRowsByOption("FourWeek");

		public static readonly SummarizeRowsByOption HalfMonth = new SummarizeRowsByOption("HalfMonth");

		public static readonly SummarizeRowsByOption IncomeStatement = new SummarizeRowsByOption("IncomeStatement");

		public static readonly SummarizeRowsByOption ItemDetail = new SummarizeRowsByOption("ItemDetail");

		public static readonly SummarizeRowsByOption ItemType = new SummarizeRowsByOption("ItemType");

		public static readonly SummarizeRowsByOption Month = new SummarizeRowsByOption("Month");

		public static readonly SummarizeRowsByOption Payee = new SummarizeRowsByOption("Payee");

		public static readonly SummarizeRowsByOption PaymentMethod = new SummarizeRowsByOption("PaymentMethod");

		public static readonly SummarizeRowsByOption PayrollItemDetail = new SummarizeRowsByOption("PayrollItemDetail");

		public static readonly SummarizeRowsByOption Quarter = new SummarizeRowsByOption("Quarter");

		public static readonly SummarizeRowsByOption SalesRep = new SummarizeRowsByOption("SalesRep");

		public static readonly SummarizeRowsByOption SalesTaxCode = new SummarizeRowsByOption("SalesTaxCode");

		public static readonly SummarizeRowsByOption ShipMethod = new SummarizeRowsByOption("ShipMethod");

		public static readonly SummarizeRowsByOption TaxLine = new SummarizeRowsByOption("TaxLine");

		public static readonly SummarizeRowsByOption Terms = new SummarizeRowsByOption("Terms");

		public static readonly SummarizeRowsByOption TotalOnly = new SummarizeRowsByOption("TotalOnly");

		public static readonly SummarizeRowsByOption TwoWeek = new SummarizeRowsByOption("TwoWeek");

		public static readonly SummarizeRowsByOption Vendor = new SummarizeRowsByOption("Vendor");

		public static readonly SummarizeRowsByOption VendorType = new SummarizeRowsByOption("VendorType");

		public static readonly SummarizeRowsByOption Week = new SummarizeRowsByOption("Week");

		public static readonly SummarizeRowsByOption Year = new SummarizeRowsByOption("Year");

		/// <summary>
		/// Returns the shared instance whose text equals the input when case is ignored. Both
		/// strings are lowercased and compared whole, with no trimming, so a part of a name never
		/// matches. Example: "customertype" misses "customer" (Customer is tested first, but the
		/// strings differ in length) and returns CustomerType. "week " with a trailing space
		/// matches nothing and throws.
		/// </summary>
		public static SummarizeRowsByOption Parse(string name)
		{
			string text;
			bool flag = name == null;
			checked
			{
				SummarizeRowsByOption result;
				// Null is rejected before ToLower, which would otherwise throw on a null
				// reference. This message uses the label SummarizeRowsBy and has no value slot.
				if (flag)
				{
					string text2 = "500";
					string builder = "{0} parsing error. The value cannot be null.";
					object[] args = new object[1];
					args[0] = "SummarizeRowsBy";
					throw QueryErrorFactory.CreateBadRequest(text2, builder, args);
				}
				// The input is lowercased once here; each branch lowercases only the candidate's
				// stored text.
				text = name.ToLower();
				// Tests run in declaration order and the first match wins. All twenty-nine texts
				// are distinct, so the order only changes how many comparisons run; for example,
				// "year" needs all twenty-nine.
				bool flag2 = SummarizeRowsByOption.None.GetValue().ToLower().Equals(text);
				if (flag2)
				{
					result = SummarizeRowsByOption.None;
				}
				else
				{
					flag2 = SummarizeRowsByOption.Account.GetValue().ToLower().Equals(text);
					if (flag2)
					{
						result = SummarizeRowsByOption.Account;
					}
					else
					{
						flag2 = SummarizeRowsByOption.BalanceSheet.GetValue().ToLower().Equals(text);
						if (flag2)
						{
							result = SummarizeRowsByOption.BalanceSheet;
						}
						else
						{
							flag2 = SummarizeRowsByOption.Class.GetValue().ToLower().Equals(text);
							if (flag2)
							{
								result = SummarizeRowsByOption.Class;
							}
							else
							{
								flag2 = SummarizeRowsByOption.Customer.GetValue().ToLower().Equals(text);
								if (flag2)
								{
									result = SummarizeRowsByOption.Customer;
								}
								else
								{
									flag2 = SummarizeRowsByOption.CustomerType.GetValue().ToLower().Equals(text);
									if (flag2)
									{
										result = SummarizeRowsByOption.CustomerType;
									}
									else
									{
										flag2 = SummarizeRowsByOption.Day.GetValue().ToLower().Equals(text);
										if (flag2)
										{
											result = SummarizeRowsByOption.Day;
										}
										else
										{
											flag2 = SummarizeRowsByOption.Employee.GetValue().ToLower().Equals(text);
											if (flag2)
											{
												result = SummarizeRowsByOption.Employee;
											}
											else
											{
												flag2 = SummarizeRowsByOption.FourWeek.GetValue().ToLower().Equals(text);
												if (flag2)
												{
													result = SummarizeRowsByOption.FourWeek;
												}
												else
												{
													flag2 = SummarizeRowsByOption.HalfMonth.GetValue().ToLower().Equals(text);
													if (flag2)
													{
														result = SummarizeRowsByOption.HalfMonth;
													}
													else
													{
														flag2 = SummarizeRowsByOption.IncomeStatement.GetValue().ToLower().Equals(text);
														if (flag2)
														{
															result = SummarizeRowsByOption.IncomeStatement;
														}
														else
														{
															flag2 = SummarizeRowsByOption.ItemDetail.GetValue().ToLower().Equals(text);
															if (flag2)
															{
																result = SummarizeRowsByOption.ItemDetail;
															}
															else
															{
																flag2 = SummarizeRowsByOption.ItemType.GetValue().ToLower().Equals(text);
																if (flag2)
																{
																	result = SummarizeRowsByOption.ItemType;
																}
																else
																{
																	flag2 = SummarizeRowsByOption.Month.GetValue().ToLower().Equals(text);
																	if (flag2)
																	{
																		result = SummarizeRowsByOption.Month;
																	}
																	else
																	{
																		flag2 = SummarizeRowsByOption.Payee.GetValue().ToLower().Equals(text);
																		if (flag2)
																		{
																			result = SummarizeRowsByOption.Payee;
																		}
																		else
																		{
																			flag2 = SummarizeRowsByOption.PaymentMethod.GetValue().ToLower().Equals(text);
																			if (flag2)
																			{
																				result = SummarizeRowsByOption.PaymentMethod;
																			}
																			else
																			{
																				flag2 = SummarizeRowsByOption.PayrollItemDetail.GetValue().ToLower().Equals(text);
																				if (flag2)
																				{
																					result = SummarizeRowsByOption.PayrollItemDetail;
																				}
																				else
																				{
																					flag2 = SummarizeRowsByOption.Quarter.GetValue().ToLower().Equals(text);
																					if (flag2)
																					{
																						result = SummarizeRowsByOption.Quarter;
																					}
																					else
																					{
																						flag2 = SummarizeRowsByOption.SalesRep.GetValue().ToLower().Equals(text);
																						if (flag2)
																						{
																							result = SummarizeRowsByOption.SalesRep;
																						}
																						else
																						{
																							flag2 = SummarizeRowsByOption.SalesTaxCode.GetValue().ToLower().Equals(text);
																							if (flag2)
																							{
																								result = SummarizeRowsByOption.SalesTaxCode;
																							}
																							else
																							{
																								flag2 = SummarizeRowsByOption.ShipMethod.GetValue().ToLower().Equals(text);
																								if (flag2)
																								{
																									result = SummarizeRowsByOption.ShipMethod;
																								}
																								else
																								{
																									flag2 = SummarizeRowsByOption.TaxLine.GetValue().ToLower().Equals(text);
																									if (flag2)
																									{
																										result = SummarizeRowsByOption.TaxLine;
																									}
																									else
																									{
																										flag2 = SummarizeRowsByOption.Terms.GetValue().ToLower().Equals(text);
																										if (flag2)
																										{
																											result = SummarizeRowsByOption.Terms;
																										}
																										else
																										{
																											// "totalonly" must match the whole stored text;
																											// input "total" fails here as well and eventually
																											// throws.
																											flag2 = SummarizeRowsByOption.TotalOnly.GetValue().ToLower().Equals(text);
																											if (flag2)
																											{
																												result = SummarizeRowsByOption.TotalOnly;
																											}
																											else
																											{
																												flag2 = SummarizeRowsByOption.TwoWeek.GetValue().ToLower().Equals(text);
																												if (flag2)
																												{
																													result = SummarizeRowsByOption.TwoWeek;
																												}
																												else
																												{
																													flag2 = SummarizeRowsByOption.Vendor.GetValue().ToLower().Equals(text);
																													if (flag2)
																													{
																														result = SummarizeRowsByOption.Vendor;
																													}
																													else
																													{
																														flag2 = SummarizeRowsByOption.VendorType.GetValue().ToLower().Equals(text);
																														if (flag2)
																														{
																															result = SummarizeRowsByOption.VendorType;
																														}
																														else
																														{
																															// Plain "week" reaches this test after failing
																															// TwoWeek and FourWeek, because a whole-string test
																															// never treats it as part of a longer name.
																															// Likewise, "twoweek" was already caught above and
																															// never reaches Week.
																															flag2 = SummarizeRowsByOption.Week.GetValue().ToLower().Equals(text);
																															if (flag2)
																															{
																																result = SummarizeRowsByOption.Week;
																															}
																															else
																															{
																																// The last candidate is tested with the condition
																																// inverted: a miss throws, and a match falls through
																																// to assign Year.
																																flag2 = SummarizeRowsByOption.Year.GetValue().ToLower().Equals(text);
																																if (!flag2)
																																{
																																	string text2 = "500";
																																	string builder = "{0} parsing error. The value [{1}] is not recognized as a valid value.";
																																	object[] args = new object[2];
																																	args[0] = "SummarizeRowsBy";
																																	args[1] = name;
																																	// The message shows the value as the caller sent it,
																																	// before lowercasing, for example "[Weekly]".
																																	throw QueryErrorFactory.CreateBadRequest(text2, builder, args);
																																}
																																result = SummarizeRowsByOption.Year;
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
				}
				// Every path that reaches this return has set result to one of the static
				// instances; every other path has thrown.
				return result;
			}
		}

		/// <summary>
		/// Set only by the constructor and not reassigned in this class; GetValue returns it
		/// unchanged.
		/// </summary>
		private string value = "";

		/// <summary>
		/// The constructor is public, so callers can create instances beyond the static set. Parse
		/// never returns such an instance, and it is not reference-equal to any shared field.
		/// </summary>
		public SummarizeRowsByOption(string value)
		{
			this.value = value;
		}

		/// <summary>
		/// Returns the text exactly as given to the constructor, for example "PayrollItemDetail".
		/// The wrappers send this text as their element body.
		/// </summary>
		public string GetValue()
		{
			string result = this.value;
			return result;
		}
	}
}
