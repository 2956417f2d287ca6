/*
 * Holds UTCTime or GeneralizedTime text under tag 23 or 24. SelectTimeTag fills TimeText with the
 * current UTC time and chooses the tag from its length. GetNormalizedTime turns either form into
 * text with a four-digit year, and DecodeBody takes both the text and k from decoded data.
 */
using System;
using System.Globalization;

namespace Aggregates
{
	internal sealed class TimeElement : Asn1Element
	{
		internal string TimeText = "";

		public TimeElement()
		{
			k = 23;
			W(false);
		}

		public TimeElement(string dateStr)
		{
			k = 23;
			TimeText = dateStr;
			W(false);
		}

		public void SelectTimeTag()
		{
			TimeText = CurrentTimeText();
			// Thirteen characters is the yyMMddHHmmssZ form, so it gets 23; the four-digit-year
			// form gets 24.
			bool flag = !(TimeText.Length == 13);
			if (!flag)
			{
				k = 23;
			}
			else
			{
				k = 24;
			}
		}

		private static string CurrentTimeText()
		{
			string utcStr = DateTime.UtcNow.ToString("yyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z";
			string generalizedStr = DateTime.UtcNow.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z";

			string retVal = "";
			{
				// Two-digit years are used up to 2049; from 2050 the four-digit form is used.
				bool flag = !(DateTime.UtcNow.Year >= 2050);
				if (!flag)
				{
					retVal = generalizedStr;
				}
				else
				{
					retVal = utcStr;
				}
				return retVal;
			}
		}

		public string GetNormalizedTime()
		{
			string utime = "";
			string twoDigitYear;
			bool flag = k != 23 || !(TimeText.Length == 13);
			if (!flag)
			{
				twoDigitYear = Asn1Utils.W(TimeText, 0, 2);
				// Two-digit years 50 to 99 are read as 19xx and 00 to 49 as 20xx, e.g.
				// 491231235959Z becomes 20491231235959Z.
				flag = int.Parse(twoDigitYear) >= 50;
				if (!flag)
				{
					utime = "20" + TimeText;
				}
				else
				{
					utime = "19" + TimeText;
				}
			}
			else
			{
				flag = !(k == 24);
				if (!flag)
				{
					utime = TimeText;
				}
				else
				{
					// Reached for any other tag, or for tag 23 text that is not 13 characters
					// long.
					throw new Asn1Exception("Could not parse the ASN.1 Date.");
				}
			}
			string text;
			if (!utime.EndsWith("Z", StringComparison.Ordinal))
			{
				text = utime;
			}
			else
			{
				string u0000 = utime;
				char[] chrArray = new char[1];
				char c = 'Z';
				chrArray[0] = c;
				text = Asn1Utils.P(u0000, chrArray);
			}
			string retVal = text;
			return retVal;
		}

		public override void Encode(Asn1Writer outStream)
		{
			outStream.P(Asn1Utils.nc(this.TimeText), k);
		}

		protected internal override void DecodeBody()
		{
			this.TimeText = Asn1Utils.nW(gas);
			this.k = this.T;
		}
	}
}
