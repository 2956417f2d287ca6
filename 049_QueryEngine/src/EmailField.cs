/*
 * Holds one email address with its EmailType and primary flag, and renders it as a gd:email
 * element or as keyed values for ContactEntry.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows.Forms;

namespace QueryEngine
{
	internal sealed class EmailField
	{
		private bool primary = false;

		private string address = "";

		private EmailType type = EmailType.Home;

		public EmailField(string address, EmailType type, bool primary)
		{
			this.address = address;
			this.primary = primary;
			this.type = type;
		}

		/// <summary>
		/// Returns an empty string when StringUtil.yv is true for the address. A custom type goes
		/// into an escaped label attribute, and any other type goes into rel via GetFullName. The
		/// primary='true' attribute appears only when the flag is set.
		/// </summary>
		public string ToXml()
		{
			if (StringUtil.yv(address))
			{
				return "";
			}
			if (type.IsCustom())
			{
				return string.Concat(new[]
				{
					"<gd:email label='",
					SecurityElement.Escape(type.GetName()),
					"' address='",
					SecurityElement.Escape(address),
					"' ",
					primary ? "primary='true'" : "",
					"/>"
				});
			}
			return string.Concat(new[]
			{
				"<gd:email rel='",
				type.GetFullName(),
				"' address='",
				SecurityElement.Escape(address),
				"' ",
				primary ? "primary='true'" : "",
				"/>"
			});
		}

		public EmailType GetLabelType()
		{
			return type;
		}

		public bool IsPrimary()
		{
			return primary;
		}

		/// <summary>
		/// A type whose GetName is 'Work' gives the key 'email_work#'. A primary address is also
		/// written a second time under 'primaryemail'.
		/// </summary>
		public void WriteProperties(RequestContext2 context)
		{
			if (type.IsCustom())
			{
				context.HA("email_customtype#", type.GetName().ToLower());
				context.HA("email_custom#", address);
			}
			else
			{
				context.HA("email_" + type.GetName().ToLower() + "#", address);
			}
			if (this.IsPrimary())
			{
				context.HA("primaryemail", address);
			}
		}
	}
}
