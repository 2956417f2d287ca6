/*
 * Breaks one response line into successive tokens: each ReadToken or ReadValue call reads from a
 * shared position up to a length limit, which the constructor may shorten. A token is one of four
 * kinds: a brace-counted literal, a quoted string unescaped by ReadEscapedString, a parenthesized
 * list returned whole with its nesting tracked, or a space-delimited atom. ReadQuoted and the
 * static QuoteText do not use or move that position.
 */
using System;

namespace CertificateSelection {
  /// <summary>
  /// Splits a protocol response line into tokens.
  /// </summary>
  internal sealed class LineTokenizer {

  /// <summary>
  /// Every read stops at length, which is one less than text.Length when a trailing ')' was
  /// stripped.
  /// </summary>
  private string text;
  private int length;
  
    internal LineTokenizer(string text) : this(text, false) {
    }
    
    /// <summary>
    /// Index of the next unread character; HasMore turns false once it reaches length.
    /// </summary>
    private int position = 0;
    /// <summary>
    /// With stripParentheses, a leading '(' is skipped by starting at index 1 and a trailing ')' is
    /// cut off by shortening length, so "(a b)" reads as "a b".
    /// </summary>
    internal LineTokenizer(string text, bool stripParentheses) {
      this.text = text;
      length = text.Length;
      
      if (stripParentheses) {
        if (length > 0) {
        
          if (text[0] == '(') {
            position++;
          }

          if (text[length - 1] == ')') {
            length--;
          }
        }
      }
    }
    
    internal string ReadValue() {
      return ReadToken(true);
    }

    internal string ReadToken(bool unquote) {
      int end;
      char first;
      string result;
      int close, literalLength;
      TokenBuilder builder;

      if (!HasMore()) {
        return "";
      }

      try {
        int start = position;
        
        while ((first = text[position++]) == ' ') { }
      
        if (first == '{') {

          // For "{5}\r\nhello x", close is 2, position becomes 2 + 1 + 2 + 5 = 10, the space there
          // is skipped, and the token bounds are 5 to 10.
          close = text.IndexOf('}', position);
          literalLength = ImapProtocolBase.Bl(StringHelper.e(text, start + 1, close));
          
          // Updating the position to be in sync with the length
          position = close + 1 + "\r\n".Length + literalLength;
          end = position;

          if (position < length && text[position] == ' ') {
            position++;
          }
                    
          result = StringHelper.e(text, close + 1 + "\r\n".Length, end);
        }
        else if (first == '\"') {

          builder = new TokenBuilder();

          // The returned index is the closing quote; adding 2 steps past it and the separator
          // after it.
          position = ReadEscapedString(text, position, builder) + 2;
          result = builder.V();
        }
        else if (first == '(') {

          // Quoted strings and literals inside the list are skipped whole, so parentheses within
          // them do not change depth; the loop stops just after the matching ')'.
          int depth = 1;

          while (position < length) {  
            switch (text[position++]) {
              case '\"' :
                position = ReadEscapedString(text, position, new TokenBuilder()) + 1;
                break;

              case '{' :
                close = text.IndexOf('}', position);
                literalLength = ImapProtocolBase.Bl(StringHelper.e(text, position, close));
                
                // Updating the position to be in sync with the length
                position = close + 1 + "\r\n".Length + literalLength;
                break;

              case '(':
                depth++;
                break;

              case ')':
                depth--; 
                break;
            }
            
            if (depth == 0) {
              break;
            }
          }

          end = position;

          if (position < length && text[position] == ' ') {
            position++;
          }

          result = StringHelper.e(text, start, end);
        }
        else {
          // With no further space, IndexOf gives -1, so position becomes length + 1 and the atom's
          // end bound is length.
          position = text.IndexOf(' ', position) + 1;
          if (position == 0) {
            position = length + 1;
          }

          result = StringHelper.e(text, start, position - 1);
        }

        return result;
      } catch (Exception) {
        // Any exception on malformed input ends reading: position jumps to length and HasMore
        // turns false.
        position = length;
        return "";
      }
    }

    internal string ReadQuoted() {

      int last, first;
      
      if (!HasMore()) {
        return "";
      }

      try {

        last = text.LastIndexOf('\"');
        first = text.LastIndexOf('\"', last - 1);

        // A quote preceded by a backslash is escaped, so the search moves further left; any
        // exception yields an empty string.
        while (first != 0 && text[first - 1] == '\\') {
          first = text.LastIndexOf('\"', first - 1);
        }

        return StringHelper.e(text, first + 1, last);
      } catch (Exception) {
        return "";
      }
    }

    /// <summary>
    /// Copies from index up to the first unescaped quote and returns that quote's index, or
    /// source.Length if none; a backslash before a quote or backslash yields only the second
    /// character, while a backslash before anything else is kept with it.
    /// </summary>
    internal static int ReadEscapedString(string source, int index, TokenBuilder builder) {

      while (index < source.Length) {
        char current = source[index];

        if (current == '\"') {
          break;
        }

        if (current == '\\' && index < source.Length - 1) {
          index++;
          char next = source[index]; 

          if (next != '\"' && next != '\\') {
            builder.Pv(current);
          }

          current = next;
        }

        builder.Pv(current);
        index++;
      }

      return index;
    }

    internal static string QuoteText(string value, bool stripOuterQuotes) {
      TokenBuilder builder = new TokenBuilder();

      for (int index = 0; index < value.Length; index++) {
        char current = value[index];

        if (current == '\\' || current == '\"') {
          // Backslashes and quotes get a backslash prefix, but with stripOuterQuotes one at the
          // first or last index is dropped, so the three characters "a" give "a" wrapped in fresh
          // quotes rather than an escaped form.
          if (!stripOuterQuotes || (index != 0 && (index + 1) != value.Length)) {
            builder.Pv('\\');
          }
          else {
            continue;
          }
        }

        builder.Pv(current);
      }

      return '\"' + builder.V() + '\"';
    }

    internal bool HasMore() {
      return position < length;
    }
  }
}
