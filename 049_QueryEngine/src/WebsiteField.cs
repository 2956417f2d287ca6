/*
 * Holds one URL with a WebsiteType and primary flag, and renders it as a gContact:website element
 * or as keyed values.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows.Forms;

namespace QueryEngine
{
	internal sealed class WebsiteField
	{
		private WebsiteType type;

		private string url = "";

		private bool primary = false;

		public WebsiteField(string url, WebsiteType type, bool primary)
		{
			this.url = url;
			this.type = type;
			this.primary = primary;
		}

		/// <summary>
		/// The href is escaped. A custom type adds an escaped label from GetValue, and any other
		/// type adds a rel from GetName.
		/// </summary>
		public string ToXml()
		{
			if (StringUtil.yv(url))
			{
				return "";
			}
			if (type.IsCustom())
			{
				return string.Concat(new[]
				{
					"<gContact:website href='",
					SecurityElement.Escape(url),
					"' label='",
					SecurityElement.Escape(type.GetValue()),
					"' />"
				});
			}
			return string.Concat(new[]
			{
				"<gContact:website href='",
				SecurityElement.Escape(url),
				"' rel='",
				type.GetName(),
				"' />"
			});
		}

		public WebsiteType GetKind()
		{
			return type;
		}

		/// <summary>
		/// Read by ContactEntry.HasPrimaryWebsite.
		/// </summary>
		public bool IsPrimary()
		{
			return primary;
		}

		public void WriteProperties(RequestContext2 context)
		{
			// The value is lowercased and stripped of hyphens, so 'Home-Page' gives the key
			// 'website_homepage#'. For a custom type, the stripped value is written under
			// website_customtype#.
			string key = type.GetValue().ToLower().Replace("-", "");
			if (type.IsCustom())
			{
				context.HA("website_customtype#", key);
				context.HA("website_custom#", url);
				return;
			}
			context.HA("website_" + key + "#", url);
		}
	}
}
