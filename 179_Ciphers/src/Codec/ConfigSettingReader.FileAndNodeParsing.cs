/*
 * Reads configuration text one character at a time and resolves names against a tree of parse
 * nodes. ReadFile and WriteString both pass each character to AppendChar, and ReadFile makes one
 * more ParseElement call at end of input when a node is still pending. FindNode chooses a start
 * node and walks the name's tokens from it. ProcessNode makes the found node current, so later
 * AddEntry and GetTokenCount work on that node's values and children.
 */
namespace Codec {
  using System;
  using MelmeTro.core;
  using MelmeTro.core.j2cs;
  using System.Collections;
  using System.IO;
internal sealed partial class ConfigSettingReader
: SettingHandler {
public void ReadFile(String path) {
  TextReader reader = null;
  try {
    reader = (TextReader)StringEquality.ႳႣ(new FileReaderStream(path));
    // Input is read in chunks of up to 10000 characters, and a Read result of zero or less ends
    // the loop; a 25000-character file gives reads of 10000, 10000 and 5000, then 0.
    char[] chars = new char[10000];
    int count = 0;
    while (true) {
      if (!((count = reader.Read(chars, 0, chars.Length)) > 0)) {
        break;
      }
      int index = 0;
      while (index < count) {
        AppendChar(chars[index]);
        index++;
      }
      // The flag is tested once per chunk rather than once per character.
      if (state.ႣႳ) {
        ႠႰ();
      }
    }
    if (PendingNode != null) {
      this.ParseElement(CollectionVisitor.DecodeString(1539191349, 14, 7, '\u0092'));
    }
  }
  catch(IOException p) {
    // An IOException from opening or reading is wrapped in a DecodeException with code 303 that
    // keeps the original exception.
    throw new DecodeException(p, 303, AssemblyLoader.DecodeString(127056577, 1, null) + DecodeException.ႭႷ(p));
  }
  finally {
    // The reader stays null if opening failed, and the type test is false for null, so Close is
    // skipped; an IOException from Close is swallowed.
    if(reader is TextReader) {
      try {
        reader.Close();
      }
      catch(IOException) {
      }
    }
  }
}
public void Initialize() {
  ResetState();
}
public void SetBuffering(bool enabled) {
  // Each enabling call allocates a new 65536-byte buffer, and IsBuffering reports whether one is
  // held.
  LineBuffer = enabled ? new ByteBuffer(65536) : null;
}
public bool IsBuffering() {
  return LineBuffer != null;
}
internal void AddEntry(String first, String second, String third, String fourth) {
  ErrorFormatter entry = new ErrorFormatter(first, second, third, fourth);
  SignatureRequest.Ⴃ<ArrayList, object>(Entries2, entry, 641, '˙');
}
public int GetTokenCount() {
  int count = Tokens.Size();
  return count;
}
public void SetFlags(bool enabled) {
  // Enabling also sets state.Ⴅ, but disabling leaves it unchanged.
  state.Ⴗ = enabled;
  if (enabled) {
    state.Ⴅ = true;
  }
}
public void WriteString(String text) {
  // Characters go through AppendChar in order, as in ReadFile but without the per-chunk flag test.
  int length = Block120.Ⴄ<String>(text, 827, 808);
  int index = 0;
  while (true) {
    if (index >= length) {
      break;
    }
    AppendChar(RegexPattern.GetCharAt<string>(text, index, 798, 805));
    index++;
  }
}
public void ResetState() {
  this.FlushPending(0);
  ResetBuffers2();
  state.Ⴀ = (String)(StringResolver.Decode(8, typeof(PacketCodec), 2007796672, null));
  ႥႤ(null);
}
public string GetNodeName() {
  if (CurrentNode == null) {
    return StringResolver.Decode(2, typeof(ႼႨ), 2007796682, null);
  }
  return DecodeException.Ⴅ<object>(CurrentNode.buffer, 'Ž', 'ġ');
}
public bool IsKnownName(String name) {
  bool valid = default (bool);
  if (name == null) {
    return valid;
  }
  // Null and two fixed names are rejected; any other name is known only when a pending node exists
  // and FindNode resolves it.
  if (EqualityChecker.Ⴀ<string, string>(name, StringResolver.Decode(6, typeof(IRemoteWriter), 2007796686, null), 580, 572)) {
    valid = false;
  } else {
    valid = !EqualityChecker.Ⴀ<string, string>(name, CollectionVisitor.DecodeString(1539191417, 12, 5, '\u009A'), 749, 661);
  }
  if (!valid) {
    return false;
  }
  if (PendingNode == null) {
    return false;
  }
  return this.FindNode(name) != null;
}
public ParseNode FindNode(String name) {
  bool prefixed = false;
  // A name with the fixed prefix loses its first character and is resolved from the pending node;
  // other names start at the current node, or at the pending node when there is none.
  if (StringEquality.Ⴓ<string, string>(name, CollectionVisitor.DecodeString(1539191348, 14, 6, '¦'), 349, 345)) {
    prefixed = true;
    name = MelmeTro.core.j2cs.Converter.GetSubstring(name, 1);
  }
  ParseNode node = null;
  if (prefixed) {
    node = PendingNode;
  } else {
    if (CurrentNode != null) {
      node = CurrentNode;
    } else {
      node = PendingNode;
    }
  }
  StringTokenEnumerator tokens = new StringTokenEnumerator(name, CollectionVisitor.DecodeString(1539191354, 13, 8, '_'));
  // When splitting yields no tokens, the start node itself is returned, which may be null.
  if (!tokens.HasRemainingToken() || node == null) {
    return node;
  }
  return node.Parsing(tokens, prefixed) as ParseNode;
}
public void ParseElement(String name) {
  if (name == null) {
    return;
  }
  // Null and two fixed names are ignored, and a name that ProcessNode rejects raises
  // DecodeException 207.
  if (EqualityChecker.Ⴀ<string, string>(name, StringResolver.Decode(7, typeof(ႨႼႥ), 2007796687, null), 1002, 914)) {
    return;
  }
  if (EqualityChecker.Ⴀ<string, string>(name, CollectionVisitor.DecodeString(1539191412, 11, 8, 'T'), 924, 996)) {
    return;
  }
  if (!this.ProcessNode(name)) {
    throw new DecodeException(207, AssemblyLoader.DecodeString(127056574, 3, null));
  }
}
public bool ProcessNode(String name) {
  if (name == null) {
    // Null is treated as the first fixed name, which is accepted without any lookup.
    name = StringResolver.Decode(0, typeof(PathHelper.ႠႳ), 2007796680, null);
  }
  if (EqualityChecker.Ⴀ<string, string>(name, StringResolver.Decode(0, typeof(PathHelper.ႠႳ), 2007796680, null), 682, 722)) {
    return true;
  }
  if (EqualityChecker.Ⴀ<string, string>(name, CollectionVisitor.DecodeString(1539191412, 13, 8, '¼'), 162, 218)) {
    return false;
  }
  // Any name besides the two fixed ones needs a pending node, or DecodeException 210 is thrown
  // with the name.
  if (PendingNode == null) {
    throw new DecodeException(210, StringResolver.Decode(1, typeof(JavaEnumeration), 2007795245, name));
  }
  ParseNode node = this.FindNode(name);
  if (node != null) {
    // The found node's values and children replace Entries2 and Tokens.
    CurrentNode = node;
    Entries2 = node.values;
    Tokens = node.children;
    // Unless state.Ⴄ is set, the stored name is the node's evaluated result rather than the
    // requested text.
    if (!this.state.Ⴄ) {
      name = node.Evaluate();
    }
    state.Ⴀ = name;
    return true;
  } else {
    return false;
  }
}
protected internal bool IsWhitespace(char c) {
  bool result = false;
  if (c == ' ') {
    result = true;
  } else {
    if (c == '\t') {
      result = true;
    } else {
      if (c == '\n') {
        result = true;
      } else {
        if (c == '\r') {
          result = true;
        } else {
          if (c == 12) {
            result = true;
          } else {
            // Besides space, tab, newline, carriage return and form feed (12), any character
            // listed in state.Ⴜ also counts as whitespace.
            result = ExtendedMainForm.IndexOfChar<string>(this.state.Ⴜ, c, 501, 470) != -1;
          }
        }
      }
    }
  }

  return result;
}
protected internal bool IsNameChar(char c) {
  if (this.IsXmlNameChar(c)) {
    return true;
  }
  if (c == '-' || c == '.') {
    return true;
  }
  if (c >= '0' && c <= '9') {
    return true;
  }
  // These are code points U+00B7, U+0300 to U+036F and U+203F to U+2040; after them, any character
  // listed in NameChars is also accepted.
  if (c == 183) {
    return true;
  }
  if (c >= 768 && c <= 879) {
    return true;
  }
  if (c >= 8255 && c <= 8256) {
    return true;
  }
  return ExtendedMainForm.IndexOfChar<string>(NameChars, c, 553, 522) != -1;
}
}
}
