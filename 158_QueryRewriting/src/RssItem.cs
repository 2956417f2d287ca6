/*
 * Represents one RSS item as an RssElement that also caches its XML text: GetXml returns the
 * cached text until modified is set, then rebuilds it through WriteTo. Items come from the
 * setters, from LoadXml, or from a parser node through the internal constructor. Clone copies
 * children and footer text into a fresh item. Several methods here hide RssElement methods of the
 * same name, such as GetText, SetText, HasContent and CountChildrenNamed, and work on other paths.
 */
using System;
using QueryRewriting;

namespace QueryRewriting {
  /// <summary>
  /// So we can format all the output
  /// </summary>
  internal sealed class RssItem : RssElement {
    private string xml = "";
    private string footerText = "";
    private bool isPermaLink = true;

// Constructor
    public RssItem() : this("", "", "") {
    }

    public RssItem(String title, String link, String desc) : base("item", "") {
      base.modified = true;

      // Inside this constructor, CountChildrenNamed and SetText resolve to this class's methods,
      // so link is stored under description and desc under link.
      SetTitle(title);
      CountChildrenNamed(link);
      SetText(desc);
    }
    
    internal RssItem(XPathXmlReader rss, XmlElementNode node, bool inIDoc) : base(rss, node, inIDoc) {
      // Deal with namespaces
      TraceLog buf = new TraceLog("<item");
      // Namespace entries from hjy are written onto the opening tag. An entry with a non-empty t()
      // becomes xmlns:t()="W()"; otherwise a default xmlns="W()" is written.
      AssertionList ns = node.hjy;
      for(int i=0 ; i<ns.Count ; i++) {
        XmlNamespace x = (XmlNamespace)ns[i];
        if(x.t().Length > 0) {
          buf.Vww(" xmlns:"+x.t()+"=\""+x.W()+"\"");
        } else {
          buf.Vww(" xmlns=\""+x.W()+"\"");
        }
      }
      // Write out value for node
      buf.Vww(">" + rss.F(node.hke,node.hkf) + "</item>");
      xml = buf.u();
    }

    public string GetXml() {
      if(base.modified) 
	  {
        TraceLog buf = new TraceLog();
        WriteTo(buf);
        xml = buf.u();
      }
      return xml;
    }

    public void LoadXml(string val) {
      Reset();
      // When qE accepts val, val is kept as the cached XML without parsing, so the item has no
      // children and GetXml returns val unchanged.
      if(StringHelper.qE(val)) {
        xml = val;
        base.modified = false;
        return;
      }
      XPathXmlReader rss = new XPathXmlReader(this, new object());
      rss.t(val, true);
      XmlElementNode node = rss.T;
      // The root is loaded into this item with inIDoc false, then each node reached through NN and
      // NK becomes a child loaded with inIDoc true.
      LoadFromNode(rss, node, false);
      node = node.NN();
      while(node != null) {
        RssElement rssX = new RssElement(rss, node, true);
        if(rssX != null) {
          Add(rssX);
        }
        node = node.NK();
      }
      // GetXml then returns val as given until a setter changes something.
      xml = val;
      base.modified = false;
    }

    public string GetText() {
      string s = GetValueByPath("author");

  	return s;
    }
  
    public string HasContent() {
      string s = GetValueByPath("category");

  	return s;
    }
  
    public string GetCategoryDomain() {
      string s = GetValueByPath("category@domain");

  	return s;
    }
  
    public string GetComments() {
      string s = GetValueByPath("comments");

  	return s;
    }
  
    public string GetDescription() {
      string s = GetValueByPath("description");

  	return s;
    }
  
    public string GetEnclosureLength() {
      string s = GetValueByPath("enclosure@length");

  	return s;
    }   
	
    public string GetEnclosureType() {
      string s = GetValueByPath("enclosure@type");

  	return s;
    }
  
    public string GetEnclosureUrl() {
      string s = GetValueByPath("enclosure@url");

  	return s;
    }
  
    public string GetGuid() {
      string s = GetValueByPath("guid");

  	return s;
    }

    public bool GetIsPermaLink() {
      // The attribute, when present and non-empty, overrides the stored flag, and only the exact
      // text true counts as true, so True gives false. With no attribute, the last stored flag is
      // returned, which is true by default.
      if(!string.IsNullOrEmpty(GetValueByPath("guid@isPermaLink"))) {
        isPermaLink = GetValueByPath("guid@isPermaLink").Equals("true");
      }

      return isPermaLink;      
    }
  
    public string GetLink() {
      string s = GetValueByPath("link");

  	return s;
    }
  
    public string GetPubDate() {
      string s = GetValueByPath("pubDate");

  	return s;
    }
  
    public string GetSource() {
      string s = GetValueByPath("source");

  	return s;
    }
  
    public string GetSourceUrl() {
      string s = GetValueByPath("source@url");

  	return s;
    }
  
    public string GetTitle() {
      string s = GetValueByPath("title");

  	return s;
    }
  
    public void SetAuthor(string value) {
      SetValueByPath("author", value);
    }

    public void SetCategory(string value) {
      SetValueByPath("category", value);
    }

    public void SetCategoryDomain(string value) {
      SetValueByPath("category@domain", value);
    }

    public void SetComments(string value) {
      SetValueByPath("comments", value);
    }

    public void CountChildrenNamed(string value) {
      SetValueByPath("description", value);
    }

    public void SetEnclosureLength(string value) {
      SetValueByPath("enclosure@length", value);
    }

    public void SetEnclosureType(string value) {
      SetValueByPath("enclosure@type", value);
    }

    public void SetEnclosureUrl(string value) {
      SetValueByPath("enclosure@url", value);
    }

    public void SetGuid(string value) {
	  SetValueByPath("guid", value);
      // An empty guid sets isPermaLink to an empty string. Otherwise the flag from SetIsPermaLink
      // is written, so SetIsPermaLink(false) followed by SetGuid("x") gives isPermaLink="false".
      if(value.Length == 0) {
        SetValueByPath("guid@isPermaLink", "");
      } else {
        SetValueByPath("guid@isPermaLink", isPermaLink ? "true" : "false");
      }
    }

    public void SetIsPermaLink(bool value) {
      isPermaLink = value;

      if(GetGuid().Length > 0) {
        SetValueByPath("guid@isPermaLink", value ? "true" : "false");
      }
    }

    public void SetText(string value) {
      SetValueByPath("link", value);
    }

    public void SetPubDate(string value) {
      SetValueByPath("pubDate", value);
    }

    public void SetSource(string value) {
      SetValueByPath("source", value);
    }

    public void SetSourceUrl(string value) {
      SetValueByPath("source@url", value);
    }

    public void SetTitle(string value) {
      SetValueByPath("title", value);
    }
	
	public void SetFooterText(string s){
	  footerText=s;
	 base.modified=true;
	}

    public override Object Clone() {
      // Clear drops the children the default constructor added through its setters, so only copies
      // from this item remain. SetFooterText then sets modified, so the clone's GetXml rebuilds
      // its text.
      RssItem item = new RssItem();
      item.Clear();
	  
      for(int i=0 ; i<base.k() ; i++) {
	    if(D(i) is ICloneable) {
		  item.Add(((RssElement)D(i)).Clone());
		} else {
		  item.Add(D(i));
		}
      }
	  item.SetFooterText(footerText);
	 
	  return(item);
    }


	public override void WriteContent(TraceLog buf) {
      // The footer goes after the children, so WriteTo places it just before the closing item tag.
      base.WriteContent(buf);
	  if(footerText.Length > 0){
	    buf.Vww(footerText + "\r\n");
	  }
	}
	
  }
}
