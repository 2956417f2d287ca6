/*
 * Holds one address as a formatted string plus optional street, postcode, city, region and
 * country, with an EmailType kind and a primary flag. ToXml emits only the formatted text inside
 * gd:structuredPostalAddress. WriteProperties also writes each structured part under its own key.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	internal sealed class PostalAddressField
	{
		private EmailType type = EmailType.Home;

		/// <summary>
		/// When StringUtil.yv is true for this field, ToXml returns an empty string even if the
		/// structured parts are set.
		/// </summary>
		private string formatted = "";

		private string street = "";

		private string postcode = "";

		private string city = "";

		private string region = "";

		private string country = "";

		private bool primary = false;

		public PostalAddressField(string formatted, string street, string postcode, string city, string region, string country, EmailType type, bool primary)
		{
			this.formatted = formatted;
			this.street = street;
			this.postcode = postcode;
			this.city = city;
			this.region = region;
			this.country = country;
			this.type = type;
			this.primary = primary;
		}

		public string ToXml()
		{
			if (StringUtil.yv(formatted))
			{
				return "";
			}
			// A custom kind puts its name in label, and any other kind puts GetFullName in rel.
			// The street, postcode, city, region and country are never written to the XML.
			if (type.IsCustom())
			{
				return string.Concat(new[]
				{
					"<gd:structuredPostalAddress label='",
					type.GetName(),
					"' ",
					primary ? "primary='true'" : "",
					"><gd:formattedAddress>",
					StringUtil.yJ(formatted),
					"</gd:formattedAddress></gd:structuredPostalAddress>"
				});
			}
			return string.Concat(new[]
			{
				"<gd:structuredPostalAddress rel='",
				type.GetFullName(),
				"' ",
				primary ? "primary='true'" : "",
				"><gd:formattedAddress>",
				StringUtil.yJ(formatted),
				"</gd:formattedAddress></gd:structuredPostalAddress>"
			});
		}

		public EmailType GetKind()
		{
			return type;
		}

		public bool IsPrimary()
		{
			return primary;
		}

		/// <summary>
		/// A custom kind writes its lowercased name once and then six 'address_custom...' keys. Any
		/// other kind builds six keys from its lowercased name: a kind named 'Home' gives
		/// 'address_home#', then 'address_home_street#' through 'address_home_country#'. Parts
		/// passed as null by ContactEntry.AddAddress reach context.HA as null.
		/// </summary>
		public void WriteProperties(RequestContext2 context)
		{
			if (type.IsCustom())
			{
				context.HA("address_customtype#", type.GetName().ToLower());
				context.HA("address_custom#", formatted);
				context.HA("address_custom_street#", street);
				context.HA("address_custom_postcode#", postcode);
				context.HA("address_custom_city#", city);
				context.HA("address_custom_region#", region);
				context.HA("address_custom_country#", country);
				return;
			}
			string key = "address_" + type.GetName().ToLower() + "#";
			context.HA(key, formatted);
			key = "address_" + type.GetName().ToLower() + "_street#";
			context.HA(key, street);
			key = "address_" + type.GetName().ToLower() + "_postcode#";
			context.HA(key, postcode);
			key = "address_" + type.GetName().ToLower() + "_city#";
			context.HA(key, city);
			key = "address_" + type.GetName().ToLower() + "_region#";
			context.HA(key, region);
			key = "address_" + type.GetName().ToLower() + "_country#";
			context.HA(key, country);
		}
	}
}
