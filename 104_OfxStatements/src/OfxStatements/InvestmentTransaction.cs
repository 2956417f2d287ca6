/*
 * Holds one investment transaction read from an OFX response and turns its type into a
 * description. ReadTransaction takes a reader positioned on the transaction element and records
 * its path and element name. It then reads the fields through one of four layouts, chosen by which
 * child elements exist. The owning request is kept so the formatted getters can format the total
 * and the dates; until ReadTransaction runs, those getters return empty strings. The static name
 * and description tables are shared by all instances and indexed together.
 */
namespace OfxStatements
{
	internal sealed class InvestmentTransaction : OfxElement
	{
		private TextBuffer sourceId = new TextBuffer();
		private TextBuffer tradeDate = new TextBuffer();
		private TextBuffer tradeDateBuffer = new TextBuffer();
		private TextBuffer settleDate = new TextBuffer();
		private TextBuffer settleDateBuffer = new TextBuffer();
		private TextBuffer fitId = new TextBuffer();
		private TextBuffer correctFitId = new TextBuffer();
		private TextBuffer correctAction = new TextBuffer();
		private TextBuffer memo = new TextBuffer();
		private TextBuffer name = new TextBuffer();
		private TextBuffer securityId = new TextBuffer();
		private TextBuffer subAccountFund = new TextBuffer();
		private TextBuffer subAccountSecurity = new TextBuffer();
		private TextBuffer total = new TextBuffer();
		private TextBuffer unitPrice = new TextBuffer();
		private TextBuffer units = new TextBuffer();
		/// <summary>
		/// Parallel tables: typeNames[i] is an element name and typeDescriptions[i] its text. The
		/// static constructor fills both with 21 entries.
		/// </summary>
		private static string[] typeNames = new string[21];
		private static string[] typeDescriptions = new string[21];
		/// <summary>
		/// 255 marks a type with no table entry, for which Description returns Other.
		/// </summary>
		private int typeIndex = 255;
		/// <summary>
		/// Set by ReadTransaction and used only by the formatted getters.
		/// </summary>
		private OfxRequest request = null;
		/// <summary>
		/// Fills both tables in step. index++ appears only on the description line, so each name
		/// and its description share an index. The order here fixes each type's index, from BUYDEBT
		/// at 0 to INVBANKTRAN at 20.
		/// </summary>
		static InvestmentTransaction()
		{
			int index = 0;
			InvestmentTransaction.typeNames[index] = "BUYDEBT";
			InvestmentTransaction.typeDescriptions[index++] = "Buy debt security";
			InvestmentTransaction.typeNames[index] = "BUYMF";
			InvestmentTransaction.typeDescriptions[index++] = "Buy mutual fund";
			InvestmentTransaction.typeNames[index] = "BUYOPT";
			InvestmentTransaction.typeDescriptions[index++] = "Buy option";
			InvestmentTransaction.typeNames[index] = "BUYOTHER";
			InvestmentTransaction.typeDescriptions[index++] = "Buy other security type";
			InvestmentTransaction.typeNames[index] = "BUYSTOCK";
			InvestmentTransaction.typeDescriptions[index++] = "Buy stock";
			InvestmentTransaction.typeNames[index] = "CLOSUREOPT";
			InvestmentTransaction.typeDescriptions[index++] = "Close a position for an option";
			InvestmentTransaction.typeNames[index] = "INCOME";
			InvestmentTransaction.typeDescriptions[index++] = "Investment income realized as cash into the investment account";
			InvestmentTransaction.typeNames[index] = "INVEXPENSE";
			InvestmentTransaction.typeDescriptions[index++] = "Misc. investment expense that is associated with a specific security";
			InvestmentTransaction.typeNames[index] = "JRNLFUND";
			InvestmentTransaction.typeDescriptions[index++] = "Journaling cash holdings between sub-accounts";
			InvestmentTransaction.typeNames[index] = "JRNLSEC";
			InvestmentTransaction.typeDescriptions[index++] = "Journaling security holdings between sub-accounts";
			InvestmentTransaction.typeNames[index] = "MARGININTEREST";
			InvestmentTransaction.typeDescriptions[index++] = "Margin interest expense";
			InvestmentTransaction.typeNames[index] = "REINVEST";
			InvestmentTransaction.typeDescriptions[index++] = "Reinvestment of income";
			InvestmentTransaction.typeNames[index] = "RETOFCAP";
			InvestmentTransaction.typeDescriptions[index++] = "Return of capital";
			InvestmentTransaction.typeNames[index] = "SELLDEBT";
			InvestmentTransaction.typeDescriptions[index++] = "Sell debt security";
			InvestmentTransaction.typeNames[index] = "SELLMF";
			InvestmentTransaction.typeDescriptions[index++] = "Sell mutual fund";
			InvestmentTransaction.typeNames[index] = "SELLOPT";
			InvestmentTransaction.typeDescriptions[index++] = "Sell option";
			InvestmentTransaction.typeNames[index] = "SELLOTHER";
			InvestmentTransaction.typeDescriptions[index++] = "Sell other type of security";
			InvestmentTransaction.typeNames[index] = "SELLSTOCK";
			InvestmentTransaction.typeDescriptions[index++] = "Sell stock";
			InvestmentTransaction.typeNames[index] = "SPLIT";
			InvestmentTransaction.typeDescriptions[index++] = "Stock or Mutual Fund Split";
			InvestmentTransaction.typeNames[index] = "TRANSFER";
			InvestmentTransaction.typeDescriptions[index++] = "Transfer holdings";
			InvestmentTransaction.typeNames[index] = "INVBANKTRAN";
			InvestmentTransaction.typeDescriptions[index++] = "Banking transaction";
		}
		/// <summary>
		/// The reader must be on the transaction element itself: its path becomes the source
		/// identifier, and its name becomes the type.
		/// </summary>
		public void ReadTransaction(OfxReader reader, OfxRequest owner)
		{
			TextBuffer typeName = new TextBuffer();
			this.request = owner;
			this.sourceId.SetText(reader.GetPath());
			typeName.SetText(reader.GetElementName());
			// OTHER maps straight to 255; any other name is searched in the table. SELLSTOCK, for
			// example, matches at index 17. A name with no match leaves typeIndex unchanged, which
			// is 255 for a new instance.
			bool skip = !typeName.IsEqualTo("OTHER");
			int index;
			if (!skip)
			{
				this.typeIndex = 255;
			}
			else
			{
				for (index = 0; index < 21; index++)
				{
					skip = !typeName.IsEqualTo(InvestmentTransaction.typeNames[index]);
					if (!skip)
					{
						this.typeIndex = index;
						break;
					}
				}
			}
			// In the buy and sell layouts the amounts sit inside INVBUY or INVSELL, with INVTRAN
			// below that. After reading, the navigator climbs two levels to return to the
			// transaction element.
			skip = !reader.HasElement("INVBUY") && !reader.HasElement("INVSELL");
			if (!skip)
			{
				skip = !reader.HasElement("INVBUY");
				if (!skip)
				{
					reader.MoveTo("INVBUY");
				}
				else
				{
					reader.MoveTo("INVSELL");
				}
				this.ReadSecurityId(reader);
				OfxElement.WriteElement(reader, "UNITS", this.units);
				OfxElement.WriteElement(reader, "UNITPRICE", this.unitPrice);
				OfxElement.WriteElement(reader, "TOTAL", this.total);
				OfxElement.WriteElement(reader, "SUBACCTFUND", this.subAccountFund);
				OfxElement.WriteElement(reader, "SUBACCTSEC", this.subAccountSecurity);
				reader.MoveTo("INVTRAN");
				OfxElement.WriteElement(reader, "FITID", this.fitId);
				OfxElement.WriteElement(reader, "DTTRADE", this.tradeDate);
				OfxElement.WriteElement(reader, "DTSETTLE", this.settleDate, false);
				OfxElement.WriteElement(reader, "MEMO", this.memo, false);
				reader.MoveTo("../..");
			}
			else
			{
				// In this layout INVTRAN sits directly under the transaction. Its identity fields
				// are read inside it, then the amounts and security are read from the transaction
				// level.
				skip = !reader.HasElement("INVTRAN");
				if (!skip)
				{
					reader.MoveTo("INVTRAN");
					OfxElement.WriteElement(reader, "FITID", this.fitId);
					OfxElement.WriteElement(reader, "DTTRADE", this.tradeDate);
					OfxElement.WriteElement(reader, "DTSETTLE", this.settleDate, false);
					OfxElement.WriteElement(reader, "MEMO", this.memo, false);
					reader.MoveTo("..");
					OfxElement.WriteElement(reader, "UNITS", this.units, false);
					OfxElement.WriteElement(reader, "SUBACCTSEC", this.subAccountSecurity, false);
					OfxElement.WriteElement(reader, "TOTAL", this.total, false);
					OfxElement.WriteElement(reader, "UNITPRICE", this.unitPrice, false);
					OfxElement.WriteElement(reader, "SUBACCTFUND", this.subAccountFund, false);
					this.ReadSecurityId(reader);
				}
				else
				{
					// This layout reads DTPOSTED into tradeDate and TRNAMT into total, along with
					// the correction fields that ResolveParameter serves, and then reads
					// SUBACCTFUND one level up.
					skip = !reader.HasElement("");
					if (!skip)
					{
						reader.MoveTo("");
						OfxElement.WriteElement(reader, "DTPOSTED", this.tradeDate);
						OfxElement.WriteElement(reader, "FITID", this.fitId);
						OfxElement.WriteElement(reader, "CORRECTFITID", this.correctFitId, false);
						OfxElement.WriteElement(reader, "CORRECTACTION", this.correctAction, false);
						OfxElement.WriteElement(reader, "MEMO", this.memo, false);
						OfxElement.WriteElement(reader, "NAME", this.name, false);
						OfxElement.WriteElement(reader, "TRNAMT", this.total);
						reader.MoveTo("..");
						OfxElement.WriteElement(reader, "SUBACCTFUND", this.subAccountFund);
					}
					else
					{
						// With none of the probed children present, only the security and amount
						// fields are read, directly from the transaction element.
						this.ReadSecurityId(reader);
						OfxElement.WriteElement(reader, "UNITS", this.units, false);
						OfxElement.WriteElement(reader, "TOTAL", this.total, false);
						OfxElement.WriteElement(reader, "UNITPRICE", this.unitPrice, false);
						OfxElement.WriteElement(reader, "SUBACCTFUND", this.subAccountFund, false);
						OfxElement.WriteElement(reader, "SUBACCTSEC", this.subAccountSecurity, false);
					}
				}
			}
		}
		/// <summary>
		/// Builds securityId as the id type, a colon, then the id, so a type of CUSIP and an id of
		/// 123456789 give CUSIP:123456789. With no SECID the buffer is left as it was.
		/// </summary>
		private void ReadSecurityId(OfxReader reader)
		{
			bool skip = !reader.HasElement("SECID");
			if (!skip)
			{
				OfxElement.WriteElement(reader, "SECID/UNIQUEIDTYPE", this.securityId);
				this.securityId.Append(":");
				OfxElement.WriteElement(reader, "UNIQUEID", this.securityId, true, false);
				// Steps back out of SECID so that later reads are made from the caller's level.
				reader.MoveTo("..");
			}
		}
		public string SourceIdentifier()
		{
			string result = this.sourceId.GetText();
			return result;
		}
		public string FitId()
		{
			string result = this.fitId.GetText();
			return result;
		}
		public string CorrectFitId()
		{
			string result = this.correctFitId.GetText();
			return result;
		}
		public string CorrectAction()
		{
			string result = this.correctAction.GetText();
			return result;
		}
		public string Memo()
		{
			string result = this.memo.GetText();
			return result;
		}
		public string Name()
		{
			string result = this.name.GetText();
			return result;
		}
		public string SecurityId()
		{
			string result = this.securityId.GetText();
			return result;
		}
		public string SubAccountFund()
		{
			string result = this.subAccountFund.GetText();
			return result;
		}
		public string SubAccountSecurity()
		{
			string result = this.subAccountSecurity.GetText();
			return result;
		}
		public string UnitPrice()
		{
			string result = this.unitPrice.GetText();
			return result;
		}
		public string Units()
		{
			string result = this.units.GetText();
			return result;
		}
		/// <summary>
		/// Returns empty text until ReadTransaction has stored the request; after that, the request
		/// formats the raw TOTAL text.
		/// </summary>
		public string FormattedTotal()
		{
			bool skip = this.request == null;
			string result;
			if (!skip)
			{
				result = this.request.FormatCurrency(this.total.GetText());
			}
			else
			{
				result = "";
			}
			return result;
		}
		/// <summary>
		/// The trade date and the settle date each have their own scratch buffer for
		/// FormatDateValue. In the DTPOSTED layout, tradeDate holds the posted date.
		/// </summary>
		public string FormattedTradeDate()
		{
			bool skip = this.request == null;
			string result;
			if (!skip)
			{
				result = this.request.FormatDateValue(this.tradeDateBuffer, this.tradeDate.GetText());
			}
			else
			{
				result = "";
			}
			return result;
		}
		public string FormattedSettleDate()
		{
			bool skip = this.request == null;
			string result;
			if (!skip)
			{
				result = this.request.FormatDateValue(this.settleDateBuffer, this.settleDate.GetText());
			}
			else
			{
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Looks up the description by typeIndex, so typeIndex 6 gives the INCOME description; 255
		/// gives Other.
		/// </summary>
		public string Description()
		{
			bool skip = this.typeIndex == 255;
			string result;
			if (!skip)
			{
				result = InvestmentTransaction.typeDescriptions[this.typeIndex];
			}
			else
			{
				result = "Other";
			}
			return result;
		}
	}
}
