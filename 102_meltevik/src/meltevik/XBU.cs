/*
 * Turns a response body into rows on clz, reading it as JSON when the content type contains "json"
 * and as XML otherwise. A starts the reading, and the event methods build the rows: M and W run at
 * element start and end, sc and EZ at JSON name start and end, and EL receives text. Between
 * events they share the running `path`, the `value` text buffer, `entryPath` and `propertiesPath`,
 * and the collection and inline buffers. Each finished entry's XUz goes into `rows`, and after
 * reading, A copies every row into clz.qs() and calls clz.qp(). Error text seen at the known error
 * paths is gathered into errorMessage and thrown from A as an XHz.
 */
using meltevik;
using System;

namespace meltevik
{
  internal class XBU : XBL, QL, tc
  {
    /// <summary>
    /// Names taken from the "expand" setting with their parenthesised parts removed. Only A's JSON
    /// branch sets them, and IsExpanded reads them.
    /// </summary>
    private string[] expandNames;

    internal Qf cmi = new Qf();
    internal ta X = new ta();
    /// <summary>
    /// Set by A to "XML" or "JSON". EL branches on it when handling text.
    /// </summary>
    private string format = "";
    /// <summary>
    /// value collects the text of the current element or JSON name. entryPath is the path where
    /// entries start. propertiesPath is the path of the property container inside an entry.
    /// </summary>
    private string value = "", entryPath = "", propertiesPath = "";
    private string path = "", propertyType = "", inlineName = "", nullFlag = "", lastKey = "", entityId = "", tableHref = "", errorMessage = "";
    /// <summary>
    /// Non-empty while a collection-valued property is open. While it is set, start events do not
    /// clear value, so each element's text adds to the same value.
    /// </summary>
    private string collectionPath = "";
    /// <summary>
    /// Rebuilds the markup of an expanded or inline link. When the link closes, the text is stored
    /// as an "Inline" attribute and the buffer is reset.
    /// </summary>
    private XOa inlineBuffer = new XOa();
    /// <summary>
    /// Once set, SetValue and AddRow do nothing and EL only collects error message text. A throws
    /// it after reading.
    /// </summary>
    private Exception error = null;
    /// <summary>
    /// hasRow marks an entry whose values are not yet in rows. afterKey is true right after a name
    /// has been written into the inline buffer.
    /// </summary>
    private bool inProperties = false, hasRow = false, inInline = false, afterKey = false;
    /// <summary>
    /// -1 means no count was found. Only a parsed count of 0 or more is written to the rows.
    /// </summary>
    private int count = -1;
    /// <summary>
    /// Stack of enclosing key names for nested objects inside the inline buffer. EZ pops an entry
    /// when the closing name matches it.
    /// </summary>
    private XIz<string> openObjects = new XIz<string>();
    /// <summary>
    /// keyNames and keyTypes are parallel lists, so the type of keyNames[i] is keyTypes[i].
    /// StoreProperty uses them to build entityId.
    /// </summary>
    private XIz<string> keyNames = new XIz<string>();
    private XIz<string> keyTypes = new XIz<string>();
    /// <summary>
    /// Property names whose declared type began with "#Collection(". SetType fills the list, and
    /// every handler checks it to treat values as lists.
    /// </summary>
    private XIz<string> collectionNames = new XIz<string>();

    /// <summary>
    /// When either flag is true, the JSON root "/json" itself is treated as the entry and its
    /// properties container.
    /// </summary>
    public bool cmv = false, cmw = false;
    /// <summary>
    /// Controls how collections are written. With "json" they become array text; otherwise each
    /// item is wrapped in &lt;m:element&gt; inside a &lt;d:name&gt; element. A defaults it from the
    /// format only when it is empty.
    /// </summary>
    public string K = "";
    private XIz<XUz> rows = new XIz<XUz>();
    private XUz row = null;
    /// <summary>
    /// Nesting depth inside the properties element; -1 outside. At depth 0 propertyName restarts,
    /// and deeper levels extend it with "_".
    /// </summary>
    private int depth = -1;
    private string propertyName = "";

    public XBU(XHB target)
    {
      clz = target;
      // The first row to fill comes from clz.qa(). AddRow takes a fresh one each time a row is
      // added.
      row = clz.qa();
    }

    public void A(string data, string contentType)
    {
      // tableHref starts the entity id that StoreProperty builds from key values. A tableHref that
      // ends with "/" is passed to XOv.v with its length less one before use.
      tableHref = clz.qL("tablehref");
      if (XDz.WB(tableHref) || !tableHref.EndsWith("/"))
      {
      }
      else
        tableHref = XOv.v(tableHref, 0, tableHref.Length - 1);
      // A missing content type, or one without "json" in any case, selects XML.
      if (XDz.WB(contentType) || !contentType.ToLower().Contains("json"))
        format = "XML";
      else
        format = "JSON";
      if (format.ToUpper().Equals("XML"))
      {
        if (K.Equals(""))
          K = "xml";
        cmi.t(this);
        cmi.Q(false);
        cmi.I(false);
        cmi.EF(data);
        // A pending row is otherwise added only when the next entry starts, so the last entry must
        // be added here.
        if (hasRow)
        {
          AddRow();
        }
        // The gathered message text wins over the stored exception. An XHz is rethrown as it is,
        // and any other exception is wrapped with code "500".
        if (error != null)
        {
          if (!XDz.WB(errorMessage))
            throw new XHz("500", errorMessage);
          else if (error is XHz)
            throw (XHz)error;
          else
            throw new XHz("500", XDz.hy(error));
        }
      }
      else if (format.Equals("JSON"))
      {
        if (K.Equals(""))
          K = "json";
        if (!XDz.WB(clz.qL("keynames")))
        {
          // Key names and types are only used when both lists have the same count. On a mismatch
          // no key is recorded and no entity id is built.
          string[] names = XDz.Wg(clz.qL("keynames"), ','), types = XDz.Wg(clz.qL("keytypes"), ',');
          if (names.Length == types.Length)
          {
            for (int r = 0; r < names.Length; r++)
            {
              keyNames.Add(names[r]);
              keyTypes.Add(types[r]);
            }
          }
        }
        if (!XDz.WB(clz.qL("expand")))
        {
          string expand = clz.qL("expand");
          // Each pass rebuilds expand from head and rest. rest stays empty when the ')' is
          // missing, comes before the '(', or is the last character, so the text from that '(' on
          // is dropped. A '(' at index 0 ends the loop.
          while (expand.IndexOf('(') > 0)
          {
            string head = XOv.v(expand, 0, expand.IndexOf('('));
            string rest = "";
            if (expand.IndexOf(')') > expand.IndexOf('(') && expand.IndexOf(')') < expand.Length - 1)
            {
              rest = XOv.v(expand, expand.IndexOf(')') + 1, expand.Length);
            }
            expand = head + rest;
          }
          expandNames = XDz.Wg(expand, ',');
        }
        else
          expandNames = new string[0];
        X.Q(this);
        X.y(false);
        X.H(data);
        if (hasRow)
        {
          // The id is closed with ")" here, as the row-adding path in sc does. Otherwise the last
          // JSON entry would keep an open id.
          if (!XDz.WB(entityId))
          {
            entityId += ")";
            SetValue("entry", "id", entityId);
            entityId = "";
          }
          AddRow();
        }
        if (error != null)
        {
          if (!XDz.WB(errorMessage))
            throw new XHz("500", errorMessage);
          else if (error is XHz)
            throw (XHz)error;
          else
            throw new XHz("500", XDz.hy(error));
        }
      }
      else
        throw new XHz("500", "Formats other than XML, Atom, or JSON are not supported at this time.");
      // Rows are only handed to clz after reading has succeeded, because any error throws before
      // this point. The same count is attached to every row.
      for (int r = 0; r < rows.t(); r++)
      {
        XUz target = clz.qs();
        target.CopyFrom(rows.n(r));
        if (count >= 0)
          target.SetAttr("odata:count", "" + count);
        clz.qp();
      }
    }

    public void sT(string value)
    {
    }

    public void sr(string value)
    {
    }

    public void ch(int code, string value)
    {
    }

    public void cV(string name, string[] values)
    {
    }

    public void sX(string value)
    {
    }

    public void sE(string value)
    {
    }

    public void ss(string value)
    {
    }

    public void cf(string name, string value)
    {
    }

    public void cL(string name, string value)
    {
    }

    public void M(string uri, string localName, string qName, bool isEmpty)
    {
      // Inside properties, propertyName joins the names of nested elements with "_" so that nested
      // values get a flat name. At depth 0 it restarts from the element's own name.
      if (inProperties)
      {
        path = path + "/" + LocalName(qName);
        depth++;
        if (depth > 0)
          propertyName = propertyName + "_" + LocalName(qName);
        else
          propertyName = LocalName(qName);
      }
      else
        path = path + "/" + LocalName(qName);
      // Reaching a message element under an error marks the error. EL then gathers its text into
      // errorMessage.
      if (path.Equals("/error/message") || path.Equals("/error/innererror/message") || path.Equals("/entry/content/properties/error/message") || path.Equals("/entry/content/properties/error/innererror/message"))
      {
        if (error == null)
          error = new Exception();
      }
      // Each element starts with an empty value, except inside a collection, where the items add
      // to the open list.
      if (collectionPath.Equals(""))
        value = "";
      if (path.Equals("/feed/link") && cmi.Em("rel").Equals("next") && !XDz.WB(cmi.Em("href")))
      {
        SetValue("meta", "nextpage", XDz.Wm(cmi.Em("href")));
      }
      else if (path.Equals("/feed/entry") || path.Equals("/entry") || path.Equals("/inline/feed/entry") || path.Equals("/inline/entry"))
      {
        entryPath = path;
        if (hasRow)
        {
          AddRow();
          hasRow = false;
        }
        SetValue("entry", "entry@etag", cmi.Em("etag"));
      }
      if (!XDz.WB(entryPath))
      {
        // The title of an entry link is kept as the name for a later inline body. Once inside
        // m:inline, every start tag is copied into inlineBuffer.
        if (path.Equals(entryPath + "/link"))
        {
          inlineName = cmi.Em("title");
        }
        else if (path.Equals(entryPath + "/link/inline"))
        {
          inInline = true;
        }
        if (inInline)
        {
          AppendStartTag(qName);
        }

        // Only the first properties container found sets propertiesPath. Later matches are ignored
        // until it is cleared.
        if (propertiesPath.Equals("") && (path.Equals(entryPath + "/content/properties") || path.Equals(entryPath + "/properties")))
        {
          propertiesPath = path;
        }
        if (path.Equals(propertiesPath))
        {
          inProperties = true;
        }
        else if (inProperties && !qName.Equals("m:properties"))
        {
          // Elements without a type attribute default to Edm.String. This default affects date
          // conversion and the type shown in collection tags.
          if (!XDz.WB(cmi.Em("type")))
            SetType(qName, cmi.Em("type"));
          else
            propertyType = "Edm.String";
        }

        // Opening a known collection element starts the list text in value. The format of the text
        // is chosen by K.
        if (collectionNames.Contains(qName))
        {
          collectionPath = path;
          if (K.Equals("json"))
            value += "[";
          else
            value += "<d:" + LocalName(qName) + " m:type=\"#Collection(" + propertyType + ")\">\r\n";
        }
      }
      // Read for every element. StoreProperty then discards the value when this attribute is
      // "true".
      nullFlag = cmi.Em("null");
    }

    public void W(string uri, string localName, string qName, bool isEmpty)
    {
      if (inProperties && !qName.Equals("m:properties"))
      {
        // The end of the collection element stores the whole list under its name. Plain properties
        // are stored only when n(cmi) is false and no collection is open.
        if (!XDz.WB(collectionPath) && path.Equals(collectionPath))
        {
          collectionPath = "";
          StoreProperty(qName);
        }
        else if (!n(cmi) && collectionPath.Equals(""))
        {
          StoreProperty(propertyName);
        }
      }
      // The checks below compare the parent path after the close. A child ending directly under an
      // entry is stored with the "entry" prefix, and an entry closing under a feed or the root
      // marks hasRow.
      path = XOv.v(path, 0, path.LastIndexOf('/'));
      if (path.Equals("/feed/entry") || path.Equals("/entry") || path.Equals("/inline/feed/entry") || path.Equals("/inline/entry"))
        SetValue("entry", qName, value);
      else if (XOv.Q(qName, "m:count"))
        count = int.Parse(value);
      else if ((path.Equals("/feed") || path.Equals("") || path.Equals("/inline/feed") || path.Equals("/inline")) && qName.Equals("entry"))
        hasRow = true;

      if (inProperties)
      {
        // Unwinds propertyName by one level to match the depth decrease. The properties element's
        // own end sets inProperties false.
        if (depth > 0)
          propertyName = XOv.v(propertyName, 0, propertyName.LastIndexOf('_'));
        else
          propertyName = "";
        depth--;
        if (qName.Equals("m:properties"))
          inProperties = false;
      }

      if (inInline)
      {
        inlineBuffer.ah("</" + qName + ">");
        // When m:inline closes, the rebuilt markup is stored as "Inline" plus the link title, and
        // the inline state is reset for the next link.
        if (qName.Equals("m:inline"))
        {
          SetValue("", "Inline" + LocalName(inlineName), inlineBuffer.ToString());
          inlineName = "";
          inlineBuffer.A(0);
          inInline = false;
        }
      }
    }

    public void cd(int code, string value)
    {
    }

    public void cs(string name, int index, string value)
    {
    }

    public void cb(int code, string value)
    {
    }

    public void co(string name, string value)
    {
    }

    public void cG(string name, bool[] values)
    {
    }

    public void a(string first, string second, string third, string fourth, string fifth, bool flag)
    {
    }

    public void cq(string name, int index, string value)
    {
    }

    public void sc(string name)
    {
      // A name containing '/' gets '_' in place of each '/'. This keeps the name as a single path
      // segment so that the path depth matches the nesting.
      if (name.IndexOf('/') == -1)
      {
        path = path + "/" + name;
      }
      else
      {
        path = path + "/" + name.Replace('/', '_');
      }
      
      if (path.Equals("/json/odata.error") || path.Equals("/json/error"))
      {
        if (error == null)
          error = new Exception();
      }
      string key = PropertyKey();
      // value is cleared unless the current key is a collection, whose items must add up across
      // names.
      if (!collectionNames.Contains(key))
        value = "";
      // These are the JSON containers whose children are entries.
      if (path.Equals("/json/d/results") || path.Equals("/json/d") || path.Equals("/json/value"))
        entryPath = path;
      else if ((cmv || cmw) && path.Equals("/json") && entryPath.Length < path.Length)
      {
        entryPath = "/";
        propertiesPath = "/json";
      }
      else if (!entryPath.Equals("") && (path.LastIndexOf('/') == entryPath.Length))
      {
        if ((cmv || cmw) && path.StartsWith(entryPath))
          propertiesPath = entryPath;
        else
          propertiesPath = path;
        if (hasRow && name.Equals(""))
        { 
          if (!XDz.WB(entityId))
          {
            entityId += ")";
            SetValue("entry", "id", entityId);
            entityId = "";
          }
          AddRow();
          hasRow = false;
        }
      }
      else if (collectionNames.Contains(name) && collectionPath.Equals(""))
      {
        collectionPath = path;
        if (K.Equals("json"))
          value += "[";
        else
          value += "<d:" + name + " m:type=\"#Collection(" + propertyType + ")\">\r\n";
      }
      else if (path.Equals(propertiesPath + "/" + name) && !XDz.WB(name))
      {
        if (IsExpanded(name))
        {
          inlineBuffer.ah("");
          inInline = true;
          inlineName = name;
        }
      }
      else if (inInline)
      {
        // Rebuilds the expanded JSON as text. An unnamed item opens an object. A name that follows
        // another name pushes the earlier one onto openObjects. Other names are written as "name":
        // after any buffer rewrite.
        if (name.Equals(""))
        {
          inlineBuffer.ah("{\r\n");
          afterKey = false;
        }
        else if (!XDz.WB(lastKey) && afterKey)
        {
          inlineBuffer.ah("{\r\n\"" + name + "\": ");
          openObjects.I(lastKey, openObjects.t());
          lastKey = name;
        }
        else
        {
          // When "results" follows the buffer text "d" : [, that text is replaced so the results
          // array nests inside a "d" object. EZ later closes this form with an extra brace.
          if (name.Equals("results") && inlineBuffer.ToString().Equals("{\r\n\"d\" : [\r\n"))
          {
            inlineBuffer.A(0);
            inlineBuffer.ah("{\r\n\"d\" : { \"results\": [\r\n");
          }
          else
          {
            if (inlineBuffer.qo() == 12 && inlineBuffer.ToString().Equals("{\r\n\"d\" : [\r\n"))
            {
              inlineBuffer.A(0);
              inlineBuffer.ah("");
            }
            inlineBuffer.ah("\"" + name + "\": ");
          }
          lastKey = name;
          afterKey = true;
        }
      }
    }

    public void EZ(string name)
    {
      afterKey = false;
      string key = PropertyKey();
      // Values that are not collections are passed through Unquote before they are checked and
      // stored.
      if (!XDz.WB(value) && !collectionNames.Contains(key))
        value = Unquote(value);
      if (path.Equals("/json/d/__next") || path.Equals("/json/odata.nextLink") || path.Equals("/json/@odata.nextLink"))
      {
        // A next link that does not start with "http" is prefixed with cmb.
        if (!value.ToLower().StartsWith("http"))
        {
          value = cmb + value;
        }
        SetValue("meta", "nextpage", value);
      }
      else if (path.Equals("/json/d/__count") || path.Equals("/json/@odata.count"))
        count = int.Parse(value);

      if (path.Equals(propertiesPath + "/__metadata/uri") || path.Equals(propertiesPath + "/__metadata/id") || path.Equals(propertiesPath + "/@odata.id"))
      {
        // The id from metadata is used only when HasId finds no "entry:id" already.
        if (!HasId())
          SetValue("entry", "id", value);
      }
      else if (path.Equals(propertiesPath + "/__metadata/etag") || path.Equals("/json/d/@odata.etag") || path.Equals(propertiesPath + "/@odata.etag"))
        SetValue("entry", "entry@etag", value);
      else
        if (!propertiesPath.Equals("") && !name.Equals("") && XOv.v(path, 0, path.LastIndexOf('/')).StartsWith(propertiesPath) && (!(XDz.WB(value) || value.Equals("null") || value.Equals("[]")) && !name.EndsWith("@odata.type")))
      {
        StoreProperty();
        hasRow = true;
      }

      if (inInline)
      {
        if (inlineBuffer.qo() == inlineBuffer.P(",") + 1)
        {
          inlineBuffer.A(inlineBuffer.qo() - 1);
          inlineBuffer.ah("\r\n");
        }
        if (name.Equals(""))
        {
          inlineBuffer.ah("},");
        }
        else if (openObjects.t() > 0 && name.Equals(openObjects.v()))
        {
          openObjects.l(openObjects.t() - 1);
          inlineBuffer.ah("},");
        }
        else if (name.Equals(inlineName) && path.Equals(propertiesPath + "/" + name))
        {
          if (inlineBuffer.ToString().StartsWith("{\r\n\"d\" : { \"results\": [\r\n"))
          {
            inlineBuffer.ah("]\r\n}");
            inlineBuffer.ah("\r\n}");
          }
          else if (inlineBuffer.ToString().StartsWith("{\r\n\"d\" : [\r\n"))
          {
            inlineBuffer.ah("]\r\n}");
          }
          else
          {
            inlineBuffer.ah("}\r\n}");
          }
          SetValue("", "Inline" + inlineName, inlineBuffer.ToString());
          inlineName = "";
          inlineBuffer.A(0);
          inInline = false;
        }
        else
        {
          inlineBuffer.ah(",");
        }
      }

      // Leaving the collection, or a name equal to the current key, clears value and ends the
      // collection.
      if ((!collectionNames.Contains(key) && path.Equals(collectionPath)) || name.Equals(key))
      {
        value = "";
        collectionPath = "";
      }
      path = XOv.v(path, 0, path.LastIndexOf('/'));
    }

    public void EL(byte[] bytes)
    {
      try
      {
        // While an error is set, only text at a message path is kept. It is appended with a line
        // break so that several messages stack, and all other text is dropped.
        if (error != null)
        {
          if ((path.Equals("/json/odata.error/message/value") || path.Equals("/json/odata.error/innererror/value") || path.Equals("/json/error/message") || path.Equals("/json/error/innererror/value") || path.Equals("/json/odata.error/innererror/message") || path.Equals("/error/message") || path.Equals("/error/innererror/message") || path.Equals("/entry/content/properties/error/message") || path.Equals("/entry/content/properties/error/innererror/message")) && !XDz.WB(XDz.Ws(bytes, E)))
          {
            if (format.Equals("JSON"))
            {
              errorMessage = errorMessage + Unquote(XDz.Wj(XDz.Ws(bytes, E))) + "\r\n";
              error = new Exception();
            }
            else
            {
              errorMessage = errorMessage + XDz.Wm(XDz.Ws(bytes, E)) + "\r\n";
              error = new Exception();
            }
          }
          return;
        }

        if (inInline)
        {
          inlineBuffer.ah(XDz.Ws(bytes, E));
        }
        else
        {
          if (value != null)
          {
            if (format.Equals("JSON"))
            {
              string key = PropertyKey();
              if (collectionNames.Contains(key))
              {
                string data = XDz.Ws(bytes, E);
                if (!data.Equals("null"))
                {
                  if (K.Equals("json"))
                  {
                    // value holds just "[" until the first item. Only later items get a separating
                    // comma, so ["a","b"] is built as "[", "[a", "[a,b".
                    if (value.Length > 1)
                    {
                      value += ",";
                    }
                    value += data;
                  }
                  else
                  {
                    data = C(XDz.Wj(data));
                    // Values in the "/Date(...)/" form are rewritten by ConvertDate before they
                    // are stored.
                    if (data.StartsWith("/Date(") && data.EndsWith(")/"))
                    {
                      data = ConvertDate(data);
                    }
                    value = value + "  <m:element>" + XDz.WQ(data) + "</m:element>\r\n";
                  }
                }
              }
              else
              {
                string data = C(XDz.Wj(XDz.Ws(bytes, E)));
                if (data.StartsWith("/Date(") && data.EndsWith(")/"))
                {
                  data = ConvertDate(data);
                }
                value += data;

                // An annotation key ending with "@odata.type" records its text as the type of the
                // property, which can register a collection.
                if (key.EndsWith("@odata.type"))
                {
                  SetType(key, data);
                }
              }

            }
            else
            {

              if (!XDz.WB(collectionPath))
              {
                string key = PropertyKey();
                // In XML collections, only text whose key ends with "_element" becomes an item.
                if (key.EndsWith("_element"))
                {
                  if (K.Equals("json"))
                  {
                    string data = XDz.Wm(XDz.Ws(bytes, E));
                    if (value.Length > 1)
                    {
                      value += ",";
                    }
                    value += XDz.WD(data);
                  }
                  else
                  {
                    value = value + "  <m:element>" + XDz.Ws(bytes, E) + "</m:element>\r\n";
                  }
                }
              }
              else
                value += XDz.Wm(XDz.Ws(bytes, E));
            }
          }
        }
      }
      catch (Exception ex)
      {
        // A failure empties the current value and sets error, so the remaining rows are not built
        // and A throws.
        value = "";
        error = ex;
      }
    }

    private void SetValue(string prefix, string name, string content)
    {
      try
      {
        // The attribute is named prefix + ":" + the name processed by XDz.Wl + "#". An empty
        // prefix becomes "odata".
        if (error != null)
          return;
        name = LocalName(name);
        name = XDz.Wl(name);
        if (XDz.WB(prefix))
          prefix = "odata";
        row.SetAttr(prefix + ":" + name + "#", content);
      }
      catch (Exception ex)
      {
        error = ex;
      }
    }

    private bool HasId()
    {
      bool found = false;
      try
      {
        // The check looks at clz.qs(), not at the row being filled. Any exception counts as no id.
        if (clz.qs().GetAttrCount("entry:id") > 0)
        {
          found = true;
        }
      }
      catch (Exception ex)
      {
      }
      return found;
    }

    private void AddRow()
    {
      try
      {
        if (error != null)
          return;
        // Moves the filled row into rows and takes a new one from clz.qa(). It does nothing once
        // an error is set.
        rows.Add(row);
        row = clz.qa();
      }
      catch (Exception ex)
      {
        error = ex;
      }
    }

    private void StoreProperty()
    {
      StoreProperty("");
    }

    private void StoreProperty(string name)
    {
      // A null flag or an empty value stores nothing, and value is cleared for the next property.
      if (nullFlag.ToLower().Equals("true") || XDz.WB(value))
      {
        value = "";
        return;
      }
      if (name.Equals(""))
        name = PropertyKey();
      string data = value;
      if (!collectionNames.Contains(name))
      {
        if (propertyType.Equals("Edm.DateTime") || propertyType.Equals("Edm.DateTimeOffset"))
        {
          try
          {
            // If conversion fails, error is set, so the SetValue call below does nothing and A
            // later throws this XHz.
            data = O(value);
          }
          catch (Exception ex)
          {
            error = new XHz("datetime", "Unable to determine the DateTime value of " + name + ". The value returned was: " + value);
          }
        }
      }
      else if (K.Equals("json"))
      {
        // Closes the list. An empty JSON list, or an XML list without any <m:element>, is stored
        // as null.
        data += "]";
        if (data.Equals("[]"))
        {
          data = null;
        }
      }
      else
      {
        data = data + "</d:" + LocalName(name) + ">";
        if (data.IndexOf("<m:element>") == -1)
        {
          data = null;
        }
      }
      SetValue("properties", name, data);

      propertyType = "";
      // For a key property, value is turned into a typed literal: a suffix for Int64, Decimal,
      // Double and Single or Float, a quoted prefix form for the others. Int32, Int16, Boolean and
      // unmatched types are left as they are.
      if (keyNames.Contains(name))
      {
        string type = keyTypes.n(keyNames.IndexOf(name));
        if (type.Equals("Edm.Int32") || type.Equals("Edm.Int16") || type.Equals("Edm.Boolean"))
        {
        }
        else if (type.Equals("Edm.Int64"))
        {
          value = XDz.Wr(value) + "l";
        }
        else if (type.Equals("Edm.Decimal"))
        {
          value = XDz.Wr(value) + "m";
        }
        else if (type.Equals("Edm.Double"))
        {
          value = XDz.Wr(value) + "d";
        }
        else if (type.Equals("Edm.Single") || type.Equals("Edm.Float"))
        {
          value = XDz.Wr(value) + "f";
        }
        else if (type.Equals("Edm.Binary"))
        {
          value = "X'" + XDz.Wr(value) + "'";
        }
        else if (type.Equals("Edm.Guid"))
        {
          value = "guid'" + XDz.Wr(value) + "'";
        }
        else if (type.Equals("Edm.DateTime"))
        {
          value = "datetime'" + XDz.Wr(value) + "'";
        }
        else if (type.Equals("Edm.Time"))
        {
          value = "time'" + XDz.Wr(value) + "'";
        }
        else if (type.Equals("Edm.DateTimeOffset"))
        {
          value = "datetimeoffset'" + XDz.Wr(value) + "'";
        }
        else if (type.StartsWith("Edm.Geography"))
        {
          value = "geography'" + XDz.Wr(value) + "'";
        }
        else if (type.Equals("Edm.String"))
        {
          value = "'" + XDz.Wr(value) + "'";
        }

        // The id is built as tableHref(k1=v1,k2=v2, and so on. The closing ")" is added when the
        // row is added.
        if (entityId.Equals(""))
        {
          entityId = tableHref;
          entityId += "(" + XDz.Wr(name) + "=" + value;
        }
        else
        {
          entityId += "," + XDz.Wr(name) + "=" + value;
        }
      }

      value = "";
    }

    private void AppendStartTag(string name)
    {
      inlineBuffer.ah("<" + name);
      // Copies every attribute that cmi reports as name="value" after the tag name. This keeps the
      // inline markup complete.
      for (int index = 0; index < cmi.j(); index++)
      {
        this.inlineBuffer.ah(" " + this.cmi.m(index) + "=\"" + this.cmi.F(index) + "\"");
      }
      this.inlineBuffer.ah(">");
    }

    private string LocalName(string name)
    {
      string result;
      // Keeps the text after the last colon, so "d:Name" gives "Name".
      if (name.IndexOf(':') != -1)
      {
        result = XOv.l(name, name.LastIndexOf(':') + 1);
      }
      else
      {
        result = name;
      }
      return result;
    }

    private string Unquote(string text)
    {
      string result;
      if (text.IndexOf('"') == 0 && text.IndexOf('"') == text.Length - 1)
      {
        result = XOv.v(text, 1, text.Length - 1);
      }
      else
      {
        result = text;
      }
      return result;
    }

    private bool IsExpanded(string name)
    {
      bool result = false;
      name = name.ToLower();
      // The match ignores case.
      for (int i = 0; i < expandNames.Length; i++)
      {
        if (expandNames[i].ToLower().Equals(name))
        {
          result = true;
          break;
        }
      }
      return result;
    }

    private string ConvertDate(string text)
    {
      string result = XDv.rC(text).rt("");
      return result;
    }

    private void SetType(string name, string type)
    {
      if ( type.IndexOf("#Collection(") == 0 )
      {
          type = XOv.v(type, 12, type.Length - 1);

          if (name.IndexOf('@') > 0)
          {
              name = XOv.v(name, 0, name.IndexOf('@'));
          }

          if (!collectionNames.Contains(name))
          {
              collectionNames.Add(name);
          }
      }
      
      // Bare type names are given the Edm namespace, so "Int32" becomes "Edm.Int32".
      if (type.IndexOf('.') == -1)
      {
        type = "Edm." + type;
      }
      propertyType = type;
    }

    private string PropertyKey()
    {
      string result = "";
      // Gives "" when path is not below propertiesPath. Otherwise the relative path is turned into
      // a key, and any trailing underscores left by unnamed items are trimmed.
      if (path.StartsWith(propertiesPath) && path.Length > propertiesPath.Length)
      {
        result = XDz.t(XOv.l(path, propertiesPath.Length + 1), "/", "_");
        while (result.EndsWith("_"))
        {
          result = XOv.v(result, 0, result.Length - 1);
        }
      }
      return result;
    }
  }
}
