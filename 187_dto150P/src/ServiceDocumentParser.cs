/*
 * Reads an OData service document, as ATOM XML or JSON depending on the content type, into
 * ServiceEntry objects, and writes each one as an href, name and kind row to the script output,
 * ordered by name. The parser registers itself with its reader. S and ry extend a slash-separated
 * currentPath, j and rm shorten it, rp accumulates text, and the end handlers copy text into the
 * entry from entries.F() when the path matches. Each handler catches its own exceptions into
 * error, and Parse rethrows that error as yxV after reading and again after writing.
 */
using System;
using rsbdto150P;

namespace dto150P
{
  internal class ServiceDocumentParser: yIO, Bx, By
   {
     internal yxw output;
   internal Bl xmlReader = new Bl();
   internal Bw jsonReader = new Bw();
   /// <summary>
   /// Slash-joined names from the root, such as /service/workspace/collection, always compared in
   /// lower case.
   /// </summary>
   private string currentPath = "";
   /// <summary>
   /// Exception caught by a handler; once it is set, most handlers skip their work and Parse throws
   /// it.
   /// </summary>
   private System.Exception error = null;
   /// <summary>
   /// Entries in document order, until Parse replaces the list with its name-sorted copy.
   /// </summary>
   internal yrP entries = new yrP();
   /// <summary>
   /// Text gathered by rp; j and rm reset it to empty at their end.
   /// </summary>
   internal string text = "";

   public ServiceDocumentParser(yxw script)
     {
       output = script;
     }

   public void Parse(string content, string contentType)
     {
       // A content type containing 'json' in any letter case selects the JSON reader; anything
       // else, or one that ytj.NX reports, selects ATOM.
       if (!ytj.NX(contentType) && contentType.ToLower().Contains("json"))
       {
         B = "JSON";
       }
       else
       {
         B = "ATOM";
       }

       if (B.Equals("ATOM"))
       {
         xmlReader.L((Bx)this);
         xmlReader.i(false);
         xmlReader.q(false);
         xmlReader.Lg(content);
       }
       else
       {
         jsonReader.b(this);
         jsonReader.O(false);
         jsonReader.R(content);
       }

       // Reader errors are raised before any row is written: a yxV is rethrown as is, and anything
       // else is wrapped in an xml yxV carrying ytj.Wr(error).
       if (error != null)
       {
         if (error is yxV)
         {
           throw (yxV)error;
         }
         throw new yxV("xml", ytj.Wr(error));
       }

       // A JSON entry that never received a name keeps its empty default Name and still takes part
       // in the sort.
       entries = SortByName(entries);

       for (int index = 0; index < entries.q(); index++)
       {
         ServiceEntry entry = (ServiceEntry)entries.v(index);
         WriteValue("href", entry.Href);
         WriteValue("name", entry.Name);
         WriteValue("kind", entry.Kind);
         EndRow();
       }

       // Checked again because WriteValue and EndRow catch into error instead of throwing; after
       // the first failure the remaining rows are skipped.
       if (error != null)
       {
         if (error is yxV)
         {
           throw (yxV)error;
         }
         throw new yxV("xml", ytj.Wr(error));
       }
     }

   /// <summary>
   /// Adds ytj.FH's result for the bytes and base.j to text. A failure clears text and records the
   /// error, and any data after that is ignored.
   /// </summary>
   public void rp(byte[] data)
     {
       try
       {
         if (error == null)
         {
           text += ytj.FH(data, base.j);
         }
       }
       catch (System.Exception ex)
       {
         text = "";
         error = ex;
       }
     }

   /// <summary>
   /// This and the other empty callbacks ignore their events; the parser acts only in rp, S, j, ry
   /// and rm.
   /// </summary>
   public void rV(string value)
     {
     }

   public void rQ(string value)
     {
     }

   public void oE(int code, string value)
     {
     }

   public void om(string name, string[] values)
     {
     }

   public void rw(string value)
     {
     }

   public void rB(string value)
     {
     }

   public void rn(string value)
     {
     }

   public void ow(string name, string value)
     {
     }

   public void oy(string name, string value)
     {
     }

   /// <summary>
   /// Adds the prefix-free element name to currentPath. A collection, singleton or function-import
   /// directly under /service/workspace starts a new entry with a matching Kind and an absolute
   /// href.
   /// </summary>
   public void S(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
     {
       try
       {
         if (error == null)
         {
           qualifiedName = StripPrefix(qualifiedName);
           currentPath = currentPath + "/" + qualifiedName;
           string path = currentPath.ToLower();
           if (path.Equals("/service/workspace/collection") || path.Equals("/service/workspace/singleton") || path.Equals("/service/workspace/function-import"))
           {
             string href = xmlReader.LL("href");
             // A relative href is prefixed with cra; one that already starts with http is kept as
             // is.
             if (!href.StartsWith("http"))
             {
               href = cra + href;
             }

             ServiceEntry entry = new ServiceEntry();
             entry.Href = href;
             // collection maps to EntitySet, singleton to Singleton, and function-import to
             // FunctionImport.
             if (qualifiedName.ToLower().Equals("collection"))
             {
               entry.Kind = "EntitySet";
             }
             else if (qualifiedName.ToLower().Equals("singleton"))
             {
               entry.Kind = "Singleton";
             }
             else if (qualifiedName.ToLower().Equals("function-import"))
             {
               entry.Kind = "FunctionImport";
             }

             entries.Add(entry);
           }
         }
       }
       catch (System.Exception ex)
       {
         error = ex;
       }
     }

   public void j(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
     {
       try
       {
         // The path is tested before it is shortened, while it still ends in /title. This
         // assignment runs even after an error; the shortening below does not, but text is always
         // cleared.
         string path = currentPath.ToLower();
         if (path.Equals("/service/workspace/collection/title") || path.Equals("/service/workspace/singleton/title") || path.Equals("/service/workspace/function-import/title"))
         {
           ServiceEntry entry = (ServiceEntry)entries.F();
           entry.Name = text;
         }

         if (error == null)
         {
           currentPath = yqw.R(currentPath, 0, currentPath.LastIndexOf('/'));
         }
       }
       catch (System.Exception ex)
       {
         error = ex;
       }
       text = "";
     }

   /// <summary>
   /// A named JSON member extends currentPath. An unnamed start at /json/value or
   /// /json/d/entitysets begins a new entry, matching the OData value array and the d/EntitySets
   /// list.
   /// </summary>
   public void ry(string name)
     {
       try
       {
         if (error == null)
         {
           if (!name.Equals(""))
           {
             currentPath = currentPath + "/" + name;
           }

           if ((currentPath.ToLower().Equals("/json/value") || currentPath.ToLower().Equals("/json/d/entitysets")) && name.Equals(""))
           {
             ServiceEntry entry = new ServiceEntry();
             entries.Add(entry);
           }
         }
       }
       catch (System.Exception ex)
       {
         error = ex;
       }
     }

   public void rm(string name)
     {
       try
       {
         ServiceEntry entry;
         // Inside /json/value/, the name, kind and url members fill the entry from entries.F()
         // with T(ytj.Nv(text)), and a relative url is prefixed with cra first.
         if (currentPath.ToLower().StartsWith("/json/value/"))
         {
           entry = (ServiceEntry)entries.F();
           if (currentPath.ToLower().Equals("/json/value/name"))
           {
             entry.Name = T(ytj.Nv(text));
           }
           else if (currentPath.ToLower().Equals("/json/value/kind"))
           {
             entry.Kind = T(ytj.Nv(text));
           }
           else if (currentPath.ToLower().Equals("/json/value/url"))
           {
             string url = T(ytj.Nv(text));
             if (!url.StartsWith("http"))
             {
               url = cra + url;
             }
             entry.Href = T(ytj.Nv(url));
           }
         }
         else if (currentPath.ToLower().Equals("/json/d/entitysets") && name.Equals(""))
         {
           entry = (ServiceEntry)entries.F();
           entry.Name = T(ytj.Nv(text));
           entry.Href = cra + entry.Name;
         }

         // Only named ends shorten the path, mirroring ry, which extends it only for named starts.
         if (error == null && !name.Equals(""))
         {
           currentPath = yqw.R(currentPath, 0, currentPath.LastIndexOf('/'));
         }
       }
       catch (System.Exception ex)
       {
         error = ex;
       }
       text = "";
     }

   public void oc(int code, string value)
     {
     }

   public void tf(string name, int code, string value)
     {
     }

   public void ol(int code, string value)
     {
     }

   public void oA(string name, string value)
     {
     }

   public void op(string name, bool[] values)
     {
     }

   public void A(string name, string publicId, string systemId, string baseUri, string notation, bool isParameter)
     {
     }

   public void tI(string name, int code, string value)
     {
     }

   /// <summary>
   /// Does nothing once error is set. Otherwise it passes ytj.Ny's result to output.Ht and records
   /// any exception instead of throwing.
   /// </summary>
   private void WriteValue(string name, string value)
     {
       try
       {
         if (error == null)
         {
           value = ytj.Ny(value);
           output.Ht(name, value);
         }
       }
       catch (System.Exception ex)
       {
         error = ex;
       }
     }

   /// <summary>
   /// Like WriteValue: skipped after an error, and a failure of output.fl is recorded rather than
   /// thrown.
   /// </summary>
   private void EndRow()
     {
       try
       {
         if (error == null)
         {
           output.fl();
         }
       }
       catch (System.Exception ex)
       {
         error = ex;
       }
     }

   /// <summary>
   /// Insertion by Name with culture-sensitive string.CompareTo. Each entry goes to sorted.K at the
   /// first position whose name compares strictly greater, otherwise it is added at the end, so
   /// equal names keep their document order.
   /// </summary>
   private yrP SortByName(yrP source)
     {
       yrP sorted = new yrP();

       for (int index = 0; index < source.q(); index++)
       {
         ServiceEntry entry = (ServiceEntry)source.v(index);
         string name = entry.Name;
         bool inserted = false;
         for (int position = 0; position < sorted.q(); position++)
         {
           ServiceEntry current = (ServiceEntry)sorted.v(position);
           if (name.CompareTo(current.Name) < 0)
           {
             sorted.K(entry, position);
             inserted = true;
             break;
           }
         }

         if (!inserted)
         {
           sorted.Add(entry);
         }
       }

       return sorted;
     }

     /// <summary>
     /// Keeps the text after the first ':', so atom:title becomes title; a name without ':' is
     /// returned unchanged.
     /// </summary>
     private string StripPrefix(string name)
     {
       if (name.IndexOf(':') != -1)
       {
         return yqw.x(name, name.IndexOf(':') + 1);
       }
       return name;
     }
   }
}
