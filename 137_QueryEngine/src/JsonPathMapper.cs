/*
 * Extends JsonStream to keep two path builders in step with the parser's start and end events and
 * to match their text against the element map, sending matched values to Writer.R with the mapped
 * column name. SetElementMap scans the map once to set the bracket and index flags that switch on
 * extra lookups in WriteValue. When emitIndexed is set and mode is not 0, each object opening
 * calls AssignIdColumns, which writes counter-based id columns. FlushPendingElements drains Writer
 * into document nodes for Handler or Context.Ni and can add one outer-value row. A caught
 * exception is kept in dhd, and later event calls return early.
 */
using System;

namespace QueryEngine
{
  internal class JsonPathMapper : JsonStream
  {
    protected internal JsonPathBuilder primaryPath;
    protected internal SqlBuilder primaryWriter;
    protected internal JsonPathBuilder secondaryPath;
    protected internal SqlBuilder secondaryWriter;
    protected internal bool hasArrayIndex = false;
    protected internal bool keyEndsWithBracket = false;
    protected internal bool emitIndexed = false;
    /// <summary>
    /// Appended to generated id keys and used as the default id column name.
    /// </summary>
    protected internal string IdSuffix = "_id";
    protected internal bool useSecondaryPath = false;
    /// <summary>
    /// Starts at -1; the first mode-2 call stores its path length here, and later paths are
    /// compared against it.
    /// </summary>
    private int baseLength = -1;
    /// <summary>
    /// When StringUtil.wF(idPrefix) is false, mode 2 writes an extra id column named from the
    /// prefix and IdSuffix, carrying counters[0].
    /// </summary>
    private string idPrefix = null;
    /// <summary>
    /// 0 turns id columns off, 1 numbers elements per distinct Writer.n() path, 2 uses counters[0]
    /// and counters[1] for parent and child numbering.
    /// </summary>
    protected internal int mode = 0;
    private string separator = ":";
    /// <summary>
    /// Indexed by the slot stored in pathSlots in mode 1; in mode 2 only indexes 0 and 1 are used.
    /// GrowCounters doubles this array and idNames together.
    /// </summary>
    private int[] counters = new int[12];
    private string[] idNames = new string[12];
    private SyncHashtable<string, int> pathSlots = new SyncHashtable<string, int>();
    /// <summary>
    /// Stays -1 until an id column name is found in Writer.k(); FlushPendingElements then reads
    /// that column of each row.
    /// </summary>
    private int idColumnIndex = -1;

    public JsonPathMapper(IDocumentEditor editor) : base(editor)
    {
      primaryPath = new JsonPathBuilder(Options);
      primaryWriter = primaryPath.Y();
      secondaryPath = new JsonPathBuilder(Options);
      secondaryWriter = secondaryPath.Y();
    }

    public override void SetElementMap(ConnectionContext3 map)
    {
      base.SetElementMap(map);
      if (HasElementMap)
      {
        KeyEnumerator keys = ElementMap.e();
        while (keys.NN())
        {
          string key = (string)keys.NP();
          // This method only ever sets these flags to true. A '[' at index 0 does not count,
          // because IndexOf must return more than 0.
          if (!keyEndsWithBracket && key.EndsWith("]"))
          {
            keyEndsWithBracket = true;
          }

          if (!hasArrayIndex && key.IndexOf('[') > 0)
          {
            hasArrayIndex = true;
          }
        }
      }
    }

    public override void SetIgnoreCase(bool ignoreCase)
    {
      base.SetIgnoreCase(ignoreCase);
      // Both builders take the same flag so primary and secondary keys match the map in the same
      // way.
      primaryPath.A(ignoreCase);
      secondaryPath.A(ignoreCase);
    }

    public override void StartElement(string name)
    {
      if (dhd != null)
      {
        return;
      }

      base.StartElement(name);
      name = ResolveCurrentName(name);
      // The secondary path is updated before the Writer.x() check, so it stays in step even when
      // the primary path is not.
      if (useSecondaryPath)
      {
        try
        {
          UpdateSecondaryPath(name, ArrayOpened, ObjectOpened);
        }
        catch (Exception ex)
        {
          dhd = ex;
          return;
        }
      }

      if (!Writer.x())
      {
        return;
      }

      try
      {
        UpdatePrimaryPath(name, ArrayOpened, ObjectOpened);
        // Id columns are assigned only when an object opens, after the primary path includes it.
        if (emitIndexed && ObjectOpened)
        {
          this.OnBeforeElement();
        }
      }
      catch (Exception ex)
      {
        dhd = ex;
      }
    }

    public override void EndElement(string name)
    {
      if (dhd != null)
      {
        return;
      }

      string resolved = ResolveCurrentName(name);
      try
      {
        // The name is added before base.EndElement, so the base handler sees the full path;
        // primaryPath.R() runs only after it returns.
        if (StringUtil.wF(resolved) && primaryPath.S() <= Writer.n().Length)
        {
          UpdatePrimaryPath(resolved, false, false);
        }

        base.EndElement(name);
        if (!StringUtil.wF(resolved))
        {
          primaryPath.R();
          if (useSecondaryPath)
          {
            secondaryPath.R();
          }
        }
      }
      catch (Exception ex)
      {
        dhd = ex;
      }
    }

    protected internal override void WriteValue(string value)
    {
      // Bracket-suffixed keys: the parser token before the current one is appended to each path,
      // looked up, then the path is restored; primary and secondary use the same index.
      if (keyEndsWithBracket && StringUtil.wF(value))
      {
        int index = Parser.I() - 1;
        primaryPath.U(Parser.I(index));
        string key = primaryPath.ToString();
        primaryPath.R();
        if (ElementMap.ContainsKey(key))
        {
          Writer.R(key, (string)ElementMap.U(key), PendingValue);
        }

        if (useSecondaryPath)
        {
          secondaryPath.U(Parser.I(index));
          string secondaryKey = secondaryPath.ToString();
          secondaryPath.R();
          if (ElementMap.ContainsKey(secondaryKey))
          {
            Writer.R(secondaryKey, (string)ElementMap.U(secondaryKey), PendingValue);
          }
        }
      }

      // A match on an indexed key writes the value and returns, skipping the EmitNames step.
      // WriteNamedValue then runs only when primaryPath.d() holds and the key length differs from
      // PathState.S().
      if (hasArrayIndex)
      {
        string key = primaryPath.ToString();
        if (ElementMap.ContainsKey(key))
        {
          Writer.R(key, (string)ElementMap.U(key), PendingValue);
          if (primaryPath.d() && key.Length != PathState.S())
          {
            WriteNamedValue(value, true);
          }

          return;
        }

        if (useSecondaryPath)
        {
          string secondaryKey = secondaryPath.ToString();
          if (ElementMap.ContainsKey(secondaryKey))
          {
            Writer.R(secondaryKey, (string)ElementMap.U(secondaryKey), PendingValue);
            if (secondaryPath.d() && secondaryKey.Length != PathState.S())
            {
              WriteNamedValue(value, true);
            }

            return;
          }
        }
      }

      if (EmitNames && Writer.x())
      {
        // For a repeated path the base handler takes over, and WriteNamedValue below is not
        // called.
        if (HasRepeatPaths && RepeatPaths.Contains(Writer.n()))
        {
          base.WriteValue(value);
          return;
        }

        string key = primaryPath.ToString();
        // Only paths absent from the element map go through Writer.x with PendingValue; mapped
        // paths were already handled by Writer.R.
        if (!(HasElementMap && ElementMap.ContainsKey(key)))
        {
          Writer.x(key, PendingValue);
        }
      }

      WriteNamedValue(value, true);
    }

    protected internal override void FlushPendingElements()
    {
      bool emitted = false;
      JsonArray outerValues = null;
      // Each pass builds one node from Writer.W() and Writer.k() and emits it through Handler, or
      // through Context.Ni when no handler is set.
      while (Writer.I())
      {
        EnsurePageStarted();
        IDocumentNode node = this.Context.NE();
        node.Gc(true);
        node.Gm(Writer.W());
        node.Gf(Writer.k());
        // In mode 2 with an id prefix set, a row whose id column is empty is held back as a candidate
        // for the outer value instead of being emitted.
        if (mode != 2 || StringUtil.wF(idPrefix) || idColumnIndex >= 0 && !StringUtil.wF(node.Gq(idColumnIndex)))
        {
          emitted = true;
          if (Handler == null)
          {
            this.Context.Ni();
          }
          else
          {
            Handler.oy(this.Context);
          }
        }
        else
        {
          outerValues = node.Nu() as JsonArray;
        }
      }

      // Runs only when nothing was emitted in this call, the root has finished and EmitOuterValue
      // is set, and it emits exactly one extra node.
      if (!emitted && RootFinished && EmitOuterValue)
      {
        IDocumentNode node = this.Context.NE();
        node.Gc(true);
        if (outerValues != null)
        {
          ConnectionContext3 columns = Writer.k();
          int index;
          // An existing "@isoutervalue" index is reused; otherwise the column is registered at
          // columns.g(). Nulls are appended while outerValues.Y() is at most that index, then
          // "true" is placed at it.
          if (columns.ContainsKey("@isoutervalue"))
          {
            index = (int)columns.U("@isoutervalue");
          }
          else
          {
            index = columns.g();
            columns.R("@isoutervalue", (object)columns.g());
          }

          while (outerValues.Y() <= index)
          {
            outerValues.Add((object)null);
          }

          outerValues.F(index, (object)"true");
          node.Gm(outerValues);
        }
        else
        {
          // With no held row, the flag is written as an ordinary mapped value and the node takes
          // Writer.W() after Writer.H().
          Writer.R("/json/@isoutervalue", "@isoutervalue", "true");
          Writer.H();
          node.Gm(Writer.W());
        }

        node.Gf(Writer.k());
        if (Handler == null)
        {
          this.Context.Ni();
        }
        else
        {
          Handler.oy(this.Context);
        }
      }
    }

    private void UpdatePrimaryPath(string name, bool arrayOpened, bool objectOpened)
    {
      // Beyond the depth of Writer.n(), containers extend the path from the parent token: the
      // index through U when the parent is "[", otherwise through M. Other tokens append their
      // name.
      if (primaryPath.S() > Writer.n().Length)
      {
        if (arrayOpened || objectOpened)
        {
          int parent = Parser.I() - 2;
          if (Parser.C(parent).Equals("["))
          {
            primaryPath.U(Parser.I(parent));
          }
          else
          {
            primaryPath.M();
          }
        }
        else
        {
          primaryPath.I(name);
        }
      }
      else if (arrayOpened && JsonPathHelper.Y(Parser, Parser.I() - 1))
      {
        int parent = Parser.I() - 2;
        if (Parser.C(parent).Equals("["))
        {
          primaryPath.U(Parser.I(parent));
        }
        else
        {
          primaryPath.M();
        }
      }
      else
      {
        // Otherwise primaryPath is realigned to the text of PathState.
        primaryPath.I();
        primaryPath.x(PathState.ToString());
      }
    }

    private void UpdateSecondaryPath(string name, bool arrayOpened, bool objectOpened)
    {
      // The first operand holds only when arrayOpened already does, so this test is true for any
      // container opening and false for names.
      if (arrayOpened && JsonPathHelper.Y(Parser, Parser.I() - 1) || arrayOpened || objectOpened)
      {
        int parent = Parser.I() - 2;
        if (Parser.C(parent).Equals("["))
        {
          secondaryPath.U(Parser.I(parent));
        }
        else
        {
          secondaryPath.M();
        }
      }
      else
      {
        secondaryPath.I(name);
      }
    }

    protected internal override void OnBeforeElement()
    {
      AssignIdColumns(false);
    }

    protected internal void AssignIdColumns(bool bracketed)
    {
      if (!emitIndexed || mode == 0)
      {
        return;
      }

      // Only elements exactly at the depth of Writer.n(), or on a repeated path, get id columns.
      if (primaryPath.S() != Writer.n().Length && (!HasRepeatPaths || !RepeatPaths.Contains(Writer.n())))
      {
        return;
      }

      if (mode == 2)
      {
        // When the primary path is empty and repeat paths exist, PathState is used instead.
        JsonPathBuilder path = primaryPath.S() == 0 && HasRepeatPaths ? PathState : primaryPath;
        string pathText = path.ToString();
        int length = pathText.Length;
        if (baseLength < 0)
        {
          baseLength = length;
        }
        // Example: if the first call sees "/json/items" (11 characters), baseLength becomes 11.
        // Shorter paths are ignored, 11-character paths bump counters[0] and return, and longer
        // ones get child ids.
        if (length < baseLength)
        {
          return;
        }

        if (length == baseLength)
        {
          counters[0]++;
          return;
        }

        // A child at the depth of Writer.n() writes its ids under its own path; a bracketed call
        // counts two extra characters toward that depth.
        if (pathText.Length + (bracketed ? 2 : 0) == Writer.n().Length)
        {
          if (!StringUtil.wF(idPrefix))
          {
            path.I(idPrefix + IdSuffix);
            string prefixKey = path.ToString();
            path.R();
            if (ElementMap.ContainsKey(prefixKey))
            {
              Writer.R(prefixKey, (string)ElementMap.U(prefixKey), StringUtil.mQ(counters[0]));
            }
            else
            {
              Writer.R(prefixKey, idPrefix + IdSuffix, StringUtil.mQ(counters[0]));
            }
          }

          // The counter rises before it is written, so the first child id is 1.
          counters[1]++;
          path.I(IdSuffix);
          string idKey = path.ToString();
          path.R();
          if (ElementMap.ContainsKey(idKey))
          {
            string columnName = (string)ElementMap.U(idKey);
            Writer.R(idKey, columnName, StringUtil.mQ(counters[1]));
            if (idColumnIndex < 0 && Writer.k().ContainsKey(columnName))
            {
              idColumnIndex = (int)Writer.k().U(columnName);
            }
          }
          else
          {
            Writer.R(idKey, IdSuffix, StringUtil.mQ(counters[1]));
            if (idColumnIndex < 0 && Writer.k().ContainsKey(IdSuffix))
            {
              idColumnIndex = (int)Writer.k().U(IdSuffix);
            }
          }
        }
        else
        {
          // Deeper paths write the ids under the parent path from JsonPathBuilder.O, but only when
          // Writer.n() matches that parent.
          string parentPath = JsonPathBuilder.O(pathText, IgnoreCase);
          if (JsonPathBuilder.C(Writer.n(), parentPath))
          {
            if (!StringUtil.wF(idPrefix))
            {
              string prefixKey = Writer.n() + "/" + JsonPathBuilder.W(idPrefix + IdSuffix, IgnoreCase);
              if (ElementMap.ContainsKey(prefixKey))
              {
                Writer.R(prefixKey, (string)ElementMap.U(prefixKey), StringUtil.mQ(counters[0]));
              }
              else
              {
                Writer.R(prefixKey, idPrefix + IdSuffix, StringUtil.mQ(counters[0]));
              }
            }

            counters[1]++;
            string idKey = parentPath + "/" + JsonPathBuilder.W(IdSuffix, IgnoreCase);
            if (ElementMap.ContainsKey(idKey))
            {
              string columnName = (string)ElementMap.U(idKey);
              Writer.R(idKey, columnName, StringUtil.mQ(counters[1]));
              if (idColumnIndex < 0 && Writer.k().ContainsKey(columnName))
              {
                idColumnIndex = (int)Writer.k().U(columnName);
              }
            }
            else
            {
              Writer.R(idKey, IdSuffix, StringUtil.mQ(counters[1]));
              if (idColumnIndex < 0 && Writer.k().ContainsKey(IdSuffix))
              {
                idColumnIndex = (int)Writer.k().U(IdSuffix);
              }
            }
          }
        }
      }
      else if (mode == 1)
      {
        int slot;
        // Slots are handed out in first-seen order, so a new slot equals the current count, and
        // the arrays grow before that slot is used.
        if (!pathSlots.ContainsKey(Writer.n()))
        {
          slot = pathSlots.GetCount();
          if (slot >= counters.Length)
          {
            GrowCounters();
          }

          pathSlots.Put(Writer.n(), slot);
          counters[slot] = 0;
          idNames[slot] = JsonPathUtil.U(Writer.n(), this.separator, HasRepeatPaths) + this.separator + IdSuffix;
          // When repeat paths make two slots produce the same id name, the later slot's name is
          // rebuilt by JsonPathUtil.U with its extra true argument.
          if (HasRepeatPaths)
          {
            for (int other = slot - 1; other >= 0; other--)
            {
              if (idNames[slot].Equals(idNames[other]))
              {
                idNames[slot] = JsonPathUtil.U(Writer.n(), this.separator, HasRepeatPaths, true) + this.separator + IdSuffix;
                break;
              }
            }
          }
        }
        else
        {
          slot = pathSlots.Get(Writer.n());
        }

        // Incremented before use, so the first element seen on a path gets id 1 and the second
        // gets 2.
        counters[slot]++;
        string idKey;
        if (HasRepeatPaths && RepeatPaths.Contains(Writer.n()))
        {
          idKey = Writer.n() + "/" + IdSuffix;
        }
        else
        {
          primaryPath.I(IdSuffix);
          idKey = primaryPath.ToString();
          primaryPath.R();
        }

        if (ElementMap.ContainsKey(idKey))
        {
          Writer.R(idKey, (string)ElementMap.U(idKey), StringUtil.mQ(counters[slot]));
        }
        else
        {
          Writer.R(idKey, idNames[slot], StringUtil.mQ(counters[slot]));
        }
      }
    }

    /// <summary>
    /// Example: with 12 slots used, both arrays become 24 long and slots 0 to 11 are copied;
    /// entries beyond pathSlots.GetCount() stay empty.
    /// </summary>
    private void GrowCounters()
    {
      int size = counters.Length * 2;
      int[] newCounters = new int[size];
      string[] newNames = new string[size];
      for (int i = 0; i < pathSlots.GetCount(); i++)
      {
        newCounters[i] = counters[i];
        newNames[i] = idNames[i];
      }

      counters = newCounters;
      idNames = newNames;
    }
  }
}
