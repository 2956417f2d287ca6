/*
 * Holds one configuration entry as string settings plus an optional Child node, and copies such
 * chains node by node into another node.
 */
using System;

namespace NetSuiteConnector
{
	internal class ConfigNode
	{
		/// <summary>
		/// If target has no Child but this node does, a child of the matching type is created,
		/// testing ListConfigNode before PayloadHolder and otherwise using ConfigNode. An existing
		/// target child is reused as it is. Children are copied recursively, then the twelve scalar
		/// fields declared here. Subclass fields such as HeaderMap are not copied.
		/// </summary>
		public void CopyTo(ConfigNode target)
		{
			bool skip = target.Child != null || this.Child == null;
			if (!skip)
			{
				skip = !(this.Child is ListConfigNode);
				if (!skip)
				{
					target.Child = new ListConfigNode();
				}
				else
				{
					skip = !(this.Child is PayloadHolder);
					if (!skip)
					{
						target.Child = new PayloadHolder();
					}
					else
					{
						target.Child = new ConfigNode();
					}
				}
			}
			skip = (target.Child == null || this.Child == null);
			if (!skip)
			{
				this.Child.CopyTo(target.Child);
			}
			target.Key = this.Key;
			target.Prefix = this.Prefix;
			target.Unit = this.Unit;
			target.RawText = this.RawText;
			target.Qualifier = this.Qualifier;
			target.Width = this.Width;
			target.Header = this.Header;
			target.Footer = this.Footer;
			target.Suffix = this.Suffix;
			target.CustomFieldName = this.CustomFieldName;
			target.Limit = this.Limit;
			target.CustomFieldOptional = this.CustomFieldOptional;
		}

		public ConfigNode Child = null;

		public string Key = "";

		public string Prefix = "";

		public string Unit = "";

		public string RawText = "";

		public string Qualifier = "";

		public string Width = "";

		public string Header = "";

		public string Footer = "";

		public string Suffix = "";

		public string CustomFieldName = "";

		public string Limit = "";

		public bool CustomFieldOptional = false;
	}
}
