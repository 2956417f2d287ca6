/*
 * Represents one RSS node: a name, a text value and attributes, with child elements held in the
 * AssertionList it extends and reached through D(i) for i below k(). Values are read and written
 * through path strings of the form name or name@attribute. WriteTo serializes a node by chaining
 * WriteOpenTag, WriteContent and WriteCloseTag, then clears modified. Nodes named with an image/
 * or textInput/ prefix write nothing themselves.
 */
using System;
using System.Globalization;
using QueryRewriting;

namespace QueryRewriting {
  /// <summary>
  /// Instances of this class represent RSS data structures
  /// </summary>
  internal class RssElement : AssertionList {
	private String nodeName = ""; // element name, or attribute name
	private String nodeValue = ""; // node value
	internal bool modified = false; // true if this has been updated
	internal AssertionList attributes = new AssertionList(); // attribute node
	internal AssertionList children = new AssertionList();

	// Used to store indent level for formatting the RSS element
	public int indent=0;

    // Constructor
    public RssElement(string name, string text) {
      nodeName = name;
      nodeValue = text;
    }

    // Constructor
    public RssElement(XPathXmlReader xmlParser, XmlElementNode node, bool inIDoc) {
        LoadFromNode(xmlParser, node, inIDoc);
    }

    protected internal void LoadFromNode(XPathXmlReader xmlParser, XmlElementNode node, bool inIDoc) {
        // nodeName takes the node's s() and gets an image/ or textInput/ prefix when the node from
        // NB() has that name, compared case-insensitively. That prefix later keeps such nodes out
        // of WriteTo's output.
        nodeName = node.s();

      XmlElementNode start = node.NB();
      if(start != null && start.s().ToLower(CultureInfo.InvariantCulture).Equals("image")) {
        nodeName = "image/"+nodeName;
      } else if (start != null && start.s().ToLower(CultureInfo.InvariantCulture).Equals("textinput")) {
        nodeName = "textInput/"+nodeName;
      }

      attributes = node.hjz;

      // Write out value for node
      XmlElementNode val = node;
      int numer = 16;
      // With inIDoc true, the text of each node reached from NN through NK is read through
      // xmlParser.F and appended after NT(); otherwise only NT() is kept.
      if(inIDoc) {
          numer = val.hkd - val.hkc;
      }
      TraceLog buf = new TraceLog(numer);
      buf.Vww(val.NT());
      if(inIDoc) {
        XmlElementNode chd = val.NN();
        while(chd != null) {
          buf.Vww(xmlParser.F(chd.hke,chd.hkf));
          chd = chd.NK();
        }
      }
      nodeValue = buf.u();
    }

    // Count the child nodes with the given name
    public String CountChildrenNamed(String name) {
      int numMatches = 0;
      for(int i=0 ; i<k() ; i++) {
        RssElement rss = GetChild(i);

        if(rss.GetName().Equals(name)) {
          numMatches++;
        }
      }
      String count = ""+numMatches;
      return count;
    }

    public String GetValueByPath(String xpath) {
      String[] parts = StringHelper.Sv(xpath, "@");
      // The first piece from Sv picks the child, and a second piece, if any, names an attribute on
      // it. A missing child gives an empty string, but a missing attribute on an existing child
      // gives null from GetAttribute.
      RssElement rssx = FindChild(parts[0]);
      if(rssx == null) {
        return ("");
      }
      if(parts.Length > 1) {
        return(rssx.GetAttribute(parts[1]));
      } else {
        return(rssx.GetText());
      }
    }

    public void SetValueByPath(String xpath, String value) {
      String[] parts = StringHelper.Sv(xpath, "@");
      RssElement rssx = FindChild(parts[0]);
      // A missing child is created with empty text and appended, so setting only an attribute such
      // as category@domain also creates an empty category element.
      if(rssx == null) {
        rssx = new RssElement(parts[0], "");
		Add(rssx);
      }
      if(parts.Length > 1) {
        rssx.SetAttribute(parts[1], value);
      } else {
        rssx.SetText(value);
      }
      modified=true;
    }

    // Return name of node or attribute
    public String GetName() {
      String s = nodeName;
    return s;
    }

    // Return value of node
    public String GetText() {
      String s = nodeValue;
    return s;
    }

    // Set the value of a node
    public void SetText(String value) {
      nodeValue = value;
    }

    public String GetAttribute(String name) {
      ClaimEntry att = FindAttribute(name);
      if(att == null) {
        return null;
      }
      return att.hjt;
    }

    // Returns an attribute
    private ClaimEntry FindAttribute(String name) {
      for(int i=0 ; i<attributes.Count ; i++) {
        if(((ClaimEntry)attributes[i]).L().Equals(name)) {
          return (ClaimEntry)attributes[i];
        }
      }
      return null;
    }

    // Sets the value of an attribute
    public void SetAttribute(String name, String value) {
      ClaimEntry att = FindAttribute(name);
      if(att == null) {
        attributes.Add(att = new ClaimEntry());
        att.e = name;
      }
      att.hjt = value;
    }

    public RssElement GetChild(int i) {
      RssElement node = (RssElement)D(i);
      return(node);
    }

    public RssElement FindChild(String name) {
      for(int i=0 ; i<k() ; i++) {
        RssElement node = GetChild(i);

        // An exact name match wins. Otherwise, for a name ending in ], the first child whose name
        // is a prefix of it sets the base index i. The text Lw gives for the range after [ up to
        // the final character is parsed and added to i: for item[2], with that child at index 3
        // and a parsed 2, GetChild(5) is returned.
        if(node.GetName().Equals(name)) {
          return node;
        } else if(name.StartsWith(node.GetName(), System.StringComparison.Ordinal)
            && name.EndsWith("]", System.StringComparison.Ordinal)) {
          return GetChild(i+int.Parse(StringHelper.Lw(name, name.IndexOf("[", System.StringComparison.Ordinal)
                                                                + 1, name.Length - 1)));
        }
      }
      return null;
    }

    public void WriteOpenTag(TraceLog sb) {
      if(nodeName.StartsWith("image/", System.StringComparison.Ordinal) ||
                  nodeName.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal)) {
        return;
      }
      // Write first line of record
      sb.Vww("<"+nodeName);
      WriteAttributes(sb);

      if(HasContent()) {
        // With text, the tag closes with > so the text follows on the same line. With only
        // children, it closes with > and a line break. With neither, it becomes a self-closing tag
        // such as <name/>.
        sb.Vww(nodeValue.Length > 0 ? ">":">\r\n");
      } else {
        sb.Vww("/>\r\n");
      }
    }

    public bool HasContent() {
      return nodeValue.Length > 0 || k() > 0;
    }

    public void WriteAttributes(TraceLog sb) {
      for(int i=0 ; i<attributes.Count ; i++) {
        ClaimEntry att = (ClaimEntry)attributes[i];

        sb.Vww(" ");

        // An attribute with a non-empty hjs is written as hjs:e="...". Values are escaped with
        // inAtt true, so a value a"b becomes a&quot;b.
        if(att.hjs.Length > 0) {
          sb.Vww(att.hjs + ":");
        }

        sb.Vww(att.e + "=\"" + Escape(att.hjt, true) + "\"");
      }
    }

    public void WriteCloseTag(TraceLog sb) {
      if(nodeName.StartsWith("image/", System.StringComparison.Ordinal) ||
                  nodeName.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal)) {
        return;
      }
      
      if(HasContent()) {
        sb.Vww("</"+nodeName+">\r\n");
      }
    }

    public virtual void WriteContent(TraceLog sb) {
      if(nodeName.StartsWith("image/", System.StringComparison.Ordinal) ||
                  nodeName.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal)) {
        return;
      }

      // Write out value
      if(HasContent()) {
        // Only an element at indent 0 escapes its text. Children are written with indent 1 or
        // more, so their text goes out unescaped; for example, a title child's A&B is written as
        // A&B.
        if(indent==0) {
          sb.Vww(Escape(nodeValue, false));
        } else {
          sb.Vww(nodeValue);
        }
        for(int i=0 ; i<k() ; i++) {
          // Children get an indent one deeper than the parent's before writing, which decides
          // whether their text is escaped.
          GetChild(i).SetIndent(indent+1);
          GetChild(i).WriteTo(sb);
        }
      }
    }
    
    public void SetIndent(int indent) {
      this.indent = indent;
    }

    protected static String Escape(String str, bool inAtt) {
      TraceLog buf = new TraceLog();
      for(int i=0 ; i<str.Length ; i++) {
        char c = str[i];
        switch(c) {
          case '<':
            buf.Vww("&lt;");
            break;
          case '>':
            buf.Vww("&gt;");
            break;
          case '&':
            buf.Vww("&amp;");
            break;
          case '"':
            // Double quotes become &quot; only inside attribute values; in element text they are
            // copied unchanged, as is every other character, whitespace included.
            if(inAtt) {
              buf.Vww("&quot;");
            } else {
              buf.Vww(c);
            }
            break;
          case '\r':
          case '\n':
          case '\t':
          case ' ':
            buf.Vww(c);
            break;
          default:
            buf.Vww(c);
            break;
        }
      }
      return buf.u();
    }

    public void WriteTo(TraceLog buf) {
      WriteOpenTag(buf);
      WriteContent(buf);
      WriteCloseTag(buf);
      // Clearing modified after the write lets RssItem.GetXml reuse the text it just built until a
      // setter runs again.
      modified = false;
    }

    public virtual void Reset() {
      Clear();
      attributes.Clear();
      children.Clear();
      // Only a node named item loses its name on Reset; every other node keeps its name while its
      // text and attributes are cleared.
      if(nodeName.Equals("item")) {
        nodeName = "";
      }
      nodeValue = "";
      modified = false;
    }

    public override object Clone() {
      object cX = base.Clone();

    return(cX);
    }
  }
}
