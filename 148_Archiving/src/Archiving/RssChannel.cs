/*
 * Models an RSS channel element as a FeedElement named channel and exposes each channel field as a
 * getter and setter over a child path passed to GetValue and SetValue. Image and text-input fields
 * live in children named image/... and textInput/..., which FeedElement's writers skip, so
 * WriteImage and WriteTextInput write them as nested blocks. A new channel starts with generator
 * and docs children from Reset, followed by title and description.
 */
using System;


namespace Archiving
{
	internal sealed class RssChannel : FeedElement
	{
		public RssChannel() : this("", "")
		{
		}
		public RssChannel(string strTitle, string strDescription) : base("channel", "")
		{
			// Reset runs first, so a new channel holds generator, docs, title and description
			// children in that order, because SetValue appends each missing child; e.g. new
			// RssChannel("News", "Daily") ends with four children.
			this.Reset();
			this.Dirty = true;
			this.SetTitle(strTitle);
			this.SetDescription(strDescription);
		}
		public override void Reset()
		{
			// base.Reset keeps the name channel and drops every child, and then the generator and
			// docs children are added again, so a reset channel always has these two.
			base.Reset();
			this.SetGenerator("IPWorks Version 8.0 RSS Component");
			this.SetDocs("http://backend.userland.com/rss2");
		}

		public string Category()
		{
			string result = this.GetValue("category");
			return result;
		}
		public string CategoryDomain()
		{
			// Returns "" with no category child, and null with a category child that has no domain
			// attribute.
			string result = this.GetValue("category@domain");
			return result;
		}
		public string Copyright()
		{
			string result = this.GetValue("copyright");
			return result;
		}
		public string Description()
		{
			string result = this.GetValue("description");
			return result;
		}
		public string Docs()
		{
			string result = this.GetValue("docs");
			return result;
		}
		public string Generator()
		{
			string result = this.GetValue("generator");
			return result;
		}
		public string ImageDescription()
		{
			// Image paths find the child whose name LoadFrom or SetValue stored as
			// image/description, image/height and so on; a missing child reads as "".
			string result = this.GetValue("image/description");
			return result;
		}
		public string ImageHeight()
		{
			string result = this.GetValue("image/height");
			return result;
		}
		public string ImageLink()
		{
			string result = this.GetValue("image/link");
			return result;
		}
		public string ImageTitle()
		{
			string result = this.GetValue("image/title");
			return result;
		}
		public string ImageUrl()
		{
			string result = this.GetValue("image/url");
			return result;
		}
		public string ImageWidth()
		{
			string result = this.GetValue("image/width");
			return result;
		}
		public string Language()
		{
			string result = this.GetValue("language");
			return result;
		}
		public string LastBuildDate()
		{
			string result = this.GetValue("lastBuildDate");
			return result;
		}
		public string Link()
		{
			string result = this.GetValue("link");
			return result;
		}
		public string ManagingEditor()
		{
			string result = this.GetValue("managingEditor");
			return result;
		}
		public string PubDate()
		{
			string result = this.GetValue("pubDate");
			return result;
		}
		public string SkipDays()
		{
			string result = this.GetValue("skipDays");
			return result;
		}
		public string SkipHours()
		{
			string result = this.GetValue("skipHours");
			return result;
		}
		public string TextInputDescription()
		{
			string result = this.GetValue("textInput/description");
			return result;
		}
		public string TextInputLink()
		{
			string result = this.GetValue("textInput/link");
			return result;
		}
		public string TextInputName()
		{
			string result = this.GetValue("textInput/name");
			return result;
		}
		public string TextInputTitle()
		{
			string result = this.GetValue("textInput/title");
			return result;
		}
		public string Title()
		{
			string result = this.GetValue("title");
			return result;
		}
		public string Ttl()
		{
			string result = this.GetValue("ttl");
			return result;
		}
		public string WebMaster()
		{
			string result = this.GetValue("webMaster");
			return result;
		}
		public void SetCategory(string value)
		{
			this.SetValue("category", value);
		}
		public void SetCategoryDomain(string value)
		{
			this.SetValue("category@domain", value);
		}
		public void SetCopyright(string value)
		{
			this.SetValue("copyright", value);
		}
		public void SetDescription(string value)
		{
			this.SetValue("description", value);
		}
		public void SetDocs(string value)
		{
			this.SetValue("docs", value);
		}
		public void SetGenerator(string value)
		{
			this.SetValue("generator", value);
		}
		public void SetImageDescription(string value)
		{
			this.SetValue("image/description", value);
		}
		public void SetImageHeight(string value)
		{
			this.SetValue("image/height", value);
		}
		public void SetImageLink(string value)
		{
			this.SetValue("image/link", value);
		}
		public void SetImageTitle(string value)
		{
			this.SetValue("image/title", value);
		}
		public void SetImageUrl(string value)
		{
			this.SetValue("image/url", value);
		}
		public void SetImageWidth(string value)
		{
			this.SetValue("image/width", value);
		}
		public void SetLanguage(string value)
		{
			this.SetValue("language", value);
		}
		public void SetLastBuildDate(string value)
		{
			this.SetValue("lastBuildDate", value);
		}
		public void SetLink(string value)
		{
			this.SetValue("link", value);
		}
		public void SetManagingEditor(string value)
		{
			this.SetValue("managingEditor", value);
		}
		public void SetPubDate(string value)
		{
			this.SetValue("pubDate", value);
		}
		public void SetSkipDays(string value)
		{
			this.SetValue("skipDays", value);
		}
		public void SetSkipHours(string value)
		{
			this.SetValue("skipHours", value);
		}
		public void SetTitle(string value)
		{
			this.SetValue("title", value);
		}
		public void SetTtl(string value)
		{
			this.SetValue("ttl", value);
		}
		public void SetWebMaster(string value)
		{
			this.SetValue("webMaster", value);
		}
		public void WriteImage(EscapingBuilder builder)
		{
			// The block is written only when title, url and link are all non-empty. Missing
			// children count as empty because GetValue returns "" for them. Description, height
			// and width are optional, and each appears only when it is set.
			if (ImageTitle().Length == 0 || ImageUrl().Length == 0 || ImageLink().Length == 0)
			{

			}
			else
			{
				// Values are escaped before they are concatenated into the markup.
				builder.dCh("<image>\r\n<title>" + Escape(ImageTitle(), false) + "</title>\r\n");
				builder.dCh("<url>" + Escape(ImageUrl(), false) + "</url>\r\n");
				builder.dCh("<link>" + Escape(ImageLink(), false) + "</link>\r\n");
				if (ImageDescription().Length > 0)
				{
					builder.dCh("<description>" + Escape(ImageDescription(), false) + "</description>\r\n");
				}
				if (ImageHeight().Length > 0)
				{
					builder.dCh("<height>" + Escape(ImageHeight(), false) + "</height>\r\n");
				}
				if (ImageWidth().Length > 0)
				{
					builder.dCh("<width>" + Escape(ImageWidth(), false) + "</width>\r\n");
				}
				builder.dCh("</image>\r\n");
			}
		}
		public void WriteTextInput(EscapingBuilder builder)
		{
			// All four text-input values must be non-empty or nothing is written. The block uses
			// the lowercase textinput tag that LoadFrom matches when parsing.
			if (TextInputDescription().Length == 0 || TextInputLink().Length == 0 || TextInputName().Length == 0 || TextInputTitle().Length == 0)
			{

			}
			else
			{
				builder.dCh("<textinput>\r\n<description>" + Escape(TextInputDescription(), false) + "</description>\r\n");
				builder.dCh("<link>" + Escape(TextInputLink(), false) + "</link>\r\n");
				builder.dCh("<name>" + Escape(TextInputName(), false) + "</name>\r\n");
				builder.dCh("<title>" + Escape(TextInputTitle(), false) + "</title>\r\n</textinput>\r\n");
			}
		}
		/// <summary>
		/// Unlike the public constructors this skips Reset, so the channel starts with no children
		/// and only Dirty is set; Clone uses it.
		/// </summary>
		private RssChannel(bool empty) : base("channel", "")
		{
			this.Dirty = true;
		}
		/// <summary>
		/// The new channel starts without default children, and the copied children are added to
		/// it. Attributes and Reserved are not copied.
		/// </summary>
		public override System.Object Clone()
		{
			RssChannel anon_channel = new RssChannel(true);
			System.Object result;
			int i = 0;
			while (i < Size())
			{
				// A cloneable child is copied through its own Clone override, such as
				// RssItem.Clone, which decides how deep the copy goes. Any other item is added by
				// reference and shared with the original.
				if (this.GetItem(i) is System.ICloneable)
				{
					anon_channel.Add(((FeedElement) this.GetItem(i)).Clone());
				}
				else
				{
					anon_channel.Add(this.GetItem(i));
				}
				i++;
			}
			result = anon_channel;
			return result;
		}
	}
}
