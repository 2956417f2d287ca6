/*
 * Turns a flat property map describing numbered text runs into one document string through
 * RtfDocumentWriter, and caches that string. BuildFontsXml reads "count" and then, for each run
 * index, reads font, charset, colour, text, size, style and alignment keys that end in that index.
 * It registers fonts and colours with the writer and then appends the run. GetValue, ParseInt and
 * ParseBool supply defaults for absent or empty values and throw on text they cannot parse.
 */
namespace App.Failures
{
   internal class FontTable
   {
      /// <summary>
      /// Once this is set it is returned unchanged, so later edits to Properties are not seen until
      /// it is set back to null.
      /// </summary>
      protected internal string CachedFonts;

      private int codePage;
      public string Tag = "";
      protected internal IndexedValues Properties = new IndexedValues();
      public FontTable(int codePage)
      {
         this.codePage = codePage;
      }

      public string BuildFontsXml()
      {
         if (CachedFonts != null)
            return CachedFonts;

         if (Properties != null)
         {
            // A missing or negative count leaves CachedFonts null, so the method returns null and
            // tries again on the next call.
            int count = -1;
            if (Properties.ContainsKey("count"))
            {
               count = this.ParseInt((string)Properties.d("count"), -1);
            }
            if (count >= 0)
            {
               RtfDocumentWriter writer = new RtfDocumentWriter(codePage);
               // The bound is inclusive: a count of 2 produces runs 0, 1 and 2.
               for (int i = 0; i <= count; i++)
               {
                  string fontName = GetValue(Properties, new System.Text.StringBuilder().Append("rFont_").Append(i).ToString(), null);
                  int fontIndex = -1;
                  // The same charset_ key is parsed twice, with fallback -1 for the run and 0 for
                  // AddFont. fontIndex stays -1 when there is no rFont_ key.
                  int charset = this.ParseInt(GetValue(Properties, new System.Text.StringBuilder().Append("charset_").Append(i).ToString(), null), -1);
                  if (fontName != null)
                  {
                     fontIndex = writer.AddFont(fontName, this.ParseInt(GetValue(Properties, new System.Text.StringBuilder().Append("charset_").Append(i).ToString(), null), 0));
                  }
                  string value = GetValue(Properties, new System.Text.StringBuilder().Append("color_rgb_").Append(i).ToString(), null);
                  int colorIndex = -1;
                  if (value != null)
                  {
                     // Masking with 16777215 (0xFFFFFF) keeps the low 24 bits; a masked 0x336699
                     // splits into red 0x33, green 0x66 and blue 0x99. colorIndex stays -1 without
                     // a color_rgb_ key.
                     int rgb = (int)(StringUtil2.Ha(value) & 16777215L);
                     colorIndex = writer.AddColor(rgb >> 16 & 255, rgb >> 8 & 255, rgb & 255);
                  }
                  // A missing sz_ gives size 0. Missing b_, i_, strike_, outline_ and shadow_ give
                  // false, and missing t_, u_ and vertAlign_ are passed on as null.
                  writer.AppendRun(GetValue(Properties, new System.Text.StringBuilder().Append("t_").Append(i).ToString(), null), fontIndex, colorIndex, charset, this.ParseInt(GetValue(Properties, new System.Text.StringBuilder().Append("sz_").Append(i).ToString(), null), 0), ParseBool(GetValue(Properties, new System.Text.StringBuilder().Append("b_").Append(i).ToString(), null), fallback: false), ParseBool(GetValue(Properties, new System.Text.StringBuilder().Append("i_").Append(i).ToString(), null), fallback: false), ParseBool(GetValue(Properties, new System.Text.StringBuilder().Append("strike_").Append(i).ToString(), null), fallback: false), ParseBool(GetValue(Properties, new System.Text.StringBuilder().Append("outline_").Append(i).ToString(), null), fallback: false), ParseBool(GetValue(Properties, new System.Text.StringBuilder().Append("shadow_").Append(i).ToString(), null), fallback: false), GetValue(Properties, new System.Text.StringBuilder().Append("u_").Append(i).ToString(), null), GetValue(Properties, new System.Text.StringBuilder().Append("vertAlign_").Append(i).ToString(), null));
               }
               CachedFonts = writer.BuildDocument();
            }
         }
         return CachedFonts;
      }
      private string GetValue(IndexedValues map, string key, string fallback)
      {
         string result;
         if (map.ContainsKey(key))
         {
            result = (string)map.d(key);
         }
         else
         {
            result = fallback;
         }
         return result;
      }
      /// <summary>
      /// The comparison ignores case through ToUpper. Text such as "yes" or "1" throws instead of
      /// using the fallback, and the exception leaves CachedFonts unset.
      /// </summary>
      private bool ParseBool(string text, bool fallback)
      {
         bool result;
         if (text == null || text.Equals(""))
         {
            result = fallback;
         }
         else if (text.ToUpper().Equals("TRUE"))
         {
            result = true;
         }
         else if (text.ToUpper().Equals("FALSE"))
         {
            result = false;
         }
         else
         {
            throw new System.Exception(new System.Text.StringBuilder().Append("Error parsing boolean value [").Append(text).Append("].").ToString());
         }
         return result;
      }
      /// <summary>
      /// Only null or empty text gets the fallback; anything int.TryParse rejects, including
      /// numbers beyond int range, throws.
      /// </summary>
      private int ParseInt(string text, int fallback)
      {
         if (text == null || text.Equals(""))
         {
            return fallback;
         }
         int result;
         if (!int.TryParse(text, out result))
         {
            throw new System.Exception(new System.Text.StringBuilder().Append("Error parsing long value [").Append(text).Append("].").ToString());
         }
         return result;
      }
   }
}
