/*
 * Holds one named balance from a statement: its name, description, value text and type. Read
 * copies the four required elements and maps the BALTYPE text to an index into two parallel static
 * tables, one of codes and one of display names. OTHER maps to 255, which GetTypeName reports as
 * "Other". GetValueText formats the value through the owning request's SO only for the first type,
 * DOLLAR.
 */
using App.Pairs;

namespace App.Pairs
{
	internal sealed class BalanceInfo : OfxElement
	{
		private TextBuffer recordName = new TextBuffer();

		private TextBuffer description = new TextBuffer();

		private TextBuffer name = new TextBuffer();

		private TextBuffer value = new TextBuffer();

		private int balanceType = 255;

		private StatementRequestBase request = null;

		private static string[] BalanceTypeCodes = new string[3];

		private static string[] BalanceTypeNames = new string[3];

		/// <summary>
		/// Each new instance refills the shared static tables with the same values. A code and a
		/// display name at the same index belong together.
		/// </summary>
		public BalanceInfo()
		{
			int index = 0;
			BalanceInfo.BalanceTypeCodes[index] = "DOLLAR";
			BalanceInfo.BalanceTypeNames[index++] = "Dollar";
			BalanceInfo.BalanceTypeCodes[index] = "PERCENT";
			BalanceInfo.BalanceTypeNames[index++] = "Percent";
			BalanceInfo.BalanceTypeCodes[index] = "NUMBER";
			BalanceInfo.BalanceTypeNames[index++] = "Number";
		}

		public string GetName()
		{
			return this.name.R();
		}

		public void Read(OfxReader reader, StatementRequestBase owner)
		{
			TextBuffer typeText = new TextBuffer();
			this.request = owner;
			this.recordName.i(reader.R());
			OfxElement.WriteElement(reader, "NAME", this.name);
			OfxElement.WriteElement(reader, "DESC", this.description);
			OfxElement.WriteElement(reader, "VALUE", this.value);
			OfxElement.WriteElement(reader, "BALTYPE", typeText);
			// BALTYPE text that matches none of the three codes leaves balanceType unchanged, so a
			// fresh instance still reports "Other".
			if (!typeText.j("OTHER"))
			{
				int index = 0;
				while (index < 3)
				{
					if (!typeText.j(BalanceInfo.BalanceTypeCodes[index]))
					{
						index++;
					}
					else
					{
						this.balanceType = index;
						break;
					}
				}
			}
			else
			{
				this.balanceType = 255;
			}
		}

		public string GetDescription()
		{
			return this.description.R();
		}

		public string GetRecordName()
		{
			return this.recordName.R();
		}

		public string GetTypeName()
		{
			if (this.balanceType != 255)
			{
				return BalanceInfo.BalanceTypeNames[this.balanceType];
			}
			return "Other";
		}

		public string GetValueText()
		{
			// A dollar value depends on the owner passed to Read. Without an owner it returns an
			// empty string instead of the raw text.
			if (this.balanceType == 0)
			{
				if (this.request == null)
				{
					return "";
				}
				return this.request.SO(this.value.R());
			}
			return this.value.R();
		}
	}
}
