/*
 * Turns text gathered by a reader into writer events: attribute entries, element opens and closes,
 * item fields, names and character data. textBuffer is shared by every handler, and each handler
 * reads it and then empties it. currentKey carries an attribute name from ReadBufferedText to the
 * next ParseEntry call. When reader.Finished is true, names are split on a colon and resolved
 * through prefix bindings (ResolveEntry, ResolveUrl), and closing a node also pops Elements and
 * the current frame. When hasParent is set, a tree of NodeCursor segments is built alongside,
 * pushed in PushNode and attached to its parent in CloseNode.
 */
using System;
using System.Collections;
using MelmeTro.core.j2cs;

namespace Ciphers {

  internal sealed partial class FeedParser : ConfigurationBase
  {
    private void ReadBufferedText()
    {
      // The buffered text becomes the pending attribute name, and clearing the buffer lets the
      // value text that follows start empty.
      currentKey = ResourceBlob.ConvertToString<object>(textBuffer, '\u008A', 245);
      textBuffer.SetLength(0);
    }

    private void ParseEntry()
    {
      // Only when reader.Finished is true and currentKey passes the TextMatch test is the key
      // handled as a binding entry; every other key is registered as a plain attribute in the else
      // branch.
      if (reader.Finished && TextMatcher.TextMatch<String, String>(currentKey, StringResolver.DecodeString(null, 8, null, 985241633), 644, 721))
      {
        String prefix = StringTable.DecodeString(1115147798, 4, null);
        int colon = CryptoUtil.IndexOfChar<String>(currentKey, ':', 'ȇ', 528);
        // A colon at index 0, or a negative result, keeps the default prefix; for "ab:cd" the
        // colon is at 2, so the prefix becomes "cd".
        if (colon > 0)
        {
          prefix = Converter.GetSubstring(currentKey, colon + 1);
        }
        String value = ResourceBlob.ConvertToString<object>(textBuffer, 'ï', 144);
        CertificateEntry entry = new CertificateEntry(value, prefix);
        if (PrimeSieve.StringEquals<String, String>(prefix, StringResolver.DecodeString(null, 0, null, 985241641), 509, 'Ƿ'))
        {
          // reader.Mode is replaced only when the prefix equals this decoded string.
          reader.Mode = entry;
        }
        if (allowAdd)
        {
          // Items grows only while allowAdd is set, but the entry still reaches the current frame
          // and the writer.
          Compressor.AppendToList<ArrayList, object>(Items, entry, 'ǥ', 402);
        }
        AppendToCurrentFrame(entry);
        WritePair(prefix, value);
      }
      else
      {
        // An unresolved attribute prefix throws only when its option (GetOptionOne, as in
        // LookupString) is off, and the error then aborts the parse.
        NameSet name;
        try
        {
          name = ResolveQualifiedName(currentKey);
        }
        catch (TextCodecException)
        {
          if (!GetOptionOne())
          {
            throw;
          }
          name = new NameSet(currentKey);
        }
        AddRegistration(name.Label, name.Suffix, name.Prefix, ResourceBlob.ConvertToString<object>(textBuffer, 'ɜ', 547));
      }
      // Resetting both the key and the buffer keeps one attribute's text from leaking into the
      // next.
      currentKey = StringTable.DecodeString(1115147797, 7, null);
      textBuffer.SetLength(0);
    }

    private void BeginRecord()
    {
      textBuffer.SetLength(0);
      // PushNode overwrites reader.Source, so the name is copied into textBuffer first; CloseNode
      // then reads it back, giving an open followed at once by a close.
      textBuffer.Append(reader.Source);
      PushNode(isInitialized);
      CloseNode(isInitialized);
    }

    private void PushNode(bool flag)
    {
      NameSet name;
      if (!reader.Finished)
      {
        name = new NameSet(reader.Source);
      }
      else
      {
        name = ResolveEntry(reader.Source);
      }
      // A 6-character name that matches case-insensitively sets reader.Flushed; CloseNode clears
      // it again on a matching close.
      if (LengthHelper.GetTextLength<String>(reader.Source, 37, 12) == 6 && Converter.GetEqualsIgnoreCase(reader.Source, CertificateSlot.ResolveString(7L, 5, 417224572)))
      {
        reader.Flushed = true;
      }
      WriteWithFlag(name.Suffix, name.Label, reader.Source, flag);
      if (hasParent)
      {
        // The new cursor captures the current ErrorList, Items, counter, Depth and Level, with the
        // previous segment as its parent, before ErrorList is replaced for this node.
        CurrentSegment = new NodeCursor(CurrentSegment, name, ErrorList, Items, counter, Depth, this, Level);
      }
      ErrorList = new JavaVector();
      reader.Source = StringTable.DecodeString(1115147792, 2, null);
    }

    private void CloseNode(bool flag)
    {
      WriteBuffered(0);
      String text = ResourceBlob.ConvertToString<object>(textBuffer, '\u009B', 228);
      NameSet name;
      if (!reader.Finished)
      {
        name = new NameSet(text);
      }
      else
      {
        name = ResolveEntry(text);
      }
      if (reader.Flushed && Converter.GetEqualsIgnoreCase(text, CertificateSlot.ResolveString(2L, 8, 417224561)))
      {
        reader.Flushed = false;
      }
      WriteOptions(name.Suffix, name.Label, text, flag);
      if (hasParent && CurrentSegment != null)
      {
        CurrentSegment.Index = Depth;
        // With flag set, Mark copies the segment's own Start; otherwise it takes the running
        // counter.
        if (flag)
        {
          CurrentSegment.Mark = CurrentSegment.Start;
        }
        else
        {
          CurrentSegment.Mark = counter;
        }
        // The segment is attached to its parent and the cursor moves up one level; a segment with
        // no parent stays current.
        if (CurrentSegment.GetParent() != null)
        {
          CurrentSegment.GetParent().Attach(CurrentSegment);
          CurrentSegment = CurrentSegment.GetParent();
        }
      }
      if (reader.Finished)
      {
        // The closing name must equal the last entry in Elements. A match pops it; an empty stack
        // or a mismatch throws error 201 with the name appended.
        if (!Elements.IsEmpty() && StringResolver.ValuesEqual<object, object>(text, Elements.LastElement(), 'ŏ', 362))
        {
          Elements.SetSize(Elements.Size() - 1);
          GetItemCount();
        }
        else
        {
          throw new TextCodecException(201, DirectoryScanner.ConcatPaths<String, String>(ContextHolder.DecodeString(110438231, 2, typeof(ParameterBlobReader)), text, 'Ϊ', 1023));
        }
        JavaVector group = (JavaVector)RowGroups.Get(RowGroups.Size() - 1);
        if (group != null)
        {
          for (int index = 0; index < group.Size(); index++)
          {
            CertificateEntry entry = (CertificateEntry)group.Get(index);
            // Each entry in the last row group has its stored value written before the frame is
            // popped.
            WriteValue(entry.GetStoredValue());
          }
        }
        PopFrame();
        // reader.Mode is looked up again after PopFrame, so it reflects the enclosing scope.
        reader.Mode = FindNode(StringTable.DecodeString(1115147792, 2, null)) as CertificateEntry;
      }
      textBuffer.SetLength(0);
    }

    private void ReadValue()
    {
      WriteBuffered(0);
      WriteTail(ResourceBlob.ConvertToString<object>(textBuffer, 'ʛ', 740));
      textBuffer.SetLength(0);
    }

    private void ParseItemFields()
    {
      WriteBuffered(0);
      String text = ResourceBlob.ConvertToString<object>(textBuffer, '̦', 857);
      int space = CryptoUtil.IndexOfChar<String>(text, ' ', '̬', 827);
      // Fields are read only from the text after the first space; without a space, no items are
      // collected and the line is still written.
      if (space > -1)
      {
        String rest = Converter.GetSubstring(text, space + 1);
        Matcher matcher = resolver.Match(rest);
        if (matcher.HasMatch())
        {
          do
          {
            // Each match gives group 1 as the key and group 3 as the value; a key equal to the
            // decoded string case-insensitively also sets the string value.
            String key = matcher.GetGroup(1);
            String value = matcher.GetGroup(3);
            if (Converter.GetEqualsIgnoreCase(key, EncodedRecord.DecodeString(null, 2130590003, 6, 11)))
            {
              ((ConfigurationBase)this).SetStringValue(value);
            }
            Compressor.AppendToList<ArrayList, object>(ErrorList, new ItemInfo(key, StringTable.DecodeString(1115147802, 8, null), StringTable.DecodeString(1115147798, 4, null), value), 'Ʈ', 473);
          }
          while (matcher.FindNext());
        }
      }
      WriteLine(text);
      // ErrorList holds only this line's items, so it is cleared once WriteLine has used them.
      ErrorList.Clear();
      textBuffer.SetLength(0);
    }

    private void ReadName()
    {
      WriteBuffered(0);
      WriteName(ResourceBlob.ConvertToString<object>(textBuffer, 'ǽ', 386));
      textBuffer.SetLength(0);
    }

    private void ProcessCharacters()
    {
      // The normalized name comes from textBuffer and the value from reader.TextBuffer; both
      // buffers are emptied afterwards.
      WriteAttribute(CipherHelpers.NormalizeName<String>(ResourceBlob.ConvertToString<object>(textBuffer, 'đ', 366), 881, 833), ResourceBlob.ConvertToString<object>(reader.TextBuffer, 'ʝ', 738));
      if (hasParent && PrimeSieve.StringEquals<String, String>(ResourceBlob.ConvertToString<object>(textBuffer, '0', 79), StringResolver.DecodeString(null, 0, null, 985242057), 105, 'c') && CurrentSegment != null)
      {
        CurrentSegment.buffer.Append(reader.TextBuffer);
      }
      textBuffer.SetLength(0);
      reader.TextBuffer.SetLength(0);
    }

    private NameSet ResolveEntry(String name)
    {
      NameSet entry = FindEntry(name);
      if (entry != null)
      {
        String url = ResolveUrl(entry.Prefix);
        // A binding that is found is refreshed through GetOrAddBinding only when TextMatch holds
        // between the resolved URL and its stored Suffix.
        if (TextMatcher.TextMatch<String, String>(url, entry.Suffix, 295, 369))
        {
          entry = GetOrAddBinding(name, entry.Prefix, entry.Label, url);
        }
        return entry;
      }
      int colon = CryptoUtil.IndexOfChar<String>(name, ':', '\u008C', 155);
      // With no colon, the index is -1, so the substring from 0 gives the whole name as the local
      // name; "p:n" gives prefix "p" and local name "n".
      String localName = Converter.GetSubstring(name, colon + 1);
      String prefix = StringTable.DecodeString(1115147798, 4, name);
      if (colon > 0)
      {
        prefix = Converter.GetSubstring(name, 0, colon);
      }
      String prefixUrl = ResolveUrl(prefix);
      return GetOrAddBinding(name, prefix, localName, prefixUrl);
    }

    private String ResolveUrl(String prefix)
    {
      CertificateEntry entry = FindNode(prefix) as CertificateEntry;
      if (entry != null)
      {
        return entry.GetStoredValue();
      }
      // An unbound prefix throws error 202 unless GetOptionTwo is on; in that case the error is
      // reported and a fallback string is returned.
      TextCodecException error = new TextCodecException(202, Program.DecryptString(620699190, typeof(BlockDecryptor), 8, prefix));
      if (!GetOptionTwo())
      {
        throw error;
      }
      ReportError(error);
      return StringTable.DecodeString(1115147802, 8, prefix);
    }
  }
}
