/*
 * Turns a sequence of token callbacks into attributes on nodes. OpenContainer passes path pieces
 * to three builders, AppendValue gathers scalar text in valueBuffer, and CloseToken matches the
 * current paths against the key maps and stores the value under the key it finds. Values go to
 * elementTarget, or to attributeTarget while atRootLevel holds. CompleteElement flushes buffered
 * values and moves finished nodes into nodeList. A nested block feeds a whole subtree to an
 * XmlSink or JsonSink and stores that sink's text as one attribute. The first exception is kept in
 * error, after which AppendValue, OpenContainer and CloseToken return at once.
 */
using System;

namespace CalendarEvents
{
  internal class XmlJsonConverter : ConverterBase, IConverter
  {

    public static string XmlFormatName = "xml";
    public static string JsonFormatName = "json";
    public static string PushEachEntryFormat = "pusheachentry";
    public static string PushAsDelimitedFormat = "pushasdelimited";
    private static int PushEachEntryMode = 0;
    private static int PushAsDelimitedMode = 1;
    private int arrayHandling = 0;
    /// <summary>
    /// Holds the first exception caught by a callback. While it is non-null, AppendValue,
    /// OpenContainer and CloseToken do nothing.
    /// </summary>
    protected internal Exception error = null;
    protected internal ConnectionStringReader elementKeys = null;
    protected internal ConnectionStringReader attributeKeys = null;
    /// <summary>
    /// Outside a repeat block, values for element and attribute keys collect here as lists, one
    /// entry per close, instead of becoming attributes.
    /// </summary>
    protected internal StringMap<string, ValueList<string>> repeatedKeys = null;
    protected internal StringMap<string, string> pathKeyNames = null;
    protected internal StringMap<string, string> repeatKeyNames = null;
    protected internal ItemList<AttributeItemBase> nodeList = null;
    protected internal ItemList<AttributeItemBase> pendingNodes = null;
    protected internal AttributeItemBase elementTarget = null;
    protected internal AttributeItemBase attributeTarget = null;
    protected internal XmlBuilder valueBuffer = null;
    /// <summary>
    /// Records whether the pending value was the bare literal null, so a close can pass null to
    /// AddAttribute instead of the buffer text.
    /// </summary>
    protected internal bool nullValue = false;
    /// <summary>
    /// pathBuilder receives real array indexes, "[index]". indexPathBuilder and repeatPathBuilder
    /// receive "[i]" instead. Each push records the prior L() of all three in the matching
    /// ValueList, which lets PopPaths cut them back together.
    /// </summary>
    protected internal XmlBuilder pathBuilder = null;
    protected internal XmlBuilder indexPathBuilder = null;
    protected internal XmlBuilder repeatPathBuilder = null;
    protected internal ValueList<int> pathLengths = null;
    protected internal ValueList<int> indexPathLengths = null;
    protected internal ValueList<int> repeatPathLengths = null;
    /// <summary>
    /// repeatPath and arrayPath are "[i]"-form paths, compared mostly with indexPathBuilder to find
    /// the repeat root and the array root.
    /// </summary>
    protected internal string repeatPath = "";
    protected internal string arrayPath = "";
    protected internal string repeatKey = "";
    protected internal bool inRepeatBlock = false;
    protected internal bool atRootLevel = false;
    public bool TrimRepeatSuffix = false;
    /// <summary>
    /// When set, array items add index pieces to the paths. When clear, items of an array keep
    /// their parent's path.
    /// </summary>
    protected internal bool ArrayMode = false;
    protected internal string namespacePrefix = "";
    protected internal ContactWriter nodeFactory = null;
    internal ElementStack elementStack = null;
    internal ConnectionStringReader indexKeys = null;
    /// <summary>
    /// valueBuffers serve outside repeat blocks and the root, repeatValueBuffers serve inside a
    /// repeat block, and attributeBuffers serve at the root level. CompleteElement flushes the last
    /// two.
    /// </summary>
    internal StringMap<string, XmlBuilder> valueBuffers = null;
    internal StringMap<string, XmlBuilder> repeatValueBuffers = null;
    internal StringMap<string, XmlBuilder> attributeBuffers = null;
    private string valueSeparator = "";
    private string nestedFormat = null;
    private ConnectionStringReader nestedKeys = null;
    private bool inNestedBlock = false;
    private int nestedStartLevel = 0;
    private XmlSink xmlSink = null;
    private JsonSink jsonSink = null;
    private bool jsonSinkFlag = false;
    /// <summary>
    /// previousToken is the name of the level last closed, and lastToken is the token of the last
    /// close. Together they detect a repeated close of the same name.
    /// </summary>
    private string previousToken = "";
    private string lastToken = "";
    /// <summary>
    /// Replaces '/' and '[' in names built by GetRelativeKeyName.
    /// </summary>
    private char pathSeparator = '|';
    internal XmlBuilder indexSuffixBuffer = null;
    internal XmlBuilder pathBuffer = null;
    /// <summary>
    /// Builds the key name for the current value from the part of the path below the active root,
    /// defaulting to "/". At the root level it uses OptionMatcher.F on indexPathBuilder from
    /// arrayPath.Length + 1. Inside a repeat block it uses the part of pathBuilder after
    /// repeatPath's last '/' and then after the next '/'. That part is taken only when pathBuilder
    /// has a later '/' than repeatPath and does not end in '/'.
    /// </summary>
    private string GetRelativeKeyName ()
    {
      string name = "/";
      if (atRootLevel)
      {
        if (arrayPath.Length < indexPathBuilder.L ())
        {
          name = OptionMatcher.F (indexPathBuilder, arrayPath.Length + 1);
        }
      } else
      {
        if (inRepeatBlock)
        {
          string path = pathBuilder.ToString ();
          int repeatEnd = repeatPath.LastIndexOf ('/');
          int pathEnd = path.LastIndexOf ('/');
          if (pathEnd > repeatEnd && pathEnd != path.Length - 1)
          {
            name = OptionMatcher.L (path, repeatEnd + 1);
            name = OptionMatcher.L (name, name.IndexOf ('/') + 1);
          }
        }
      }
      // Each input character maps to at most one output character, so name.Length is enough room
      // and count is the number kept. Example: "/a[2]/b" becomes "|a|2|b", because '/' and '['
      // turn into '|' and ']' is dropped. The default "/" becomes "|".
      char [] chars = new char [name.Length];
      int count = 0;
      for (int index = 0; index < name.Length; index++)
      {
        char current = name [index];
        if (current == '/' || current == '[')
        {
          chars [count] = pathSeparator;
          count++;
        } else
        {
          if (current != '.' && current != ']')
          {
            chars [count] = current;
            count++;
          }
        }
      }
      string result = new string (chars, 0, count);
      return result;
    }
    /// <summary>
    /// Only a value that both starts and ends with '"' is passed to OptionMatcher.m, with bounds 1
    /// and Length - 1. Any other value is returned as given.
    /// </summary>
    public string UnquoteValue (string value)
    {
      string result;
      // A value shorter than 2 characters, empty or one lone quote, is returned as it is.
      if (value.Length > 1 && value [0] == '\"' && value [value.Length - 1] == '\"')
      {
        result = OptionMatcher.m (value, 1, value.Length - 1);
      } else
      {
        result = value;
      }
      return result;
    }
    /// <summary>
    /// Outside a nested block, or inside an XML one, the text goes through StringUtil2.Lf and
    /// UnquoteValue. Inside a JSON nested block the raw text is kept for the sink. valueSeparator
    /// is passed first whenever valueBuffer.L() is above zero, and this happens for null too.
    /// </summary>
    public void AppendValue (string value)
    {
      if (error != null)
      {
        return;
      }
      try
      {
        string text = "";
        if (! inNestedBlock || nestedFormat.Equals (XmlFormatName))
        {
          string raw = value;
          // Only the bare text null counts; a quoted "null" is treated as a string and unquoted
          // below.
          if (raw.Equals ("null"))
          {
            text = null;
            nullValue = true;
          } else
          {
            text = UnquoteValue (StringUtil2.Lf (raw));
            nullValue = false;
          }
        } else if (nestedFormat.Equals (JsonFormatName))
        {
          text = value;
        }
        if (valueBuffer.L () > 0)
        {
          valueBuffer.XG (valueSeparator);
        }
        if (text != null)
        {
          valueBuffer.XG (text);
        }
      }
      catch (Exception ex)
      {
        error = ex;
      }
    }
    /// <summary>
    /// Takes a name token, "{" or "[". It pushes path pieces for the new level, decides whether a
    /// repeat or nested block starts there, and flushes any pending value. level is
    /// elementStack.kq().A() - 1, and the entry below it tells whether this level is an array item.
    /// </summary>
    public void OpenContainer (string token)
    {
      if (error != null)
      {
        return;
      }
      try
      {
        string repeatCandidate = "";
        int level = this.elementStack.kq ().A () - 1;
        // Inside an array the paths change only in ArrayMode. Without it, nothing is pushed here,
        // and CloseToken pops nothing for the item.
        if (this.IsArrayItem (level))
        {
          int index = this.elementStack.kN ().j (level - 1);
          if (ArrayMode)
          {
            // An opening "[" inside an array item always pushes. pathBuilder gets "[index]" and
            // the other two get "[i]", each preceded by '/' when the entry two levels down is also
            // "[".
            if (token.Equals ("["))
            {
              pathLengths.Add (pathBuilder.L ());
              indexPathLengths.Add (indexPathBuilder.L ());
              repeatPathLengths.Add (repeatPathBuilder.L ());
              if (this.IsNestedArrayItem (level))
              {
                pathBuilder.XG ("/");
                indexPathBuilder.XG ("/");
                repeatPathBuilder.XG ("/");
              }
              pathBuilder.XG ("[").XG (index).XG ("]");
              indexPathBuilder.XG ("[i]");
              repeatPathBuilder.XG ("[i]");
            } else
            {
              // An item of a nested array gets "/[index]". In a plain array, items after the first
              // push lengths on all three lists so PopPaths stays balanced, but only pathBuilder
              // gets "[index]", and only when it is neither repeatPath nor arrayPath. CloseToken
              // pops such an item under the same index and repeatPath test.
              if (this.IsNestedArrayItem (level))
              {
                pathLengths.Add (pathBuilder.L ());
                pathBuilder.XG ("/").XG ("[").XG (index).XG ("]");
                indexPathLengths.Add (indexPathBuilder.L ());
                indexPathBuilder.XG ("/[i]");
                repeatPathLengths.Add (repeatPathBuilder.L ());
                repeatPathBuilder.XG ("/[i]");
              } else
              {
                if (index > 0 && ! pathBuilder.ToString ().Equals (repeatPath))
                {
                  pathLengths.Add (pathBuilder.L ());
                  if (! pathBuilder.ToString ().Equals (arrayPath))
                  {
                    pathBuilder.XG ("[").XG (index).XG ("]");
                  }
                  indexPathLengths.Add (indexPathBuilder.L ());
                  repeatPathLengths.Add (repeatPathBuilder.L ());
                }
              }
            }
          }
        } else
        {
          if (! token.Equals ("{") && ! token.Equals ("["))
          {
            repeatCandidate = pathBuilder + "/*";
            pathLengths.Add (pathBuilder.L ());
            pathBuilder.XG ("/").XG (token);
            indexPathLengths.Add (indexPathBuilder.L ());
            indexPathBuilder.XG ("/").XG (token);
            repeatPathLengths.Add (repeatPathBuilder.L ());
            repeatPathBuilder.XG ("/").XG (token);
          }
        }
        // A repeat block begins when the parent pattern is a repeatKeyNames key, or when the real
        // or index path is a pathKeyNames key. In the first case repeatPathBuilder and
        // repeatPathLengths are reset around the pattern. repeatPath records the index path so
        // CompleteElement can recognise the level. Only CompleteElement sets inRepeatBlock back to
        // false.
        if (! inRepeatBlock)
        {
          if (repeatKeyNames.ContainsKey (repeatCandidate))
          {
            repeatKey = repeatCandidate;
            repeatPathBuilder.r (0);
            repeatPathLengths.Clear ();
            repeatPathLengths.m (pathLengths);
            repeatPathLengths.Add (pathBuilder.L ());
            repeatPathBuilder.XG (repeatCandidate);
            repeatPath = indexPathBuilder.ToString ();
            inRepeatBlock = true;
          } else
          {
            if (pathKeyNames.ContainsKey (pathBuilder.ToString ()) || pathKeyNames.ContainsKey (indexPathBuilder.ToString ()))
            {
              inRepeatBlock = true;
              repeatPath = indexPathBuilder.ToString ();
            }
          }
        }
        // Reaching arrayPath routes AddAttribute to attributeTarget until CompleteElement clears
        // the flag.
        if (indexPathBuilder.ToString ().Equals (arrayPath))
        {
          this.atRootLevel = true;
        }
        // Nested capture starts only inside a repeat block and never while one is already running.
        // nestedStartLevel is where WriteNestedValue starts building sink paths.
        if (! inNestedBlock && inRepeatBlock && nestedKeys.x () > 0)
        {
          if (nestedKeys.ContainsKey (indexPathBuilder.ToString ()) || nestedKeys.ContainsKey (repeatPathBuilder.ToString ()))
          {
            inNestedBlock = true;
            nestedStartLevel = level;
            if (nestedFormat.Equals (XmlFormatName))
            {
              xmlSink = new XmlSink ();
              xmlSink.p (false);
              xmlSink.d (true);
            } else if (nestedFormat.Equals (JsonFormatName))
            {
              jsonSink = new JsonSink ();
              jsonSink.B (jsonSinkFlag);
            }
          }
        }
        // A value still buffered when a container opens becomes an attribute under the current
        // relative key before the new level's values begin.
        if (valueBuffer.L () > 0 && (token.Equals ("{") || token.Equals ("[")))
        {
          string name = this.GetRelativeKeyName ();
          // If the path ends in an index, the trailing separator and index are cut from the name.
          if (ArrayMode && pathBuilder.u (pathBuilder.L () - 1) == ']')
          {
            name = OptionMatcher.m (name, 0, name.LastIndexOf (pathSeparator));
          }
          AddAttribute (name, valueBuffer.ToString ());
        }
        // Set after every open, so a close with no value in between passes null to AddAttribute.
        nullValue = true;
      }
      catch (Exception ex)
      {
        error = ex;
      }
    }
    /// <summary>
    /// "]", "}" and "json" end containers: they complete array items and pop paths. Any other
    /// token, a name or the empty token, closes a value. The paths are looked up in elementKeys,
    /// attributeKeys and indexKeys in that order, and the value is stored under the first match.
    /// Then the paths are popped and previousToken and lastToken are updated.
    /// </summary>
    public void CloseToken (string token)
    {
      if (error != null)
      {
        return;
      }
      int level = this.elementStack.kq ().A () - 1;
      if (token.Equals ("]") || token.Equals ("}") || token.Equals ("json"))
      {
        if (this.IsArrayItem (level))
        {
          if (ArrayMode && IsNestedArrayItem (level))
          {
            PopPaths ();
          } else
          {
            if (! inNestedBlock)
            {
              try
              {
                // CompleteElement runs here only outside a nested block. It returns false unless
                // the index path equals repeatPath or arrayPath.
                if (CompleteElement (token))
                {
                  nullValue = true;
                }
              }
              catch (Exception ex)
              {
                error = ex;
              }
            }
            // In ArrayMode, "]" pops the array's pushed paths. "}" pops only for items after the
            // first outside repeatPath, matching the push test in OpenContainer.
            if (token.Equals ("]"))
            {
              if (arrayHandling == PushAsDelimitedMode && StringUtil2.LC (lastToken))
              {
                try
                {
                  AddAttribute (this.GetRelativeKeyName (), valueBuffer.ToString ());
                }
                catch (Exception ex)
                {
                  error = ex;
                }
              }
              if (ArrayMode)
              {
                PopPaths ();
              }
            } else
            {
              if (ArrayMode && this.elementStack.kN ().j (level - 1) >= 1 && ! pathBuilder.ToString ().Equals (repeatPath))
              {
                PopPaths ();
              }
            }
          }
        }
        // In delimited mode, a "]" that follows an empty-token close joins the array's buffered
        // text onto the index key's buffer. The buffer is picked by root level or repeat block, as
        // in the value branch below.
        if (arrayHandling == PushAsDelimitedMode && token.Equals ("]") && lastToken.Length == 0 && indexKeys.ContainsKey (indexPathBuilder.ToString ()))
        {
          string key = (string) indexKeys.L (indexPathBuilder.ToString ());
          if (this.atRootLevel)
          {
            if (attributeBuffers.ContainsKey (key))
            {
              attributeBuffers.A (key).XG (valueSeparator).XG (valueBuffer.ToString ());
            } else
            {
              attributeBuffers.O (key, new XmlBuilder (valueBuffer.ToString ()));
            }
          } else
          {
            if (inRepeatBlock)
            {
              if (repeatValueBuffers.ContainsKey (key))
              {
                repeatValueBuffers.A (key).XG (valueSeparator).XG (valueBuffer.ToString ());
              } else
              {
                repeatValueBuffers.O (key, new XmlBuilder (valueBuffer.ToString ()));
              }
            } else
            {
              if (valueBuffers.ContainsKey (key))
              {
                valueBuffers.A (key).XG (valueSeparator).XG (valueBuffer.ToString ());
              } else
              {
                valueBuffers.O (key, new XmlBuilder (valueBuffer.ToString ()));
              }
            }
          }
        }
        // Becomes the enclosing level's entry, so a following close of that level is seen as the
        // same name.
        previousToken = level > 0 ? this.elementStack.kq ().j (level - 1) : "";
        lastToken = token;
      } else
      {
        // An empty token takes closing from elementStack.kq().j(level). closesArray is true when
        // that entry is "[", meaning the close ends an array rather than a name.
        string closing = StringUtil2.LC (token) ? this.elementStack.kq ().j (level) : token;
        bool closesArray = StringUtil2.LC (token) && closing.Equals ("[");
        string path = pathBuilder.ToString ();
        string indexPath = indexPathBuilder.ToString ();
        try
        {
          string key = null;
          // Element keys match the real path, while attribute and index keys match the "[i]" path.
          // Outside a repeat block, element and attribute values go to repeatedKeys and key is
          // cleared, so no attribute is written. Inside a repeat block the key stays set and the
          // value becomes an attribute below.
          if (this.elementKeys.ContainsKey (path))
          {
            if (! previousToken.Equals (token))
            {
              key = (string) this.elementKeys.L (path);
              if (! inRepeatBlock)
              {
                if (! repeatedKeys.ContainsKey (key))
                {
                  repeatedKeys.O (key, new ValueList<string> ());
                } else
                {
                  // In delimited mode an array close clears the list before adding, so only the
                  // latest entry remains.
                  if (closesArray && arrayHandling == PushAsDelimitedMode)
                  {
                    repeatedKeys.A (key).Clear ();
                  }
                }
                repeatedKeys.A (key).Add (valueBuffer.ToString ());
                key = null;
              }
            }
          } else if (attributeKeys.ContainsKey (indexPath))
          {
            if (! previousToken.Equals (token))
            {
              key = (string) attributeKeys.L (indexPath);
              if (! inRepeatBlock)
              {
                if (! repeatedKeys.ContainsKey (key))
                {
                  repeatedKeys.O (key, new ValueList<string> ());
                } else
                {
                  if (closesArray && arrayHandling == PushAsDelimitedMode)
                  {
                    repeatedKeys.A (key).Clear ();
                  }
                }
                repeatedKeys.A (key).Add (valueBuffer.ToString ());
                key = null;
              }
            }
          } else if (indexKeys.ContainsKey (indexPath))
          {
            if (! previousToken.Equals (token))
            {
              key = (string) indexKeys.L (indexPath);
              // Index-key values are joined with valueSeparator or start a new buffer. They go to
              // attributeBuffers at the root level, repeatValueBuffers inside a repeat block and
              // valueBuffers otherwise. key is cleared so nothing is written now; CompleteElement
              // flushes the first two later.
              if (this.atRootLevel)
              {
                if (! closesArray || arrayHandling != PushAsDelimitedMode)
                {
                  if (attributeBuffers.ContainsKey (key))
                  {
                    attributeBuffers.A (key).XG (valueSeparator).XG (valueBuffer.ToString ());
                  } else
                  {
                    attributeBuffers.O (key, new XmlBuilder (valueBuffer.ToString ()));
                  }
                }
              } else
              {
                if (inRepeatBlock)
                {
                  if (! closesArray || arrayHandling != PushAsDelimitedMode)
                  {
                    if (repeatValueBuffers.ContainsKey (key))
                    {
                      repeatValueBuffers.A (key).XG (valueSeparator).XG (valueBuffer.ToString ());
                    } else
                    {
                      repeatValueBuffers.O (key, new XmlBuilder (valueBuffer.ToString ()));
                    }
                  }
                } else
                {
                  if (! closesArray || arrayHandling != PushAsDelimitedMode)
                  {
                    if (valueBuffers.ContainsKey (key))
                    {
                      valueBuffers.A (key).XG (valueSeparator).XG (valueBuffer.ToString ());
                    } else
                    {
                      valueBuffers.O (key, new XmlBuilder (valueBuffer.ToString ()));
                    }
                  }
                }
              }
              key = null;
            }
          } else if (this.atRootLevel && this.elementKeys.ContainsKey (indexPath))
          {
            key = (string) this.elementKeys.L (indexPath);
          } else if (this.TrimRepeatSuffix && inRepeatBlock && ! inNestedBlock)
          {
            key = this.GetRelativeKeyName ();
            if (! closing.Equals ("["))
            {
              int index = this.elementStack.kN ().j (level - 1);
              indexSuffixBuffer.r (0);
              indexSuffixBuffer.XG ("_").XG (index);
              if (index > 0)
              {
                key = OptionMatcher.m (key, 0, key.Length - indexSuffixBuffer.L ());
              }
            }
          }
          // Inside a nested block every close goes to the sink instead. Each written value is
          // followed by a json:repeatElementOrder attribute naming its key. Delimited mode skips a
          // repeated close that carries null. Push-each-entry mode skips a repeated name unless
          // closing equals lastToken or the close ends an array.
          if (inNestedBlock)
          {
            this.WriteNestedValue (token, closesArray);
          } else if (! StringUtil2.LC (key))
          {
            if (arrayHandling == PushAsDelimitedMode)
            {
              if (! StringUtil2.LC (token))
              {
                if (! (previousToken.Equals (token) && nullValue))
                {
                  AddAttribute (key, nullValue ? null : valueBuffer.ToString ());
                  AddAttribute ("json:repeatElementOrder", key);
                }
              }
            } else if (arrayHandling == PushEachEntryMode)
            {
              if (! (previousToken.Equals (token) && ! closing.Equals (lastToken) && ! closesArray))
              {
                AddAttribute (key, nullValue ? null : valueBuffer.ToString ());
                AddAttribute ("json:repeatElementOrder", key);
              }
            }
          }
          // For a named close, closing equals token, and CompleteElement then flushes if this is
          // the repeat or array level.
          if (closing.Equals (token))
          {
            this.CompleteElement (token);
          }
        }
        catch (Exception ex)
        {
          error = ex;
        }
        // The buffer is kept only for an empty-token close outside a nested block when not in
        // push-each-entry mode. This lets delimited array items gather until "]" joins them.
        if (! (token.Equals ("") && ! inNestedBlock && arrayHandling != PushEachEntryMode))
        {
          valueBuffer.r (0);
          nullValue = true;
        }
        // A close that ends an array leaves the paths alone; other closes pop the level
        // OpenContainer pushed for the name. After a "}", a repeated name resets previousToken to
        // "", so the next close is not mistaken for a repeat.
        if (! closesArray)
        {
          PopPaths ();
          if (previousToken.Equals (token) && lastToken.Equals ("}"))
          {
            previousToken = "";
          } else
          {
            previousToken = closing;
          }
        } else
        {
          previousToken = level > 0 ? this.elementStack.kq ().j (level - 1) : "";
        }
        lastToken = token;
      }
    }
    /// <summary>
    /// True when the stack entry just below level is "[". Level 0 has nothing below it and is never
    /// an array item.
    /// </summary>
    private bool IsArrayItem (int level)
    {
      bool result;
      if (level < 1)
      {
        result = false;
      } else
      {
        if (this.elementStack.kq ().j (level - 1).Equals ("["))
        {
          result = true;
        } else
        {
          result = false;
        }
      }
      return result;
    }
    /// <summary>
    /// Looks two entries down. With entries "[", "[", "x", level 2 is a nested array item.
    /// </summary>
    private bool IsNestedArrayItem (int level)
    {
      bool result;
      if (level < 2)
      {
        result = false;
      } else
      {
        if (this.elementStack.kq ().j (level - 2).Equals ("["))
        {
          result = true;
        } else
        {
          result = false;
        }
      }
      return result;
    }
    /// <summary>
    /// At the root level the attribute goes to attributeTarget; otherwise it goes to elementTarget.
    /// Outside attribute mode the name first goes through StringUtil2.Lj. namespacePrefix is added
    /// as "prefix:name" only when the prefix is non-empty by LC and the name has no ':'. nullValue
    /// is then set, as after an open.
    /// </summary>
    private void AddAttribute (string name, string value)
    {
      AttributeItemBase target = elementTarget;
      if (this.atRootLevel)
      {
        target = attributeTarget;
      }
      if (! this.GetAttributeMode ())
      {
        name = StringUtil2.Lj (name);
      }
      if (! StringUtil2.LC (this.namespacePrefix) && ! name.Contains (":"))
      {
        target.AppendAttr (this.namespacePrefix + ":" + name, value);
      } else
      {
        target.AppendAttr (name, value);
      }
      valueBuffer.r (0);
      nullValue = true;
    }
    /// <summary>
    /// Acts only when the index path equals repeatPath or arrayPath, and returns whether it did. At
    /// the repeat level, buffered repeat values become attributes of elementTarget, the finished
    /// node goes to nodeList and a fresh elementTarget is made. At the array level, attribute
    /// buffers are flushed and the root node may be queued.
    /// </summary>
    private bool CompleteElement (string token)
    {
      string indexPath = indexPathBuilder.ToString ();
      bool completed;
      if (indexPath.Equals (repeatPath))
      {
        // In attribute mode buffered keys are lower-cased before being written.
        if (this.GetAttributeMode ())
        {
          repeatValueBuffers = ConverterBase.LowercaseKeys (repeatValueBuffers);
        }
        KeyEnumerator keys = repeatValueBuffers.s ();
        while (keys.kM ())
        {
          string key = (string) keys.kU ();
          AddAttribute (key, repeatValueBuffers.A (key).ToString ());
        }
        repeatValueBuffers.Clear ();
        // The repeat block ends only when the real path ends with the closing token and
        // StringUtil2.LC is false for that token.
        if (pathBuilder.ToString ().EndsWith (token) && ! StringUtil2.LC (token))
        {
          inRepeatBlock = false;
        }
        // Queued root nodes take precedence. Each is passed with elementTarget to StringUtil2.uu
        // and added to nodeList, and elementTarget itself is not added in that case.
        if (pendingNodes.B () > 0)
        {
          ItemEnumerator<AttributeItemBase> pending = pendingNodes.m ();
          for (; pending.MoveNext (); )
          {
            AttributeItemBase node = pending.Current;
            StringUtil2.uu (elementTarget, node, false);
            nodeList.Add (node);
          }
          pendingNodes = new ItemList<AttributeItemBase> ();
        } else
        {
          if (inRepeatBlock || HasValues (elementTarget))
          {
            if (StringUtil2.LC (repeatKey) || (repeatPath + "/*").Equals (repeatKey))
            {
              nodeList.Add (elementTarget);
            }
          }
        }
        // Replaces elementTarget with a fresh node from nodeFactory, keeping its key index in
        // attribute mode.
        elementTarget = CreateNodeWithKey (nodeFactory, elementTarget);
        completed = true;
      } else
      {
        if (indexPath.Equals (arrayPath))
        {
          if (this.GetAttributeMode ())
          {
            attributeBuffers = ConverterBase.LowercaseKeys (attributeBuffers);
          }
          KeyEnumerator keys = attributeBuffers.s ();
          while (keys.kM ())
          {
            string key = (string) keys.kU ();
            AddAttribute (key, attributeBuffers.A (key).ToString ());
          }
          attributeBuffers.Clear ();
          // Root level ends once the index path ends with the closing token.
          if (indexPath.EndsWith (token))
          {
            this.atRootLevel = false;
          }
          // A root node with values is queued rather than added directly; the next completion at
          // repeatPath moves it to nodeList.
          if (! this.atRootLevel && HasValues (attributeTarget))
          {
            pendingNodes.Add (attributeTarget);
            attributeTarget = CreateNodeWithKey (nodeFactory, attributeTarget);
          }
          completed = true;
        } else
        {
          completed = false;
        }
      }
      return completed;
    }
    /// <summary>
    /// Sends one closed value to the active sink under a path rebuilt from elementStack from
    /// nestedStartLevel upward. When the paths again match a nestedKeys entry outside an array
    /// close, it stores the sink's text as one attribute and ends the nested block.
    /// </summary>
    private void WriteNestedValue (string token, bool closesArray)
    {
      int level = this.elementStack.kq ().A () - 1;
      // Skipped when the name repeats previousToken and elementStack.kN().j(level) is above zero.
      if (! (previousToken.Equals (token) && this.elementStack.kN ().j (level) > 0))
      {
        pathBuffer.r (0);
        // A "{" entry adds nothing. A "[" adds "/Row", except at the top level when its parent
        // entry is not "[". A name adds "/name", or "/~empty~" when LC holds for it, and a
        // non-zero counter adds "[n]". Example: entries x, [, y with counters 0, 0, 2 at level 2
        // give "/x/Row/y[2]".
        for (int depth = nestedStartLevel; depth <= level; depth += 1)
        {
          if (this.elementStack.kq ().j (depth).Equals ("{"))
          {
            continue;
          }
          if (this.elementStack.kq ().j (depth).Equals ("["))
          {
            if (! (depth == level && ! this.elementStack.kq ().j (depth - 1).Equals ("[")))
            {
              pathBuffer.XG ("/Row");
            }
          } else
          {
            pathBuffer.XG ("/");
            if (StringUtil2.LC (this.elementStack.kq ().j (depth)))
            {
              pathBuffer.XG ("~empty~");
            } else
            {
              pathBuffer.XG (this.elementStack.kq ().j (depth));
            }
          }
          if (this.elementStack.kN ().j (depth) > 0)
          {
            pathBuffer.XG ("[").XG (this.elementStack.kN ().j (depth)).XG ("]");
          }
        }
        if (nestedFormat.Equals (XmlFormatName))
        {
          xmlSink.y (pathBuffer.ToString (), valueBuffer.ToString ());
        } else
        {
          if (nestedFormat.Equals (JsonFormatName))
          {
            // The type code tells the JSON sink how to treat the value. TypeArray is used for an
            // array close or a repeated name after "]", and TypeObject for a repeated name after
            // "}". null is passed in place of the buffer when nullValue is set.
            if (closesArray)
            {
              jsonSink.W (pathBuffer.ToString (), valueBuffer.ToString (), JsonElement.TypeArray);
            } else
            {
              if (lastToken.Equals ("]") && previousToken.Equals (token))
              {
                jsonSink.W (pathBuffer.ToString (), nullValue ? null : valueBuffer.ToString (), JsonElement.TypeArray);
              } else
              {
                if (lastToken.Equals ("}") && previousToken.Equals (token))
                {
                  jsonSink.W (pathBuffer.ToString (), nullValue ? null : valueBuffer.ToString (), JsonElement.TypeObject);
                } else
                {
                  jsonSink.m (pathBuffer.ToString (), valueBuffer.ToString ());
                }
              }
            }
          }
        }
      }
      string indexPath = indexPathBuilder.ToString ();
      string repeatPathText = repeatPathBuilder.ToString ();
      if (inRepeatBlock && ! closesArray && (nestedKeys.ContainsKey (indexPath) || nestedKeys.ContainsKey (repeatPathText)))
      {
        if (nestedFormat.Equals (XmlFormatName))
        {
          // The index path takes precedence over the repeat path when picking the nestedKeys
          // attribute name.
          if (nestedKeys.ContainsKey (indexPath))
          {
            AddAttribute ((string) nestedKeys.L (indexPath), xmlSink.ToString ());
          } else
          {
            AddAttribute ((string) nestedKeys.L (repeatPathText), xmlSink.ToString ());
          }
        } else
        {
          if (nestedFormat.Equals (JsonFormatName))
          {
            if (nestedKeys.ContainsKey (indexPath))
            {
              AddAttribute ((string) nestedKeys.L (indexPath), jsonSink.ToString ());
            } else
            {
              AddAttribute ((string) nestedKeys.L (repeatPathText), jsonSink.ToString ());
            }
          }
        }
        inNestedBlock = false;
      }
    }
    /// <summary>
    /// Each OpenContainer push records lengths on all three lists, so every PopPaths call must
    /// match one such push. Each builder is cut back to its last recorded length and that entry is
    /// removed.
    /// </summary>
    private void PopPaths ()
    {
      int last = pathLengths.A () - 1;
      pathBuilder.r (pathLengths.j (last));
      pathLengths.T (last);
      last = indexPathLengths.A () - 1;
      indexPathBuilder.r (indexPathLengths.j (last));
      indexPathLengths.T (last);
      last = repeatPathLengths.A () - 1;
      repeatPathBuilder.r (repeatPathLengths.j (last));
      repeatPathLengths.T (last);
    }

    /// <summary>
    /// OnIgnoredToken and OnIgnoredText have empty bodies, so such input leaves every field
    /// unchanged.
    /// </summary>
    public void OnIgnoredToken (int kind, string text)
    {
    }
    public void OnIgnoredText (string text)
    {
    }
  }
}
