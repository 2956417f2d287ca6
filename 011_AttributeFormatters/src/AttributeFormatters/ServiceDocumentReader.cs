/*
 * Parses a service document in ATOM or JSON form and emits one row for each collection, singleton
 * or function import it lists. SetLink picks the format from its second argument, registers this
 * object as the parser's callback target and feeds it the document text. The callbacks track the
 * current element or member path in currentPath and gather text in TextBuffer to build
 * WorkspaceItem entries in Workspaces. Exceptions raised inside callbacks are stored in error
 * rather than thrown, and SetLink converts them to OperationException after parsing and again
 * after output. The items are sorted by title, and each is written to the IExecutionContext given
 * to the constructor as href, name and kind properties followed by EndRow.
 */
namespace AttributeFormatters {
  using System;
  
  internal class ServiceDocumentReader : ODataService, IXmlWriterBase, IPropertySink {
    internal IExecutionContext Output;

    internal IXmlSource JsonReader = new IXmlSource();

    internal JsonDocumentReader AtomReader = new JsonDocumentReader();

    /// <summary>
    /// Slash-joined names from the root, such as "/service/workspace/collection"; a start callback
    /// adds a segment and the matching end callback removes it.
    /// </summary>
    private string currentPath = "";

    /// <summary>
    /// Exception caught in a callback; once it is set, most handlers skip their work and SetLink
    /// throws it.
    /// </summary>
    private System.Exception error = null;

    internal NodeList Workspaces = new NodeList();

    /// <summary>
    /// Text gathered by AppendChunk since the last end callback, which clears it.
    /// </summary>
    internal string TextBuffer = "";

    public ServiceDocumentReader(IExecutionContext d) {
      Output = d;
    }

    public void SetLink(string d, string f) {
      // ATOM is chosen when ParseHelper.ak(f) holds or when f lacks "json" in any letter case; for
      // example, "application/json" selects JSON unless ak(f) is true.
      bool m = ParseHelper.ak(f) || !f.ToLower().Contains("json");
      if (!m) {
        dataFormat = "JSON";
      } else {
        dataFormat = "ATOM";
      }
      m = !dataFormat.Equals("ATOM");
      if (!m) {
        // On the ATOM path, JsonReader receives this object as its IXmlWriterBase callbacks before
        // XL(d) parses the text.
        JsonReader.C((IXmlWriterBase)this);
        JsonReader.J(false);
        JsonReader.y(false);
        JsonReader.XL(d);
      } else {
        // On the JSON path, AtomReader reports to this object as an IPropertySink.
        AtomReader.b((IPropertySink)this);
        AtomReader.n(false);
        AtomReader.F(d);
      }
      // Callback failures do not propagate through the parser, so they are checked here: an
      // OperationException is rethrown unchanged, and any other exception is wrapped with "xml"
      // and the text from ParseHelper.kg.
      m = error == null;
      if (!m) {
        m = !(error is OperationException);
        if (!m) {
          throw (OperationException)error;
        }
        throw new OperationException("xml", ParseHelper.kg(error));
      }
      // Output follows title order, not document order.
      Workspaces = SortByTitle(Workspaces);
      for (int i = 0; i < Workspaces.o(); i++) {
        WriteProperty("href", ((WorkspaceItem)Workspaces.P(i)).Href);
        WriteProperty("name", ((WorkspaceItem)Workspaces.P(i)).Title);
        WriteProperty("kind", ((WorkspaceItem)Workspaces.P(i)).Kind);
        EndRow();
      }
      // WriteProperty and EndRow also store exceptions in error, so the check is repeated after
      // writing.
      m = error == null;
      if (!m) {
        m = !(error is OperationException);
        if (!m) {
          throw (OperationException)error;
        }
        throw new OperationException("xml", ParseHelper.kg(error));
      }
    }

    public void AppendChunk(byte[] d) {
      try {
        bool f = !(error == null);
        if (!f) {
          // Bytes are decoded with charset, and successive chunks are concatenated until an end
          // callback clears the buffer.
          TextBuffer = TextBuffer + ParseHelper.Im(d, charset);
        }
      } catch (System.Exception ex) {
        // After a decoding failure the partial text is discarded.
        TextBuffer = "";
        error = ex;
      }
    }

    public void OnBeginElement(string d) {
    }

    public void OnEndTextElement(string d) {
    }

    public void OnIndexedText(int d, string f) {
    }

    public void OnListValues(string d, string[] f) {
    }

    public void OnComment(string d) {
    }

    public void OnProcessingInstruction(string d) {
    }

    public void OnWhitespaceText(string d) {
    }

    public void OnNamedValue(string d, string f) {
    }

    public void OnAttribute(string d, string f) {
    }

    public void OnStartElement(string d, string f, string m, bool t) {
      try {
        bool flag = !(error == null);
        if (!flag) {
          // Prefixes are dropped first, so "app:collection" and "collection" build the same path.
          m = StripPrefix(m);
          currentPath = currentPath + "/" + m;

          string obj = currentPath.ToLower();
          // Paths are compared in lower case, so the letter case of element names does not matter.
          flag = (obj.Equals("/service/workspace/collection") || obj.Equals("/service/workspace/singleton") || obj.Equals("/service/workspace/function-import"));
          if (flag) {
            // A relative href gets serviceUrl prepended, while one starting with "http" is kept as
            // it is.
            string text = JsonReader.Xd("href");
            flag = text.StartsWith("http");
            if (!flag) {
              text = serviceUrl + text;
            }
            WorkspaceItem naw = new WorkspaceItem();
            naw.Href = text;
            // Kind follows the element name; WorkspaceItem already defaults to EntitySet.
            flag = !m.ToLower().Equals("collection");
            if (!flag) {
              naw.Kind = "EntitySet";
            } else {
              flag = !m.ToLower().Equals("singleton");
              if (!flag) {
                naw.Kind = "Singleton";
              } else {
                flag = !m.ToLower().Equals("function-import");
                if (!flag) {
                  naw.Kind = "FunctionImport";
                }
              }
            }
            Workspaces.Add((object)naw);
          }
        }
      } catch (System.Exception ex) {
        error = ex;
      }
    }

    public void OnEndElement(string d, string f, string m, bool t) {
      try {
        string item = currentPath.ToLower();
        // This test must run before the path is trimmed, because the path still ends in "/title"
        // at this point; the title is the text AppendChunk gathered.
        bool flag = item.Equals("/service/workspace/collection/title") || item.Equals("/service/workspace/singleton/title") || item.Equals("/service/workspace/function-import/title");
        if (flag) {
          WorkspaceItem naw = (WorkspaceItem)Workspaces.g();
          naw.Title = TextBuffer;
        }
        flag = !(error == null);
        if (!flag) {
          // Removes the last segment up to the final '/', so the path matches the parent element
          // again; this is skipped after an error.
          currentPath = NameMatcher.J(currentPath, 0, currentPath.LastIndexOf('/'));
        }
      } catch (System.Exception ex) {
        error = ex;
      }
      // The buffer is cleared even on error, so text never carries into the next element.
      TextBuffer = "";
    }

    public void OnJsonNameStart(string d) {
      try {
        bool flag = !(error == null);
        if (!flag) {
          // Only non-empty names extend the path; an empty name at /json/value or
          // /json/d/entitysets starts a new WorkspaceItem, which later member ends fill in.
          flag = !d.Equals("");
          if (flag) {
            currentPath = currentPath + "/" + d;
          }
          flag = ((currentPath.ToLower().Equals("/json/value") || currentPath.ToLower().Equals("/json/d/entitysets")) && d.Equals(""));
          if (flag) {
            WorkspaceItem item = new WorkspaceItem();
            Workspaces.Add(item);
          }
        }
      } catch (System.Exception ex) {
        error = ex;
      }
    }

    public void OnJsonMemberEnd(string d) {
      try {
        // Under /json/value, the name, kind and url members fill the item returned by
        // Workspaces.g(), with values passed through ParseHelper.an and TrimQuotes.
        bool flag = currentPath.ToLower().StartsWith("/json/value/");
        if (flag) {
          WorkspaceItem naw = (WorkspaceItem)Workspaces.g();
          flag = currentPath.ToLower().Equals("/json/value/name");
          if (flag) {
            naw.Title = TrimQuotes(ParseHelper.an(TextBuffer));
          } else {
            flag = currentPath.ToLower().Equals("/json/value/kind");
            if (flag) {
              naw.Kind = TrimQuotes(ParseHelper.an(TextBuffer));
            } else {
              flag = currentPath.ToLower().Equals("/json/value/url");
              if (flag) {
                string text = TrimQuotes(ParseHelper.an(TextBuffer));
                flag = text.StartsWith("http");
                if (!flag) {
                  // As with ATOM hrefs, a url that does not start with "http" is treated as
                  // relative to serviceUrl.
                  text = serviceUrl + text;
                }
                naw.Href = TrimQuotes(ParseHelper.an(text));
              }
            }
          }
        } else {
          // In the /json/d/entitysets form each entry is only a name, which becomes the Title and,
          // appended to serviceUrl, the Href.
          flag = (currentPath.ToLower().Equals("/json/d/entitysets") && d.Equals(""));
          if (flag) {
            WorkspaceItem naw2 = (WorkspaceItem)Workspaces.g();
            naw2.Title = TrimQuotes(ParseHelper.an(TextBuffer));
            naw2.Href = serviceUrl + naw2.Title;
          }
        }
        // Only named members added a segment in OnJsonNameStart, so only they remove one here.
        flag = (error != null || d.Equals(""));
        if (!flag) {
          currentPath = NameMatcher.J(currentPath, 0, currentPath.LastIndexOf('/'));
        }
      } catch (System.Exception ex) {
        error = ex;
      }
      TextBuffer = "";
    }

    public void OnNumberValue(int d, string f) {
    }

    public void OnMixedValue(string d, int f, string m) {
    }

    public void OnIntText(int d, string f) {
    }

    public void OnStringPair(string d, string f) {
    }

    public void OnBoolList(string d, bool[] f) {
    }

    public void OnFullElement(string d, string f, string m, string t, string aa, bool ab) {
    }

    public void OnIntNamed(string d, int f, string m) {
    }

    private void WriteProperty(string d, string f) {
      try {
        bool flag = !(error == null);
        if (!flag) {
          // Values pass through ParseHelper.aT before reaching Output.RE, and failures are stored
          // rather than thrown.
          f = ParseHelper.aT(f);
          Output.RE(d, f);
        }
      } catch (System.Exception ex) {
        error = ex;
      }
    }

    private void EndRow() {
      try {
        bool flag = !(error == null);
        if (!flag) {
          Output.Nv();
        }
      } catch (System.Exception ex) {
        error = ex;
      }
    }

    /// <summary>
    /// Builds a new list by insertion: each item is handed to njy.g at the first index whose title
    /// compares greater than its own, or appended if there is none. Ties keep moving on, so titles
    /// C, A, C give A, C, C with the two C items in input order.
    /// </summary>
    private NodeList SortByTitle(NodeList d) {
      NodeList njy = new NodeList();
      for (int i = 0; i < d.o(); i++) {
        WorkspaceItem naw = (WorkspaceItem)d.P(i);
        string text = naw.Title;
        bool flag = false;
        for (int j = 0; j < njy.o(); j++) {
          WorkspaceItem naw2 = (WorkspaceItem)njy.P(j);
          bool flag2 = text.CompareTo(naw2.Title) >= 0;
          if (!flag2) {
            njy.g(naw, j);
            flag = true;
            break;
          }
        }
        bool flag3 = !flag;
        if (flag3) {
          njy.Add(naw);
        }
      }
      return njy;
    }

    /// <summary>
    /// A name without a colon is returned unchanged; otherwise NameMatcher.l gets the index just
    /// past the first colon, for example 4 for "app:collection".
    /// </summary>
    private string StripPrefix(string d) {
      bool flag = d.IndexOf(':') == -1;
      string result;
      if (!flag) {
        result = NameMatcher.l(d, d.IndexOf(':') + 1);
      } else {
        result = d;
      }
      return result;
    }
  }
}
