/*
 * Holds one messenger address with its protocol and primary flag, and renders it as a gd:im
 * element or as ContactWriter pairs. When protocol.c() holds, the protocol text O() serves as both
 * the protocol and the label.
 */
using System;
using System.Security;

namespace CalendarEvents
{
	internal sealed class InstantMessenger
	{
		/// <summary>
		/// The constructor never sets this, so every non-custom element carries the rel of this
		/// default kind.
		/// </summary>
		private LabelKind label = LabelKind.B;
		private string address = "";
		private ImProtocol protocol = ImProtocol.V;
		private bool primary = false;
		
		public InstantMessenger(string address, ImProtocol protocol, bool isPrimary)
		{
			this.address = address;
			this.protocol = protocol;
			primary = isPrimary;
		}
		
		public string ToXml()
		{
			string result;
			if (!StringUtil2.LC(address))
			{
				if (protocol.c())
				{
					result = "<gd:im address='" + SecurityElement.Escape(address) + "' protocol='" + SecurityElement.Escape(protocol.O()) + "' " + (primary ? "primary='true'" : "") + " label='" + SecurityElement.Escape(protocol.O()) + "' />";
				}
				else
				{
					result = "<gd:im address='" + SecurityElement.Escape(address) + "' protocol='" + protocol.g() + "' " + (primary ? "primary='true'" : "") + " rel='" + label.x() + "' />";
				}
			}
			else
			{
				result = "";
			}
			return result;
		}

		public ImProtocol GetProtocol()
		{
			ImProtocol result = protocol;
			return result;
		}

		public bool IsPrimary()
		{
			bool result = primary;
			return result;
		}

		public void WriteFields(ContactWriter paths)
		{
			// Underscores are removed only for the typed key, so an O() of "AB_CD" gives im_abcd#,
			// while the custom branch keeps "ab_cd". The primary flag is not written here.
			string protocolName = protocol.O().ToLower().Replace("_", "");
			if (protocol.c())
			{
				paths.tD("im_customtype#", protocol.O().ToLower());
				paths.tD("im_custom#", address);
			}
			else
			{
				paths.tD("im_" + protocolName + "#", address);
			}
		}
	}
}
