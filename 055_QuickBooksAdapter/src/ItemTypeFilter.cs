/*
 * Provides a fixed set of shared item-type filter instances. Each is built once in the static
 * constructor with its text and passed to the TagElement base under the tag name ItemTypeFilter.
 * Parse turns caller text into one of those shared instances by comparing lowercased strings, so a
 * caller gets the same object as the named field and can compare by reference. Null or unknown
 * text does not produce a new instance; it ends in an exception built by
 * QueryErrorFactory.CreateBadRequest. ToString and GetValue both return the stored text.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class ItemTypeFilter : TagElement
	{
		/// <summary>
		/// Every static field here stays null until the static constructor assigns it. C# runs that
		/// constructor before the first access to any static member, so Parse always sees the
		/// fields set.
		/// </summary>
		public static readonly ItemTypeFilter None;

		public static readonly ItemTypeFilter AllExceptFixedAsset;

		public static readonly ItemTypeFilter Assembly;

		public static readonly ItemTypeFilter Discount;

		public static readonly ItemTypeFilter FixedAsset;

		public static readonly ItemTypeFilter Inventory;

		public static readonly ItemTypeFilter InventoryAndAssembly;

		public static readonly ItemTypeFilter NonInventory;

		public static readonly ItemTypeFilter OtherCharge;

		public static readonly ItemTypeFilter Payment;

		public static readonly ItemTypeFilter Sales;

		public static readonly ItemTypeFilter SalesTax;

		public static readonly ItemTypeFilter Service;

		/// <summary>
		/// Holds all thirteen values, upper-cased and joined by ", " in declaration order,
		/// beginning "NONE, ALLEXCEPTFIXEDASSET, ASSEMBLY". It is assigned once, at the end of the
		/// static constructor.
		/// </summary>
		private static readonly string validValues;

		private string value = "";

		/// <summary>
		/// The constructor is private, so the thirteen static fields are the only instances. The
		/// same text goes to the base as the tag value and into the field that GetValue reads.
		/// </summary>
		private ItemTypeFilter(string value) : base("ItemTypeFilter", value)
		{
			this.value = value;
		}

		public string GetValue()
		{
			string result = this.value;
			return result;
		}

		/// <summary>
		/// Matching ignores case and compares whole strings: both sides are lowercased and compared
		/// with Equals, with no trimming. For example, "salestax" does not equal "sales", so the
		/// Sales test fails and the next test returns SalesTax. " Service" with a leading space
		/// matches nothing and throws. An empty string also throws, with [] in the message.
		/// </summary>
		public static ItemTypeFilter Parse(string name)
		{
			string text;
			// A null name cannot be lowercased, so it is rejected first. This message is formatted
			// with the label EntityTypeFilterType.
			bool flag = name == null;
			checked
			{
				ItemTypeFilter result;
				if (flag)
				{
					string text2 = "500";
					string builder = "{0} parsing error. The value cannot be null.";
					object[] args = new object[1];
					args[0] = "EntityTypeFilterType";
					throw QueryErrorFactory.CreateBadRequest(text2, builder, args);
				}
				text = name.ToLower();
				// Candidates are tried in declaration order and the first equal one wins. All
				// thirteen texts differ, so at most one can match.
				bool flag2 = ItemTypeFilter.None.GetValue().ToLower().Equals(text);
				if (flag2)
				{
					result = ItemTypeFilter.None;
				}
				else
				{
					flag2 = ItemTypeFilter.AllExceptFixedAsset.GetValue().ToLower().Equals(text);
					if (flag2)
					{
						result = ItemTypeFilter.AllExceptFixedAsset;
					}
					else
					{
						flag2 = ItemTypeFilter.Assembly.GetValue().ToLower().Equals(text);
						if (flag2)
						{
							result = ItemTypeFilter.Assembly;
						}
						else
						{
							flag2 = ItemTypeFilter.Discount.GetValue().ToLower().Equals(text);
							if (flag2)
							{
								result = ItemTypeFilter.Discount;
							}
							else
							{
								flag2 = ItemTypeFilter.FixedAsset.GetValue().ToLower().Equals(text);
								if (flag2)
								{
									result = ItemTypeFilter.FixedAsset;
								}
								else
								{
									flag2 = ItemTypeFilter.Inventory.GetValue().ToLower().Equals(text);
									if (flag2)
									{
										result = ItemTypeFilter.Inventory;
									}
									else
									{
										flag2 = ItemTypeFilter.InventoryAndAssembly.GetValue().ToLower().Equals(text);
										if (flag2)
										{
											result = ItemTypeFilter.InventoryAndAssembly;
										}
										else
										{
											flag2 = ItemTypeFilter.NonInventory.GetValue().ToLower().Equals(text);
											if (flag2)
											{
												result = ItemTypeFilter.NonInventory;
											}
											else
											{
												flag2 = ItemTypeFilter.OtherCharge.GetValue().ToLower().Equals(text);
												if (flag2)
												{
													result = ItemTypeFilter.OtherCharge;
												}
												else
												{
													flag2 = ItemTypeFilter.Payment.GetValue().ToLower().Equals(text);
													if (flag2)
													{
														result = ItemTypeFilter.Payment;
													}
													else
													{
														flag2 = ItemTypeFilter.Sales.GetValue().ToLower().Equals(text);
														if (flag2)
														{
															result = ItemTypeFilter.Sales;
														}
														else
														{
															flag2 = ItemTypeFilter.SalesTax.GetValue().ToLower().Equals(text);
															if (flag2)
															{
																result = ItemTypeFilter.SalesTax;
															}
															else
															{
																flag2 = ItemTypeFilter.Service.GetValue().ToLower().Equals(text);
																if (flag2)
																{
																	result = ItemTypeFilter.Service;
																}
																else
																{
																	// This branch is reached only when none of the
																	// thirteen values matched. The message shows the
																	// name as the caller sent it, before lowercasing.
																	string text2 = "500";
																	string builder = "{0} parsing error. The value [{1}] is not recognized as a valid value.";
																	object[] args = new object[2];
																	args[0] = "ItemTypeFilterType";
																	args[1] = name;
																	throw QueryErrorFactory.CreateBadRequest(text2, builder, args);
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
				return result;
			}
		}

		public override string ToString()
		{
			string result = this.GetValue();
			return result;
		}

		static ItemTypeFilter()
		{
			// The instances are built before the list below, because the list reads each one
			// through GetValue.
			ItemTypeFilter.None = new ItemTypeFilter("None");
			ItemTypeFilter.AllExceptFixedAsset = new ItemTypeFilter("AllExceptFixedAsset");
			ItemTypeFilter.Assembly = new ItemTypeFilter("Assembly");
			ItemTypeFilter.Discount = new ItemTypeFilter("Discount");
			ItemTypeFilter.FixedAsset = new ItemTypeFilter("FixedAsset");
			ItemTypeFilter.Inventory = new ItemTypeFilter("Inventory");
			ItemTypeFilter.InventoryAndAssembly = new ItemTypeFilter("InventoryAndAssembly");
			ItemTypeFilter.NonInventory = new ItemTypeFilter("NonInventory");
			ItemTypeFilter.OtherCharge = new ItemTypeFilter("OtherCharge");
			ItemTypeFilter.Payment = new ItemTypeFilter("Payment");
			ItemTypeFilter.Sales = new ItemTypeFilter("Sales");
			ItemTypeFilter.SalesTax = new ItemTypeFilter("SalesTax");
			ItemTypeFilter.Service = new ItemTypeFilter("Service");
			// Thirteen values joined by twelve separators need 25 slots: even indexes hold values
			// and odd indexes hold ", ".
			string[] parts = new string[25];
			parts[0] = ItemTypeFilter.None.GetValue().ToUpper();
			parts[1] = ", ";
			parts[2] = ItemTypeFilter.AllExceptFixedAsset.GetValue().ToUpper();
			parts[3] = ", ";
			parts[4] = ItemTypeFilter.Assembly.GetValue().ToUpper();
			parts[5] = ", ";
			parts[6] = ItemTypeFilter.Discount.GetValue().ToUpper();
			parts[7] = ", ";
			parts[8] = ItemTypeFilter.FixedAsset.GetValue().ToUpper();
			parts[9] = ", ";
			parts[10] = ItemTypeFilter.Inventory.GetValue().ToUpper();
			parts[11] = ", ";
			parts[12] = ItemTypeFilter.InventoryAndAssembly.GetValue().ToUpper();
			parts[13] = ", ";
			parts[14] = ItemTypeFilter.NonInventory.GetValue().ToUpper();
			parts[15] = ", ";
			parts[16] = ItemTypeFilter.OtherCharge.GetValue().ToUpper();
			parts[17] = ", ";
			parts[18] = ItemTypeFilter.Payment.GetValue().ToUpper();
			parts[19] = ", ";
			parts[20] = ItemTypeFilter.Sales.GetValue().ToUpper();
			parts[21] = ", ";
			parts[22] = ItemTypeFilter.SalesTax.GetValue().ToUpper();
			parts[23] = ", ";
			parts[24] = ItemTypeFilter.Service.GetValue().ToUpper();
			ItemTypeFilter.validValues = string.Concat(parts);
		}
	}
}
