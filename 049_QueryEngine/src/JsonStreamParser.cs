/*
 * Turns streamed JSON text into flattened rows, and builds JSON text from slash-separated paths.
 * JsonStreamParser takes character chunks through WriteChars, WriteRange or ParseChars and hands
 * them to Tokenizer. HandleToken, HandleValue and HandleEnd keep the current path in TextBuffer
 * and route values to one of two FlattenedTableBuilder levels: ObjectLevel for RootPath and
 * ArrayLevel for BasePath. Finished rows are dequeued and passed to RecordSink together with a
 * column map. XPathJsonWriter builds a JsonNodeItem tree from path/value pairs and renders it in
 * ToString, while ResourceMessages supplies localized error text for both classes.
 */
using System;

namespace QueryEngine {
/// <summary>
/// Handler failures are stored in LastError instead of being thrown. While LastError is set,
/// HandleValue, HandleToken and HandleEnd return without doing anything, and ParseChars and
/// CompleteParse call ThrowIfError first.
/// </summary>
internal class JsonStreamParser : JsonParser, IJsonEventSink, IFileReaderEvents {
  /// <summary>
  /// Names gathered by EmitValue from values found at ArrayPath. When output is suppressed,
  /// ColumnIndex is a position in this list, and in ModeRow FlushArrayRows builds its column map
  /// from these names in order.
  /// </summary>
  protected internal ValueList<string> ColumnNames;
  protected internal string RootPath;
  protected internal string ArrayPath;
  protected internal string BasePath;
  protected internal string ColumnPath;
  /// <summary>
  /// Built by SetColumnMap. EmitValue looks up a full path here to get the column name for
  /// ArrayLevel, but only while HasColumnMap is true.
  /// </summary>
  protected internal HeaderCollection PathAliases = null;
  protected internal HeaderCollection ColumnAliases = null;
  private string prefixColumn;
  private string namePrefix = null;
  protected internal bool IgnoreCase = false;
  protected internal FlattenedTableBuilder ObjectLevel = null;
  protected internal FlattenedTableBuilder ArrayLevel = null;
  protected internal string CurrentValue = null;
  private ScopeStack scopes = null;
  /// <summary>
  /// Value text remembered by HandleValue while scopes is not empty. HandleEnd consumes it in
  /// AddPairAll and always clears it in its finally block, so a name never carries over to a later
  /// end.
  /// </summary>
  private string pendingName = null;
  protected internal PathBuilder TextBuffer = null;
  protected internal bool HasColumnMap = false;
  protected internal bool UseAliases = false;
  /// <summary>
  /// Set to ModeRow when HandleToken enters BasePath without suppression. In that mode
  /// FlushArrayRows replaces ArrayLevel's column map with one built from ColumnNames.
  /// </summary>
  private int outputMode = JsonStreamParser.KindNone;
  /// <summary>
  /// FlushArrayRows does nothing while this is false, so array rows are held in ArrayLevel until an
  /// object end or a root-path end sets it.
  /// </summary>
  internal bool SuppressOutput = false;
  /// <summary>
  /// Position of the current cell within an array row. HandleEnd sets it to -1 when an array row
  /// closes, so the next scalar end raises it to 0 and the first cell maps to ColumnNames index 0.
  /// </summary>
  internal int ColumnIndex = 0;
  /// <summary>
  /// Depth captured on entering BasePath. HandleEnd passes it to Tokenizer.C as the upper bound for
  /// padding a row with null cells.
  /// </summary>
  internal int DepthLimit = 0;
  internal bool PrefixMatch = false;
  /// <summary>
  /// Cache used by RewritePath that maps concrete paths to BasePath. Only matches are cached.
  /// </summary>
  protected internal HeaderCollection PathRewrites = null;
  /// <summary>
  /// Set by HandleToken when a "[" opens, and cleared by any value, by other tokens and after array
  /// or object ends. HandleEnd dequeues a row only while it is still set.
  /// </summary>
  protected internal bool AwaitingClose = false;
  protected internal RequestContext2 RecordFactory = null;
  protected internal JsonPathReader Tokenizer = null;
  protected internal JsonRecordSink RecordSink = null;
  protected internal bool InObject = false;
  protected internal bool InArray = false;
  /// <summary>
  /// Chunks must arrive in document order, because Tokenizer keeps its position between calls.
  /// </summary>
  public void ParseChars(char[] e, int f, int m) {
    ThrowIfError();
    ValidateMarkup();
    try {
      Tokenizer.v(e, f, m);
    } catch (Exception o) {
      // r is true when the message lacks "Invalid JSON". Only parse errors get the localized
      // "Expected json" text; every other failure is rewrapped with code "500" and its original
      // message.
      bool r = !StringUtil.vb(o).Contains("Invalid JSON");
      if (!r) {
        string ad = "500";
        string af = "{0} Expected json, but could not parse the response.";
        object[] s = new object[1];
        s[0] = StringUtil.vb(o);
        throw ResourceMessages.CreateException(ad, af, s);
      }
      throw new SinkException("500", StringUtil.vb(o));
    } 
  }
  public void CompleteParse() {
    // ArrayLevel is reset before ThrowIfError, so the reset happens even when an error from an
    // earlier handler is about to surface.
    ArrayLevel.Reset();
    ThrowIfError();
  }
  public virtual void SetColumnMap(HeaderCollection e) {
    // With a null map, PathAliases is still built, but HasColumnMap stays false, so EmitValue
    // never consults it.
    PathAliases = base.BuildLookup(e, this.Indent, IgnoreCase);
    HasColumnMap = e != null && e.M() > 0;
  }
  public virtual void HandleValue(string e) {
    bool m = LastError == null;
    if (!m) {
    } else {
      try {
        // Tokenizer.S() codes 5 and 2 are the ones MapValueType maps to ValueNull and TypeLiteral.
        // A 5 stores no value, a 2 is passed through StringUtil.AR, and any other code keeps the
        // raw text.
        m = !(Tokenizer.S() == 5);
        if (!m) {
          CurrentValue = null;
        } else {
          m = !(Tokenizer.S() == 2);
          if (!m) {
            CurrentValue = StringUtil.AR(e, true);
          } else {
            CurrentValue = e;
          }
        }
        m = scopes.IsEmpty();
        if (!m) {
          pendingName = e;
        }
        AwaitingClose = false;
      } catch (Exception f) {
        LastError = f;
      }
    }
  }
  public virtual void HandleToken(string e) {
    string f;
    bool o = LastError == null;
    if (!o) {
    } else {
      AwaitingClose = false;
      try {
        InObject = false;
        InArray = false;
        // "{" and "[" only set flags. Any other token is taken as a path segment and appended to
        // TextBuffer, and the rest of this method runs only for brackets.
        o = !e.Equals("{");
        if (!o) {
          InObject = true;
        } else {
          o = !e.Equals("[");
          if (!o) {
            InArray = true;
          } else {
            TextBuffer.AppendSegment(e);
          }
        }
        o = !InObject && !InArray;
        if (!o) {
          // Before a new level opens, rows already finished are flushed. ObjectLevel is flushed
          // when it has no parent and output is not suppressed; otherwise ArrayLevel is flushed
          // when it has no parent.
          o = ObjectLevel.HasParent() || SuppressOutput;
          if (!o) {
            FlushObjectRows();
          } else {
            o = ArrayLevel.HasParent();
            if (!o) {
              this.FlushArrayRows();
            }
          }
          f = TextBuffer.ToString();
          // An exact match with RootPath makes ObjectLevel track this path. Otherwise, with
          // PrefixMatch, the path is first rewritten so that any concrete path matching BasePath
          // compares equal to it.
          o = SuppressOutput || !PathBuilder.EqualChars(RootPath, f);
          if (!o) {
            ObjectLevel.EnterPath(f);
          } else {
            o = !PrefixMatch;
            if (!o) {
              f = RewritePath(f);
            }
            o = !PathBuilder.EqualChars(this.BasePath, f);
            if (!o) {
              ArrayLevel.EnterPath(f);
              // Example: with Tokenizer.g() at 4 and the token "{", DepthLimit becomes 3 and then
              // 2. With "[" it stays 3.
              this.DepthLimit = (Tokenizer.g() - 1);
              o = !InObject;
              if (!o) {
                this.DepthLimit--;
              }
              // A scope is pushed only for the first level and only when IsOpenBracketBefore holds
              // at g()-1. ColumnIndex moves forward with it.
              o = !scopes.IsEmpty() || !JsonParser.IsOpenBracketBefore(Tokenizer, Tokenizer.g() - 1);
              if (!o) {
                scopes.Push(f);
                ColumnIndex++;
              }
              o = SuppressOutput;
              if (!o) {
                outputMode = JsonStreamParser.ModeRow;
              }
            }
          }
          o = !InArray;
          if (!o) {
            AwaitingClose = true;
          }
          // While scopes are open, the segment two positions back names the scope. An array
          // replaces all names, and an object appends to them.
          o = scopes.IsEmpty();
          if (!o) {
            o = !InArray;
            if (!o) {
              scopes.SetAllNames(JsonParser.ResolveSegment(Tokenizer, Tokenizer.g() - 2, null));
            } else {
              o = !InObject;
              if (!o) {
                scopes.AppendAll(JsonParser.ResolveSegment(Tokenizer, Tokenizer.g() - 2, null));
              }
            }
          }
        }
        // Cleared after every bracket or segment token, so a scalar read before this token is
        // never emitted under the new path.
        CurrentValue = null;
      } catch (Exception m) {
        LastError = m;
      }
    }
  }
  public virtual void HandleEnd(string e) {
    bool f;
    int m;
    Exception o;
    string r;
    bool s;
    bool ab = LastError == null;
    if (!ab) {
    } else {
      f = false;
      // Depth is taken before any handling, so the branches below compare against the position of
      // this end token. A value of 0 means the outermost level.
      m = Tokenizer.g() - 1;
      try {
        ab = scopes.IsEmpty();
        if (!ab) {
          // "]" and "}" close or reset every scope. If the top scope then holds a value, it is
          // emitted, popped, and the method returns early, which skips all path and row
          // bookkeeping for this end.
          ab = !e.Equals("]");
          if (!ab) {
            scopes.CloseAll();
            ab = !scopes.TopHasValue();
            if (!ab) {
              this.EmitValue(scopes.TopName(), scopes.TopText());
              scopes.Pop();
              return;
            }
          } else {
            ab = !e.Equals("}");
            if (!ab) {
              scopes.ResetAll();
              ab = !scopes.TopHasValue();
              if (!ab) {
                this.EmitValue(scopes.TopName(), scopes.TopText());
                scopes.Pop();
                return;
              }
            } else {
              ab = !StringUtil.yv(e) && (Tokenizer.S()==0 || Tokenizer.S()==1);
              if (!ab) {
                ab = scopes.TopHasValue();
                if (!ab) {
                  scopes.AddPairAll(e, pendingName);
                }
              }
            }
          }
        }
      } catch (Exception af) {
        o = af;
        LastError = o;
      } finally {
        pendingName = null;
      } 
      r = TextBuffer.ToString();
      // The first branch handles bracket ends and any end at depth 0. The else branch handles ends
      // of scalar values.
      ab = !e.Equals("}") && !e.Equals("]") && m != 0;
      if (!ab) {
        try {
          // Closing the path that ObjectLevel is tracking ends that row. A single row left from an
          // array that was expected to close is dequeued, and suppression starts.
          ab = !ObjectLevel.HasParent() || !PathBuilder.EqualChars(r, ObjectLevel.GetCurrentPath());
          if (!ab) {
            ObjectLevel.EndPath();
            ab = !AwaitingClose || ObjectLevel.HasParent() || !ObjectLevel.HasRows() || JsonParser.IsOpenBracketAt(Tokenizer, m);
            if (!ab) {
              SuppressOutput = true;
              ObjectLevel.DequeueRow();
            }
            FlushObjectRows();
            // Once the root object has flushed, output is suppressed when StringUtil.yv(ArrayPath)
            // holds or ArrayPath equals RootPath. From then on FlushArrayRows is allowed to emit.
            ab = !StringUtil.yv(ArrayPath) && !PathBuilder.EqualChars(ArrayPath, RootPath);
            if (!ab) {
              SuppressOutput = true;
            }
          } else {
            // An array row ends when ArrayLevel's path equals the closed path or, with
            // PrefixMatch, when StringUtil.SY matches it against the closed path plus "/" and
            // WildcardEscape.
            ab = !ArrayLevel.HasParent() || (!PrefixMatch || !StringUtil.SY(ArrayLevel.GetCurrentPath(), r + "/" + JsonParser.WildcardEscape, true)) && !PathBuilder.EqualChars(ArrayLevel.GetCurrentPath(), r);
            if (!ab) {
              // When ColumnPath passes the yv check as false and the end is "}", the row is not
              // closed. Instead, missing cells are filled with null through EmitValue until
              // ColumnIndex reaches Tokenizer.C(DepthLimit).
              ab = !StringUtil.yv(ColumnPath) && e.Equals("}");
              if (!ab) {
                ArrayLevel.EndPath();
                ColumnIndex = -1;
                ab = !AwaitingClose || ArrayLevel.HasParent() || !ArrayLevel.HasRows() || JsonParser.IsOpenBracketAt(Tokenizer, m);
                if (!ab) {
                  ArrayLevel.DequeueRow();
                }
              } else {
                ab = ColumnIndex >= Tokenizer.C(DepthLimit);
                if (!ab) {
                  ColumnIndex++;
                  this.EmitValue(ColumnPath, null);
                }
              }
            } else {
              ab = !ObjectLevel.HasRows();
              if (!ab) {
                FlushObjectRows();
              }
            }
          }
          AwaitingClose = false;
          // At the outermost level, any array rows still queued are flushed and TextBuffer steps
          // back one level.
          ab = !(m == 0);
          if (!ab) {
            this.FlushArrayRows();
            TextBuffer.RestoreLevel();
          }
        } catch (Exception ba) {
          o = ba;
          LastError = o;
        }
      } else {
        // f records that this end came with text for which StringUtil.yv holds. At ObjectLevel's
        // own path, such an end closes the current row and re-enters the same path, so the next
        // values start a fresh row.
        ab = !StringUtil.yv(e);
        if (!ab) {
          f = true;
          ab = !ObjectLevel.HasParent() || !PathBuilder.EqualChars(r, ObjectLevel.GetCurrentPath());
          if (!ab) {
            try {
              ObjectLevel.EndPath();
              FlushObjectRows();
              ObjectLevel.EnterPath(r);
            } catch (Exception bc) {
              o = bc;
              LastError = o;
            }
          } else {
            ab = !ArrayLevel.HasParent();
            if (!ab) {
              ColumnIndex++;
            }
          }
        } else {
          // Under a ColumnPath, only ends on that path, or on paths SY matches when PrefixMatch is
          // on, advance ColumnIndex. Any other value is dropped here, after TextBuffer steps back.
          ab = !ArrayLevel.HasParent() || StringUtil.yv(ColumnPath);
          if (!ab) {
            ab = !PrefixMatch || !StringUtil.SY(ColumnPath, r, true);
            if (!ab) {
              ColumnIndex++;
            } else {
              ab = !PathBuilder.EqualChars(ColumnPath, r);
              if (!ab) {
                ColumnIndex++;
              } else {
                TextBuffer.RestoreLevel();
                return;
              }
            }
          }
        }
        // A scalar end on RootPath, with no parent level and no column names yet, moves RootPath
        // up to its text before the last '/' and tracks that instead. Otherwise it suppresses
        // object output.
        ab = SuppressOutput || f || !PathBuilder.EqualChars(r, RootPath);
        if (!ab) {
          ab = ObjectLevel.HasParent() || ColumnNames.k() != 0;
          if (!ab) {
            RootPath = StringUtil2.C(RootPath, 0, RootPath.LastIndexOf('/'));
            ObjectLevel.EnterPath(RootPath);
          } else {
            SuppressOutput = true;
          }
        }
        // Codes 0 and 1 from Tokenizer.S() emit nothing unless f is set, and only TextBuffer steps
        // back. Every other case emits CurrentValue under the current path.
        ab = f || Tokenizer.S() != 1 && Tokenizer.S() != 0;
        if (!ab) {
          TextBuffer.RestoreLevel();
        } else {
          try {
            s = EmitCurrent();
            // A scope is popped only when EmitValue reports that a column was added.
            ab = !s || scopes.IsEmpty();
            if (!ab) {
              scopes.Pop();
            }
          } catch (Exception bk) {
            o = bk;
            LastError = o;
          }
          CurrentValue = null;
          // TextBuffer keeps its level only when f is set and the token at depth m is "[".
          ab = f && Tokenizer.k(m).Equals("[");
          if (!ab) {
            TextBuffer.RestoreLevel();
          }
        }
      }
    }
  }
  /// <summary>
  /// The notification methods below have no body, so they change no parser state.
  /// </summary>
  public void OnTokenIndex(int e, string f) {
		// NOP
	}
  public void OnProperty(string e) {
		// NOP
	}
  public void OnStringValue(string e) {
		// NOP
	}
  public void OnStartObject() {
		// NOP
	}
  public void OnStartArray() {
		// NOP
	}
  protected internal virtual bool EmitCurrent() {
    // Uses the full current path as the key and CurrentValue as the cell. Returns whatever
    // EmitValue reports.
    bool e = this.EmitValue(this.TextBuffer.ToString(),this.CurrentValue);
    return e;
  }
  protected internal virtual bool EmitValue(string e, string f) {
    string m;
    bool o;
    // There are three routes. With an ObjectLevel parent, the value goes to the object row.
    // Otherwise it goes through a PathAliases mapping, or it becomes an indexed ArrayLevel cell.
    // The method returns false only when none of these apply.
    bool r = !ObjectLevel.HasParent();
    if (!r) {
      r = !PathBuilder.EqualChars(ArrayPath,e);
      if (!r) {
        // At ArrayPath, CurrentValue, not f, becomes a column name. It is aliased when UseAliases
        // is on and ColumnAliases has it. Otherwise, when StringUtil.yv(namePrefix) is false, it
        // is prefixed, so "ns" and "id" give "ns:id".
        m = CurrentValue;
        r = !UseAliases || !ColumnAliases.ContainsKey(m);
        if (!r) {
          m = (string)ColumnAliases.M(m);
        } else {
          r = StringUtil.yv(namePrefix);
          if (!r) {
            m = (namePrefix + ":") + m;
          }
        } 
        ColumnNames.Add(m);
        ObjectLevel.AddPrefixedColumn(e,prefixColumn,m);
        o = true;
      } else {
        ObjectLevel.AddColumnSimple(e,f);
        o = true;
      } 
    } else {
      r = !HasColumnMap || !PathAliases.ContainsKey(e);
      if (!r) {
        ArrayLevel.AddPrefixedColumn(e, (string)PathAliases.M(e), f);
        o = true;
      } else {
        // Cells are added only inside an ArrayLevel row, and only when no scope is open or the top
        // scope holds a value.
        r = !ArrayLevel.HasParent() || !scopes.IsEmpty() && !scopes.TopHasValue();
        if (!r) {
          r = SuppressOutput;
          object[] s;
          if (!r) {
            FlattenedTableBuilder aj = ArrayLevel;
            s = new object[4];
            s[0] = e;
            s[1] = "[";
            s[2] = this.ColumnIndex;
            s[3] = "]";
            // Before suppression, the key is the path with ColumnIndex in brackets. For example,
            // "/r/v" with index 2 gives "/r/v[2]".
            aj.AddColumnSimple(string.Concat(s), f);
          } else {
            // After suppression, ColumnIndex must point into ColumnNames. Otherwise a
            // SinkException tagged "JsonStreamRow" is thrown, which the handlers store in
            // LastError.
            r = this.ColumnIndex >= 0 && this.ColumnIndex < ColumnNames.k();
            if (!r) {
              string ao = "JsonStreamRow";
              s = new object[5];
              s[0] = "Invalid column index (";
              s[1] = this.ColumnIndex;
              s[2] = ") for the identified columns (size = ";
              s[3] = ColumnNames.k();
              s[4] = ").";
              throw new SinkException(ao, string.Concat(s));
            }
            // With PrefixMatch and a ColumnPath, the key uses ColumnPath instead of the concrete
            // path, so rows from different matching paths share keys.
            r = !PrefixMatch || StringUtil.yv(ColumnPath);
            if (!r) {
              FlattenedTableBuilder ar = ArrayLevel;
              s = new object[4];
              s[0] = ColumnPath;
              s[1] = "[";
              s[2] = this.ColumnIndex;
              s[3] = "]";
              ar.AddPrefixedColumn(string.Concat(s), ColumnNames.h(this.ColumnIndex), f);
            } else {
              FlattenedTableBuilder av = ArrayLevel;
              s = new object[4];
              s[0] = e;
              s[1] = "[";
              s[2] = this.ColumnIndex;
              s[3] = "]";
              av.AddPrefixedColumn(string.Concat(s), ColumnNames.h(this.ColumnIndex), f);
            }
          } 
          o = true;
        } else {
          o = false;
        } 
      } 
    } 
    return o;
  }
  private void FlushObjectRows() {
    // Drains every queued object row. Each row is passed with ObjectLevel's column map to
    // RecordSink.L, or to RecordFactory.Nb() when there is no sink.
    while (ObjectLevel.HasRows()) {
      ColumnSpec2 e = RecordFactory.Ns();
      e.eb(true);
      e.eD(ObjectLevel.DequeueRow());
      e.ew(ObjectLevel.GetColumnMap());
      bool f = (RecordSink == null);
      if (!f) {
        RecordSink.L(RecordFactory);
      } else {
        RecordFactory.Nb();
      } 
    } 
  }
  private void FlushArrayRows() {
    // Array rows stay queued until SuppressOutput is true.
    bool f = SuppressOutput;
    if (!f) {
      return;
    }
    while (ArrayLevel.HasRows()) {
      ColumnSpec2 e = RecordFactory.Ns();
      e.eb(true);
      e.eD(ArrayLevel.DequeueRow());
      f = (outputMode == JsonStreamParser.ModeRow);
      if (f) {
        // In ModeRow, each ColumnNames entry is mapped to its position. Alias targets already
        // present in ArrayLevel's map are added when that map holds more entries than ColumnNames,
        // with alias names lowercased when Indent is set.
        HeaderCollection m = new HeaderCollection();
        for (int o = 0; o < ColumnNames.k(); o++) {
          m.C(ColumnNames.h(o), o);
        }
        f = HasColumnMap && (ArrayLevel.GetColumnMap().M() > ColumnNames.k());
        if (f) {
          AttributeEnumerator r = PathAliases.t();
          while (r.UK()) {
            string s = (string)r.UH();
            string ab = Indent ? ((string)PathAliases.M(s)).ToLower() : (string)PathAliases.M(s);
            f = ArrayLevel.GetColumnMap().ContainsKey(ab);
            if (f) {
              m.C(ab, (int)ArrayLevel.GetColumnMap().M(ab));
            }
          }
        }
        e.ew(m);
        // The rebuilt map replaces ArrayLevel's own, so later rows and the next comparison in this
        // loop see it.
        ArrayLevel.SetColumnMap(m);
      }
      e.ew(ArrayLevel.GetColumnMap());
      f = (RecordSink == null);
      if (!f) {
        RecordSink.Y(RecordFactory);
      } else {
        RecordFactory.Nb();
      } 
    }
  }
  private string RewritePath(string e) {
    string f;
    // A cached path returns its cached result at once. A new path maps to BasePath only when SY
    // matches it against BasePath and, for a BasePath ending in WildcardEscape, it has the same
    // depth. Any other path yields "" and is checked again on its next use.
    bool m = !PathRewrites.ContainsKey(e);
    if (!m) {
      f = (string)PathRewrites.M(e);
    }else {
      m = !StringUtil.SY(this.BasePath,e,true);
      if (!m) {
        m = this.BasePath.EndsWith(JsonParser.WildcardEscape) && !PathBuilder.HaveSameDepth(e,this.BasePath,IgnoreCase);
        if (!m) {
          PathRewrites.C(e, this.BasePath);
          f = this.BasePath;
        } else {
          f = "";
        }
      } else {
        f = "";
      }
    }
    return f;
  }
  public void WriteChars(char[] e) {
    ParseChars(e, 0, e.Length);
  }
  public void WriteRange(char[] e, int f, int m) {
    ParseChars(e, f, m);
  }
  public void Flush() {
		// NOP
  }
  /// <summary>
  /// Completing the parse on Close resets ArrayLevel and reports any stored handler error.
  /// </summary>
  public void Close() {
    CompleteParse();
  }
  public static string ColumnNameKey = "columnname";
  public static int KindNone = 0;
  /// <summary>
  /// Values for outputMode. ModeRow makes FlushArrayRows rebuild the column map from ColumnNames.
  /// </summary>
  public static int ModeRow = 1;
}
internal class JsonResultBuilder {
  private CellBatch elements;
  protected internal bool ValueFlag = false;
  protected internal bool ArrayFlag = false;
  protected internal bool PrettyPrint = true;
  public JsonResultBuilder() {
    elements = new CellBatch();
  }
  /// <summary>
  /// Every element is written into one buffer with an empty indent. A result that is exactly "[]"
  /// or "{}" becomes an empty string.
  /// </summary>
  public override string ToString() {
    TextBuilder b = new TextBuilder();
    for (int c = 0; c < elements.u(); c++) {
      ((JsonElement)this.elements.k(c)).WriteTo("", b, PrettyPrint);
    }
    string d;
    bool e = !b.ToString().Equals("[]") && !b.ToString().Equals("{}");
    if (!e) {
      d = "";
    } else {
      d = b.ToString();
    }
    return d;
  }
}
/// <summary>
/// Builds a JsonNodeItem tree from path/value pairs. The current field is a cursor that
/// AddXPathValue moves down the tree and always resets when it finishes.
/// </summary>
internal class XPathJsonWriter {
  private CellBatch roots;
  private JsonNodeItem current = null;
  protected internal bool RowMode = false;
  protected internal bool IndentOutput = true;
  protected internal bool ValueIsJson = false;
  protected internal bool ResetOnFirst = false;
  private TextBuilder output = new TextBuilder();
  private char quoteChar = '"';
  private string pendingPath = "";
  protected internal TextBuilder OutputBuffer = new TextBuilder(1024);
  protected internal ValueList<int> IndexStack = new ValueList<int>();
  public XPathJsonWriter() {
    roots = new CellBatch();
  }
  public void SetIndent(bool b) {
    IndentOutput = b;
  }
  public void SetRowMode(bool b) {
    RowMode = b;
  }
  public void AddValue(string b, string c) {
    this.AddXPathValue(b, c, JsonNode<JsonNodeItem>.TypeEmpty);
  }
  public void AddXPathValue(string b, string c, int d) {
    try {
      bool ar = StringUtil.yv(c);
      if (!ar) {
        // Number text is normalized. A ValueObject loses its commas. A ValueText whose comma comes
        // before a dot also loses its commas, so "1,234.5" gives "1234.5". Otherwise dots are
        // dropped and the comma becomes a decimal point, so "1.234,5" gives "1234.5" and "1,5"
        // gives "1.5".
        ar = d!=JsonNode<JsonNodeItem>.ValueObject || !c.Contains(",");
        if (!ar) {
          c=c.Replace(",","");
        } else {
          ar = d!=JsonNode<JsonNodeItem>.ValueText || !c.Contains(",");
          if (!ar) {
            ar = c.IndexOf(",") >= c.IndexOf(".");
            if (!ar) {
              c=c.Replace(",","");
            } else {
              c=c.Replace(".","");
              c=c.Replace(",",".");
            }
          } 
        } 
      }
      ar = !ValueIsJson || !(d==JsonNode<JsonNodeItem>.TypeEmpty);
      if (!ar) {
        // With ValueIsJson and no value type, text starting with '[' or '{' is parsed and spread
        // into separate paths by AddJsonValues. Text that is exactly "[]" falls through and is
        // stored as a single value.
        ar = StringUtil.yv(c) || c.Trim().Length == 0 || c.Trim()[0]!='[' && !(c.Trim()[0]=='{');
        if (!ar) {
          ar = !ResetOnFirst;
          if (!ar) {
            ClearPath(b);
          } 
          ar = c.Trim().Equals("[]");
          if (!ar) {
            JsonPathReader e = new JsonPathReader();
            e.h("StringProcessingOptions=1");
            e.q(c);
            e.p();
            AddJsonValues(e,"$",b);
            return;
          }
        }
      }
      b = JsonRequest.E(b);
      ar = !RowMode;
      if (!ar) {
        b = StringUtil.Fd(b,"/Row[","[");
        b = StringUtil.Fd(b,"/Row","[0]");
      }
      String[] i = StringUtil.L(b,false,'/',true);
      for (int l = 0; l < i.Length; l++) {
        String o = i[l];
        ar = !o.Equals("");
        if (!ar) {
        } else {
          // A segment that still contains '/' has it escaped as "\/", so the label keeps the
          // character.
          ar = o.IndexOf('/') < 0;
          if (!ar) {
            o=o.Replace("/","\\/");
          }
          bool s = (l==(i.Length-1));
          String t = StripPredicate(o);
          int[] x = new int[] {-1};
          // Predicates are parsed only when '[' comes after the first character. Indexed segments
          // become TypeReference nodes, the last plain segment becomes TypeRoot and holds the
          // value, and other plain segments become TypeArray.
          ar = o.IndexOf('[') <= 0;
          if (!ar) {
            x = this.ParseIndices(o);
          }
          int y = JsonNode<JsonNodeItem>.TypeArray;
          ar = x[0] < 0;
          if (!ar) {
            y = JsonNode<JsonNodeItem>.TypeReference;
          } else {
            ar = !s;
            if (!ar) {
              y = JsonNode<JsonNodeItem>.TypeRoot;
            }
          }
          String ab = "";
          ar = !s;
          if (!ar) {
            // Only the last segment carries text. Text that looks like JSON is trimmed, and other
            // text is kept unchanged.
            ar = StringUtil.yv(c) || !(c.Trim().Length > 0) || !(c.Trim()[0]=='[' || c.Trim()[0]=='{');
            if (!ar) {
              ab = c.Trim();
            } else {
              ab = c;
            }
          }
          // The first segment selects or creates a root by label. Later segments select or create
          // a child of the cursor by label.
          ar = current != null;
          if (!ar) {
            foreach (JsonNodeItem yC in this.roots) {
              ar = !(yC.GetLabel().Equals(t));
              if (!ar) {
                current = yC;
                break;
              } 
            }
            ar = !(current == null);
            if (!ar) {
              current = new JsonNodeItem(y,t,"");
              this.roots.Add(current);
            }
            ar = x[0] >= 0;
            if (!ar) {
              ar = !s;
              if (!ar) {
                // An existing node takes the new value only while it has no children, so a value
                // never overwrites nested content.
                ar = !(current.GetChildNodes().k() == 0);
                if (!ar) {
                  current.SetNodeType(y);
                  current.SetText(ab);
                  current.SetValueType(d);
                }
              } else {
                current.SetNodeType(JsonNode<JsonNodeItem>.TypeArray);
              } 
            } else {
              this.AddIndexedNodes(x,s,y,ab,d);
            } 
          } else {
            bool af = false;
            int aj = -1;
            for (int am = 0; !af && am < current.GetChildNodes().k(); am++) {
              ar = !(current.GetChildNode(am).GetLabel().Equals(t));
              if (!ar) {
                af = true;
                aj = am;
              }
            }
            ar= af;
            if (!ar) {
              JsonNodeItem ao;
              ar = y != JsonNode<JsonNodeItem>.TypeReference;
              if (!ar) {
                ao = new JsonNodeItem(JsonNode<JsonNodeItem>.TypeReference,t,"");
                current.AddChildNode(ao);
                current = ao;
                AddIndexedNodes(x,s,y,ab,d);
              } else {
                ao = new JsonNodeItem(y,t,s?ab:"",s?d:JsonNode<JsonNodeItem>.TypeEmpty);
                current.AddChildNode(ao);
                current = ao;
              } 
            } else {
              ar = x[0] >= 0;
              if (!ar) {
                current = current.GetChildNode(aj);
                ar = !s;
                if (!ar) {
                  ar = !(current.GetChildNodes().k()== 0);
                  if (!ar) {
                    current.SetNodeType(y);
                    current.SetText(ab);
                    current.SetValueType(d);
                  } else {
                    // With ResetOnFirst, a leaf that already has children is emptied and then
                    // takes the value.
                    ar = !ResetOnFirst;
                    if (!ar) {
                      current.ClearChildNodes();
                      current.SetNodeType(y);
                      current.SetText(ab);
                      current.SetValueType(d);
                    } 
                  } 
                } 
              } else {
                current = current.GetChildNode(aj);
                AddIndexedNodes(x,s,y,ab,d);
              } 
            } 
          } 
        }
      }
      current = null;
    } catch (SinkException aq) {
      // Only SinkException is rewrapped, as TimeParseException with its details. Other exceptions
      // pass through unchanged, with the cursor still reset in finally.
      throw new TimeParseException("Error adding XPath: "+aq.GetDetails());
    } finally {
      current = null;
    }
  }
  public void Reset() {
    // Each root's children are cleared before the root list is dropped.
    for (int b = 0; b < roots.u(); b++) {
      JsonNodeItem c = (JsonNodeItem)this.roots.k(b);
      c.ClearChildNodes();
    }
    roots.Clear();
    current = null;
    pendingPath = null;
    output.f(0);
  }
  /// <summary>
  /// Walks the path the same way AddXPathValue does, without creating anything. It returns silently
  /// at the first missing label or out-of-range index and clears the children of the final node
  /// only.
  /// </summary>
  private void ClearPath(string b) {
    b = JsonRequest.E(b);
    if (RowMode) {
      b = StringUtil.Fd(b,"/Row[","[");
      b = StringUtil.Fd(b,"/Row","[0]");
    }
    string[] c = StringUtil.L(b,false,'/',true);
    JsonNodeItem d = null;
    for (int e = 0; e < c.Length; e++) {
      string i = c[e];
      bool l = !i.Equals("");
      if (!l) {
      } else {
        l = i.IndexOf('/') < 0;
        if (!l) {
          i = i.Replace("/","\\/");
        }
        bool o = e==c.Length-1;
        string s = StripPredicate(i);
        int[] t = new int[] {-1};
        l = i.IndexOf('[') <= 0;
        if (!l) {
          t = this.ParseIndices(i);
        }
        l = d != null;
        if (!l) {
          foreach (JsonNodeItem x in this.roots) {
            l = !x.GetLabel().Equals(s);
            if (!l) {
              d = x;
              break;
            } 
          }
          l = d != null;
          if (!l) {
            return;
          }
        } else {
          bool y = false;
          int ab = -1;
          for (int ad = 0; !y && ad < d.GetChildNodes().k(); ad++) {
            l = !d.GetChildNode(ad).GetLabel().Equals(s);
            if (!l) {
              y = true;
              ab = ad;
            }
          }
          l=y;
          if (!l) {
            return;
          }
          d = d.GetChildNode(ab);
        }
        l=t[0] < 0;
        if (!l) {
          for (int af = 0; af < t.Length; af++) {
            l = t[af] >= d.GetChildNodes().k();
            if (l) {
              return;
            }
            d=d.GetChildNode(t[af]);
          }
        } 
        l = !o;
        if (!l) {
          d.ClearChildNodes();
        }
      }
    }
  }
  /// <summary>
  /// Recurses through the parsed JSON. Elements reached when S() is 1 extend the XPath with "[l]",
  /// properties reached when S() is 0 extend it with "/" and the name, and any other code is stored
  /// as a leaf through AddXPathValue.
  /// </summary>
  private void AddJsonValues(JsonPathReader b, string c, string d) {
    string e = c;
    b.f(e);
    int i = b.R();
    for (int l = 0; l < i; l++) {
      bool o = !(b.S() == 1);
      if (!o) {
        object[] s = new object[4];
        s[0] = e;
        s[1] = ".[";
        s[2] = l;
        s[3] = "]";
        e = string.Concat(s);
        b.f(e);
        o = b.S() != 1 && b.S()!= 0;
        if (!o) {
          AddJsonValues(b,e,d + "[" + l + "]");
        } else {
          AddXPathValue(d + "[" + l + "]", b.J(), MapValueType(b.S()));
        }
      } else {
        o = !(b.S() == 0);
        if (!o) {
          JsonPathReader af = b;
          object[] t = new object[4];
          t[0] = e;
          t[1] = ".[";
          t[2] = l;
          t[3] = "]";
          af.f(string.Concat(t));
          e = (e+"."+b.E());
          o = b.S() != 1 && b.S() != 0;
          if (!o) {
            AddJsonValues(b,e,d+"/"+b.E());
          } else {
            AddXPathValue(d+"/"+b.E(),b.J(),MapValueType(b.S()));
          }
        }
      }
      // The reader is moved back to the parent path after each child, so the next index is
      // resolved from the parent and not from the sibling just visited.
      e = c;
      b.f(e);
    }
  }
  /// <summary>
  /// Other codes, including 0 and 1, map to TypeEmpty.
  /// </summary>
  private int MapValueType(int b) {
    int c;
    int d = b;
    switch (d) {
        case 3: c = (JsonNode<JsonNodeItem>.ValueObject); break;
        case 4: c = (JsonNode<JsonNodeItem>.ValueBoolean); break;
        case 5: c = (JsonNode<JsonNodeItem>.ValueNull); break;
        case 2: c = (JsonNode<JsonNodeItem>.TypeLiteral); break;
        default:c = (JsonNode<JsonNodeItem>.TypeEmpty); break;
    } 
    return c;
  }
  private void PadChildren(JsonNodeItem b, int c, int d) {
    // Appends null-valued nodes of type d until the child count reaches c. For example, one child
    // and c of 3 add two nodes. Nothing is added when the count is already c or more.
    for (int e = b.GetChildNodes().k(); e < c; e++) {
      JsonNodeItem i = new JsonNodeItem(d, "", null, JsonNode<JsonNodeItem>.ValueNull);
      b.AddChildNode(i);
    }
  }
  private void AddIndexedNodes(int[] b, bool c, int d, string e, int i) {
    JsonNodeItem l = null;
    // A node that is not yet a reference is wrapped. Its text, or its existing children, move into
    // a single new first child, and the node becomes a TypeReference holding only that child.
    bool o = (current.GetNodeType() == JsonNode<JsonNodeItem>.TypeReference);
    if (!o) {
      o = !(current.GetNodeType()==JsonNode<JsonNodeItem>.TypeRoot);
      if (!o) {
        l = new JsonNodeItem(JsonNode<JsonNodeItem>.TypeRoot, "", current.GetText(), current.GetValueType());
      } else {
        l = new JsonNodeItem(JsonNode<JsonNodeItem>.TypeArray, "", "", JsonNode<JsonNodeItem>.TypeEmpty, current.GetChildNodes());
      }
      current.SetNodeType(JsonNode<JsonNodeItem>.TypeReference);
      current.ClearChildNodes();
      current.AddChildNode(l);
      l = null;
    }
    for (int s = 0; s < b.Length; s++) {
      o = !c;
      if (!o) {
        PadChildren(current, b[s], (s == (b.Length-1)?JsonNode<JsonNodeItem>.TypeRoot:d));
      } else {
        PadChildren(current, b[s], (s == (b.Length-1) ? JsonNode<JsonNodeItem>.TypeArray:d));
      }
      // After padding, the count is at least the index. If it equals the index, a new node is
      // appended and the cursor descends into it. Otherwise the cursor descends into the existing
      // child and retypes it.
      o = !(b[s] == current.GetChildNodes().k());
      if (!o) {
        o = !(s==(b.Length-1));
        if (!o) {
          o = !c;
          if (!o) {
            // For a leaf with null text whose value type is not ValueNull, no node is created and
            // the cursor stays put.
            o = e==null && !(i==JsonNode<JsonNodeItem>.ValueNull);
            if (!o) {
              l = new JsonNodeItem(
                JsonNode<JsonNodeItem>.TypeRoot, "", e, i);
            } 
          } else {
            l = new JsonNodeItem(JsonNode<JsonNodeItem>.TypeArray, "", "");
          } 
        } else {
          l = new JsonNodeItem(d, "", "");
        } 
        o = l == null;
        if (!o) {
          current.AddChildNode(l);
          current = l;
        } 
      } else {
        current = current.GetChildNode(b[s]);
        o = !(s == (b.Length-1));
        if (!o) {
          o = !c;
          if (!o) {
            o = !(current.GetChildNodes().k() == 0);
            if (!o) {
              current.SetNodeType(JsonNode<JsonNodeItem>.TypeRoot);
              current.SetText(e);
              current.SetValueType(i);
            } 
          } else {
            current.SetNodeType(JsonNode<JsonNodeItem>.TypeArray);
          } 
        } else {
          current.SetNodeType(JsonNode<JsonNodeItem>.TypeReference);
        } 
      }   
    }
  }
  private int[] ParseIndices(string b) {
    // Without a ']' after the first character, the result is {-1}, which callers read as no index.
    // Any bracket piece that StringUtil.cu cannot convert raises an "Illegal XPath" SinkException.
    bool s = b.IndexOf(']') <= 0;
    int[] c;
    if (!s) {
      String[] d = StringUtil.FN(b,true,']');
      c = new int[d.Length];
      for (int e = 0; e < d.Length; e++) {
        try {
          int i = d[e].IndexOf('[');
          c[e] = StringUtil.cu(d[e].Substring(i + 1));
        } catch (Exception) {
          throw new SinkException("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath="+b);
        }
      }
    } else {
      c = new int[] {-1};
    }
    return c;
  }
  private string StripPredicate(string b) {
    // Returns the label before the first '[', or the whole segment when there is none.
    int c = b.IndexOf('[');
    string d;
    bool e = c < 0;
    if (!e) {
      d = StringUtil2.C(b, 0, c);
    } else {
      d = b;
    }
    return d;
  }
  public override string ToString() {
    output.f(0);
    bool e;
    for (int b = 0; b < roots.u(); b++) {
      JsonNodeItem c = (JsonNodeItem)this.roots.k(b);
      // A non-default quote character is pushed down the whole subtree before rendering. Every
      // root is then written into the shared output buffer.
      e = quoteChar == '"';
      if (!e) {
        ApplyQuoteChar(c);
      }
      c.SetQuoteChar(quoteChar);
      c.h("", output, IndentOutput);
    }
    string d;
    e = !output.ToString().Equals("[]") && !output.ToString().Equals("{}");
    if (!e) {
      d = "";
    } else {
      d = output.ToString();
    }
    return d;
  }
  private void ApplyQuoteChar(JsonNodeItem b) {
    b.SetQuoteChar(quoteChar);
    foreach (JsonNodeItem c in b.GetChildNodes()) {
      this.ApplyQuoteChar(c);
    }
  }
}
internal class ResourceMessages : ErrorCatalogBase {
  public static ResourceMessages Instance = new ResourceMessages();
  private SynchronizedTable<string, string> messages = null;
  protected internal ResourceMessages() {
    this.messages = new SynchronizedTable<string, string>();
  }
  public string LookupMessage(string b, string c) {
    string d = c;
    // A stored text is used only for Localization.JapaneseCulture and only when StringUtil.yv is
    // false for it. In every other case the key c is returned as the message.
    bool h = !b.Equals(Localization.JapaneseCulture);
    if (!h) {
      string e = this.messages.GetItem(c);
      h = StringUtil.yv(e);
      if (!h) {
        d = e;
      }
    }
    var f = d;
    return f;
  }
  public static SinkException CreateException(string b, string c, params object[] d) {
    // Always passes the shared Instance, so lookups run against the one message table.
    SinkException e = Localization.CreateError(Instance,b,c,d);
    return e;
  }
}
internal class ForwardingTextSink : IJsonEventSink {
  private IJsonEventSink target;
  public void WriteChars(char[] b) {
    target.WriteChars(b);
  }
  public void WriteRange(char[] b, int c, int d) {
    target.WriteRange(b,c,d);
  }
  public void Flush() {
    target.Flush();
  }
  /// <summary>
  /// Close is not forwarded to target, unlike the write and flush calls.
  /// </summary>
  public void Close() {
  } 
}
}
