/*
 * Models an RSS item as a FeedElement named item, with getters and setters over child paths plus a
 * cached XML string. An item can be built from values, from a parsed FeedNode, or from text
 * through LoadXml. The last two keep the source XML and leave Dirty false, so GetXml returns that
 * XML until a setter marks the item dirty and it is written again through WriteTo. SetGuid and
 * SetIsPermaLink keep the guid's isPermaLink attribute in step with a stored flag, and extra
 * content is appended raw after the children.
 */
using System;


namespace Archiving
{
	internal sealed class RssItem : FeedElement
	{
		public RssItem() : this("", "", "")
		{
		}
		private string xml = "";
		private string extraContent = "";
		/// <summary>
		/// Defaults to true and is overwritten by GetText whenever a non-empty isPermaLink
		/// attribute is present.
		/// </summary>
		private bool isPermaLink = true;
		public RssItem(string strTitle, string strDescription, string strLink) : base("item", "")
		{
			this.Dirty = true;
			this.SetTitle(strTitle);
			this.SetDescription(strDescription);
			this.SetLink(strLink);
		}
		internal RssItem(FeedParser parser, FeedNode node, bool includeChildren) : base(parser, node, includeChildren)
		{
			EscapingBuilder Stemp = new EscapingBuilder("<item");
			ObjectList anon_atts = node.m;
			int i = 0;
			while (i < anon_atts.Count)
			{
				NamespaceDeclaration anon_ns = (NamespaceDeclaration) anon_atts[i];
				// Each entry in node.m becomes xmlns:<U()>="<D()>", or a plain xmlns attribute
				// when U() is empty.
				if (anon_ns.U().Length > 0)
				{
					Stemp.dCh(" xmlns:" + anon_ns.U() + "=\"" + anon_ns.D() + "\"");
				}
				else
				{
					Stemp.dCh(" xmlns=\"" + anon_ns.D() + "\"");
				}
				i++;
			}
			Stemp.dCh(">" + parser.M(node.gwq, node.gwr) + "</item>");
			xml = Stemp.K();
		}
		public string GetXml()
		{
			string result;
			// WriteTo clears Dirty, so later calls reuse the serialized string until another
			// setter sets Dirty.
			if (this.Dirty)
			{
				EscapingBuilder SBtemp = new EscapingBuilder();
				this.WriteTo(SBtemp);
				xml = SBtemp.K();
			}
			result = xml;
			return result;
		}
		public void LoadXml(string text)
		{
			// Clear everything.
			Reset();

			// Create the parser.
			FeedParser _editor = new FeedParser(this, new object());
			_editor.q(text, true);
			FeedNode node = _editor.Y;

			// Set the child nodes.
			LoadFrom(_editor, node, false);

			// Only the root's direct children become FeedElements. Each one is loaded with
			// includeChildren true, so any deeper markup ends up inside that child's text.
			FeedNode child = node.n();
			while (child != null)
			{
				FeedElement child2 = new FeedElement(_editor, child, true);
				if (child2 != null)
				{
					this.Add(child2);
				}
				child = child.q();
			}
			// The input text is kept as the cached XML and Dirty is cleared, so GetXml returns it
			// unchanged until a setter runs.
			xml = text;
			Dirty = false;
		}
		public string Author()
		{
			string result = this.GetValue("author");
			return result;
		}
		public string Category()
		{
			string result = this.GetValue("category");
			return result;
		}
		public string CategoryDomain()
		{
			string result = this.GetValue("category@domain");
			return result;
		}
		public string Comments()
		{
			string result = this.GetValue("comments");
			return result;
		}
		public string Description()
		{
			string result = this.GetValue("description");
			return result;
		}
		public string EnclosureLength()
		{
			string result = this.GetValue("enclosure@length");
			return result;
		}
		/// <summary>
		/// Returns the enclosure's type attribute, the value SetEnclosureType writes: "" with no
		/// enclosure child, and null when the attribute is missing.
		/// </summary>
		public new string IsEmpty()
		{
			string result = this.GetValue("enclosure@type");
			return result;
		}
		public string EnclosureUrl()
		{
			string result = this.GetValue("enclosure@url");
			return result;
		}
		public string Guid()
		{
			string result = this.GetValue("guid");
			return result;
		}
		/// <summary>
		/// Hides FeedElement's string GetText only for RssItem-typed references, so
		/// FeedElement.GetValue still gets the string. Only the exact text "true" counts as true;
		/// e.g. "TRUE" sets the flag false. An absent or empty attribute returns the stored flag.
		/// </summary>
		public new bool GetText()
		{
			bool result;
			if (!string.IsNullOrEmpty(this.GetValue("guid@isPermaLink")))
			{
				this.isPermaLink = this.GetValue("guid@isPermaLink").Equals("true");
			}
			result = this.isPermaLink;
			return result;
		}
		public string Link()
		{
			string result = this.GetValue("link");
			return result;
		}
		public string PubDate()
		{
			string result = this.GetValue("pubDate");
			return result;
		}
		public string Source()
		{
			string result = this.GetValue("source");
			return result;
		}
		public string SourceUrl()
		{
			string result = this.GetValue("source@url");
			return result;
		}
		public string Title()
		{
			string result = this.GetValue("title");
			return result;
		}
		public void SetAuthor(string value)
		{
			this.SetValue("author", value);
		}
		public void SetCategory(string value)
		{
			this.SetValue("category", value);
		}
		public void SetCategoryDomain(string value)
		{
			this.SetValue("category@domain", value);
		}
		public void SetComments(string value)
		{
			this.SetValue("comments", value);
		}
		public void SetDescription(string value)
		{
			this.SetValue("description", value);
		}
		public void SetEnclosureLength(string value)
		{
			this.SetValue("enclosure@length", value);
		}
		public void SetEnclosureType(string value)
		{
			this.SetValue("enclosure@type", value);
		}
		public void SetEnclosureUrl(string value)
		{
			this.SetValue("enclosure@url", value);
		}
		public void SetGuid(string value)
		{
			this.SetValue("guid", value);
			// An empty guid clears isPermaLink; otherwise the stored flag is written. A null value
			// is stored first and then throws NullReferenceException at value.Length.
			if (value.Length == 0)
			{
				this.SetValue("guid@isPermaLink", "");
			}
			else
			{
				this.SetValue("guid@isPermaLink", this.isPermaLink ? "true" : "false");
			}
		}
		public void SetIsPermaLink(bool value)
		{
			this.isPermaLink = value;
			// Without a guid the flag is only stored, and a later SetGuid writes it; e.g.
			// SetIsPermaLink(false) followed by SetGuid("x") gives isPermaLink="false".
			if (this.Guid().Length > 0)
			{
				this.SetValue("guid@isPermaLink", value ? "true" : "false");
			}
		}
		public void SetLink(string value)
		{
			this.SetValue("link", value);
		}
		public void SetPubDate(string value)
		{
			this.SetValue("pubDate", value);
		}
		public void SetSource(string value)
		{
			this.SetValue("source", value);
		}
		public void SetSourceUrl(string value)
		{
			this.SetValue("source@url", value);
		}
		public void SetTitle(string value)
		{
			this.SetValue("title", value);
		}
		public void SetExtraContent(string value)
		{
			extraContent = value;
			Dirty = true;
		}
		public override System.Object Clone()
		{
			RssItem anon_item = new RssItem();
			// Clear removes the empty title, description and link children the constructor added,
			// so only the copies follow. Attributes, the cached xml and isPermaLink are not
			// copied, and SetExtraContent leaves the clone Dirty.
			anon_item.Clear();
			System.Object result;
			int i = 0;
			while (i < Size())
			{
				if (this.GetItem(i) is System.ICloneable)
				{
					anon_item.Add(((FeedElement) this.GetItem(i)).Clone());
				}
				else
				{
					anon_item.Add(this.GetItem(i));
				}
				i++;
			}
			anon_item.SetExtraContent(extraContent);
			result = anon_item;
			return result;
		}

		public override void WriteContent(EscapingBuilder builder)
		{
			base.WriteContent(builder);
			// HasContent ignores extraContent, so an item with no text or children gets a
			// self-closing tag and this content lands after it; otherwise the content goes before
			// the end tag.
			if (extraContent.Length > 0)
			{
				builder.dCh(extraContent + "\r\n");
			}
		}
	}
}
