/*
 * Holds one address as a formatted string plus five optional parts, a label kind and a primary
 * flag. ToXml emits only the formatted address inside a structuredPostalAddress element, and
 * returns "" when LC holds for it. The street, postcode, city, region and country reach only
 * WriteFields. In both paths, kind.d() chooses a free-text label over a rel attribute.
 */
using System;
using System.Security;

namespace CalendarEvents
{
	internal sealed class PostalAddress
	{
		private LabelKind kind = LabelKind.t;
		private string formattedAddress = "";
		private string street = "";
		private string postcode = "";
		private string city = "";
		private string region = "";
		private string country = "";
		private bool primary = false;
		
		/// <summary>
		/// The parts may be null: AddPostalAddress in ContactRecord passes null for all five, and
		/// WriteFields passes those nulls on unchanged.
		/// </summary>
		public PostalAddress(String formattedAddress, String street, String postcode, String city, String region, String country, LabelKind kind, bool isPrimary)
		{
			this.formattedAddress = formattedAddress;
			this.street = street;
			this.postcode = postcode;
			this.city = city;
			this.region = region;
			this.country = country;
			this.kind = kind;
			primary = isPrimary;
		}
		
		public string ToXml()
		{
			string result;
			if (!StringUtil2.LC(formattedAddress))
			{
				if (kind.d())
				{
					result = "<gd:structuredPostalAddress label='" + SecurityElement.Escape(kind.T()) + "' " + (primary ? "primary='true'" : "") + "><gd:formattedAddress>" + StringUtil2.LD(formattedAddress) + "</gd:formattedAddress></gd:structuredPostalAddress>";
				}
				else
				{
					result = "<gd:structuredPostalAddress rel='" + kind.x() + "' " + (primary ? "primary='true'" : "") + "><gd:formattedAddress>" + StringUtil2.LD(formattedAddress) + "</gd:formattedAddress></gd:structuredPostalAddress>";
				}
			}
			else
			{
				result = "";
			}
			return result;
		}

		public LabelKind GetKind()
		{
			LabelKind result = kind;
			return result;
		}

		public bool IsPrimary()
		{
			bool result = primary;
			return result;
		}

		public void WriteFields(ContactWriter paths)
		{
			if (kind.d())
			{
				paths.tD("address_customtype#", kind.T().ToLower());
				paths.tD("address_custom#", formattedAddress);
				paths.tD("address_custom_street#", street);
				paths.tD("address_custom_postcode#", postcode);
				paths.tD("address_custom_city#", city);
				paths.tD("address_custom_region#", region);
				paths.tD("address_custom_country#", country);
			}
			else
			{
				// All six keys share one prefix built from the lowercased kind text. If kind.T()
				// gave "Home", the keys run from address_home# and address_home_street# through
				// address_home_country#.
				paths.tD("address_" + kind.T().ToLower() + "#", formattedAddress);
				paths.tD("address_" + kind.T().ToLower() + "_street#", street);
				paths.tD("address_" + kind.T().ToLower() + "_postcode#", postcode);
				paths.tD("address_" + kind.T().ToLower() + "_city#", city);
				paths.tD("address_" + kind.T().ToLower() + "_region#", region);
				paths.tD("address_" + kind.T().ToLower() + "_country#", country);
			}
		}
	}
}
