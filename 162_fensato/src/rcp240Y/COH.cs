/*
 * Renders nested values to text and reads values out of them by path. X(value, quote, jsonStyle)
 * recurses through object arrays, Csu, Cba maps, byte arrays, aN and strings, choosing brackets
 * and quote characters by the jsonStyle flag. W and O convert between byte arrays and 0x-prefixed
 * hex. P and u walk a path of int indexes and string keys through arrays and Cba maps.
 * EscapeLiteral doubles single quotes for the schema query templates below, which wrap every value
 * in '…'.
 */
namespace rcp240Y
{
  using System;

  internal sealed class COH
  {
    /// <summary>
    /// True only for the three kinds that X(value, quote, jsonStyle) renders with brackets:
    /// object[], Csu and Cba.
    /// </summary>
    public static bool X(object value)
    {
      bool isCollection = value is object[] || value is Csu || value is Cba;
      return isCollection;
    }

    /// <summary>
    /// The quote flag applies only to this level: array and Csu elements recurse with quote false
    /// and Cba keys with quote true. In non-JSON style a map {1: Csu(2, 3)} therefore renders as
    /// {'1': {2, 3}}. Strings are quoted in either case and aN only when quote is set; both return
    /// early, so the wrapping at the end is not applied to them twice. A Csz gives "null" and a
    /// null value adds nothing.
    /// </summary>
    public static string X(object value, bool quote, bool jsonStyle)
    {
      CbO builder = new CbO();
      checked
      {
        if (value is object[])
        {
          CbO items = new CbO();
          object[] array = (object[])value;
          int i = 0;
          while (i < array.Length)
          {
            object item = array[i];
            if (items.W() > 0)
            {
              items.iN(", ");
            }
            items.iN(COH.X(item, false, jsonStyle));
            i++;
          }
          builder.iN("[").iN(items.ToString()).iN("]");
        }
        else
        {
          // Csu is the one collection whose brackets depend on style: [] for JSON, {} otherwise.
          if (value is Csu)
          {
            CbO items = new CbO();
            object[] elements = ((Csu)value).V;
            int j = 0;
            while (j < elements.Length)
            {
              object item = elements[j];
              if (items.W() > 0)
              {
                items.iN(", ");
              }
              items.iN(COH.X(item, false, jsonStyle));
              j++;
            }
            if (jsonStyle)
            {
              builder.iN("[").iN(items.ToString()).iN("]");
            }
            else
            {
              builder.iN("{").iN(items.ToString()).iN("}");
            }
          }
          else
          {
            if (value is Cba)
            {
              CbO entries = new CbO();
              Cba map = (Cba)value;
              CbC keys = map.k();
              while (keys.Nx())
              {
                if (entries.W() > 0)
                {
                  entries.iN(", ");
                }
                object key = keys.yZ();
                entries.iN(COH.X(key, true, jsonStyle));
                entries.iN(": ");
                object entryValue = map.E(key);
                entries.iN(COH.X(entryValue, false, jsonStyle));
              }
              builder.iN("{").iN(entries.ToString()).iN("}");
            }
            else
            {
              if (value is byte[])
              {
                builder.iN(COH.W((byte[])value));
              }
              else
              {
                if (value is aN)
                {
                  aN text = (aN)value;
                  if (quote)
                  {
                    if (jsonStyle)
                    {
                      builder.iN("\"").iN(text.ToString()).iN("\"");
                    }
                    else
                    {
                      builder.iN("'").iN(text.ToString()).iN("'");
                    }
                  }
                  else
                  {
                    builder.iN(text.ToString());
                  }
                  return builder.ToString();
                }
                if (value is string)
                {
                  if (jsonStyle)
                  {
                    builder.iN("\"").iN(HG.uu(value.ToString(), false)).iN("\"");
                  }
                  else
                  {
                    builder.iN("'").iN(HG.uu(value.ToString(), false)).iN("'");
                  }
                  return builder.ToString();
                }
                if (value is Csz)
                {
                  builder.iN("null");
                }
                else
                {
                  if (value != null)
                  {
                    builder.iN(value.ToString());
                  }
                }
              }
            }
          }
        }
        // Reached by collections, byte arrays and other objects. With quote set, the whole
        // rendering, brackets included, is wrapped, which is how an int or other non-string map
        // key ends up quoted.
        if (quote)
        {
          if (jsonStyle)
          {
            return "\"" + builder.ToString() + "\"";
          }
          return "'" + builder.ToString() + "'";
        }
        return builder.ToString();
      }
    }

    /// <summary>
    /// Walks path from its second element, or from its third when the first equals "$". For {"$",
    /// "x", "items", 1} it skips "x", looks up "items" in the current Cba and then takes element 1.
    /// An int segment past the end of an object[] or Csu makes the result "" and ends the walk. A
    /// null or empty path returns value unchanged.
    /// </summary>
    public static object P(object[] path, object value)
    {
      object current = value;
      checked
      {
        if (path != null && path.Length > 0)
        {
          int start = path[0].Equals("$") ? 2 : 1;
          int i = start;
          while (i < path.Length)
          {
            object segment = path[i];
            if (COH.IsIndex(segment) && (current is object[] || current is Csu))
            {
              object[] array = null;
              if (current is Csu)
              {
                array = ((Csu)current).V;
              }
              else
              {
                array = (object[])current;
              }
              int index = (int)segment;
              if (array != null && index < array.Length)
              {
                current = array[index];
              }
              else
              {
                current = "";
                break;
              }
            }
            else
            {
              // A map may be entered with an int key; a string segment on a non-map is skipped.
              if (current is Cba)
              {
                object key = COH.CopyKey(segment);
                Cba map = (Cba)current;
                current = map.E(key);
              }
            }
            i++;
          }
        }
        object result = current;
        return result;
      }
    }

    /// <summary>
    /// Like P, but walks every element from index 0 and looks up only string segments in a Cba. An
    /// int segment casts current straight to object[], so current must then be an object[] or null;
    /// null yields "" and stops. Other segments that match nothing are skipped, leaving current as
    /// it was.
    /// </summary>
    public static object u(object[] path, object value)
    {
      object current = value;
      checked
      {
        if (path != null && path.Length > 0)
        {
          int i = 0;
          while (i < path.Length)
          {
            object segment = path[i];
            if (COH.IsIndex(segment))
            {
              object[] array = (object[])current;
              int index = (int)segment;
              if (array != null && index < array.Length)
              {
                current = array[index];
              }
              else
              {
                current = "";
                break;
              }
            }
            else
            {
              if (COH.IsKey(segment) && current is Cba)
              {
                object key = COH.CopyKey(segment);
                Cba map = (Cba)current;
                current = map.E(key);
              }
            }
            i++;
          }
        }
        object result = current;
        return result;
      }
    }

    /// <summary>
    /// Each byte yields two characters from the table. For 0x1F, value &gt;&gt; 4 &amp; 15 is 1 and
    /// value &amp; 15 is 15, selecting '1' and 'F'. A null or empty array yields "" rather than a
    /// bare "0x".
    /// </summary>
    public static string W(byte[] bytes)
    {
      char[] digits = new char[]
      {
        '0',
        '1',
        '2',
        '3',
        '4',
        '5',
        '6',
        '7',
        '8',
        '9',
        'A',
        'B',
        'C',
        'D',
        'E',
        'F'
      };
      CbO builder = new CbO();
      checked
      {
        if (bytes != null)
        {
          for (int i = 0; i < bytes.Length; i++)
          {
            byte value = bytes[i];
            builder.iN(digits[value >> 4 & 15]);
            builder.iN(digits[value & 15]);
          }
        }
        string result = (builder.W() > 0) ? ("0x" + builder.ToString()) : "";
        return result;
      }
    }

    /// <summary>
    /// Parses hex with an optional 0x or 0X prefix, reading characters in pairs through HG.FV. The
    /// byte count is half the length, less one for the prefix: "0x1FA0" (6 characters) gives 2
    /// bytes from "1F" and "A0". A trailing odd character is ignored, so "0x1FA" gives 1 byte. When
    /// HG.WU(hex) holds, or no full pair follows the prefix as with "0x", an empty array is
    /// returned.
    /// </summary>
    public static byte[] O(string hex)
    {
      checked
      {
        if (!HG.WU(hex))
        {
          bool hasPrefix = false;
          if (hex.StartsWith("0x") || hex.StartsWith("0X"))
          {
            hasPrefix = true;
          }
          int length = hasPrefix ? (hex.Length / 2 - 1) : (hex.Length / 2);
          if (length > 0)
          {
            byte[] array = new byte[length];
            int i = hasPrefix ? 2 : 0;
            int position = 0;
            while (i < hex.Length - 1)
            {
              char high = hex[i];
              char low = hex[i + 1];
              char[] pair = new char[]
              {
                high,
                low
              };
              string digits = new string(pair);
              array[position++] = HG.FV(digits, 0);
              i += 2;
            }
            byte[] result = array;
            return result;
          }
        }
        byte[] empty = new byte[]
        {
        };
        return empty;
      }
    }

    /// <summary>
    /// Doubles each single quote, so it's becomes it''s inside a '{0}' template; null stays null.
    /// </summary>
    public static string EscapeLiteral(string value)
    {
      return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Only a boxed int counts as an index; a long does not.
    /// </summary>
    private static bool IsIndex(object segment)
    {
      bool isIndex = segment is int;
      return isIndex;
    }

    private static bool IsKey(object segment)
    {
      bool isKey = segment is string;
      return isKey;
    }

    /// <summary>
    /// A string segment is returned as a new string with the same characters; any other segment,
    /// such as an int map key in P, is passed through as is.
    /// </summary>
    private static object CopyKey(object segment)
    {
      object result;
      if (COH.IsKey(segment))
      {
        checked
        {
          char[] value = ((string)segment).ToCharArray();
          result = new string(value, 0, ((string)segment).Length);
        }
      }
      else
      {
        result = segment;
      }
      return result;
    }
  }
}
