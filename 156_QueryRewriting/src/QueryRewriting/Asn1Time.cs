/*
 * UTCTime or GeneralizedTime element. It keeps its text in Time and picks tag 23 or 24 from the
 * shape of that text or from the tag read.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;

namespace QueryRewriting
{
	internal sealed class Asn1Time : Asn1Object
	{
		internal string Time = "";

		public Asn1Time()
		{
			Tag = 23;
			SetValidateTag(false);
		}

		public Asn1Time(string e)
		{
			Tag = 23;
			Time = e;
			SetValidateTag(false);
		}

		/// <summary>
		/// A 13-character string (yyMMddHHmmss plus Z) is encoded as UTCTime; any other length
		/// becomes GeneralizedTime.
		/// </summary>
		public void SetToCurrentTime()
		{
			Time = CurrentTimeString();
			if (Time.Length == 13)
			{
				Tag = 23;
			}
			else
			{
				Tag = 24;
			}
		}

		private static string CurrentTimeString()
		{
			string e = System.DateTime.UtcNow.ToString("yyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "Z";
			string g = System.DateTime.UtcNow.ToString("yyyyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "Z";
			string h;
			// Years before 2050 get the two-digit form and later years the four-digit form, which
			// SetToCurrentTime then maps to tags 23 and 24.
			if (System.DateTime.UtcNow.Year < 2050)
			{
				h = e;
			}
			else
			{
				h = g;
			}
			return h;
		}

		/// <summary>
		/// Widens a two-digit UTCTime year using a split at 50: 490101000000Z gets the prefix 20
		/// and 500101000000Z gets 19. GeneralizedTime passes through unchanged. Any other tag, or a
		/// UTCTime that is not 13 characters long, throws.
		/// </summary>
		public string GetFullYearTime()
		{
			string e = "";
			if (Tag == 23 && Time.Length == 13)
			{
				string g = StringHelper2.Cg(Time, 0, 2);
				if (int.Parse(g) < 50)
				{
					e = "20" + Time;
				}
				else
				{
					e = "19" + Time;
				}
			}
			else if (Tag == 24)
			{
				e = Time;
			}
			else
			{
				throw new PgpException("Could not parse the ASN.1 Date.");
			}
			string h;
			if (!e.EndsWith("Z", System.StringComparison.Ordinal))
			{
				h = e;
			}
			else
			{
				h = StringHelper2.Ge(e, new char[] { 'Z' });
			}
			return h;
		}

		public override void Encode(Asn1Validator e)
		{
			e.I(StringHelper2.aG(Time), Tag);
		}

		protected internal override void OnDecoded()
		{
			// Tag checking is off, so the tag read, 23 or 24, is kept and later drives
			// GetFullYearTime.
			Time = StringHelper2.Uz(Content);
			Tag = this.ReadTag;
		}
	}
}
