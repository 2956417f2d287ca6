/*
 * Turns XML parser callbacks for a DAV multistatus document into calls on a ResponseSink, using
 * `state` to track the level reached: 0 outside, 1 in multistatus, 2 in response, 3 in propstat, 4
 * in prop. `depth` counts elements that the state machine does not handle, so their whole subtree
 * is skipped until the matching end tag. StartElement and EndElement must arrive in matching
 * pairs, because each branch that raises `depth` relies on its end tag to lower it again. When
 * `sink.hwj` is true, the known DAV properties are gathered into fields and passed to `sink.c`
 * when a propstat closes. Otherwise each property directly under prop becomes a new sink entry
 * built from its raw XML. Namespace declarations are kept both in local parallel lists and in the
 * list returned by `sink.c()`, which ResolveNamespaceUri searches.
 */
using System;

/// This class handles the events fired by the XML Parser Technology and builds the ensuing response.

namespace ConnectionProperties {
internal sealed class MultiStatusHandler:
    SoapDocument {
    private ResponseSink sink;
    /// <summary>
    /// Outside state 4, a positive value means the parser is inside a skipped subtree. In state 4,
    /// 0 means directly inside prop, because entering prop does not raise it.
    /// </summary>
    private int depth;
    /// <summary>
    /// StartElement resets this to null. While it is null, AppendText and AppendEvdeFen drop their
    /// text.
    /// </summary>
    private TextBuilder currentText;
    /// <summary>
    /// Non-null only between the start and end of a property directly under prop, and only when
    /// `sink.hwj` is false.
    /// </summary>
    private TextBuilder propertyXml;
    private ByteBuffer responseXml;
    private TextBuilder href=new TextBuilder();
    private TextBuilder status=new TextBuilder();
    private TextBuilder responseDescription=new TextBuilder();
    private TextBuilder displayName=new TextBuilder();
    private TextBuilder contentLanguage=new TextBuilder();
    private TextBuilder contentLength=new TextBuilder();
    private TextBuilder contentType=new TextBuilder();
    private TextBuilder lastModified=new TextBuilder();
    private bool isCollection=false;
    private int state=0;
    /// <summary>
    /// Holds `sink.y()` as read when the current propstat opened, so its status text can be applied
    /// to the entries created after that point. It is -1 when no propstat is open.
    /// </summary>
    private int firstEntryIndex=-1;
    /// <summary>
    /// namespacePrefixes and namespaceUris are parallel lists, so the same index gives a prefix and
    /// its URI.
    /// </summary>
    private ObjectList namespacePrefixes=new ObjectList();
    private ObjectList namespaceUris=new ObjectList();
    /// <summary>
    /// A snapshot of `hxd` taken by the latest BuildNamespaceAttributes call, read when a property
    /// element closes.
    /// </summary>
    private ObjectList elementAttributes=new ObjectList();

  internal MultiStatusHandler(ResponseSink sink, object context):
    base(null, context) {
    this.sink=sink;
    sV(false);
    sP(true);
    }

  /// <summary>
  /// Copies each character into whichever raw buffers are open and then forwards it to the base one
  /// at a time, so the base gets one call per character. Null or empty text does nothing.
  /// </summary>
  public override void Characters(string text) {
  int index;
  char c;
  bool flag=text!=null&&text.Length!=0;
    if (!flag) {
      return;
      }
    for (index=0; index<text.Length; index++) {
      c=text[index];
      flag=propertyXml==null;
      if (!flag) {
        propertyXml.YIA(c);
        }
      flag=responseXml==null;
      if (!flag) {
        responseXml.AppendInt(c);
        }
      base.Characters(StringUtil.wt(text, index, index+1));
      }
    }

  /// <summary>
  /// Only `state` is reset here. `depth`, the buffers and the namespace lists keep their values.
  /// </summary>
  public override void Reset() {
    base.Reset();
    state=0;
    }

  /// <summary>
  /// Emits an xmlns declaration for every prefix currently registered, then one attribute for each
  /// item in `hxd`. For example, prefix "D" with URI "DAV:" and an attribute name="x" give `
  /// xmlns:D="DAV:" name="x"`.
  /// </summary>
  private string BuildNamespaceAttributes() {
  TextBuilder result=new TextBuilder();
  int index;
  XmlAttribute2 attribute;
    for (index=0; index<namespacePrefixes.Count; index++) {
      try {
        result.YIA(" xmlns:").YIA((string)namespacePrefixes[index]).YIA("=\"").YIA((string)namespaceUris[index]).YIA("\"");
        }
      catch (Exception ) {
        }
      }
    for (index=0; index<hxd.Count; index++) {
      attribute=(XmlAttribute2)hxd[index];
      try {
        result.YIA(" ").YIA(attribute.GetLocalName()).YIA("=\"").YIA(attribute.GetValue()).YIA("\"");
        }
      catch (PgpException ex) {
        Xe(ex);
        }
      }
    // This side effect is what lets EndElement rebuild the property's attributes after the parser
    // has moved on.
    this.elementAttributes=(ObjectList)hxd.Clone();
    return result.g();
    }

  public override void StartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
    currentText=null;
    string name;
    // Inside prop (state 4), every element is routed through the switch, and only depth 0 selects
    // a property.
    bool flag=this.depth<=0||state==4;
    if (!flag) {
        this.depth++;
      }
    else {
      // Namespace and local name are joined directly, for example "DAV:" + "href" gives
      // "DAV:href".
      name=namespaceUri+localName;
      switch (state) {
        case 0:
          // <multistatus>
          flag=!name.Equals("DAV:multistatus");
          if (!flag) {
            state=1;
            return;
            }
          this.depth++;
          return;
        case 1:
          // <response>
          flag=!name.Equals("DAV:response");
          if (!flag) {
            state=2;
            sink.N();
            responseXml=new ByteBuffer();
            href=new TextBuilder();
            // The response's opening tag carries every namespace declaration in scope. Only
            // character data is added to it afterwards.
            responseXml.AppendText("<").AppendText(qualifiedName).AppendText(BuildNamespaceAttributes()).AppendText(">");
            return;
            }
          this.depth++;
          return;
        case 2:
          // <href> or <propstat>
          flag=!name.Equals("DAV:href");
          if (!flag) {
            currentText=href;
            }
          else {
            flag=!name.Equals("DAV:propstat");
            if (!flag) {
              state=3;
              firstEntryIndex=sink.y();
              status=new TextBuilder();
              return;
              }
            }
          // Matched text elements such as href also fall through to here. Their end tag is then
          // consumed by the `depth--` path and does not close the current state.
          this.depth++;
          return;
        case 3:
          // <status>(2x), <responsedescription> or <prop>
          flag=!name.Equals("DAV:status");
          if (!flag) {
            currentText=status;
            }
          else {
            flag=!name.Equals("DAV:prop");
            if (!flag) {
              // Returning before `depth++` is what makes depth 0 mean directly inside prop.
              state=4;
              return;
              }
            else {
              flag=!name.Equals("DAV:responsedescription");
              if (!flag) {
                currentText=responseDescription;
                }
              }
            }
          this.depth++;
          return;
        case 4:
          // properties
          break;
        default:
          return;
        }
      // Depth 0 means a property element. In `hwj` mode, only the five DAV properties and names
      // accepted by `sink.e.L` get a text buffer, so the text of any other property is dropped.
      if (this.depth==0) {
        flag=!sink.hwj;
        if (!flag) {
          flag=!name.Equals("DAV:displayname");
          if (!flag) {
            currentText=new TextBuilder();
            }
          else {
            flag=!name.Equals("DAV:getcontentlanguage");
            if (!flag) {
              currentText=new TextBuilder();
              }
            else {
              flag=!name.Equals("DAV:getcontentlength");
              if (!flag) {
                currentText=new TextBuilder();
                }
              else {
                flag=!name.Equals("DAV:getcontenttype");
                if (!flag) {
                  currentText=new TextBuilder();
                  }
                else {
                  flag=!name.Equals("DAV:getlastmodified");
                  if (!flag) {
                    currentText=new TextBuilder();
                    }
                  else {
                    flag=sink.e.L(localName)<0;
                    if (!flag) {
                      currentText=new TextBuilder();
                      }
                    }
                  }
                }
              }
            }
          }
        else {
          propertyXml=new TextBuilder();
          // Nested start tags are never written to this buffer, so only their character data is
          // captured.
          propertyXml.YIA("<").YIA(qualifiedName).YIA(BuildNamespaceAttributes()).YIA(isEmpty?"/>":">");
          }
        }
      // Every element handled in state 4 is counted here, including nested ones.
      this.depth++;
      }
    }

  public override void EndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
  string statusCode, statusText;
  int index;
  string name;
  int entryIndex;
  ResponseEntry entry;
  string attributes;
  int attributeIndex;
  XmlAttribute2 attribute;
  string prefix, xml;
  int valueStart, valueEnd;
  // Mirrors StartElement. Ends inside a skipped subtree only lower `depth`.
  bool flag=this.depth<=0||state==4;
    if (!flag) {
        this.depth--;
      }
    else {  
      switch (state) {
        case 1:
          // </multistatus>
          state=0;
          break;
        case 2:
          // </response>
          state=1;
          flag=sink.hwj;
          if (!flag) {
            sink.hz(href.g(), responseXml.ToDefaultText());
            }
          href=null;
          responseXml=null;
          break;
        case 3:
          // </propstat>
          state=2;
          flag=!sink.hwj;
          if (!flag) {
            sink.c(href.g(), this.displayName.g(), this.contentLanguage.g(), this.contentLength.g(), contentType.g(), lastModified.g(), this.isCollection);
            }
          else {
            try {
              statusCode=GetStatusCode(status.g());
              statusText=GetStatusText(status.g());
              // A non-200 status with a description is extended with it. For example, "Not Found"
              // plus "gone" becomes "Not Found: gone".
              flag=statusCode.Equals("200")||!(responseDescription.P()>0);
              if (!flag) {
                statusText=statusText+": "+responseDescription.g();
                }
              flag=firstEntryIndex>-1&&status.P()>0;
              if (flag) {
                // Labels every entry added since this propstat opened with the status text.
                for (index=firstEntryIndex; index<sink.y(); index++) {
                  sink.v(index).L(statusText);
                  }
                }
              }
            catch (PgpException ) {
              }
            }
          // Clears the per-propstat values so the next propstat starts empty.
          this.displayName=new TextBuilder();
          this.contentLanguage=new TextBuilder();
          this.contentLength=new TextBuilder();
          contentType=new TextBuilder();
          lastModified=new TextBuilder();
          this.isCollection=false;
          flag=sink.e.U()<=0||!sink.hwj;
          if (!flag) {
            sink.N();
            }
          firstEntryIndex=-1;
          status=new TextBuilder();
          break;
        case 4:
          // <props ...>
          flag=!(this.depth==0);
          if (!flag) {
            state=3;
            }
          else {
            this.depth--;
            flag=!(this.depth==0);
            if (!flag) {
              name=namespaceUri+localName;
              try {
                flag=!sink.hwj;
                if (!flag) {
                  flag=!name.Equals("DAV:displayname");
                  if (!flag) {
                    this.displayName=currentText;
                    }
                  else {
                    flag=!name.Equals("DAV:getcontentlanguage");
                    if (!flag) {
                      this.contentLanguage=currentText;
                      }
                    else {
                      flag=!name.Equals("DAV:getcontentlength");
                      if (!flag) {
                        this.contentLength=currentText;
                        }
                      else {
                        flag=!name.Equals("DAV:getcontenttype");
                        if (!flag) {
                          contentType=currentText;
                          }
                        else {
                          flag=!name.Equals("DAV:getlastmodified");
                          if (!flag) {
                            lastModified=currentText;
                            }
                          else {
                            flag=sink.e.L(localName)<0;
                            if (!flag) {
                              entryIndex=sink.y();
                              sink.N(entryIndex+1);
                              entry=sink.v(entryIndex);
                              entry.K(localName);
                              entry.j(namespaceUri);
                              entry.T(currentText==null?"":currentText.g());
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                else {
                  entryIndex=sink.y();
                  sink.N(entryIndex+1);
                  entry=sink.v(entryIndex);
                  // build up the attributes
                  attributes="";
                  // Joins the attributes as prefix:name="value", separated by single spaces.
                  for (attributeIndex=0; attributeIndex<this.elementAttributes.Count; attributeIndex++) {
                    flag=attributeIndex<=0;
                    if (!flag) {
                      attributes+=" ";
                      }
                    attribute=(XmlAttribute2)this.elementAttributes[attributeIndex];
                    attributes+=attribute.GetPrefix()+":"+attribute.GetLocalName()+"=\""+attribute.GetValue()+"\"";
                    }
                  // Cleared so these attributes cannot be applied to a later property.
                  this.elementAttributes.Clear();
                  // determine namespace
                  prefix=(qualifiedName.IndexOf(":",StringComparison.Ordinal)>=0)?StringUtil.wt(qualifiedName, 0, qualifiedName.IndexOf(":",StringComparison.Ordinal)):"";
                  // build up the property
                  entry.E(attributes);
                  entry.K(localName);
                  entry.j(ResolveNamespaceUri(prefix));
                  // build up the value
                  propertyXml.YIA("</").YIA(qualifiedName).YIA(">");
                  xml=propertyXml.g();
                  // For `<D:foo a="1">bar</D:foo>`, the text between the first '>' and the last
                  // '<' is "bar".
                  valueStart=xml.IndexOf(">",StringComparison.Ordinal)+1;
                  valueEnd=xml.LastIndexOf("<",StringComparison.Ordinal);
                  // An empty element written as `<D:x/>` then closed with `</D:x>` puts the last
                  // '<' exactly at valueStart, so no value is set.
                  flag=valueStart>0&&valueEnd>valueStart;
                  if (flag) {
                    entry.T(StringUtil.wt(xml, valueStart, valueEnd));
                    }
                  propertyXml=null;
                  }
                }
              catch (PgpException ) {
                }
              }
            else {
              // Depth 1 after lowering means the element that closed was a direct child of a
              // property, such as collection inside resourcetype. The parent's name is not
              // checked.
              flag=this.depth!=1||!sink.hwj;
              if (!flag) {
                name=namespaceUri+localName;
                flag=!name.Equals("DAV:collection");
                if (!flag) {
                  this.isCollection=true;
                  }
                }
              }
            }
            break;
        default:
          break;
        }
      }
    }
/// UMLAUTE ETC.

  public override void ResolveEntity(string entity, TextBuilder result) {
    // Maps the five predefined XML entities plus "#" followed by decimal digits. For example,
    // "#228" becomes char 228.
    result.v(0);
    char c;
    bool flag=!entity.Equals("lt");
    if (!flag) {
      result.YIA("<");
      }
    else {
      flag=!entity.Equals("gt");
      if (!flag) {
        result.YIA(">");
        }
      else {
        flag=!entity.Equals("amp");
        if (!flag) {
          result.YIA("&");
          }
        else {
          flag=!entity.Equals("apos");
          if (!flag) {
            result.YIA("'");
            }
          else {
            flag=!entity.Equals("quot");
            if (!flag) {
              result.YIA("\"");
              }
            else {
              flag=!entity.StartsWith("#",StringComparison.Ordinal);
              if (!flag) {
                try {
                  // int.Parse rejects hexadecimal forms such as "#x41", and the exception is
                  // swallowed.
                  c=(char)int.Parse(StringUtil.DB(entity, 1));
                  result.YIA(c);
                  }
                catch (System.Exception ) {
                  }
                }
              }
            }
          }
        }
      }
    // When `result.P()` is zero, the entity is written back in its &name; form.
    flag=!(result.P()==0);
    if (!flag) {
      result.YIA("&"+entity+";");
      }
    }
/// NAMESPACE

  private string ResolveNamespaceUri(string prefix) {
  XmlAttribute entry;
    // Returns the U() value of the first entry in `sink.c()` whose R() equals the prefix, or ""
    // when none does.
    for (int index=0; index<sink.c().Count; index++) {
      entry=(XmlAttribute)sink.c()[index];
      if (entry.R().Equals(prefix)) {
        return entry.U();
        }
      }
    return "";
    }

  protected internal string GetStatusCode(string statusLine) {
    HeaderParser parser=new HeaderParser(statusLine);
    try {
      // The status code is the value returned by the second `parser.c()` call. Any exception
      // yields "200", which in EndElement means the description is not appended.
      parser.c();
      return parser.c();
      }
    catch (System.Exception ) {
      return "200";
      }
    }

  protected internal string GetStatusText(string statusLine) {
    HeaderParser parser=new HeaderParser(statusLine);
  string code;
  int start;
  string text;
    try {
      parser.c();
      code=parser.c();
      // Points just past the code and the following character. For "HTTP/1.1 404 Not Found", this
      // is 9 + 3 + 1 = 13, which gives "Not Found". If that lies past the end, "OK" is used.
      start=statusLine.IndexOf(code,StringComparison.Ordinal)+code.Length+1;
      bool flag=start>=statusLine.Length;
      if (!flag) {
        text=StringUtil.DB(statusLine, start);
        }
      else {
        text="OK";
        }
      }
    catch (System.Exception ) {
      text="OK";
      }
    return text;
    }

  public override void RegisterNamespace(string prefix, string uri) {
    ObjectList known=sink.c();
    bool found=false;
    int index;
    int position;
    for (index=0; index<known.Count; index++) {
      // The sink's list is checked by URI, so only the first registration of a URI is added to it,
      // whatever its prefix.
      bool flag=!((XmlAttribute)known[index]).U().Equals(uri);
      if(!flag) {
        found=true;
        }
      }
    if (!found) {
      sink.c().Add(new XmlAttribute(uri, prefix));
      }
    // The local lists are checked by prefix. A prefix that is already present keeps its position,
    // and `namespaceUris.R` is called at that position with the new URI.
    position=namespacePrefixes.IndexOf(prefix);
    if(position<0) {
        namespacePrefixes.Add(prefix);
        namespaceUris.Add(uri);
        }
    else {
      namespaceUris.R(uri, position);
      }
    }

  public override void UnregisterNamespace(string prefix) {
    // Both lists lose the same index, which keeps them aligned. An unknown prefix is ignored.
    int index=namespacePrefixes.IndexOf(prefix);
    bool flag=index<=-1;
    if (!flag) {
      namespacePrefixes.RemoveAt(index);
      namespaceUris.RemoveAt(index);
      }
    }

  public override void AppendText(string text) {
    // Text outside href, status, responsedescription or a selected property has no buffer and is
    // dropped.
    bool flag=currentText==null;
    if (!flag) {
      currentText.YIA(text);
      }
    }

  /// <summary>
  /// Only text whose kind is "EVDEFEN" is added to the current value.
  /// </summary>
  public override void AppendEvdeFen(string kind, string text) {
    bool flag=currentText==null;
    if (!flag) {
      flag=!kind.Equals("EVDEFEN");
      if (!flag) {
        currentText.YIA(text);
        }
      }
    }
  }
}
