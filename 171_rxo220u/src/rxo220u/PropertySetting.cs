/*
 * Parses one setting line of the form name[index]=value into fields, then serves typed views of
 * the value. Text without '=' is a flag: its name is the whole trimmed text and its value stays
 * empty. A double-quoted value loses its quotes, and also its backslash escapes when unescape is
 * set. A bracketed part of the name is cut out and kept as index text, which is parsed to an int
 * only when GetIndex asks for it.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Web;
namespace rxo220u {
     class PropertySetting {
    public PropertySetting(string text) : this(text, false) {
    }
    private string rawText = "";
    private string name = "";
    private string value = "";
    private bool isFlag = false;
    /// <summary>
    /// -1 means the index text has not been parsed yet or could not be parsed; GetIndex fills this
    /// in lazily.
    /// </summary>
    private int index = -1;
    private string indexText = "";
    public PropertySetting(string text, bool unescape) {
      rawText = text;
      int pos, end;
      ckS unescaped;
      int i;
      // Null or empty text leaves every field at its default: empty name and value, not a flag,
      // and index -1.
      bool test = text != null && text.Length != 0;
      if (!test) {
      } else {
        pos = text.IndexOf("=");
        test = !(pos == -1);
        if (!test) {
          isFlag = true;
          name = text.Trim();
        } else {
          name = cuZ.m(text, 0, pos).Trim();
          // When '=' is the last character, the value stays empty, so "Name=" gives an empty
          // value.
          test = pos >= text.Length - 1;
          if (!test) {
            value = cuZ.l(text, pos + 1).Trim();
          }
          test = !value.StartsWith("\"");
          if (!test) {
            end = value.Length;
            // The closing quote is dropped only when the last character is one.
            test = !(value[end - 1] == '"');
            if (!test) {
              end--;
            }
            value = cuZ.m(value, 1, end);
            test = !unescape;
            if (!test) {
              unescaped = new ckS();
              i = 0;
              while (i < value.Length) {
                // A backslash in last position is passed through as itself. Otherwise the next
                // character decides what goes to Mg: r, n and t give carriage return, line feed
                // and tab, and any other character goes as it is. The backslash itself is not
                // passed on.
                test = value[i] != '\\' || !(i + 1 < value.Length);
                if (!test) {
                  i++;
                  test = !(value[i] == 'r');
                  if (!test) {
                    unescaped.Mg('\r');
                  } else {
                    test = !(value[i] == 'n');
                    if (!test) {
                      unescaped.Mg('\n');
                    } else {
                      test = !(value[i] == 't');
                      if (!test) {
                        unescaped.Mg('\t');
                      } else {
                        unescaped.Mg(value[i]);
                      }
                    }
                  }
                } else {
                  unescaped.Mg(value[i]);
                }
                i++;
              }
              value = unescaped.ToString();
            }
          }
        }
        pos = name.IndexOf("[");
        test = pos == -1;
        if (!test) {
          // A missing ']' makes the index text run to the end of the name.
          end = name.IndexOf("]", pos);
          test = end >= 0;
          if (!test) {
            end = name.Length;
          }
          test = end == pos;
          if (!test) {
            indexText = cuZ.m(name, pos + 1, end).Trim();
          }
          name = cuZ.m(name, 0, pos) + (end == name.Length ? "" : cuZ.l(name, end + 1));
        }
      }
    }
    public int GetIndex() {
      int result;
      // A failed parse, including one on empty index text, leaves index at -1, so the parse is
      // tried again on every later call.
      bool parsed = index >= 0;
      if (!parsed) {
        try {
          index = int.Parse(indexText);
        } catch (System.Exception) {
        }
      }
      result = index;
      return result;
    }
    public bool IsFlag() {
      bool result = isFlag;
      return result;
    }
    public bool NameEquals(string other) {
      bool result = pO.QN(name, other);
      return result;
    }
    public string GetName() {
      string result = name;
      return result;
    }
    public string GetValue() {
      string result = value;
      return result;
    }
    public string GetText() {
      string result = rawText;
      return result;
    }
    public string GetStringValue() {
      string result = value;
      return result;
    }
    public bool GetBoolean() {
      // The value is lower-cased and trimmed before pO reads it; the three typed getters pass
      // false, 0 and 0L as the second argument.
      string text = value.ToLower().Trim();
      bool result = pO.QH(text, false);
      return result;
    }
    public int GetInt() {
      string text = value.ToLower().Trim();
      int result = pO.Qw(text, 0);
      return result;
    }
    public long GetLong() {
      string text = value.ToLower().Trim();
      long result = pO.QP(text, 0L);
      return result;
    }
}
}
