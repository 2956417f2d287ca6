/*
 * Reads one investment-position element from an OfxReader into text buffers and exposes each value
 * through a getter. WritePosition must be called first: it stores the session, classifies the
 * position from the node name, and reads the INVPOS fields and security identifier when an INVPOS
 * child is present. The formatted getters return "" until a session has been stored.
 */
using OfxRequests;

namespace OfxRequests
{
	internal sealed class PositionWriter : OfxElementBase
	{
		/// <summary>
		/// Rewrites the shared static arrays on every construction. typeTags and typeNames are
		/// paired by index.
		/// </summary>
		public PositionWriter()
		{
			int index = 0;
			typeTags[index] = "POSDEBT";
			typeNames[index++] = "Debt";
			typeTags[index] = "POSMF";
			typeNames[index++] = "Mutual Fund";
			typeTags[index] = "POSOPT";
			typeNames[index++] = "Option";
			typeTags[index] = "POSOTHER";
			typeNames[index++] = "Other";
			typeTags[index] = "POSSTOCK";
			typeNames[index++] = "Stock";
			index = 0;
			positionSides[index++] = "SHORT";
			positionSides[index++] = "LONG";
			index = 0;
			accountTypes[index++] = "CASH";
			accountTypes[index++] = "MARGIN";
			accountTypes[index++] = "SHORT";
			accountTypes[index++] = "OTHER";
		}

		public void WritePosition(OfxReader reader, OfxSession session)
		{
			TextBuffer nodeName = new TextBuffer();
			this.session = session;
			this.asOf.set(reader.getCurrentId());
			nodeName.set(reader.getNodeName());
			int index;
			// "POSOTHER" contains "OTHER", so it maps to 255 ("Other"), which gives the same text
			// as typeNames[3].
			if (nodeName.contains("OTHER"))
			{
				this.typeIndex = 255;
			}
			else
			{
				// Takes the first contained tag. If none matches, the previous typeIndex is kept.
				for (index = 0; index < 5; ++index)
				{
					if (nodeName.contains(typeTags[index]))
					{
						this.typeIndex = index;
						break;
					}
				}
			}
			// Without an INVPOS child, none of the fields below are read, and they keep whatever
			// values they held before.
			if (reader.isStartParent("INVPOS"))
			{
				reader.moveTo("INVPOS");
				OfxElementBase.ReadRequiredField(reader, "HELDINACCT", this.heldInAccount);
				OfxElementBase.ReadRequiredField(reader, "MKTVAL", this.marketValue);
				OfxElementBase.ReadField(reader, "MEMO", this.memo, false);
				OfxElementBase.ReadRequiredField(reader, "POSTYPE", this.positionType);
				OfxElementBase.ReadRequiredField(reader, "UNITPRICE", this.unitPrice);
				OfxElementBase.ReadRequiredField(reader, "UNITS", this.units);
				OfxElementBase.ReadRequiredField(reader, "DTPRICEASOF", this.priceAsOf);
				reader.moveTo("SECID/UNIQUEIDTYPE");
				// Forms "UNIQUEIDTYPE:UNIQUEID". The moves that follow climb from UNIQUEID to
				// INVPOS and then to the position element.
				this.securityId.set(reader.getPath());
				this.securityId.append(":");
				reader.moveTo("../UNIQUEID");
				this.securityId.append(reader.getPath());
				reader.moveTo("../..");
				reader.moveTo("..");
			}
		}

		public string GetAsOf()
		{
			string result = this.asOf.toString();
			return result;
		}

		public string GetHeldInAccount()
		{
			string result = this.heldInAccount.toString();
			return result;
		}

		public string GetMemo()
		{
			string result = this.memo.toString();
			return result;
		}

		public string GetPositionType()
		{
			string result = this.positionType.toString();
			return result;
		}

		public string GetSecurityId()
		{
			string result = this.securityId.toString();
			return result;
		}

		public string GetUnitPrice()
		{
			string result = this.unitPrice.toString();
			return result;
		}

		public string GetUnits()
		{
			string result = this.units.toString();
			return result;
		}

		/// <summary>
		/// Despite its name, this formats the market value through the session's FormatAmount. It
		/// returns "" when no session is set.
		/// </summary>
		public string GetCurrencyCode()
		{
			string result;
			if (this.session == null)
			{
				result = "";
			}
			else
			{
				result = this.session.FormatAmount(this.marketValue.toString());
			}
			return result;
		}

		/// <summary>
		/// Despite its name, this formats the price-as-of date through the session, using
		/// formattedDate as its buffer. It returns "" when no session is set.
		/// </summary>
		public string GetCurrencyName()
		{
			string result;
			if (this.session == null)
			{
				result = "";
			}
			else
			{
				result = this.session.FormatDateText(this.formattedDate, this.priceAsOf.toString());
			}
			return result;
		}

		/// <summary>
		/// Maps 255 to "Other". Any other index selects the matching entry in typeNames.
		/// </summary>
		public string GetTypeName()
		{
			string result;
			if (this.typeIndex == 255)
			{
				result = "Other";
			}
			else
			{
				result = typeNames[this.typeIndex];
			}
			return result;
		}

		private TextBuffer heldInAccount = new TextBuffer();
		private TextBuffer asOf = new TextBuffer();
		private TextBuffer priceAsOf = new TextBuffer();
		private TextBuffer formattedDate = new TextBuffer();
		private TextBuffer marketValue = new TextBuffer();
		private TextBuffer memo = new TextBuffer();
		private TextBuffer positionType = new TextBuffer();
		private TextBuffer securityId = new TextBuffer();
		private TextBuffer unitPrice = new TextBuffer();
		private TextBuffer units = new TextBuffer();
		private static string[] typeTags = new string[5];
		private static string[] typeNames = new string[5];
		private static string[] positionSides = new string[2];
		private static string[] accountTypes = new string[4];
		private int typeIndex = 255;
		private OfxSession session = null;
	}
}
