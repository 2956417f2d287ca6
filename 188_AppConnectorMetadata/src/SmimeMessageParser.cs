/*
 * Supplies the concrete header, body and trailer sections and the three segment lists to the
 * generic MIME session base, picks an authorization string from provider settings, and forwards
 * parser events to the optional listener in fga. Each relay method does nothing while fga is null,
 * so events raised before a listener is attached are dropped.
 */
namespace App.Connector.Metadata
{
	sealed class SmimeMessageParser : MimeSessionBase<MimeHeaderSection, MimeBodySection, MimeTrailerSection>
	{
		protected internal override MimeHeaderSection CreateHeaderSection()
		{
			MimeHeaderSection result = new MimeHeaderSection();
			return result;
		}

		protected internal override MimeBodySection CreateBodySection()
		{
			MimeBodySection result = new MimeBodySection();
			return result;
		}

		protected internal override MimeTrailerSection CreateTrailerSection()
		{
			MimeTrailerSection result = new MimeTrailerSection();
			return result;
		}

		/// <summary>
		/// The three accessors map X, c and n, in that order, to the primary, secondary and
		/// tertiary lists the base reads.
		/// </summary>
		protected internal override ObjectList GetPrimarySegments()
		{
			ObjectList segments = this.X;
			return segments;
		}

		protected internal override ObjectList GetSecondarySegments()
		{
			ObjectList segments = this.c;
			return segments;
		}

		protected internal override ObjectList GetTertiarySegments()
		{
			ObjectList segments = this.n;
			return segments;
		}

		/// <summary>
		/// The GoogleProjectId check is tried before OAuthAuthorization. Under either one, E()
		/// decides whether to return the stored value from wB or wG, or to store settings.Q()
		/// through Ry or p and return an empty string. Settings that match neither go to the base
		/// class.
		/// </summary>
		protected internal override string ResolveAuthorization(ProviderSettings settings)
		{
			string result;
			if (settings.y("GoogleProjectId"))
			{
				if (settings.E())
				{
					result = this.wB();
					return result;
				}
				this.Ry(settings.Q());
			}
			else
			{
				if (settings.y("OAuthAuthorization"))
				{
					if (settings.E())
					{
						result = this.wG();
						return result;
					}
					this.p(settings.Q());
				}
				else
				{
					result = base.ResolveAuthorization(settings);
					return result;
				}
			}
			result = "";
			return result;
		}

		public override void RelayNotice(string first, string second, string third, string fourth)
		{
			if (this.fga != null)
			{
				this.fga.qS(first, second, third, fourth);
			}
		}

		public override void RelayFlags(int index, int count, bool[] flags)
		{
			if (this.fga != null)
			{
				this.fga.Hw(index, count, flags);
			}
		}

		public override void RelayNameValue(string name, string value)
		{
			if (this.fga != null)
			{
				this.fga.Vn(name, value);
			}
		}

		public override void RelayMessageDetails(string first, string second, string third, long size, string fourth, string fifth, string sixth, string seventh, string eighth, bool firstFlag, bool secondFlag)
		{
			if (this.fga != null)
			{
				this.fga.C(first, second, third, size, fourth, fifth, sixth, seventh, eighth, firstFlag, secondFlag);
			}
		}

		public override void RelayRecordDetails(int index, string first, string second, long size, string third, string fourth, string fifth)
		{
			if (this.fga != null)
			{
				this.fga.S(index, first, second, size, third, fourth, fifth);
			}
		}

		public override void RelayTitleValue(string title, string value)
		{
			if (this.fga != null)
			{
				this.fga.VI(title, value);
			}
		}
	}
}
