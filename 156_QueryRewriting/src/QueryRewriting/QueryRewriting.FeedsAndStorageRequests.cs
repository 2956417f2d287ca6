using System;
using System.Security.Cryptography;
using System.Globalization;



#pragma warning disable 1591

namespace QueryRewriting
{
	/// <summary>
	/// An RSS element holds its name, text and attributes; its child elements are the list entries
	/// of the base class.
	/// </summary>
	internal  class FeedElement : ObjectList2
	{
		 private string name = "";
		 private string text = "";
		 internal bool IsDirty = false;
		 internal ObjectList2 Attributes = new ObjectList2();
		 internal ObjectList2 Extensions = new ObjectList2();
		 public int IndentLevel = 0;
		 
		 // Represents a single RSS element.
		 
		 public FeedElement(string elementName, string elementText)
		 {
			name = elementName;
			text = elementText;
		 }
		 
		public FeedElement(DavXmlReader reader, XmlElement element, bool withChildren)
		{
			this.LoadFrom(reader, element, withChildren);
		}
		
		 protected internal void LoadFrom(DavXmlReader reader, XmlElement element, bool withChildren)
		 {
			// Children of image and textinput get a prefixed name such as "image/url", so that the
			// channel's own fields with the same short name are kept apart.
			name = element.G();
			 XmlElement parent = element.Z();
			 if (parent != null && parent.G().ToLower(CultureInfo.InvariantCulture).Equals("image"))
			 {
				 name = "image/" + name;
			 }
			 else if (parent != null && parent.G().ToLower(CultureInfo.InvariantCulture).Equals("textinput"))
			 {
				 name = "textInput/" + name;
			 }
			 
			Attributes = element.T;
			 
			 // Gather up all extension text so it can be preserved.
			 XmlElement source = element;
			 int capacity = 16;
			 if (withChildren)
			 {
				 // With children, the builder's capacity is the span between the two element
				 // positions.
				 capacity = source.M - source.iao;
			 }
			 HeaderWriter builder = new HeaderWriter(capacity);
			 builder.dCL(source.Cb());
			 if (withChildren)
			 {
				 // The raw source text of each child is appended, so unknown extension markup
				 // round-trips unchanged.
				 for (XmlElement child = source.l(); child != null; child = child.J())
				 {
					 builder.dCL(reader.F(child.iap, child.g));
				 }
				 
			 }
			 text = builder.W();
		 }
		 
		 // Returns the number of fields under the given name.
		 public string CountNamed(string childName)
		 {
			 int count = 0;
			 for (int i = 0; i < this.W(); ++i)
			 {
				 FeedElement child = this.ChildAt(i);
				 if (child.GetName().Equals(childName))
				 {
					count++;
				 }
			 }
			 // The count is returned as a decimal string, for example "3".
			 string result = string.Concat(count);
			 return result;
		 }
		 
		 // Returns the RSS extension with the given name.
		 public string GetValue(string path)
		 {
			 // A path such as "enclosure@url" names the child before the @ and the attribute after
			 // it; a path without @ reads the child's text.
			 string[] parts = StringHelper2.GD(path, "@");
			 FeedElement child = this.FindChild(parts[0]);
			 if (child == null)
			 {
				 // A missing child gives an empty string, but a missing attribute on an existing
				 // child gives null.
				 return "";
			 }
			 if (parts.Length > 1)
			 {
				 return child.GetAttribute(parts[1]);
			 }
			 return child.GetText();
		 }
		 
		 // Sets the RSS extension with the given name.
		 public void SetValue(string path, string value)
		 {
			 string[] parts = StringHelper2.GD(path, "@");
			 FeedElement child = this.FindChild(parts[0]);
			 if (child == null)
			 {
				 // Setting a value creates the child when it is missing, and any set marks the
				 // element dirty.
				 child = new FeedElement(parts[0], "");
				 this.Add(child);
			 }
			 if (parts.Length > 1)
			 {
				 child.SetAttribute(parts[1], value);
			 }
			 else
			 {
				 child.SetText(value);
			 }
			 IsDirty = true;
		 }
		 
		 // Returns the name of the RSS extension.
		 public string GetName()
		 {
			 string result = name;
			 return result;
		 }
		 
		 // Returns the text of the RSS extension.
		 public string GetText()
		 {
			 string result = text;
			 return result;
		 }
		 
		 // Sets the text of the RSS extension.
		 public void SetText(string value)
		 {
			 text = value;
		 }
		 
		 // Returns the value of the given attribute of this RSS extension.
		 public string GetAttribute(string attributeName)
		 {
			 XmlAttribute attribute = FindAttribute(attributeName);
			 if (attribute == null)
			 {
				 return null;
			 }
			 return attribute.B;
		 }
		 
		 private XmlAttribute FindAttribute(string attributeName)
		 {
			 for (int i = 0; i < Attributes.Count; i++)
			 {
				 if (((XmlAttribute) Attributes[i]).S().Equals(attributeName))
				 {
					 return (XmlAttribute) Attributes[i];
				 }
			 }
			 return null;
		 }
		 
		 // Sets an attribute of this RSS extension.
		 public void SetAttribute(string attributeName, string value)
		 {
			 XmlAttribute attribute = FindAttribute(attributeName);
			 if (attribute == null)
			 {
				 Attributes.Add(attribute = new XmlAttribute());
				 attribute.E = attributeName;
			 }
			 attribute.B = value;
		 }
		 
		 // Returns the child with the given index.
		 public FeedElement ChildAt(int index)
		 {
			 FeedElement child = (FeedElement) this.c(index);
			 return child;
		 }
		 
		 // Returns the child with the given name.
		 public FeedElement FindChild(string childName)
		 {
			 for (int i = 0; i < this.W(); ++i)
			 {
				 FeedElement child = this.ChildAt(i);
				 if (child.GetName().Equals(childName))
				 {
					return child;
				 }
				 // A name such as "category[2]" whose start matches a child's name picks the child
				 // that many places after that first match; a non-numeric index makes int.Parse
				 // throw.
				 if (childName.StartsWith(child.GetName(), StringComparison.Ordinal) && childName.EndsWith("]", StringComparison.Ordinal))
				 {
					return this.ChildAt(i + int.Parse(StringHelper2.Cg(childName, childName.IndexOf("[", StringComparison.Ordinal) + 1, childName.Length - 1)));
				 }
					 
			 }
			 return null;
		 }
		 
		 // Serializes the start tag of this RSS extension to the given list buffer.
		 public void WriteOpenTag(HeaderWriter output)
		 {
			 // Prefixed image and textInput children write nothing, because the channel writes
			 // those blocks itself.
			 if (name.StartsWith("image/", StringComparison.Ordinal) || name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", StringComparison.Ordinal))
			 {
				return;
			 }
			 output.dCL("<" + name);
			 this.WriteAttributes(output);
			 if (this.HasContent())
			 {
				 // An element with text closes its start tag without a line break, so the text
				 // follows the tag directly.
				 output.dCL(text.Length > 0 ? ">" : ">\r\n");
			 }
			 else
			 {
				 output.dCL("/>\r\n");
			 }
		 }
		 
		 // Returns true if this RSS extension has either some content or children.
		 public bool HasContent()
		 {
			 bool result = text.Length > 0 || this.W() > 0;
			 return result;
		 }
		 
		 // Serializes the attributes of this RSS extension to the given list buffer.
		 public void WriteAttributes(HeaderWriter output)
		 {
			 for (int i = 0; i < Attributes.Count; i++)
			 {
				 XmlAttribute attribute = (XmlAttribute) Attributes[i];
				 output.dCL(" ");
				 if (attribute.w.Length > 0)
				 {
					 output.dCL(attribute.w + ":");
				 }
				 output.dCL(attribute.E + "=\"" + Escape(attribute.B, true) + "\"");
			 }
		 }
		 
		 // Serializes the end tag of this RSS extension to the given list buffer.
		 public void WriteCloseTag(HeaderWriter output)
		 {
			 if (this.name.StartsWith("image/", StringComparison.Ordinal) || this.name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", StringComparison.Ordinal))
			 {
				return;
			 }
			 if (this.HasContent())
			 {
				output.dCL("</" + name + ">\r\n");
			 }
			 
		 }
		 
		 // Serializes the contents of this RSS extension to the given list buffer.
		 public virtual void WriteContent(HeaderWriter output)
		 {
			 if (name.StartsWith("image/", StringComparison.Ordinal) || name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", StringComparison.Ordinal))
			 {
				return;
			 }
			 if (this.HasContent())
			 {
				// Text is escaped only at indent level 0, and the children are given this
				// element's level before they are written.
				output.dCL(IndentLevel == 0 ? Escape(text, false) : text);
				for (int i = 0; i < this.W(); ++i)
				 {
					 this.ChildAt(i).SetIndent(IndentLevel);
					 this.ChildAt(i).WriteTo(output);
				 }
				 
			 }
		 }
		 
		 // Sets the level passed on to the children when serializing; at 0 the text is escaped.
		 public void SetIndent(int level)
		 {
			 this.IndentLevel = level;
		 }
		 
		 // Returns the string with "<" characters replaced.
		 protected static string Escape(string value, bool inAttribute)
		 {
			 HeaderWriter result = new HeaderWriter();
			 for (int i = 0; i < value.Length; ++i)
			 {
				 char current = value[i];
				 switch (current)
				 {
					 
					 case ' ':
					 case '\t':
					 case '\n':
					 case '\r':
					 {
						 result.dCL(current);
						 break;
					 }
					 
					 case '"':
					 {
						 
						 if (inAttribute)
						 {
							result.dCL("&quot;");
						 }
						 else
						 {
							result.dCL(current);
						 }
						 
						 break;
					 }
					 
					 case '<':
					 {
						 result.dCL("&lt;");
						 break;
					 }
					 
					 case '>':
					 {
						 result.dCL("&gt;");
						 break;
					 }
					 
					 case '&':
					 {
						 result.dCL("&amp;");
						 break;
					 }
					 
					 default:
					 {
						 result.dCL(current);
						 break;
					 }
					 
				 }
				 
			 }
			 string escaped = result.W();
			 return escaped;
		 }
		 
		 // Serializes to the given list buffer.
		 public void WriteTo(HeaderWriter output)
		 {
			 this.WriteOpenTag(output);
			 this.WriteContent(output);
			 this.WriteCloseTag(output);
			 // Serialising clears the dirty flag, so a later ToXml call returns the cached text
			 // until something changes again.
			 this.IsDirty = false;
		 }
		 
		 public virtual void Reset()
		 {
			 this.Clear();
			 Attributes.Clear();
			 Extensions.Clear();
			 // Only the name "item" is cleared; other names survive a reset.
			 if (this.name.Equals("item"))
			 {
				 this.name = "";
			 }
			 text = "";
			 this.IsDirty = false;
		 }
		 
		 public override object Clone()
		 {
			 object result = base.Clone();
			 return result;
		 }
		 }
}

namespace QueryRewriting
{
	internal  sealed class FeedChannel : FeedElement
	{
		 // Represents an RSS Channel element.
		 public FeedChannel() : this("", "")
		 {
			 
		 }
		 public FeedChannel(string title, string description) : base("channel", "")
		 {
			 // Reset sets the default generator and docs values before the title and description
			 // are applied.
			 this.Reset();
			 IsDirty = true;
			 SetTitle(title);
			 // This calls the channel's one-argument CountNamed, which sets the description.
			 CountNamed(description);
		 }
		 public override void Reset()
		 {
			 base.Reset();
			 this.SetGenerator("IPWorks Version 8.0 RSS Component");
			 this.SetDocs("http://backend.userland.com/rss2");
		 }
		 
		 // The category of the RSS Channel.
		 
		 public string GetCategory()
		 {
			 string result = this.GetValue("category");
			 return result;
		 }
		 
		 // The domain of the RSS Channel to which the category belongs.
		 
		 public string GetText()
		 {
			 string result = this.GetValue("category@domain");
			 return result;
		 }
		 
		 // The copyright of the RSS Channel.
		 
		 public string GetCopyright()
		 {
			 string result = this.GetValue("copyright");
			 return result;
		 }
		 
		 // The description of the RSS Channel.
		 
		 public string GetDescription()
		 {
			 string result = this.GetValue("description");
			 return result;
		 }
		 
		 // The URL of the documentation of the RSS Channel.
		 
		 public string GetDocs()
		 {
			 string result = this.GetValue("docs");
			 return result;
		 }
		 
		 // The program used to generate the current RSS Channel.
		 
		 public string GetGenerator()
		 {
			 string result = this.GetValue("generator");
			 return result;
		 }
		 
		 // The description of the RSS Channel image.
		 
		 public string GetImageDescription()
		 {
			 string result = this.GetValue("image/description");
			 return result;
		 }
		 
		 // The height of the RSS Channel image.
		 
		 public string GetImageHeight()
		 {
			 string result = this.GetValue("image/height");
			 return result;
		 }
		 
		 // The URL of the site associated with the RSS Channel image.
		 
		 public string GetImageLink()
		 {
			 string result = this.GetValue("image/link");
			 return result;
		 }
		 
		 // The title of the RSS Channel image.
		 
		 public string GetImageTitle()
		 {
			 string result = this.GetValue("image/title");
			 return result;
		 }
		 
		 // The URL of the image of the RSS Channel.
		 
		 public string GetImageUrl()
		 {
			 string result = this.GetValue("image/url");
			 return result;
		 }
		 
		 // The width of the RSS Channel image.
		 
		 public string GetImageWidth()
		 {
			 string result = this.GetValue("image/width");
			 return result;
		 }
		 
		 // The language the RSS Channel is written in.
		 
		 public string GetLanguage()
		 {
			 string result = this.GetValue("language");
			 return result;
		 }
		 
		 // The time at which the content of the RSS Channel was last changed.
		 
		 public string GetLastBuildDate()
		 {
			 string result = this.GetValue("lastBuildDate");
			 return result;
		 }
		 
		 // The URL of the site associated with the RSS Channel.
		 
		 public string GetLink()
		 {
			 string result = this.GetValue("link");
			 return result;
		 }
		 
		 // The email of the manager of the RSS Channel.
		 
		 public string GetManagingEditor()
		 {
			 string result = this.GetValue("managingEditor");
			 return result;
		 }
		 
		 // The time at which the RSS Channel was last published.
		 
		 public string GetPubDate()
		 {
			 string result = this.GetValue("pubDate");
			 return result;
		 }
		 
		 // The days of the week the news source website should be queried at that the aggregator can skip.
		 
		 public string GetSkipDays()
		 {
			 string result = this.GetValue("skipDays");
			 return result;
		 }
		 
		 // The hours of the day that the aggregator can skip.
		 
		 public string GetSkipHours()
		 {
			 string result = this.GetValue("skipHours");
			 return result;
		 }
		 
		 // The description of the RSS Channel title form.
		 
		 public string GetTextInputDescription()
		 {
			 string result = this.GetValue("textInput/description");
			 return result;
		 }
		 
		 // The URL of the site associated with the RSS Channel title form.
		 
		 public string GetTextInputLink()
		 {
			 string result = this.GetValue("textInput/link");
			 return result;
		 }
		 
		 // The parameter passed to the URL associated with the RSS Channel title form.
		 
		 public string GetTextInputName()
		 {
			 string result = this.GetValue("textInput/name");
			 return result;
		 }
		 
		 // The title label of the RSS Channel title form.
		 
		 public string GetTextInputTitle()
		 {
			 string result = this.GetValue("textInput/title");
			 return result;
		 }
		 
		 // The title of the RSS Channel.
		 
		 public string GetTitle()
		 {
			 string result = this.GetValue("title");
			 return result;
		 }
		 
		 // The time-to-live of the RSS Channel.
		 
		 public string GetTtl()
		 {
			 string result = this.GetValue("ttl");
			 return result;
		 }
		 
		 // The email address for the webmaster of the channel.
		 
		 public string GetWebMaster()
		 {
			 string result = this.GetValue("webMaster");
			 return result;
		 }
		 
		 // Sets the category of the RSS Channel.
		 
		 public void FindChild(string value)
		 {
			 this.SetValue("category", value);
		 }
		 
		 // Sets the domain of the RSS Channel to which the category belongs.
		 
		 public void SetCategoryDomain(string value)
		 {
			 this.SetValue("category@domain", value);
		 }
		 
		 // Sets the copyright of the RSS Channel.
		 
		 public void SetCopyright(string value)
		 {
			 this.SetValue("copyright", value);
		 }
		 
		 // Sets the description of the RSS Channel.
		 
		 public void CountNamed(string value)
		 {
			 this.SetValue("description", value);
		 }
		 
		 // Sets the URL of the documentation of the RSS Channel.
		 
		 public void SetDocs(string value)
		 {
			 this.SetValue("docs", value);
		 }
		 
		 // Sets the program used to generate the current RSS Channel.
		 
		 public void SetGenerator(string value)
		 {
			 this.SetValue("generator", value);
		 }
		 
		 // Sets the description of the RSS Channel image.
		 
		 public void SetImageDescription(string value)
		 {
			 this.SetValue("image/description", value);
		 }
		 
		 // Sets the height of the RSS Channel image.
		 
		 public void SetImageHeight(string value)
		 {
			 this.SetValue("image/height", value);
		 }
		 
		 // Sets the URL of the site associated with the RSS Channel image.
		 
		 public void SetImageLink(string value)
		 {
			 this.SetValue("image/link", value);
		 }
		 
		 // Sets the title of the RSS Channel image.
		 
		 public void SetImageTitle(string value)
		 {
			 this.SetValue("image/title", value);
		 }
		 
		 // Sets the URL of the image of the RSS Channel.
		 
		 public void SetImageUrl(string value)
		 {
			 this.SetValue("image/url", value);
		 }
		 
		 // Sets the width of the RSS Channel image.
		 
		 public void SetImageWidth(string value)
		 {
			 this.SetValue("image/width", value);
		 }
		 
		 // Sets the language the RSS Channel is written in.
		 
		 public void SetLanguage(string value)
		 {
			 this.SetValue("language", value);
		 }
		 
		 // Sets the time at which the content of the RSS Channel was last changed.
		 
		 public void SetLastBuildDate(string value)
		 {
			 this.SetValue("lastBuildDate", value);
		 }
		 
		 // Sets the URL of the site associated with the RSS Channel.
		 
		 public void SetLink(string value)
		 {
			 this.SetValue("link", value);
		 }
		 
		 // Sets the email of the manager of the RSS Channel.
		 
		 public void SetManagingEditor(string value)
		 {
			 this.SetValue("managingEditor", value);
		 }
		 
		 // Sets the time at which the RSS Channel was last published.
		 
		 public void SetPubDate(string value)
		 {
			 this.SetValue("pubDate", value);
		 }
		 
		 // Sets the days of the week the news source website should be queried at that the aggregator can skip.
		 
		 public void SetSkipDays(string value)
		 {
			 this.SetValue("skipDays", value);
		 }
		 
		 // Sets the hours of the day that the aggregator can skip.
		 
		 public void SetSkipHours(string value)
		 {
			 this.SetValue("skipHours", value);
		 }
		 
		 // Sets the title of the RSS Channel.
		 
		 public void SetTitle(string value)
		 {
			 this.SetValue("title", value);
		 }
		 
		 // Sets the time-to-live of the RSS Channel.
		 
		 public void SetTtl(string value)
		 {
			 this.SetValue("ttl", value);
		 }
		 
		 // Sets the email address for the webmaster of the channel.
		 
		 public void SetWebMaster(string value)
		 {
			 this.SetValue("webMaster", value);
		 }
		 
		 // Serializes the image contents of this RSS Channel to the given list buffer.
		 
		 public void WriteImage(HeaderWriter output)
		 {
			 // The image block is written only when title, url and link are all present; its
			 // values are escaped.
			 if (this.GetImageTitle().Length == 0 || this.GetImageUrl().Length == 0 || this.GetImageLink().Length == 0)
			 {
				return;
			 }
			 output.dCL("<image>\r\n<title>" + Escape(this.GetImageTitle(), false) + "</title>\r\n");
			 output.dCL("<url>" + Escape(this.GetImageUrl(), false) + "</url>\r\n");
			 output.dCL("<link>" + Escape(this.GetImageLink(), false) + "</link>\r\n");
			 if (this.GetImageDescription().Length > 0)
			 {
				output.dCL("<description>" + Escape(this.GetImageDescription(), false) + "</description>\r\n");
			 }
			 
			 if (this.GetImageHeight().Length > 0)
			 {
				output.dCL("<height>" + Escape(this.GetImageHeight(), false) + "</height>\r\n");
			 }
			 
			 if (this.GetImageWidth().Length > 0)
			 {
				output.dCL("<width>" + Escape(this.GetImageWidth(), false) + "</width>\r\n");
			 }
			 
			 output.dCL("</image>\r\n");
		 }
		 
		 // Serializes the title form contents of this RSS Channel to the given list buffer.
		 
		 public void WriteTextInput(HeaderWriter output)
		 {
			 // All four textinput fields are required or the block is skipped; its values are
			 // escaped.
			 if (this.GetTextInputDescription().Length == 0 || this.GetTextInputLink().Length == 0 || this.GetTextInputName().Length == 0 || this.GetTextInputTitle().Length == 0)
			 {
				return;
			 }
			 output.dCL("<textinput>\r\n<description>" + Escape(this.GetTextInputDescription(), false) + "</description>\r\n");
			 output.dCL("<link>" + Escape(this.GetTextInputLink(), false) + "</link>\r\n");
			 output.dCL("<name>" + Escape(this.GetTextInputName(), false) + "</name>\r\n");
			 output.dCL("<title>" + Escape(this.GetTextInputTitle(), false) + "</title>\r\n</textinput>\r\n");
		 }
		 
		 public override object Clone()
		 {
			 // The copy is cleared first so that the defaults added by its constructor are dropped
			 // and only this channel's children remain.
			 FeedChannel copy = new FeedChannel();
			 copy.Clear();
			 object result;
			 for (int i = 0; i < this.W(); i++)
			 {
				if (this.c(i) is ICloneable)
				 {
					 copy.Add(((FeedElement) this.c(i)).Clone());
				 }
				else
				 {
					copy.Add(this.c(i));
				 }
				 
			 }
			 result = copy;
			 return result;
		 }
		 
	}
}

namespace QueryRewriting
{
	internal  sealed class FeedItem : FeedElement
	{
		 // Represents an RSS Channel Item element.
		 public FeedItem() : this("", "", "")
		 {
			 
		 }
		 private string xml = "";
		 private string trailingText = "";
		 private bool permaLink = true;
		 public FeedItem(string title, string description, string link) : base("item", "")
		 {
			 IsDirty = true;
			 SetTitle(title);
			 SetDescription(description);
			 SetLink(link);
		 }
		 internal FeedItem(DavXmlReader reader, XmlElement element, bool withChildren) : base(reader, element, withChildren)
		 {
			 // The stored XML rebuilds the item tag with its namespace declarations around the raw
			 // inner source, so prefixed extensions stay valid on their own.
			 HeaderWriter builder = new HeaderWriter("<item");
			 ObjectList2 namespaces = element.ial;
			 for (int i = 0; i < namespaces.Count; ++i)
			 {
				 XmlElementNode declaration = (XmlElementNode) namespaces[i];
				 if (declaration.U().Length > 0)
				 {
					 builder.dCL(" xmlns:" + declaration.U() + "=\"" + declaration.p() + "\"");
				 }
				 else
				 {
					builder.dCL(" xmlns=\"" + declaration.p() + "\"");
				 }
				 
			 }
			 
			 builder.dCL(">" + reader.F(element.iap, element.g) + "</item>");
			 this.xml = builder.W();
		 }
		 
		 // Embedded XML.
		 
		 public string ToXml()
		 {
			 // The serialised XML is cached and rebuilt only when the item is dirty.
			 if (IsDirty)
			 {
				 HeaderWriter output = new HeaderWriter();
				 this.WriteTo(output);
				 xml = output.W();
			 }
			 string result = xml;
			 return result;
		 }
		 
		 // Embedded XML.
		 
		 public void ParseXml(string value)
		 {
			 this.Reset();
			 // When the StringHelper2.Ha test on the value is true, the text is stored as-is
			 // without parsing.
			 if (StringHelper2.Ha(value))
			 {
				 xml = value;
				 IsDirty = false;
			 }
			 else
			 {
				 DavXmlReader reader = new DavXmlReader(this, new object());
				 reader.W(value, true);
				 XmlElement root = reader.hyg;
				 // The root is loaded without its children, which are then added as separate
				 // elements so each one can be looked up by name.
				 LoadFrom(reader, root, false);
				 for (XmlElement node = root.l(); node != null; node = node.J())
				 {
					 FeedElement child = new FeedElement(reader, node, true);
					 if (child != null)
					 {
						 this.Add(child);
					 }
					 
				 }
				 xml = value;
				 IsDirty = false;
			 }
		 }
		 
		 // The author of the RSS Channel Item.
		 
		 public string GetAuthor()
		 {
			 string result = GetValue("author");
			 return result;
		 }
		 
		 // The category of the RSS Channel Item.
		 
		 public string GetCategory()
		 {
			 string result = GetValue("category");
			 return result;
		 }
		 
		 // The domain of the RSS Channel Item to which the category belongs.
		 
		 public string GetCategoryDomain()
		 {
			 string result = GetValue("category@domain");
			 return result;
		 }
		 
		 // The comments of the RSS Channel Item.
		 
		 public string GetComments()
		 {
			 string result = this.GetValue("comments");
			 return result;
		 }
		 
		 // The body of the RSS Channel Item.
		 
		 public string GetDescription()
		 {
			 string result = GetValue("description");
			 return result;
		 }
		 
		 // The length of the enclosure object found in the RSS Channel Item.
		 
		 public string GetEnclosureLength()
		 {
			 string result = this.GetValue("enclosure@length");
			 return result;
		 }
		 
		 // The type of the enclosure object found in the RSS Channel Item.
		 
		 public string GetEnclosureType()
		 {
			 string result = GetValue("enclosure@type");
			 return result;
		 }
		 
		 // The URL of the enclosure object found in the RSS Channel Item.
		 
		 public string GetEnclosureUrl()
		 {
			 string result = GetValue("enclosure@url");
			 return result;
		 }
		 
		 // The unique identifier of the RSS Channel Item.
		 
		 public string GetGuid()
		 {
			 string result = GetValue("guid");
			 return result;
		 }
		 
		 // The property that indicates whether the RSS guid is a permalink or universal resource identifier.
		 
		 public bool IsPermaLink()
		 {
			 // An explicit isPermaLink attribute overrides the stored flag; any value other than
			 // "true" counts as false.
			 if (!string.IsNullOrEmpty(this.GetValue("guid@isPermaLink")))
				 this.permaLink = this.GetValue("guid@isPermaLink").Equals("true");
			 bool result = this.permaLink;
			 return result;
		 }
		 
		 // The hyperlink associated with the RSS Channel Item.
		 
		 public string GetLink()
		 {
			 string result = this.GetValue("link");
			 return result;
		 }
		 
		 // The building time of the RSS Channel Item.
		 
		 public string GetPubDate()
		 {
			 string result = this.GetValue("pubDate");
			 return result;
		 }
		 
		 // The original source of the RSS Channel Item.
		 
		 public string GetSource()
		 {
			 string result = GetValue("source");
			 return result;
		 }
		 
		 // The URL of the RSS Channel Item.
		 
		 public string GetSourceUrl()
		 {
			 string result = GetValue("source@url");
			 return result;
		 }
		 
		 // (Required). The title of the RSS Channel Item.
		 
		 public string GetTitle()
		 {
			 string result = GetValue("title");
			 return result;
		 }
		 
		 // Sets the author of the RSS channel Item.
		 
		 public void SetAuthor(string value)
		 {
			 this.SetValue("author", value);
		 }
		 
		 // Sets the category of the RSS Channel Item.
		 
		 public void SetCategory(string value)
		 {
			 this.SetValue("category", value);
		 }
		 
		 // Sets the domain of the RSS Channel Item to which the category belongs.
		 
		 public void SetCategoryDomain(string value)
		 {
			 this.SetValue("category@domain", value);
		 }
		 
		 // Sets the comments of the RSS Channel Item.
		 
		 public void FindChild(string value)
		 {
			 this.SetValue("comments", value);
		 }
		 
		 // Sets the body of the RSS Channel Item.
		 
		 public void SetDescription(string value)
		 {
			 this.SetValue("description", value);
		 }
		 
		 // Sets the length of the enclosure object found in the RSS Channel Item.
		 
		 public void SetEnclosureLength(string value)
		 {
			 this.SetValue("enclosure@length", value);
		 }
		 
		 // Sets the type of the enclosure object found in the RSS Channel Item.
		 
		 public void SetText(string value)
		 {
			 this.SetValue("enclosure@type", value);
		 }
		 
		 // Sets the URL of the enclosure object found in the RSS Channel Item.
		 
		 public void SetEnclosureUrl(string value)
		 {
			 this.SetValue("enclosure@url", value);
		 }
		 
		 // Sets the unique identifier of the RSS Channel Item.
		 
		 public void SetGuid(string value)
		 {
			 this.SetValue("guid", value);
			 // An empty guid also clears isPermaLink, so the attribute is never written without a
			 // guid.
			 if (value.Length == 0)
			 {
				this.SetValue("guid@isPermaLink", "");
			 }
			 else
			 {
				this.SetValue("guid@isPermaLink", this.permaLink ? "true" : "false");
			 }
			 
		 }
		 
		 // Sets the property that indicates whether the RSS guid is a permalink or universal resource identifier.
		 
		 public void SetPermaLink(bool value)
		 {
			 this.permaLink = value;
			 // The flag is always stored, but it is written out only once a guid exists.
			 if (this.GetGuid().Length > 0)
			 {
				this.SetValue("guid@isPermaLink", value ? "true" : "false");
			 }
			 
		 }
		 
		 // Sets the hyperlink associated with the RSS Channel Item.
		 
		 public void SetLink(string value)
		 {
			 this.SetValue("link", value);
		 }
		 
		 // Sets the building time of the RSS Channel Item.
		 
		 public void SetPubDate(string value)
		 {
			 this.SetValue("pubDate", value);
		 }
		 
		 // Sets the original source of the RSS Channel Item.
		 
		 public void SetSource(string value)
		 {
			 this.SetValue("source", value);
		 }
		 
		 // Sets the URL of the RSS Channel Item.
		 
		 public void SetSourceUrl(string value)
		 {
			 this.SetValue("source@url", value);
		 }
		 
		 // Sets (Required). The title of the RSS Channel Item.
		 
		 public void SetTitle(string value)
		 {
			 this.SetValue("title", value);
		 }
		 
		 // Sets the text written after the content of the RSS Channel Item.
		 
		 public void SetTrailingText(string value)
		 {
			 trailingText = value;
			 IsDirty = true;
		 }
		 
		 public override object Clone()
		 {
			 FeedItem copy = new FeedItem();
			 copy.Clear();
			 object result;
			 for (int i = 0; i < base.W(); i++)
			 {
				if (this.c(i) is ICloneable)
				 {
					 copy.Add(((FeedElement) this.c(i)).Clone());
				 }
				else
				 {
					copy.Add(this.c(i));
				 }
				 
			 }
			 // Setting the trailing text on the copy also marks the copy dirty.
			 copy.SetTrailingText(trailingText);
			 result = copy;
			 return result;
		 }
		 
		 public override void WriteContent(HeaderWriter output)
		 {
			 base.WriteContent(output);
			 // Trailing text is written raw after the children, inside the closing item tag.
			 if (trailingText.Length > 0)
				output.dCL(trailingText + "\r\n");
		 }
		 }
}

namespace QueryRewriting
{
	// Helper class to encrypt content.
		internal sealed class EncryptingStream2 : CmsContent
		{
			private CmsContent inner = null;
			private ICryptoTransform transform = null;
			private byte[] buffer = null;
			private int count = 0;
			 
			public EncryptingStream2(CmsContent output, ICryptoTransform cryptoTransform)
			{
				this.inner = output;
				this.transform = cryptoTransform;
				// The plaintext buffer holds 10000 input blocks of the transform, so a full buffer
				// is always a whole number of blocks and can go through TransformBlock without
				// padding.
				this.buffer = new byte[RandomSource.k(cryptoTransform) * 10000];
			}

			public override void Flush()
			{
				this.FlushBlock(true);
				this.inner.Flush();
			}

		    public override void WriteByte(int value)
			{
				if (count >= buffer.Length)
				 FlushBlock(false);
				buffer[count++] = (byte)value;
			}

			public override void Write(byte[] data)
			{
				Write(data, 0, data.Length);
			}

			public override void Write(byte[] data, int offset, int length)
			{
				// The copy loop fills the buffer and flushes it whenever it is full, so the input
				// may be of any length.
				for(int written = 0; written < length; )
				{
					if (count >= buffer.Length)
					 FlushBlock(false);
					// Each pass copies as much as fits in the buffer, so a 25000-byte write with
					// room for 20000 takes the remaining 5000 on the next pass after a flush.
					int chunk = Math.Min(length - written, buffer.Length - count);
					ArrayUtil.U(data, offset+written, buffer, count, chunk);
					written += chunk;
					count += chunk;
				}
				
			}
			
			public void FlushBlock(bool isFinal)
			{
				// With nothing buffered no final block is produced, so a stream that has received
				// no bytes writes no ciphertext.
				if (this.count == 0)
				return;
				try
				{
					// Only a completely full, non-final buffer goes through TransformBlock; any
					// partial or final buffer goes through TransformFinalBlock, which applies the
					// padding, so a final buffer is written even if it is exactly full.
					if (count == buffer.Length && isFinal==false)
					 {
						// The output array is sized at 10000 output blocks to match the 10000
						// input blocks held in the plaintext buffer.
						byte[] encrypted = new byte[RandomSource.t(this.transform) * 10000];
						int produced = this.transform.TransformBlock(buffer, 0, count, encrypted, 0);
						this.inner.Write(encrypted, 0, produced);
					 }
					 else this.inner.Write(this.transform.TransformFinalBlock(buffer, 0, this.count));
					  
				 }
				 catch (Exception ex)
				 {
					// Every failure from the transform or the inner stream is rethrown as a
					// PgpException with code 2801.
					throw new PgpException(2801, "Error Encrypting data: " + PgpException.D(ex));
				 }
				 // The count is reset only after a successful write; when encryption fails the
				 // exception leaves the buffered bytes in place.
				 this.count = 0;
			}
			
			public override void Close()
			{
				// Flush comes first so the final padded block reaches the inner stream before it
				// closes.
				this.Flush();
				this.inner.Close();
			}
		}
}

namespace QueryRewriting
{
	// Helper class that masks secrets in log output.
		internal sealed class RedactingLogger : IProviderConnection
		{
			private CloudRequestBase target = null;
			private string secret = "";

			public RedactingLogger(CloudRequestBase logTarget) : base(null, new object())
			{
				target = logTarget;
				if (target != null)
				{
				// The new logger copies settings from the target only when a target is given.
				this.djh(target.aP());
				this.MY(target.ai());
				}
			}

			public void SetSecret(string value)
			{
				secret = value;
			}

			protected internal override string Redact(string message)
			{
				// Plain replacement of the set secret happens only while the flag returned by ai()
				// is on; an empty secret leaves the message unchanged.
				if (secret.Length > 0 && this.ai())
				 {
					return message.Replace(secret, "******");
				 }
				else return message;
			}

			public override void Log(int level, string message, string source)
			{
				 if (this.ai())
				{
					// Both the camel-case and the capitalised key spellings are listed because the
					// key match is case-sensitive.
					string[] keys = new string[]{"clientSecret", "accessToken", "refreshToken", "secretAccessKey", "sessionToken", "SecretAccessKey", "SessionToken"};
					 for (int i = 0; i < keys.Length; ++i)
					  {
						// For JSON-style text the value between the quotes after "key": is
						// replaced; only the first occurrence of each key is masked.
						if (message.Contains("\"" + keys[i] + "\":"))
						 {
							string marker = "\"" + keys[i] + "\":";
							int markerIndex = message.IndexOf(marker, StringComparison.Ordinal);
							if (markerIndex < 0)
							 continue;
							int valueStart = message.IndexOf("\"", markerIndex+marker.Length, StringComparison.Ordinal);
							if (valueStart < 0)
							 continue;
							int valueEnd = message.IndexOf("\"", valueStart+1, StringComparison.Ordinal);
							if (valueEnd < 0)
							 continue;
							// The kept prefix runs through the opening quote and the suffix starts
							// at the closing quote, so {"accessToken":"abc"} becomes
							// {"accessToken":"******"}.
							message = StringHelper2.Cg(message, 0, valueStart)+"******"+StringHelper2.Gb(message, valueEnd);
						 }
						else if (message.Contains("<" + keys[i] + ">"))
						 {
							string marker = "<" + keys[i] + ">";
							int markerIndex = message.IndexOf(marker, StringComparison.Ordinal);
							if (markerIndex < 0)
							 continue;
							int valueStart = markerIndex+marker.Length;
							// For XML-style text everything between <key> and </key> is replaced;
							// the search for the end tag starts one character past the value
							// start.
							int valueEnd = message.IndexOf("</"+keys[i]+">", valueStart+1, StringComparison.Ordinal);
							if (valueEnd < 0)
							 continue;
							message = StringHelper2.Cg(message, 0, valueStart)+"******"+StringHelper2.Gb(message, valueEnd);
						 }
					 }
				}
				if (target != null)
				{
					// The source passed to the target is prefixed with "SSO".
					target.yQ(level, message, "SSO"+source);
				}
			}
		}
}

namespace QueryRewriting
{
	internal sealed class SignatureFields : ICloneable
	{
		private TextBuilder2 algorithm = new TextBuilder2();
		private TextBuilder2 credential = new TextBuilder2();
		private TextBuilder2 signedHeaders = new TextBuilder2();
		private TextBuilder2 signature = new TextBuilder2();
		private TextBuilder2 timestamp = new TextBuilder2();
		public SignatureFields()
		{
			
		}
		public string GetAlgorithm()
		{
			string result = this.algorithm.b();
			return result;
		}

		public void SetAlgorithm(string value)
		{
			this.algorithm.V(value);
		}

		public string GetCredential()
		{
			string result = this.credential.b();
			return result;
		}

		public void SetCredential(string value)
		{
			this.credential.V(value);
		}

		public string GetSignedHeaders()
		{
			string result = this.signedHeaders.b();
			return result;
		}

		public void SetSignedHeaders(string value)
		{
			this.signedHeaders.V(value);
		}

		public string GetSignature()
		{
			string result = this.signature.b();
			return result;
		}

		public void SetSignature(string value)
		{
			this.signature.V(value);
		}

		public string GetTimestamp()
		{
			string result = this.timestamp.b();
			// Each getter returns the text held in its TextBuilder2 field.
			return result;
		}

		public void SetTimestamp(string value)
		{
			this.timestamp.V(value);
		}

		/// <summary>
		/// Each TextBuilder2 field is copied into a new object, so the copy shares none of them
		/// with the original.
		/// </summary>
		public object Clone()
		{
			SignatureFields result = new SignatureFields();
			result.SetAlgorithm(this.GetAlgorithm());
			result.SetCredential(this.GetCredential());
			result.SetSignedHeaders(this.GetSignedHeaders());
			result.SetSignature(this.GetSignature());
			result.SetTimestamp(this.GetTimestamp());
			return result;
		}
	}
}

namespace QueryRewriting
{
	// Helper class for decompressing to a connection.
		internal sealed class ChunkEncodingReader : CmsContent, IBinaryWriter
		{
			private CmsContent inner = null;
			/// <summary>
			/// The decoded buffer starts at five times the 64 KiB read size and grows when one
			/// read's output from the encoder needs more room.
			/// </summary>
			private byte[] buffer = new byte[65536 * 5];
			private ChunkEncoder encoder = null;
			private int length = 0;
			private int position = 0;
			private byte[] single = new byte[1];
			private bool finished = false;
			
			public ChunkEncodingReader(CmsContent source, int mode)
			{
				this.inner = source;
				this.encoder = new ChunkEncoder(this, new object());
				this.encoder.S(mode);
			}

			public override int Read(byte[] data, int offset, int count)
			{
				// An empty buffer is refilled once; -1 is returned only when the refill also
				// yields nothing, which marks the end of the data.
				if (this.Available() == 0)
				 {
					this.Fill();
					if (this.Available() == 0)
					 {
						return -1;
					 }
				 }
				// A read returns at most what is buffered, so a caller may get fewer bytes than it
				// asked for even before the end.
				if (count <= this.Available())
				 {
					ArrayUtil.U(buffer, position, data, offset, count);
					position += count;
					return count;
				 }
				else
				 {
					int available = this.Available();
					ArrayUtil.U(buffer, position, data, offset, available);
					position += available;
					return available;
				 }
				
			}

			public override int Read(byte[] data)
			{
				int result = this.Read(data, 0, data.Length);
				return result;
			}

			public override int ReadByte()
			{
				int result = this.Read(single, 0, 1);
				if (result < 0)
				 {
					return result;
				 }
				else
				 {
					// The mask maps the byte to 0 to 255, so a data byte can never be confused
					// with the -1 end marker.
					return single[0] & 0xFF;
				 }
			}
			
			private int Available()
			{
				int result = this.length - this.position;
				return result;
			}
			
			public override void Close()
			{
				this.inner.Close();
			}
		
			private void Fill()
			{
				byte[] chunk = new byte[65536];
				// Length and position are reset together so that the encoder's output lands at the
				// start of the buffer.
				length = position = 0;
				// Input is fed in 64 KiB pieces until the encoder produces output, because a piece
				// may yield no output at all.
				while (this.Available() == 0)
				{
					int read = inner.Read(chunk);
					if (read > 0)
					 {
						this.encoder.ik(StringHelper2.W(chunk, 0, read));
						this.encoder.Z(false);
					 }
					else if (finished)
					 break;
					else
					 {
						this.encoder.ik(null);
						this.encoder.Z(true);
						this.finished = true;
						break;
					 }
				}
				
			}
			
			public void WriteBytes(byte[] data)
			{
				// Output is appended at the current length, which Fill leaves at zero, and extends
				// the available length.
				if (this.length + data.Length > buffer.Length)
					Array.Resize(ref buffer, Math.Max(buffer.Length * 2, this.length + data.Length));
				ArrayUtil.U(data, 0, buffer, this.length, data.Length);
				this.length += data.Length;
			}

			public void WriteRaw(byte[] data)
			{
				
			}

			public void WriteTagged(int tag, string value)
			{
				
			}
		}
}

namespace QueryRewriting
{
	// Helper class for compressing from a buffer.
		internal sealed class ChunkEncodingWriter : CmsContent, IBinaryWriter
		{
			private CmsContent inner = null;
			private byte[] buffer = new byte[65536];
			private ChunkEncoder encoder = null;
			private int count = 0;
			
			public ChunkEncodingWriter(CmsContent output, int mode)
			{
				this.inner = output;
				this.encoder = new ChunkEncoder(this, new object());
				this.encoder.S(mode);
			}

			public override void WriteByte(int value)
			{
				if (count >= buffer.Length)
				{
				this.FlushBuffer();
				}
				buffer[count++] = (byte) value;
			}

			public override void Write(byte[] data)
			{
				this.Write(data, 0, data.Length);
			}

			public override void Write(byte[] data, int offset, int length)
			{
				for (int written = 0; written < length; )
				{
					if (count >= buffer.Length)
					 {
						this.FlushBuffer();
					 }
					int chunk = Math.Min(buffer.Length - count, length - written);
					// Here offset is advanced along with written, so the source index is offset
					// rather than offset+written.
					ArrayUtil.U(data, offset, buffer, count, chunk);
					count += chunk;
					offset += chunk;
					written += chunk;
				}
				
			}
			
			private void FlushBuffer()
			{
				// The whole buffer goes to the encoder, whose output comes back through WriteRaw
				// to the inner stream.
				this.encoder.ik(StringHelper2.W(buffer, 0, count));
				this.encoder.t();
				this.count = 0;
			}
			
			public override void Flush()
			{
				this.FlushBuffer();
				this.inner.Flush();
			}

			public override void Close()
			{
			    // Close discards flush failures so that the inner stream is still closed.
			    try
			    {
			        this.Flush();
			    }
			    catch (Exception)
			    {
                    //ignore flush exception
                }
				this.inner.Close();
			}

			public void WriteBytes(byte[] data)
			{

			}

			public void WriteRaw(byte[] data)
			{
			    try
			    {
			        // Encoded data goes to the inner stream; a write failure is passed on to the
			        // caller.
			        this.inner.Write(data, 0, data.Length);
			    }
			    catch (Exception)
			    {
			        throw;
			    }			    
			}

			public void WriteTagged(int tag, string value)
			{
				
			}
		}
}

namespace QueryRewriting
{
	// Helper class to represent response headers.
		internal sealed class ObjectMetadata : ICloneable
		{
			private TextBuilder2 metadata = new TextBuilder2();
			private TextBuilder2 extraHeaders = new TextBuilder2();

			public ObjectMetadata()
			{

			}

			public string GetMetadata()
			{
				string result = this.metadata.b();
				return result;
			}

			public void SetMetadata(string value)
			{
				this.metadata.V(value);
				// Known metadata prefixes are removed from the stored value: 11 is the length of
				// "x-amz-meta-" and 12 is the length of "x-goog-meta-", so "x-amz-meta-color" is
				// kept as "color".
				if (this.metadata.yJ("x-amz-meta-"))
				 {
					 this.metadata.Z(11);
				 }
				 else if (this.metadata.yJ("x-goog-meta-"))
				 {
					 this.metadata.Z(12);
				 }
			}

			public string GetExtraHeaders()
			{
				string result = this.extraHeaders.b();
				return result;
			}

			public void SetExtraHeaders(string value)
			{
				this.extraHeaders.V(value);
			}

			public object Clone()
			{
				// The copy gets its own builders holding the same text.
				ObjectMetadata result = (ObjectMetadata)this.MemberwiseClone();
				result.metadata = new TextBuilder2();
				result.metadata.V(this.metadata.b());
				result.extraHeaders = new TextBuilder2();
				result.extraHeaders.V(this.extraHeaders.b());
				return result;
			}
		}
}

namespace QueryRewriting
{
	internal sealed class RequestSettings2 : ICloneable
	{
		private bool enabled;
		private bool secure;
		private long contentLength;
		private TextBuilder2 host = new TextBuilder2();
		private TextBuilder2 path = new TextBuilder2();
		private TextBuilder2 region = new TextBuilder2();
		private TextBuilder2 accessKey = new TextBuilder2();
		private TextBuilder2 secretKey = new TextBuilder2();
		private TextBuilder2 contentType = new TextBuilder2();
		private TextBuilder2 contentEncoding = new TextBuilder2();
		private TextBuilder2 storageClass = new TextBuilder2();
		public RequestSettings2()
		{
			this.Reset();
		}

		/// <summary>
		/// Reset turns the settings off, chooses a secure connection, sets the length to 0 and
		/// empties every text field.
		/// </summary>
		public void Reset()
		{
			this.enabled = false;
            this.secure = true;
            contentLength = 0;
		    this.host.c();
			this.path.c();
			this.region.c();
			this.accessKey.c();
			this.secretKey.c();
			this.contentType.c();
			this.contentEncoding.c();
			this.storageClass.c();
		}

		public bool IsEnabled()
		{
			bool result = this.enabled;
			return result;
		}

		public void SetEnabled(bool value)
		{
			this.enabled = value;
		}

		public string GetHost()
		{
			string result = this.host.b();
			return result;
		}

		public void SetHost(string value)
		{
			this.host.V(value);
		}

		public string GetPath()
		{
			string result = this.path.b();
			return result;
		}

		public void SetPath(string value)
		{
			this.path.V(value);
		}

		public bool IsSecure()
		{
			bool result = this.secure;
			return result;
		}

		public void SetSecure(bool value)
		{
			this.secure = value;
		}

		public string GetRegion()
		{
			string result = this.region.b();
			return result;
		}

		public void SetRegion(string value)
		{
			this.region.V(value);
		}

		public string GetAccessKey()
		{
			string result = this.accessKey.b();
			return result;
		}

		public void SetAccessKey(string value)
		{
			this.accessKey.V(value);
		}

		public string GetSecretKey()
		{
			string result = this.secretKey.b();
			return result;
		}

		public void SetSecretKey(string value)
		{
			this.secretKey.V(value);
		}

		public long GetContentLength()
		{
			long result = this.contentLength;
			return result;
		}

		public void SetContentLength(long value)
		{
			this.contentLength = value;
		}

		public string GetContentType()
		{
			string result = this.contentType.b();
			return result;
		}

		public void SetContentType(string value)
		{
			this.contentType.V(value);
		}

		public string GetContentEncoding()
		{
			string result = this.contentEncoding.b();
			return result;
		}

		public void SetContentEncoding(string value)
		{
			this.contentEncoding.V(value);
		}

		public string GetStorageClass()
		{
			string result = this.storageClass.b();
			return result;
		}

		public void SetStorageClass(string value)
		{
			this.storageClass.V(value);
		}

		private static TextBuilder2 CopyBuilder(TextBuilder2 source)
		{
			TextBuilder2 result = new TextBuilder2();
			result.V(source.b());
			return result;
		}

		/// <summary>
		/// The bool and long fields are copied, and each TextBuilder2 field gets its own copy, so
		/// the clone and this object can be changed independently.
		/// </summary>
		public object Clone()
		{
			RequestSettings2 result = (RequestSettings2)this.MemberwiseClone();
			result.host = CopyBuilder(this.host);
			result.path = CopyBuilder(this.path);
			result.region = CopyBuilder(this.region);
			result.accessKey = CopyBuilder(this.accessKey);
			result.secretKey = CopyBuilder(this.secretKey);
			result.contentType = CopyBuilder(this.contentType);
			result.contentEncoding = CopyBuilder(this.contentEncoding);
			result.storageClass = CopyBuilder(this.storageClass);
			return result;
		}
	}
}

namespace QueryRewriting
{
	internal sealed class ObjectInfo2 : ICloneable
	{
		private int statusCode;
		private long size;
		private TextBuilder2 key = new TextBuilder2();
		private TextBuilder2 etag = new TextBuilder2();
		private TextBuilder2 owner = new TextBuilder2();
		private TextBuilder2 versionId = new TextBuilder2();
		private TextBuilder2 lastModified = new TextBuilder2();
		public ObjectInfo2()
		{
			
		}

		public string GetKey()
		{
			string result = this.key.b();
			return result;
		}

		public string GetETag()
		{
			string result = this.etag.b();
			return result;
		}

		public string GetOwner()
		{
			string result = this.owner.b();
			return result;
		}

		public string GetVersionId()
		{
			string result = this.versionId.b();
			return result;
		}

		public string GetLastModified()
		{
			string result = this.lastModified.b();
			return result;
		}

		public int GetStatusCode()
		{
			int result = this.statusCode;
			return result;
		}

		public long GetSize()
		{
			long result = this.size;
			return result;
		}

		public void SetKey(string value)
		{
			this.key.V(value);
		}

		public void SetETag(string value)
		{
			this.etag.V(value);
		}

		public void SetOwner(string value)
		{
			this.owner.V(value);
		}

		public void SetVersionId(string value)
		{
			this.versionId.V(value);
		}

		public void SetLastModified(string value)
		{
			this.lastModified.V(value);
		}

		public void SetStatusCode(int value)
		{
			this.statusCode = value;
		}

		public void SetSize(long value)
		{
			this.size = value;
		}

		/// <summary>
		/// The clone shares the TextBuilder2 fields, while the status code and size are copied.
		/// </summary>
		public object Clone()
		{
			object result = this.MemberwiseClone();
			return result;
		}
	}
}
