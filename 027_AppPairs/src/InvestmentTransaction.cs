/*
 * Holds one investment transaction read from a response node, with text buffers for ids, dates,
 * amounts and sub-accounts. Parse records the owning request and the node's raw content, then maps
 * the action name through a static 21-entry table to a type index. It then reads fields according
 * to which child is present: INVBUY or INVSELL, INVTRAN, another wrapper, or none. Formatted
 * getters delegate to the owning request, so they return empty text until Parse has set it.
 * GetTypeDescription turns the index back into text, with 255 standing for Other.
 */
namespace App.Pairs
{
	internal sealed class InvestmentTransaction : OfxElement
	{
		/// <summary>
		/// Parallel tables: actionCodes[i] is the name matched in Parse and actionDescriptions[i]
		/// is the text returned for index i. Both must keep the same order and length 21, which is
		/// the loop bound in Parse.
		/// </summary>
		private static string[] actionCodes = new string[21];

		private static string[] actionDescriptions = new string[21];

		/// <summary>
		/// Filled from reader.R() at the start of Parse and returned unchanged by GetRawContent.
		/// </summary>
		private TextBuffer rawContent;

		private TextBuffer tradeDate;

		/// <summary>
		/// Scratch buffers passed to the request's J together with the stored trade and settle
		/// dates when formatting.
		/// </summary>
		private TextBuffer tradeDateBuffer;

		private TextBuffer settleDate;

		private TextBuffer settleDateBuffer;

		private TextBuffer fitId;

		private TextBuffer correctFitId;

		private TextBuffer correctAction;

		private TextBuffer memo;

		private TextBuffer name;

		/// <summary>
		/// Receives UNIQUEIDTYPE, then a ":" through B, then UNIQUEID, all within SECID.
		/// </summary>
		private TextBuffer uniqueId;

		private TextBuffer subAccountFund;

		private TextBuffer subAccountSec;

		private TextBuffer total;

		private TextBuffer unitPrice;

		private TextBuffer units;

		/// <summary>
		/// Index into the two tables, or 255 for OTHER or for an action that matches no code. A new
		/// instance starts at 255.
		/// </summary>
		private int typeIndex;

		/// <summary>
		/// Owning request, set by Parse. While it is null, the formatted getters return empty
		/// strings.
		/// </summary>
		private StatementRequestBase request;

		static InvestmentTransaction()
		{
			// The index++ on each description line keeps every code and its description in the
			// same slot.
			int index = 0;
			InvestmentTransaction.actionCodes[index] = "BUYDEBT";
			InvestmentTransaction.actionDescriptions[index++] = "Buy debt security";
			InvestmentTransaction.actionCodes[index] = "BUYMF";
			InvestmentTransaction.actionDescriptions[index++] = "Buy mutual fund";
			InvestmentTransaction.actionCodes[index] = "BUYOPT";
			InvestmentTransaction.actionDescriptions[index++] = "Buy option";
			InvestmentTransaction.actionCodes[index] = "BUYOTHER";
			InvestmentTransaction.actionDescriptions[index++] = "Buy other security type";
			InvestmentTransaction.actionCodes[index] = "BUYSTOCK";
			InvestmentTransaction.actionDescriptions[index++] = "Buy stock";
			InvestmentTransaction.actionCodes[index] = "CLOSUREOPT";
			InvestmentTransaction.actionDescriptions[index++] = "Close a position for an option";
			InvestmentTransaction.actionCodes[index] = "INCOME";
			InvestmentTransaction.actionDescriptions[index++] = "Investment income realized as cash into the investment account";
			InvestmentTransaction.actionCodes[index] = "INVEXPENSE";
			InvestmentTransaction.actionDescriptions[index++] = "Misc. investment expense that is associated with a specific security";
			InvestmentTransaction.actionCodes[index] = "JRNLFUND";
			InvestmentTransaction.actionDescriptions[index++] = "Journaling cash holdings between sub-accounts";
			InvestmentTransaction.actionCodes[index] = "JRNLSEC";
			InvestmentTransaction.actionDescriptions[index++] = "Journaling security holdings between sub-accounts";
			InvestmentTransaction.actionCodes[index] = "MARGININTEREST";
			InvestmentTransaction.actionDescriptions[index++] = "Margin interest expense";
			InvestmentTransaction.actionCodes[index] = "REINVEST";
			InvestmentTransaction.actionDescriptions[index++] = "Reinvestment of income";
			InvestmentTransaction.actionCodes[index] = "RETOFCAP";
			InvestmentTransaction.actionDescriptions[index++] = "Return of capital";
			InvestmentTransaction.actionCodes[index] = "SELLDEBT";
			InvestmentTransaction.actionDescriptions[index++] = "Sell debt security";
			InvestmentTransaction.actionCodes[index] = "SELLMF";
			InvestmentTransaction.actionDescriptions[index++] = "Sell mutual fund";
			InvestmentTransaction.actionCodes[index] = "SELLOPT";
			InvestmentTransaction.actionDescriptions[index++] = "Sell option";
			InvestmentTransaction.actionCodes[index] = "SELLOTHER";
			InvestmentTransaction.actionDescriptions[index++] = "Sell other type of security";
			InvestmentTransaction.actionCodes[index] = "SELLSTOCK";
			InvestmentTransaction.actionDescriptions[index++] = "Sell stock";
			InvestmentTransaction.actionCodes[index] = "SPLIT";
			InvestmentTransaction.actionDescriptions[index++] = "Stock or Mutual Fund Split";
			InvestmentTransaction.actionCodes[index] = "TRANSFER";
			InvestmentTransaction.actionDescriptions[index++] = "Transfer holdings";
			InvestmentTransaction.actionCodes[index] = "INVBANKTRAN";
			InvestmentTransaction.actionDescriptions[index++] = "Banking transaction";
		}
		public InvestmentTransaction()
		{
			this.rawContent = new TextBuffer();
			this.tradeDate = new TextBuffer();
			this.tradeDateBuffer = new TextBuffer();
			this.settleDate = new TextBuffer();
			this.settleDateBuffer = new TextBuffer();
			this.fitId = new TextBuffer();
			this.correctFitId = new TextBuffer();
			this.correctAction = new TextBuffer();
			this.memo = new TextBuffer();
			this.name = new TextBuffer();
			this.uniqueId = new TextBuffer();
			this.subAccountFund = new TextBuffer();
			this.subAccountSec = new TextBuffer();
			this.total = new TextBuffer();
			this.unitPrice = new TextBuffer();
			this.units = new TextBuffer();
			this.typeIndex = 255;
			this.request = null;
		}
		public void Parse(OfxReader reader, StatementRequestBase owner)
		{
			checked
			{
				TextBuffer action = new TextBuffer();
				this.request = owner;
				this.rawContent.i(reader.R());
				action.i(reader.L());
				// OTHER is tested first and keeps 255. Otherwise the first code in table order for
				// which j returns true sets the index. If none does, typeIndex keeps its previous
				// value, which is 255 for a new instance.
				if (action.j("OTHER"))
				{
					this.typeIndex = 255;
				}
				else
				{
					int i = 0;
					while (i < 21)
					{
						if (action.j(InvestmentTransaction.actionCodes[i]))
						{
							this.typeIndex = i;
							break;
						}
						i++;
					}
				}
				// In this form the security id and trade figures are read inside INVBUY or
				// INVSELL, then the nested INVTRAN. Afterwards ../.. climbs out of both levels to
				// the transaction node.
				if (reader.G("INVBUY") || reader.G("INVSELL"))
				{
					if (reader.G("INVBUY"))
					{
						reader.oL("INVBUY");
					}
					else
					{
						reader.oL("INVSELL");
					}
					this.ReadSecurityId(reader);
					OfxElement.WriteElement(reader, "UNITS", this.units);
					OfxElement.WriteElement(reader, "UNITPRICE", this.unitPrice);
					OfxElement.WriteElement(reader, "TOTAL", this.total);
					OfxElement.WriteElement(reader, "SUBACCTFUND", this.subAccountFund);
					OfxElement.WriteElement(reader, "SUBACCTSEC", this.subAccountSec);
					reader.oL("INVTRAN");
					OfxElement.WriteElement(reader, "FITID", this.fitId);
					OfxElement.WriteElement(reader, "DTTRADE", this.tradeDate);
					OfxElement.WriteOptionalElement(reader, "DTSETTLE", this.settleDate, false);
					OfxElement.WriteOptionalElement(reader, "MEMO", this.memo, false);
					reader.oL("../..");
				}
				else if (reader.G("INVTRAN"))
				{
					// In this form the code leaves INVTRAN with ".." before reading the optional
					// figures and security id at the transaction level.
					reader.oL("INVTRAN");
					OfxElement.WriteElement(reader, "FITID", this.fitId);
					OfxElement.WriteElement(reader, "DTTRADE", this.tradeDate);
					OfxElement.WriteOptionalElement(reader, "DTSETTLE", this.settleDate, false);
					OfxElement.WriteOptionalElement(reader, "MEMO", this.memo, false);
					reader.oL("..");
					OfxElement.WriteOptionalElement(reader, "UNITS", this.units, false);
					OfxElement.WriteOptionalElement(reader, "SUBACCTSEC", this.subAccountSec, false);
					OfxElement.WriteOptionalElement(reader, "TOTAL", this.total, false);
					OfxElement.WriteOptionalElement(reader, "UNITPRICE", this.unitPrice, false);
					OfxElement.WriteOptionalElement(reader, "SUBACCTFUND", this.subAccountFund, false);
					this.ReadSecurityId(reader);
				}
				else if (reader.G(""))
				{
					reader.oL("");
					// In this form DTPOSTED fills tradeDate and TRNAMT fills total, so the
					// formatted trade date and total then read those values.
					OfxElement.WriteElement(reader, "DTPOSTED", this.tradeDate);
					OfxElement.WriteElement(reader, "FITID", this.fitId);
					OfxElement.WriteOptionalElement(reader, "CORRECTFITID", this.correctFitId, false);
					OfxElement.WriteOptionalElement(reader, "CORRECTACTION", this.correctAction, false);
					OfxElement.WriteOptionalElement(reader, "MEMO", this.memo, false);
					OfxElement.WriteOptionalElement(reader, "NAME", this.name, false);
					OfxElement.WriteElement(reader, "TRNAMT", this.total);
					reader.oL("..");
					OfxElement.WriteElement(reader, "SUBACCTFUND", this.subAccountFund);
				}
				else
				{
					// With no known wrapper, the security id and optional figures are read
					// directly from the transaction node.
					this.ReadSecurityId(reader);
					OfxElement.WriteOptionalElement(reader, "UNITS", this.units, false);
					OfxElement.WriteOptionalElement(reader, "TOTAL", this.total, false);
					OfxElement.WriteOptionalElement(reader, "UNITPRICE", this.unitPrice, false);
					OfxElement.WriteOptionalElement(reader, "SUBACCTFUND", this.subAccountFund, false);
					OfxElement.WriteOptionalElement(reader, "SUBACCTSEC", this.subAccountSec, false);
				}
			}
		}
		/// <summary>
		/// When SECID is absent this does nothing and uniqueId keeps its earlier content. Otherwise
		/// the reads happen within SECID and ".." steps back out.
		/// </summary>
		private void ReadSecurityId(OfxReader reader)
		{
			checked
			{
				if (reader.G("SECID"))
				{
					OfxElement.WriteElement(reader, "SECID/UNIQUEIDTYPE", this.uniqueId);
					this.uniqueId.B(":");
					OfxElement.WriteElementChecked(reader, "UNIQUEID", this.uniqueId, true, false);
					reader.oL("..");
				}
			}
		}
		public string GetRawContent()
		{
			string result = this.rawContent.R();
			return result;
		}
		public string GetFitId()
		{
			string result = this.fitId.R();
			return result;
		}
		public string GetCorrectFitId()
		{
			string result = this.correctFitId.R();
			return result;
		}
		public string GetCorrectAction()
		{
			string result = this.correctAction.R();
			return result;
		}
		public string GetMemo()
		{
			string result = this.memo.R();
			return result;
		}
		public string GetName()
		{
			string result = this.name.R();
			return result;
		}
		public string GetUniqueId()
		{
			string result = this.uniqueId.R();
			return result;
		}
		public string GetSubAccountFund()
		{
			string result = this.subAccountFund.R();
			return result;
		}
		public string GetSubAccountSec()
		{
			string result = this.subAccountSec.R();
			return result;
		}
		public string GetUnitPrice()
		{
			string result = this.unitPrice.R();
			return result;
		}
		public string GetUnits()
		{
			string result = this.units.R();
			return result;
		}
		/// <summary>
		/// The total is formatted by the owning request's SO; an empty string comes back while
		/// request is null.
		/// </summary>
		public string GetFormattedTotal()
		{
			string result;
			if (this.request == null)
			{
				result = "";
			}
			else
			{
				result = this.request.SO(this.total.R());
			}
			return result;
		}
		/// <summary>
		/// tradeDate may hold DTTRADE or DTPOSTED, depending on which form Parse found.
		/// </summary>
		public string GetFormattedTradeDate()
		{
			string result;
			if (this.request == null)
			{
				result = "";
			}
			else
			{
				result = this.request.J(this.tradeDateBuffer, this.tradeDate.R());
			}
			return result;
		}
		public string GetFormattedSettleDate()
		{
			string result;
			if (this.request == null)
			{
				result = "";
			}
			else
			{
				result = this.request.J(this.settleDateBuffer, this.settleDate.R());
			}
			return result;
		}
		/// <summary>
		/// 255 yields Other; any other index reads actionDescriptions, for example index 4
		/// (BUYSTOCK) gives Buy stock.
		/// </summary>
		public string GetTypeDescription()
		{
			checked
			{
				string result;
				if (this.typeIndex == 255)
				{
					result = "Other";
				}
				else
				{
					result = InvestmentTransaction.actionDescriptions[this.typeIndex];
				}
				return result;
			}
		}
	}
}
