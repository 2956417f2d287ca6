/*
 * Reads one open-order element from an OfxReader into text buffers and exposes each value through
 * a getter. WriteOpenOrder must be called first: it stores the session, classifies the order from
 * the node name, and reads the type fields, the fields under "OO" and the security identifier.
 * GetFormattedName and GetTypeName depend on state that this call sets.
 */
using OfxRequests;

namespace OfxRequests
{
	internal sealed class OpenOrderWriter : OfxElementBase
	{
		/// <summary>
		/// Fills the shared static arrays, so each new instance rewrites them with the same eleven
		/// tag/name pairs. Index i in typeTags matches index i in typeNames.
		/// </summary>
		public OpenOrderWriter()
		{
			int index = 0;
			typeTags[index] = "OOBUYDEBT";
			typeNames[index++] = "Buy Debt";
			typeTags[index] = "OOBUYMF";
			typeNames[index++] = "Buy Mutual Fund";
			typeTags[index] = "OOBUYOPT";
			typeNames[index++] = "Buy Option";
			typeTags[index] = "OOBUYOTHER";
			typeNames[index++] = "Buy Other";
			typeTags[index] = "OOBUYSTOCK";
			typeNames[index++] = "Buy Stock";
			typeTags[index] = "OOSELLDEBT";
			typeNames[index++] = "Sell Debt";
			typeTags[index] = "OOSELLMF";
			typeNames[index++] = "Sell Mutual Fund";
			typeTags[index] = "OOSELLOPT";
			typeNames[index++] = "Sell Option";
			typeTags[index] = "OOSELLOTHER";
			typeNames[index++] = "Sell Other";
			typeTags[index] = "OOSELLSTOCK";
			typeNames[index++] = "Sell Stock";
			typeTags[index] = "SWITCHMF";
			typeNames[index++] = "Switch to Mutual Fund";
		}

		public void WriteOpenOrder(OfxReader reader, OfxSession session)
		{
			TextBuffer nodeName = new TextBuffer();
			this.session = session;
			this.sourceId.set(reader.getCurrentId());
			nodeName.set(reader.getNodeName());
			int index;
			// Any node name containing "OTHER" maps to 255. So OOBUYOTHER and OOSELLOTHER both
			// report "Other" instead of their array entries "Buy Other" and "Sell Other".
			if (nodeName.contains("OTHER"))
			{
				this.typeIndex = 255;
			}
			else
			{
				// Takes the first tag contained in the node name. If none matches, typeIndex keeps
				// its earlier value, which is 255 for a fresh instance.
				for (index = 0; index < 11; ++index)
				{
					if (nodeName.contains(typeTags[index]))
					{
						this.typeIndex = index;
						break;
					}
				}
			}
			// These three optional fields are read at the order element's own level, before moving
			// into "OO".
			OfxElementBase.ReadField(reader, "BUYTYPE", this.buyType, false);
			OfxElementBase.ReadField(reader, "SELLTYPE", this.sellType, false);
			OfxElementBase.ReadField(reader, "UNITTYPE", this.unitType, false);
			reader.moveTo("OO");
			OfxElementBase.ReadRequiredField(reader, "DTPLACED", this.datePlaced);
			OfxElementBase.ReadRequiredField(reader, "DURATION", this.duration);
			OfxElementBase.ReadRequiredField(reader, "FITID", this.fitId);
			OfxElementBase.ReadField(reader, "MEMO", this.memo, false);
			OfxElementBase.ReadRequiredField(reader, "RESTRICTION", this.restriction);
			OfxElementBase.ReadRequiredField(reader, "SUBACCT", this.subAccount);
			OfxElementBase.ReadRequiredField(reader, "UNITS", this.units);
			reader.moveTo("SECID/UNIQUEIDTYPE");
			// Builds the identifier as "UNIQUEIDTYPE:UNIQUEID", for example "TYPE:ID".
			this.securityId.set(reader.getPath());
			this.securityId.append(":");
			reader.moveTo("../UNIQUEID");
			this.securityId.append(reader.getPath());
			// "../.." climbs from UNIQUEID past SECID back to "OO", and ".." then leaves "OO",
			// returning to the order element the reader started on.
			reader.moveTo("../..");
			reader.moveTo("..");
		}

		public string GetSourceId()
		{
			string result = this.sourceId.toString();
			return result;
		}

		public string GetBuyType()
		{
			string result = this.buyType.toString();
			return result;
		}

		public string GetDuration()
		{
			string result = this.duration.toString();
			return result;
		}

		public string GetFitId()
		{
			string result = this.fitId.toString();
			return result;
		}

		public string GetMemo()
		{
			string result = this.memo.toString();
			return result;
		}

		public string GetRestriction()
		{
			string result = this.restriction.toString();
			return result;
		}

		public string GetSecurityId()
		{
			string result = this.securityId.toString();
			return result;
		}

		public string GetSellType()
		{
			string result = this.sellType.toString();
			return result;
		}

		public string GetSubAccount()
		{
			string result = this.subAccount.toString();
			return result;
		}

		public string GetUnits()
		{
			string result = this.units.toString();
			return result;
		}

		public string GetUnitType()
		{
			string result = this.unitType.toString();
			return result;
		}

		/// <summary>
		/// Returns "" until WriteOpenOrder has supplied a session. After that, the session formats
		/// the placed date, using formattedDate as its buffer.
		/// </summary>
		public string GetFormattedName()
		{
			string result;
			if (session == null)
			{
				result = "";
			}
			else
			{
				result = this.session.FormatDateText(this.formattedDate, this.datePlaced.toString());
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

		private TextBuffer sourceId = new TextBuffer();
		private TextBuffer buyType = new TextBuffer();
		private TextBuffer datePlaced = new TextBuffer();
		private TextBuffer formattedDate = new TextBuffer();
		private TextBuffer duration = new TextBuffer();
		private TextBuffer fitId = new TextBuffer();
		private TextBuffer memo = new TextBuffer();
		private TextBuffer restriction = new TextBuffer();
		private TextBuffer securityId = new TextBuffer();
		private TextBuffer sellType = new TextBuffer();
		private TextBuffer subAccount = new TextBuffer();
		private TextBuffer units = new TextBuffer();
		private TextBuffer unitType = new TextBuffer();
		private static string[] typeTags = new string[11];
		private static string[] typeNames = new string[11];
		/// <summary>
		/// Set to 255 to mean "Other" or not yet classified.
		/// </summary>
		private int typeIndex = 255;
		private OfxSession session = null;
	}
}
