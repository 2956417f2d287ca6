/*
 * Holds one email address with its label kind and primary flag, and renders it either as a
 * gd:email element or as name/value pairs for a ContactWriter. In both paths, kind.d() chooses a
 * free-text label over a fixed rel.
 */
using System;
using System.Security;

namespace CalendarEvents
{
	internal sealed class EmailAddress
	{
		private string address = "";
		private LabelKind kind = LabelKind.t;
		private bool primary = false;
		
		public EmailAddress(string address, LabelKind kind, bool isPrimary)
		{
			this.address = address;
			primary = isPrimary;
			this.kind = kind;
		}
		
		public string ToXml()
		{
			string result;
			if (!StringUtil2.LC(address))
			{
				if (kind.d())
				{
					result = "<gd:email label='" + SecurityElement.Escape(kind.T()) + "' address='" + SecurityElement.Escape(address) + "' " + (primary ? "primary='true'" : "") + "/>";
				}
				else
				{
					result = "<gd:email rel='" + kind.x() + "' address='" + SecurityElement.Escape(address) + "' " + (primary ? "primary='true'" : "") + "/>";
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
				paths.tD("email_customtype#", kind.T().ToLower());
				paths.tD("email_custom#", address);
			}
			else
			{
				// If kind.T() gave "Home", the key would be email_home#.
				paths.tD("email_" + kind.T().ToLower() + "#", address);
			}
			if (IsPrimary())
			{
				// A primary address is written a second time under primaryemail, besides its typed
				// key.
				paths.tD("primaryemail", address);
			}
		}
	}
}
