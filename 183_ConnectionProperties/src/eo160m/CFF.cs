/*
 * Streams items to the response as a JSON document of the form {"items":[...]}, wrapped in an
 * extra pair of parentheses when the addparen setting is present. aX must run first to write the
 * opening text and choose the download file name. Cp then appends one object per item, Qp appends
 * an error object into the same array, and af closes the array and the object. All of them append
 * to the shared buffer h and call R, which sends the buffered text to ctx.K and then calls h.j(0).
 */
namespace eo160m {
using System;

/**
 *
 * <summary>
 * A class that outputs items in JSON format.
 * </summary>
 */

class CFF : CWQ, CUl 
{

   private void WriteFields(CXE item) 
   {
      // Names are sorted before anything is written, so fields follow the order produced by Sort
      // rather than the item's own order; the count check skips sorting when there are no names.
      EyW names = item.kT(null, false);
      if (names.m() > 0) 
      {
         names.Sort();
      }

      for (int x=0; x < names.m(); x++) 
      {
         string name = (string) names.l(x);
         CHK meta = CHB.nB(name);
         // A name known to CHB.nB is skipped unless excludeNonRss is set and its B equals rss.
         // With excludeNonRss false, every name that has metadata is dropped, while names without
         // metadata are always written.
         if (meta != null && (meta.B == null || !meta.B.Equals("rss") || !excludeNonRss)) 
         {
            continue;
         }

         if (x > 0) 
         {
            h.da(",");
         }
         h.da("\"" + l(name) + "\":");

         // A single value is written as a plain string, and zero or several values become an
         // array. For example, values a and b give "name":["a","b"], and no values give "name":[].
         EyW values = item.kL(name, true);
         if (values.m() == 1) 
         {
            h.da("\"" + l((string) values.l(0)) + "\"");
         }
         else 
         {
            h.da("[");
            for (int y=0; y < values.m(); y++) 
            {
               if (y > 0) 
               {
                  h.da(",");
               }
               h.da("\"" + l((string) values.l(y)) + "\"");
            }
            h.da("]");
         }
      }
   }

   public virtual void Cp(CFn ctx, CXE item) 
   {
      h.da(separator + "{");
      WriteFields(item);
      h.da("}");
      // The first object is written with an empty separator, and every later one, including error
      // objects from Qp, is preceded by a comma and a newline.
      separator = ",\n";
      R(ctx);
   }

   public virtual void af(CFn ctx) 
   {
      if (CHB.e("addparen", ctx.bwy)) 
      {
         h.da("]})");
      }
      else 
      {
         h.da("]}");
      }
      R(ctx);
   }

   protected internal void R(CFn ctx) 
   {
      try 
      {
         // The buffered text is turned into bytes and passed to ctx.K only when K is non-null,
         // while h.j(0) is called in both cases. Any exception raised here is rethrown as HK with
         // code rsb:json_repsonse.
         byte[] data = EUI.e(h.ToString());
         if (ctx.K != null) 
         {
            ctx.K.MC(data);
            ctx.K.dC();
         }
         h.j(0);
      }
      catch (System.Exception e) 
      {
         throw new HK("rsb:json_repsonse", "Unable to write JSON to the response.The write failed because of the following error." + EUJ.c(e));
      }
   }

   public virtual void Qp(CFn ctx, HK e) 
   {
      h.da(separator + "{");
      h.da("\"" + l("rsb:ecode") + "\":\"" + l(e.e()) + "\",");
      h.da("\"" + l("rsb:emessage") + "\":\"" + l(e.l()) + "\"");
      if (!CHB.c(e.b())) 
      {
         h.da(",\"" + l("rsb:edetails") + "\":\"" + l(e.b()) + "\"");
      }
      h.da("}");
      R(ctx);
   }

   /// <summary>
   /// Escapes a string for use inside a JSON string literal; null or empty input gives an empty
   /// string.
   /// </summary>
   protected internal string l(string s) 
   {
      if (s == null || s.Length == 0) 
      {
         return "";
      }

      char current = '\0';
      ECv sb = new ECv();
      for (int i=0; i < s.Length; i++) 
      {
         char previous = current;
         current = s[i];
         switch (current) 
         {
            case '"':
            case '\\':
               sb.da('\\').da(current);
               break;
            // A slash is escaped only when it follows a less-than sign, so </ becomes <\/ while
            // other slashes pass through unchanged.
            case '/':
               if (previous == '<') 
               {
                  sb.da('\\');
               }
               sb.da(current);
               break;
            case '\b':
               sb.da("\\b");
               break;
            case '\t':
               sb.da("\\t");
               break;
            case '\n':
               sb.da("\\n");
               break;
            case '\f':
               sb.da("\\f");
               break;
            case '\r':
               sb.da("\\r");
               break;
            default:
               if (current < ' ' || (current >= '\u0080' && current < '\u00a0') || (current >= '\u2000' && current < '\u2100')) 
               {
                  string hex = "000" + CHB.no(EUI.F((int) current, 4));
                  sb.da("\\u" + ECB.S(hex, hex.Length - 4));
               }
               else 
               {
                  sb.da(current);
               }
               break;
         }
      }
      return sb.ToString();
   }

   public virtual void aX(CFn ctx) 
   {
      // The ex_non_rss setting only turns exclusion on; nothing here sets it back, so it stays on
      // for later calls on this instance.
      if (CHB.e("ex_non_rss", ctx.bwy)) 
      {
         excludeNonRss = true;
      }

      // The download name starts as a fixed default and is replaced by the rss:title value plus
      // .json when the meta item has a title.
      string fileName = "melmetro.json";
      CXE meta = ctx.O();
      string title = meta.D("rss:title");
      if (title != null) 
      {
         fileName = title + ".json";
      }

      // The Content-Disposition header is added only when ctx.q("") returns a non-null object.
      if (ctx.q("") != null) 
      {
         ctx.q("").kk("Content-Disposition", "attachment; filename=" + fileName);
      }

      if (CHB.e("addparen", ctx.bwy)) 
      {
         h.da("({\"items\":[");
      }
      else 
      {
         h.da("{\"items\":[");
      }
   }

   /// <summary>
   /// Set by aX and read by WriteFields to decide which fields that have metadata are kept.
   /// </summary>
   private bool excludeNonRss = false;
   private string separator = "";
   protected internal ECv h = new ECv();
}
}
