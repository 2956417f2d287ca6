/*
 * Narrows the path mapping of JsonPathMapper so that whole matched subtrees are captured and
 * written as single values. When an element map is set, its keys are copied into remainingKeys,
 * and values written at those paths strike keys off until none remain and filtering turns off.
 * StartElement hands keys that match the map, or an excluded path, to stateStack. EndElement then
 * sends the captured text at the matching closing bracket or brace to Writer.R, or to LastValue
 * for an excluded path. Each handler stores a caught exception in dhd, and every later call
 * returns at once while dhd is set.
 */
using System;

namespace QueryEngine
{
  internal class JsonNodeFilter : JsonPathMapper
  {
    private bool forceFilter = false;
    private bool filterDisabled = false;
    private bool matchNested = false;
    private bool filterActive = false;
    /// <summary>
    /// Set when the current capture began on an excluded path, so EndElement routes its text to
    /// LastValue instead of Writer.R.
    /// </summary>
    private bool capturingExcluded = false;
    /// <summary>
    /// Keys of the element map not yet written, each stored with an empty value; only membership
    /// matters. Set to null once a capture key is handed to stateStack or once every key has been
    /// seen.
    /// </summary>
    private ConnectionContext3 remainingKeys = null;
    private JsonStateStack stateStack = new JsonStateStack();
    /// <summary>
    /// Latest value seen while stateStack.S() is false; EndElement passes it to stateStack.I and
    /// clears it in its finally block on every call.
    /// </summary>
    private string lastValue = null;
    /// <summary>
    /// True only between its set in EndElement and the finally block there, so a WriteValue call
    /// made while base.EndElement runs sees it.
    /// </summary>
    internal bool inKeyToken = false;

    public JsonNodeFilter(IDocumentEditor editor) : base(editor)
    {
    }

    public override void SetElementMap(ConnectionContext3 map)
    {
      // The base call runs first so that keyEndsWithBracket and hasArrayIndex are already set from
      // the new map.
      base.SetElementMap(map);
      if (HasElementMap)
      {
        remainingKeys = new ConnectionContext3(ElementMap.g());
        KeyEnumerator keys = ElementMap.e();
        while (keys.NN())
        {
          remainingKeys.R((string)keys.NP(), "");
        }

        filterActive = true;
      }
      else
      {
        filterActive = false;
      }
    }

    public override void Value(string value)
    {
      if (dhd != null)
      {
        return;
      }

      // The base handler runs before lastValue is recorded, and a failure here is kept in dhd
      // rather than thrown.
      base.Value(value);
      try
      {
        if (!stateStack.S())
        {
          lastValue = value;
        }
      }
      catch (Exception ex)
      {
        dhd = ex;
      }
    }

    public override void StartElement(string name)
    {
      if (dhd != null)
      {
        return;
      }

      base.StartElement(name);
      name = ResolveCurrentName(name);
      string currentPath = PathState.ToString();
      // An opening container on an excluded path, before the page has started, starts a capture
      // even when Writer.x() is false, so the early returns below are skipped for it.
      if (!PageStarted && ExcludedPaths.L() > 0 && (ArrayOpened || ObjectOpened) && JsonPathBuilder.T(ExcludedPaths, currentPath))
      {
        stateStack.R(currentPath);
        filterActive = true;
        capturingExcluded = true;
      }
      else
      {
        // Elements are ignored unless Writer.x() holds or forceFilter is set.
        if (!Writer.x() && !forceFilter)
        {
          return;
        }

        // An array opening exactly at the depth given by Writer.n() is skipped when
        // JsonPathHelper.H is false for the token before it.
        if (ArrayOpened && PathState.S() == Writer.n().Length && !JsonPathHelper.H(Parser, Parser.I() - 1))
        {
          return;
        }
      }

      try
      {
        if (filterActive)
        {
          if (ArrayOpened || ObjectOpened)
          {
            string key = PathState.ToString();
            bool nested = matchNested && PathState.e(Writer.n());
            if (ElementMap.ContainsKey(key))
            {
              // A new capture starts only if none is active or the current capture's path does not
              // start with the key, so neither the same key nor one that encloses the current
              // capture is pushed. A nested match replaces an enclosing capture that contains it.
              bool outside = stateStack.S() || !stateStack.C().StartsWith(key);
              if (outside || nested)
              {
                if (nested && !stateStack.S() && PathState.e(stateStack.C()))
                {
                  stateStack.O();
                }

                stateStack.R(key);
                // Once a capture begins, per-key tracking in WriteValue stops, because it requires
                // remainingKeys to be non-null.
                remainingKeys = null;
              }
            }
            else if ((nested || stateStack.S()) && (ObjectOpened || JsonPathHelper.H(Parser, Parser.I() - 1)) && ElementMap.ContainsKey(key + "/" + JsonPathHelper.X))
            {
              key = key + "/" + JsonPathHelper.X;
              if (nested && !stateStack.S() && JsonPathBuilder.C(key, stateStack.C()))
              {
                stateStack.O();
              }

              stateStack.R(key);
              remainingKeys = null;
            }

            // With indexed keys in the map, the primary and secondary path texts are tried too;
            // each is handed over only when nothing is held or the held path does not already
            // match it under JsonPathBuilder.C.
            if (hasArrayIndex)
            {
              string primaryKey = primaryPath.ToString();
              if (ElementMap.ContainsKey(primaryKey))
              {
                if (stateStack.S() || !JsonPathBuilder.C(stateStack.C(), primaryKey))
                {
                  stateStack.R(primaryKey);
                  remainingKeys = null;
                }
              }

              string secondaryKey = secondaryPath.ToString();
              if (ElementMap.ContainsKey(secondaryKey))
              {
                if (stateStack.S() || !JsonPathBuilder.C(stateStack.C(), secondaryKey))
                {
                  stateStack.R(secondaryKey);
                  remainingKeys = null;
                }
              }
            }
          }

          // Whenever stateStack holds something, the new container is recorded with the name two
          // tokens back: through Q for arrays and g for objects.
          if (!stateStack.S())
          {
            if (ArrayOpened)
            {
              stateStack.Q(ResolveNameAt(Parser.I() - 2, null));
            }
            else if (ObjectOpened)
            {
              stateStack.g(ResolveNameAt(Parser.I() - 2, null));
            }
          }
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
        if (!stateStack.S())
        {
          // For a closing bracket the captured text is written and ValuePending is reset; the
          // brace branch below writes the same way but leaves ValuePending as it is.
          if (resolved.Equals("]"))
          {
            stateStack.W();
            if (stateStack.B())
            {
              if (capturingExcluded && JsonPathBuilder.T(ExcludedPaths, stateStack.C()))
              {
                LastValue = stateStack.F();
                capturingExcluded = false;
              }
              else
              {
                // The column name comes from ElementMap.U for the held path, and the value is
                // stateStack.F().
                Writer.R(stateStack.C(), (string)ElementMap.U(stateStack.C()), stateStack.F());
              }

              stateStack.O();
              ValuePending = false;
            }
          }
          else if (resolved.Equals("}"))
          {
            stateStack.d();
            if (stateStack.B())
            {
              if (capturingExcluded && JsonPathBuilder.T(ExcludedPaths, stateStack.C()))
              {
                LastValue = stateStack.F();
                capturingExcluded = false;
              }
              else
              {
                Writer.R(stateStack.C(), (string)ElementMap.U(stateStack.C()), stateStack.F());
              }

              stateStack.O();
            }
          }
          else if (StringUtil.wF(resolved) || Parser.T() != 0 && Parser.T() != 1)
          {
            if (!stateStack.B())
            {
              stateStack.I(resolved, lastValue);
              this.inKeyToken = true;
            }
          }
        }

        // The base handler runs after the capture work, inside the try, so its failure is also
        // stored in dhd.
        base.EndElement(name);
      }
      catch (Exception ex)
      {
        dhd = ex;
      }
      finally
      {
        // Reset even when an exception was caught, so a stale value cannot leak into the next
        // element.
        lastValue = null;
        this.inKeyToken = false;
      }
    }

    protected internal override void WriteValue(string value)
    {
      // This branch writes only through Writer.R for bracket-suffixed keys and does not reach
      // base.WriteValue.
      if (this.inKeyToken && StringUtil.wF(value))
      {
        if (keyEndsWithBracket)
        {
          // The index token is appended to the path, the key text is read, then primaryPath.R()
          // runs before the lookup; secondaryPath follows the same steps.
          int index = Parser.I() - 1;
          primaryPath.U(Parser.I(index));
          string key = primaryPath.ToString();
          primaryPath.R();
          if (ElementMap.ContainsKey(key))
          {
            Writer.R(key, (string)ElementMap.U(key), PendingValue);
          }

          index = Parser.I() - 1;
          secondaryPath.U(Parser.I(index));
          string secondaryKey = secondaryPath.ToString();
          secondaryPath.R();
          if (ElementMap.ContainsKey(secondaryKey))
          {
            Writer.R(secondaryKey, (string)ElementMap.U(secondaryKey), PendingValue);
          }
        }
      }
      else
      {
        // Example: a map with keys "/a" and "/b" leaves one key after a value at "/a" and none
        // after "/b", which turns filtering off for later elements.
        if (!filterDisabled && filterActive && remainingKeys != null && remainingKeys.g() > 0)
        {
          string key = PathState.ToString();
          if (remainingKeys.ContainsKey(key))
          {
            remainingKeys.Remove(key);
          }

          if (hasArrayIndex)
          {
            string primaryKey = primaryPath.ToString();
            if (remainingKeys.ContainsKey(primaryKey))
            {
              remainingKeys.Remove(primaryKey);
            }

            string secondaryKey = secondaryPath.ToString();
            if (remainingKeys.ContainsKey(secondaryKey))
            {
              remainingKeys.Remove(secondaryKey);
            }
          }

          if (remainingKeys.g() == 0)
          {
            remainingKeys = null;
            filterActive = false;
          }
        }

        base.WriteValue(value);
      }
    }
  }
}
