/*
 * Parses krb5-style profile text character by character and reports sections, keys and values to
 * an IFileLog handler. LoadFile checks the file, records its directory as an include search path
 * and calls ParseFile. ParseFile streams the bytes in 1024-byte chunks through a ChunkDecoder
 * constructed with this parser as its output. ProcessChar drives an integer state machine whose
 * buffer accumulates header names, keys, values and directive arguments. include and includedir
 * lines start child parsers that share the handler, so included content lands in the same result.
 */
using System;
namespace DataProvider {
internal sealed class ProfileParser : ICharWriter {
  /// <summary>
  /// States are: 0 line start before any header, 1 inside [ ], 2 section body, 3 key, 4 blanks
  /// before '=', 5 value, 6 and 7 comments, 8 directive word, 9 include name, 10 includedir name,
  /// 11 skip to line end.
  /// </summary>
  private int state;
  private IFileLog handler; //ParseHandler
  private ChunkDecoder decoder; //Token value buffer.

  //The buffer for template string.
  //Used to store all the minimally necessary context content.
  private SqlBuilder buffer;
  /// <summary>
  /// Starts at -1 so that the first header does not close a section. It only ever grows, and each
  /// later header closes the section of the previous one.
  /// </summary>
  private int sectionLevel;
  private RecordList2<string> searchPaths;
  private bool inTemplate = false;
  private string lastTag = "";
  public ProfileParser(IFileLog parseHandler) {
    handler = parseHandler;
    decoder = new ChunkDecoder(1024, this);
    state = 0;
    sectionLevel = -1;
    buffer = new SqlBuilder(100);
  }
  public void AddSearchPath(string path) {
    if (searchPaths == null) {
      searchPaths = new RecordList2<string>();
    }
    searchPaths.Add(path);
  }
  public void LoadFile(string fileName) {
    PathSeparators file = new PathSeparators(fileName);
    if (!file.o() || !file.z()) {
      Fail("Unable to open the file '" + fileName + "'");
    }
    file = new PathSeparators(fileName).n();
    string directory = file.d();
    if (directory != null && directory.Length > 0) {
      AddSearchPath(directory);
    }
    ParseFile(fileName);
  }
  /**
   * read from a stream
   */
  public void ParseStream(DataStream stream) {
    byte[] bytes = new byte[1024];
    int len = -1;
    while ((len = stream.s(bytes)) > -1) {
      decoder.Decode(bytes, 0, len);
    }
    // A value on the last line with no trailing line break is still pending in state 5, and it is
    // delivered here.
    if (buffer.I() > 0) {
      switch (state) {
        case 5: {
          OnValue(buffer.ToString());
          buffer.W(0);
          state = 2;
          break;
        }
      }
    }
    // Signal EOF
    //
    if (sectionLevel > -1) {
      // Closes the last [header] section, which no following header will close.
      OnSectionEnd();
    }
  }
  public void ParseFile(string fileName) {
    FileBody file = new FileBody(fileName);
    try {
      ParseStream(file);
    } finally {
      file.Oe();
    }
  }
  public void ProcessChar(char ch) {
    switch (state) {
      case 0: {
        if (IsWhitespace(ch)) {
          break;
        }
        if ('[' == ch) {
          state = 1;
        } else if ('#' == ch) {
          state = 6;
        } else {
          buffer.NM(ch);
          state = 8;
        }
        break;
      }
      case 1: {
        if (']' == ch) {
          // For example, with "[libdefaults] ... [realms]", libdefaults is ended at the second ']'
          // before realms starts.
          if (sectionLevel > -1) {
            OnSectionEnd();
          }
          sectionLevel++;
          OnSectionStart(buffer.ToString());
          buffer.W(0);
          state = 2;
        } else {
          buffer.NM(ch);
        }
        break;
      }
      case 2: {
        if (IsWhitespace(ch)) {
          break;
        }
        // Process comment
        if ('#' == ch && buffer.I() == 0) {
          state = 7;
        } else if ('[' == ch) {
          state = 1;
        } else if ('}' == ch) {
          // A '}' on its own line, reached after a value's line break, closes the current brace
          // section.
          OnSectionEnd();
          state = 2;
        } else {
          buffer.NM(ch);
          state = 3;
        }
        break;
      }
      case 3: {
        if (IsLineBreak(ch)) {
          Fail("Invalid format. It expects no EOL in tag name.");
        }
        if ('=' == ch) {
          OnKey(buffer.ToString());
          buffer.W(0);
          state = 5;
        } else if (IsBlank(ch)) {
          OnKey(buffer.ToString());
          buffer.W(0);
          state = 4;
        } else {
          buffer.NM(ch);
        }
        break;
      }
      case 4: {
        if (IsBlank(ch)) {
          break;
        }
        if ('=' == ch) {
          state = 5;
        } else {
          Fail("Invalid format. It expects a '=' but found '" + ch + "'. Tag is: " + lastTag);
        }
        break;
      }
      case 5: {
        // Leading blanks before a value are skipped, but blanks after its first character are
        // kept.
        if (IsBlank(ch) && buffer.I() == 0) {
          break;
        }
        if ('{' == ch) {
          // May be a html tag
          if (buffer.I() > 0) {
            // "%{" is kept as literal value text, and its matching '}' is appended as well, so
            // such templates neither open nor close sections.
            char last = buffer.A(buffer.I() - 1);
            if ('%' == last) {
              inTemplate = true;
              buffer.NM(ch);
              break;
            }
          }
          // Any other '{' opens a section that the builder names after the key just read, as in
          // "EXAMPLE.COM = {".
          OnSectionStart(null);
          state = 2;
        } else if ('}' == ch) {
          if (inTemplate) {
            buffer.NM(ch);
            inTemplate = false;
          } else {
            // A '}' that ends a value line discards any partial value on that line before closing
            // the section.
            buffer.W(0);
            OnSectionEnd();
            state = 2;
          }
        } else if (IsLineBreak(ch)) {
          OnValue(buffer.ToString());
          buffer.W(0);
          state = 2;
        } else {
          buffer.NM(ch);
        }
        break;
      }
      case 6: {
        if (IsLineBreak(ch)) {
          state = 0;
        }
        break;
      }
      case 7: {
        if (IsLineBreak(ch)) {
          state = 2;
        }
        break;
      }
      case 8: {
        if (IsBlank(ch)) {
          // Check if it's 'include' directive
          //
          string directive = buffer.ToString();
          buffer.W(0);
          // The word before the first blank selects includedir (state 10) or include (state 9).
          // Any other word makes the parser skip to the line end.
          if (StringSlicer.I(directive, "includedir")) {
            state = 10;
          } else if (StringSlicer.I(directive, "include")) {
            state = 9;
          } else {
            // Not a directive, skip the rest of the line
            //
            state = 11;
          }
        } else if (IsLineBreak(ch)) {
          Fail("Invalid 'include' command. It expects a filename.");
        } else {
          buffer.NM(ch);
        }
        break;
      }
      case 9: {
        if (IsLineBreak(ch)) {
          String fileName = buffer.ToString();
          buffer.W(0);
          IncludeFile(fileName);
          state = 0;
        } else {
          buffer.NM(ch);
        }
        break;
      }
      case 10: {
        if (IsLineBreak(ch)) {
          String directoryName = buffer.ToString();
          buffer.W(0);
          IncludeDirectory(directoryName);
          state = 0;
        } else {
          buffer.NM(ch);
        }
        break;
      }
      case 11: {
        if (IsLineBreak(ch)) {
          // After an unrecognised top-level line, parsing resumes in section-body state 2, not
          // state 0.
          state = 2;
        }
        break;
      }
    }
  }
  public void ProcessBuffer(char[] chars, int start, int end) {
    if (chars != null) {
      for (int j = start; j < end; j++) {
        ProcessChar(chars[j]);
      }
    }
  }
  private void OnSectionStart(string name) {
    if (handler != null)
      handler.BeginSection(name);
  }
  private void OnSectionEnd() {
    if (handler != null)
      handler.EndSection();
  }
  private void OnKey(string key) {
    if (handler != null) {
      handler.BeginRelationKey(key);
      lastTag = key;
    }
  }
  private void OnValue(string value) {
    if (handler != null)
      handler.SetRelationValueOnSection(value);
  }
  private void IncludeFile(string fileName) {
    PathSeparators file = new PathSeparators(fileName);
    string name = file.W();
    string directory = file.d();
    // Search paths are tried only for names whose d() is empty. The first combined candidate that
    // passes o() replaces the original.
    if (StringUtil.vO(directory) && searchPaths != null) {
      for (int i = 0; i < searchPaths.Length(); i++) {
        PathSeparators candidate = new PathSeparators(StringUtil.F(searchPaths.GetAt(i), name));
        if (candidate.o()) {
          file = candidate;
          break;
        }
      }
    }
    if (file.o() && !file.C()) {
      try {
        CreateChildParser().ParseFile(file.E());
      } finally {
        state = 0;
      }
    }
  }
  private void IncludeDirectory(string directoryName) {
    PathSeparators directory = new PathSeparators(directoryName);
    if (directory.o() && directory.C()) {
      string[] files = directory.RW();
      if (files != null) {
        for (int i = 0; i < files.Length; i++) {
          IncludeFile(files[i]);
        }
      }
    }
  }
  /**
   * Creates a new copy parser that will inherit the include path from its
   * parent. The handler is shared with the new instance.
   */
  private ProfileParser CreateChildParser() {
    // The child shares the handler and the same searchPaths list object, so it writes into the
    // same builder. It gets its own state, buffer and sectionLevel.
    ProfileParser child = new ProfileParser(handler);
    child.searchPaths = searchPaths;
    return child;
  }
  private static void Fail(string message) {
    throw new System.Exception(message);
  }
  private static bool IsWhitespace(char ch) {
    return IsBlank(ch) || IsLineBreak(ch);
  }
  private static bool IsBlank(char ch) {
    return ' ' == ch || '\t' == ch;
  }
  private static bool IsLineBreak(char ch) {
    return '\r' == ch || '\n' == ch;
  }
}
}
