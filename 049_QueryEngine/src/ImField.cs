/*
 * Holds one IM address with its ImProtocol and primary flag, and renders it as a gd:im element or
 * as keyed values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace QueryEngine
{
	internal sealed class ImField
	{
		/// <summary>
		/// The constructor never sets this, so every non-custom element carries the rel of
		/// EmailType.Other.
		/// </summary>
		private EmailType relType = EmailType.Other;

		private string address = "";

		private ImProtocol protocol = ImProtocol.GoogleTalk;

		private bool primary = false;

		public ImField(string address, ImProtocol protocol, bool primary)
		{
			this.address = address;
			this.protocol = protocol;
			this.primary = primary;
		}

		public string ToXml()
		{
			if (StringUtil.yv(address))
			{
				return "";
			}
			// For a custom protocol, the protocol name fills both the protocol and label
			// attributes, and no rel is written.
			if (protocol.IsCustom())
			{
				return string.Concat(new[]
				{
					"<gd:im address='",
					address,
					"' protocol='",
					protocol.GetName(),
					"' ",
					primary ? "primary='true'" : "",
					" label='",
					protocol.GetName(),
					"' />"
				});
			}
			return string.Concat(new[]
			{
				"<gd:im address='",
				address,
				"' protocol='",
				protocol.GetFullName(),
				"' ",
				primary ? "primary='true'" : "",
				" rel='",
				relType.GetFullName(),
				"' />"
			});
		}

		public ImProtocol GetProtocol()
		{
			return protocol;
		}

		public bool IsPrimary()
		{
			return primary;
		}

		public void WriteProperties(RequestContext2 context)
		{
			// Lowercases the protocol name and drops underscores, so a name 'GOOGLE_TALK' gives
			// the key 'im_googletalk#'. The key is used only in the non-custom branch.
			string key = protocol.GetName().ToLower().Replace("_", "");
			if (protocol.IsCustom())
			{
				context.HA("im_customtype#", protocol.GetName().ToLower());
				context.HA("im_custom#", address);
			}
			else
			{
				context.HA("im_" + key + "#", address);
			}
		}
	}
}
