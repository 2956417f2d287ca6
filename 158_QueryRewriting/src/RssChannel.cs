/*
 * Models an RSS channel as an RssElement whose children are named by path strings such as title,
 * image/url or category@domain. Getters call base.GetValueByPath and setters call SetValueByPath,
 * so a setter adds the child on first use and a getter gives an empty string for a child that was
 * never set. The public constructors run Reset, which puts generator and docs values in place,
 * while Clone starts from a bare channel and copies children across. WriteImage and WriteTextInput
 * write the image and textinput blocks into a TraceLog from the image/ and textInput/ paths.
 */
using System;
using QueryRewriting;

namespace QueryRewriting {
  /// <summary>
  /// This class represents an RSSChannel.  The XML representation is as follows:
  /// <pre>
  /// <channel>
  ///   <title>Channel Title</title>
  ///   <image>      [minOccurs="0"]
  ///     <title>Image Title</title>
  ///     <url>http://...</url>
  ///     <link>http://...</link>
  ///     <description>...</description>  [minOccurs="0"]
  ///     <height>1-400</height>           [minOccurs="0"]
  ///     <width>1-144</width>             [minOccurs="0"]
  ///   </image>
  ///   <textInput>  [minOccurs="0"]
  ///     <description>...</description>
  ///     <link>http://...</link>
  ///     <name>...</name>
  ///     <title>...</title>
  ///   </textInput>
  ///   <description>...</description>
  ///   <link>http://...</link>
  ///   <item>  [minOccurs="0", maxOccurs="15"]
  ///     <title>...</title>
  ///     <description>...</description>
  ///     <link>http://...</link>
  ///   </item>
  ///   <managingEditor>...</managingEditor>               [minOccurs="0"]
  ///   <webMaster>...</webMaster>                         [minOccurs="0"]
  ///   <pubDate>...</pubDate>                             [minOccurs="0"]
  ///   <lastBuildDate>...</lastBuildDate>                 [minOccurs="0"]
  ///   <category domain="...">...</category>              [minOccurs="0"]
  ///   <generator>...</generator>                         [minOccurs="0"]
  ///   <docs>http://...</docs>                            [minOccurs="0"]
  ///   <cloud>                                            [minOccurs="0"]
  ///     <domain>...</domain>
  ///     <port>...</port>
  ///     <path>...</path>
  ///     <registerProcedure>...</registerProcedure>
  ///     <protocol>...</protocol>
  ///   </cloud>
  ///   <ttl>minutes</ttl>                                  [minOccurs="0"]
  ///   <rating>...</rating>                                [minOccurs="0"]
  ///   <skipHours>0-23</skipHours>                         [minOccurs="0", maxOccurs="12"]
  ///     <hour>0-23</hour>
  ///   <skipDays>Monday-Sunday</skipDays>                  [minOccurs="0", maxOccurs="7"]
  ///     <day>...Monday-Sunday...</day>
  ///   </skipDays>
  /// </channel>
  /// </pre>
  /// </summary>
  internal sealed class RssChannel : RssElement {

// Constructor

    public RssChannel() : this("", "") {
    }

    /// <summary>
    /// Reset runs first, so the generator and docs values exist before title and description are
    /// set. SetDescription receives link, so the second argument ends up as the description child's
    /// text.
    /// </summary>
    public RssChannel(string title, string link) : base("channel", "") {
      Reset();
      modified = true;

      SetTitle(title);
      SetDescription(link);
    }

    /// <summary>
    /// base.Reset runs Clear, empties the attributes and the children list, and sets modified to
    /// false. The two setters then put the generator and docs values back, which sets modified to
    /// true again.
    /// </summary>
    public override void Reset() {
      base.Reset();

      SetGenerator("IPWorks Version 8.0 RSS Component");
      SetDocs("http://backend.userland.com/rss2");
    }
  
    /// <summary>
    /// Getters go through base.GetValueByPath explicitly because this class declares its own void
    /// GetValueByPath(string), which hides the inherited lookup. Without base. these calls would
    /// bind to that void method and not compile.
    /// </summary>
    public string GetCategory() {
      string s = base.GetValueByPath("category");

  	return s;
    }
  
    /// <summary>
    /// Reads the domain attribute of the category child. When category exists without that
    /// attribute, GetAttribute yields null rather than an empty string.
    /// </summary>
    public string GetName() {
      string s = base.GetValueByPath("category@domain");

  	return s;
    }
  
    public string HasContent() {
      string s = base.GetValueByPath("copyright");

  	return s;
    }
  
    public string GetDescription() {
      string s = base.GetValueByPath("description");

  	return s;
    }
  
    public string GetDocs() {
      string s = base.GetValueByPath("docs");

  	return s;
    }
  
    public string GetGenerator() {
      string s = base.GetValueByPath("generator");

  	return s;
    }
  
    public string GetImageDescription() {
      string s = base.GetValueByPath("image/description");

  	return s;
    }
  
    public string GetImageHeight() {
      string s = base.GetValueByPath("image/height");

  	return s;
    }
  
    public string GetImageLink() {
      string s = base.GetValueByPath("image/link");

  	return s;
    }
  
    public string GetImageTitle() {
      string s = base.GetValueByPath("image/title");

  	return s;
    }
  
    public string GetImageUrl() {
      string s = base.GetValueByPath("image/url");

  	return s;
    }
  
    public string GetImageWidth() {
      string s = base.GetValueByPath("image/width");

  	return s;
    }
  
    public string GetLanguage() {
      string s = base.GetValueByPath("language");

  	return s;
    }
  
    public string GetLastBuildDate() {
      string s = base.GetValueByPath("lastBuildDate");

  	return s;
    }
  
    public string GetLink() {
      string s = base.GetValueByPath("link");

  	return s;
    }
  
    public string GetManagingEditor() {
      string s = base.GetValueByPath("managingEditor");

  	return s;
    }
  
    public string GetPubDate() {
      string s = base.GetValueByPath("pubDate");

  	return s;
    }
  
    public string GetSkipDays() {
      string s = base.GetValueByPath("skipDays");

  	return s;
    }
  
    public string GetSkipHours() {
      string s = base.GetValueByPath("skipHours");

  	return s;
    }
  
    public string GetTextInputDescription() {
      string s = base.GetValueByPath("textInput/description");

  	return s;
    }
  
    public string GetTextInputLink() {
      string s = base.GetValueByPath("textInput/link");

  	return s;
    }
  
    public string GetTextInputName() {
      string s = base.GetValueByPath("textInput/name");

  	return s;
    }
  
    public string GetTextInputTitle() {
      string s = base.GetValueByPath("textInput/title");

  	return s;
    }
  
    public string GetTitle() {
      string s = base.GetValueByPath("title");

  	return s;
    }
  
    public string GetTtl() {
      string s = base.GetValueByPath("ttl");

  	return s;
    }
  
    public string GetWebMaster() {
      string s = base.GetValueByPath("webMaster");

  	return s;
    }
  
    /// <summary>
    /// Each setter creates its named child the first time it runs, appending it after the existing
    /// children, and sets modified to true; later calls update that same child.
    /// </summary>
    public void SetCategory(string value) {
    SetValueByPath("category", value);

    }
  
    /// <summary>
    /// This FindChild writes the category domain attribute. It hides RssElement.FindChild, but
    /// GetValueByPath and SetValueByPath inside RssElement keep using the inherited lookup.
    /// </summary>
    public void FindChild(string value) {
    SetValueByPath("category@domain", value);

    }
  
    public void SetCopyright(string value) {
    SetValueByPath("copyright", value);

    }
  
    public void SetDescription(string value) {
    SetValueByPath("description", value);

    }
  
    public void SetDocs(string value) {
    SetValueByPath("docs", value);

    }
  
    public void SetGenerator(string value) {
    SetValueByPath("generator", value);

    }
  
    /// <summary>
    /// Writes value under the image/description path, creating an image/description child if there
    /// is none.
    /// </summary>
    public void GetValueByPath(string value) {
    SetValueByPath("image/description", value);

    }
  
    public void SetImageHeight(string value) {
    SetValueByPath("image/height", value);

    }
  
    public void SetImageLink(string value) {
    SetValueByPath("image/link", value);

    }
  
    public void SetImageTitle(string value) {
    SetValueByPath("image/title", value);

    }
  
    public void SetImageUrl(string value) {
    SetValueByPath("image/url", value);

    }
  
    public void SetImageWidth(string value) {
    SetValueByPath("image/width", value);

    }
  
    public void SetLanguage(string value) {
    SetValueByPath("language", value);

    }
  
    public void SetLastBuildDate(string value) {
    SetValueByPath("lastBuildDate", value);

    }
  
    public void SetLink(string value) {
    SetValueByPath("link", value);

    }
  
    public void SetManagingEditor(string value) {
    SetValueByPath("managingEditor", value);

    }
  
    public void SetPubDate(string value) {
    SetValueByPath("pubDate", value);

    }
  
    public void SetSkipDays(string value) {
    SetValueByPath("skipDays", value);

    }
  
    public void SetSkipHours(string value) {
    SetValueByPath("skipHours", value);

    }
  
    public void SetTitle(string value) {
    SetValueByPath("title", value);

    }
  
    public void SetTtl(string value) {
    SetValueByPath("ttl", value);

    }
  
    public void SetWebMaster(string value) {
    SetValueByPath("webMaster", value);

    }

    /// <summary>
    /// The image block is written only when title, url and link are all non-empty. Values are
    /// escaped.
    /// </summary>
    public void WriteImage(TraceLog buf) {
      if(GetImageTitle().Length == 0 || GetImageUrl().Length == 0 || GetImageLink().Length == 0) { return; }

      // Values go through Escape with inAtt false, so <, > and & become entities while quotes stay
      // as they are; for example, a title of A&B is written as A&amp;B.
      buf.Vww("<image>\r\n<title>" + Escape(GetImageTitle(), false) + "</title>\r\n");
      buf.Vww("<url>" + Escape(GetImageUrl(), false) + "</url>\r\n");
      buf.Vww("<link>" + Escape(GetImageLink(), false) + "</link>\r\n");

      // The optional children follow in a fixed order (description, height, width), each only when
      // its text is non-empty.
      if(GetImageDescription().Length > 0) {
        buf.Vww("<description>" + Escape(GetImageDescription(), false) + "</description>\r\n");
      }
      if(GetImageHeight().Length > 0) {
        buf.Vww("<height>" + Escape(GetImageHeight(), false) + "</height>\r\n");
      }
      if(GetImageWidth().Length > 0) {
        buf.Vww("<width>" + Escape(GetImageWidth(), false) + "</width>\r\n");
      }
      buf.Vww("</image>\r\n");
    }

    public void WriteTextInput(TraceLog buf) {
      // All four text input values must be non-empty; if any one is empty, the whole block is
      // skipped and nothing is written.
      if(GetTextInputDescription().Length == 0 || GetTextInputLink().Length == 0 || GetTextInputName().Length == 0 || GetTextInputTitle().Length == 0) { return; }

      // The tag is written in lower case as textinput even though the values sit under textInput/
      // paths.
      buf.Vww("<textinput>\r\n" + "<description>" + Escape(GetTextInputDescription(), false) + "</description>\r\n");
      buf.Vww("<link>" + Escape(GetTextInputLink(), false) + "</link>\r\n");
      buf.Vww("<name>" + Escape(GetTextInputName(), false) + "</name>\r\n");
      buf.Vww("<title>" + Escape(GetTextInputTitle(), false) + "</title>\r\n</textinput>\r\n");
    }

    // Used by Clone: a channel without the default children.
    private RssChannel(bool empty) : base("channel", "") {
      modified = true;
    }

    /// <summary>
    /// Builds an empty channel, then adds copies of every child, so the result holds no
    /// duplicate entries.
    /// </summary>
    public override object Clone() {
	  RssChannel rss = new RssChannel(true);
      // Each child that implements ICloneable is replaced by its Clone result. Any other child is
      // added as the same object, so it is shared with the original channel.
      for(int i=0 ; i<k() ; i++) {
	    if(D(i) is ICloneable) {
		  rss.Add(((RssElement)D(i)).Clone());
		} else {
		  rss.Add(D(i));
		}
      }
	  return(rss);
    }
	
  }
}
