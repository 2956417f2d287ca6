/*
 * Reads one security-information element from an OfxReader into text buffers and exposes each
 * value through a getter. WriteSecurityInfo classifies the element from its node name, then moves
 * to "SECINFO". There it reads the asset class, the descriptive fields and the "TYPE:ID" security
 * identifier, and finally moves back up.
 */
using OfxRequests;

namespace OfxRequests
{
	internal sealed class SecurityInfoWriter : OfxElementBase
	{
		/// <summary>
		/// Fills the shared static arrays on every construction. infoTags and infoNames are paired
		/// by index.
		/// </summary>
		public SecurityInfoWriter()
		{
			int index = 0;
			infoTags[index] = "DEBTINFO";
			infoNames[index++] = "Debt information";
			infoTags[index] = "MFINFO";
			infoNames[index++] = "Mutual fund information";
			infoTags[index] = "OPTINFO";
			infoNames[index++] = "Option information";
			infoTags[index] = "OTHERINFO";
			infoNames[index++] = "Other information";
			infoTags[index] = "STOCKINFO";
			infoNames[index++] = "Stock information";
		}

		public void WriteSecurityInfo(OfxReader reader)
		{
			TextBuffer nodeName = new TextBuffer();
			this.asOf.set(reader.getCurrentId());
			nodeName.set(reader.getNodeName());
			int index;
			// "OTHERINFO" maps to 255. Other names take the first contained tag, and an unmatched
			// name keeps the previous typeIndex.
			if (nodeName.contains("OTHERINFO"))
			{
				this.typeIndex = 255;
			}
			else
			{
				for (index = 0; index < 5; ++index)
				{
					if (nodeName.contains(infoTags[index]))
					{
						this.typeIndex = index;
						break;
					}
				}
			}
			reader.moveTo("SECINFO");
			// A mutual-fund portion's asset class takes priority, if one exists. "../../../.."
			// then climbs from ASSETCLASS back to SECINFO, so the fields below are read at the
			// same level in both branches.
			if (reader.isStartParent("MFINFO/MFASSETCLASS/PORTION/ASSETCLASS"))
			{
				reader.moveTo("MFINFO/MFASSETCLASS/PORTION/ASSETCLASS");
				this.assetClass.set(reader.getPath());
				reader.moveTo("../../../..");
			}
			else
			{
				OfxElementBase.ReadField(reader, "ASSETCLASS", this.assetClass, false);
			}
			OfxElementBase.ReadField(reader, "FIID", this.fiId, false);
			OfxElementBase.ReadField(reader, "MEMO", this.memo, false);
			OfxElementBase.ReadRequiredField(reader, "SECNAME", this.secName);
			OfxElementBase.ReadField(reader, "TICKER", this.ticker, false);
			OfxElementBase.ReadField(reader, "UNITPRICE", this.unitPrice, false);
			OfxElementBase.ReadField(reader, "YIELD", this.yield, false);
			reader.moveTo("SECID/UNIQUEIDTYPE");
			// Forms "UNIQUEIDTYPE:UNIQUEID". "../.." returns from UNIQUEID to SECINFO, and ".."
			// returns to the element the reader started on.
			this.securityId.set(reader.getPath());
			this.securityId.append(":");
			reader.moveTo("../UNIQUEID");
			this.securityId.append(reader.getPath());
			reader.moveTo("../..");
			reader.moveTo("..");
		}

		public string GetAsOf()
		{
			string result = this.asOf.toString();
			return result;
		}

		public string GetAssetClass()
		{
			string result = this.assetClass.toString();
			return result;
		}

		public string GetSecName()
		{
			string result = this.secName.toString();
			return result;
		}

		public string GetSecurityId()
		{
			string result = this.securityId.toString();
			return result;
		}

		public string GetTicker()
		{
			string result = this.ticker.toString();
			return result;
		}

		public string GetUnitPrice()
		{
			string result = this.unitPrice.toString();
			return result;
		}

		public string GetYield()
		{
			string result = this.yield.toString();
			return result;
		}

		private static string[] infoTags = new string[5];
		private static string[] infoNames = new string[5];
		/// <summary>
		/// Set to 255 to mean "Other" or not yet classified.
		/// </summary>
		private int typeIndex = 255;
		private TextBuffer asOf = new TextBuffer();
		private TextBuffer assetClass = new TextBuffer();
		private TextBuffer fiId = new TextBuffer();
		private TextBuffer memo = new TextBuffer();
		private TextBuffer secName = new TextBuffer();
		private TextBuffer securityId = new TextBuffer();
		private TextBuffer ticker = new TextBuffer();
		private TextBuffer unitPrice = new TextBuffer();
		private TextBuffer yield = new TextBuffer();
	}
}
