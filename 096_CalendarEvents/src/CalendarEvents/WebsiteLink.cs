/*
 * Holds one website address with its kind and primary flag, and kind.H() chooses a free-text label
 * from W() over a rel from L(). The primary flag is read only through IsPrimary, and neither ToXml
 * nor WriteFields writes it.
 */
using System;
using System.Security;

namespace CalendarEvents
{
	internal sealed class WebsiteLink
	{
		private WebsiteKind kind;
		private string href = "";
		private bool primary = false;
		
		public WebsiteLink(string href, WebsiteKind kind, bool isPrimary)
		{
			this.href = href;
			this.kind = kind;
			primary = isPrimary;
		}
		
		public string ToXml()
		{
			string result;
			if (!StringUtil2.LC(href))
			{
				if (kind.H())
				{
					result = "<gContact:website href='" + SecurityElement.Escape(href) + "' label='" + SecurityElement.Escape(kind.W()) + "' />";
				}
				else
				{
					result = "<gContact:website href='" + SecurityElement.Escape(href) + "' rel='" + kind.L() + "' />";
				}
			}
			else
			{
				result = "";
			}
			return result;
		}

		public WebsiteKind GetKind()
		{
			WebsiteKind result = kind;
			return result;
		}

		public bool IsPrimary()
		{
			bool result = primary;
			return result;
		}

		public void WriteFields(ContactWriter paths)
		{
			// Lowercased and stripped of hyphens, so a W() of "Home-Page" gives website_homepage#.
			string kindName = kind.W().ToLower().Replace("-", "");
			if (kind.H())
			{
				paths.tD("website_customtype#", kindName);
				paths.tD("website_custom#", href);
			}
			else
			{
				paths.tD("website_" + kindName + "#", href);
			}
		}
	}
}
