/*
 * Holds one phone number with its PhoneType and primary flag, and renders it as a gd:phoneNumber
 * element or as keyed values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace QueryEngine
{
	internal sealed class PhoneField
	{
		private string number = "";

		private bool primary = false;

		private PhoneType type = PhoneType.Mobile;

		public PhoneField(string number, PhoneType type, bool primary)
		{
			this.number = number;
			this.type = type;
			this.primary = primary;
		}

		public string ToXml()
		{
			if (StringUtil.yv(number))
			{
				return "";
			}
			// A custom type puts its name in label. Any other type puts GetFullName in rel, and
			// the number is the element text in both cases.
			if (type.IsCustom())
			{
				return string.Concat(new[]
				{
					"<gd:phoneNumber label='",
					type.GetName(),
					"' ",
					primary ? "primary='true'" : "",
					">",
					StringUtil.yJ(number),
					"</gd:phoneNumber>"
				});
			}
			return string.Concat(new[]
			{
				"<gd:phoneNumber rel='",
				type.GetFullName(),
				"' ",
				primary ? "primary='true'" : "",
				">",
				StringUtil.yJ(number),
				"</gd:phoneNumber>"
			});
		}

		public PhoneType GetKind()
		{
			return type;
		}

		public bool IsPrimary()
		{
			return primary;
		}

		/// <summary>
		/// Chooses a fixed key for each known type, and any other type falls through to
		/// 'phonenumber_customtype#'.
		/// </summary>
		public void WriteProperties(RequestContext2 context)
		{
			string key = "";
			if (type == PhoneType.Home)
			{
				key = "phonenumber_home#";
			}
			else if (type == PhoneType.Mobile)
			{
				key = "phonenumber_mobile#";
			}
			else if (type == PhoneType.Work)
			{
				key = "phonenumber_work#";
			}
			else if (type == PhoneType.HomeFax)
			{
				key = "homefax#";
			}
			else if (type == PhoneType.WorkFax)
			{
				key = "workfax#";
			}
			else if (type == PhoneType.Pager)
			{
				key = "pager#";
			}
			else if (type == PhoneType.GrandCentral)
			{
				key = "phonenumber_googlevoice#";
			}
			else
			{
				key = "phonenumber_customtype#";
			}
			// A custom type writes its lowercased name and the number under two custom keys and
			// returns. GrandCentral is excluded and keeps 'phonenumber_googlevoice#' even if it
			// counts as custom. A non-custom type missing from the list above writes its number
			// under 'phonenumber_customtype#'.
			if (type.IsCustom() && type != PhoneType.GrandCentral)
			{
				context.HA("phonenumber_customtype#", type.GetName().ToLower());
				context.HA("phonenumber_custom#", number);
				return;
			}
			context.HA(key, number);
		}
	}
}
