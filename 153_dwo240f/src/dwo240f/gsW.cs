/*
 * Runs a query operation and writes its rows to the context output. Exec builds the query either
 * from the item's "query" attribute, parsed and bound by p, or from the "query", "parameters" and
 * "queryid" context objects. It executes the query through the data-access object, or through the
 * object beneath it when DM returns one. F maps column names to indexes, pushes one schema item
 * per column unless paging, and writes each row as a record. A next-page token stored by AL goes
 * into an extra "rows@next" slot.
 */
using System;
using MelmeTro;


namespace dwo240f
{
   internal sealed class gsW : RSBOperation, hT
   {
      private bool isPaging = false;
      private string nextPageToken;
      /// <summary>
      /// Stays hk.N unless the "connection" context object is an fk, in which case it is replaced
      /// by that object's WB().
      /// </summary>
      private hk valueFormatter = hk.N;

      public gsW()
      {
      }

      public string Info()
      {
         String result = "";
         return result;
      }
      public void Exec(RSBContext context)
      {
         RSBItem item = context.GetInputItem();
         string queryText = item.GetAttr("query");
         gZr query = p(context, queryText);
         DJC request;
         string nextPage = context.GetInput("rows@next");
         DJu parameters;
         if( context.GetObject("connection") is fk ) {
            this.valueFormatter = ((fk)context.GetObject("connection")).WB();
         }
         parameters = new DJu();
         // When no "query" attribute is given, the query comes from the context. If that is also
         // missing, Exec returns without producing any output.
         if( query == null ) {
            query = (gZr)context.GetObject("query");
            if( query == null ) {
               return;
            }
            parameters = (DJu)context.GetObject("parameters");
            string queryId = (string)context.GetObject("queryid");
            request = new DJC(query, query.b() == null ? 4 : 1, queryId);
            DPL<string, Object> attributes = new DPL<string, Object>();
            request.Mu(attributes);
            // Copies every item attribute into the request attributes. An attribute with several
            // values becomes a string array: "x" with values "a" and "b" is stored as {"a","b"}. A
            // single value is stored as a string.
            string[] names = item.ListAttrs();
            for( int j = 0; j < names.Length; j++ ) {
               string name = names[j];
               Object value;
               int count = item.GetAttrCount(name);
               if( count > 1 ) {
                  string[] values = new string[count];
                  for( int index = 0; index < count; index++ ) {
                     values[index] = item.GetAttr(name, index);
                  }
                  value = values;
               } else {
                  value = item.GetAttr(name);
               }
               attributes.e(name, value);
            }
            // A non-empty "rows@next" input is passed on as a DJA. It also sets isPaging, which
            // makes F skip the schema items.
            if( nextPage != null && nextPage.Length > 0 ) {
               attributes.e("rows@next", new DJA(nextPage));
               isPaging = true;
            }
         } else {
            // Here parameters stays the fresh empty DJu, since p has already applied the context
            // "parameters" through IO.U.
            request = new DJC(query, query.b() == null ? 4 : 1);
         }
         if( query != null ) {
            MD dataAccess = (MD)context.GetObject("dataaccess");
            kY command = null;
            Bs reader = null;
            try {
               MD parent;
               // When dataAccess is a gsV, DM returns the wrapped object, so these calls skip
               // gsV's t calls and retry logic.
               if( (parent = dataAccess.DM()) != null ) {
                  command = parent.JE(request);
                  reader = parent.gB(command, parameters, 0);
               } else {
                  command = dataAccess.JE(request);
                  reader = dataAccess.gB(command, parameters, 0);
               }
               // Hands this operation to the reader's WL; nextPageToken itself is set only by AL.
               reader.WL(this);
               F(context, reader);
            } catch (System.Exception ex) {
               // Any failure becomes an RSBException tagged "ExecOperation". The finally block
               // still calls Vh on the reader and OM on the command and ignores errors from both.
               throw new RSBException("ExecOperation", LA.hx(ex), ex);
            } finally {
               if( reader != null ) {
                  try {
                     reader.Vh();
                  } catch (System.Exception) { }
               }
               if( command != null ) {
                  try {
                     command.OM();
                  } catch (System.Exception) { }
               }
            }
         }
      }

      public void F(RSBContext context, Bs reader)
      {
         JAC columnIndexes = new JAC();
         DDW[] columns = reader.VZ();
         if( columns == null ) {
            return;
         }
         for( int i = 0; i < columns.Length; i++ ) {
            DDW column = columns[i];
            // Columns are keyed by the lowercased BE() name, falling back to U() when BE() is
            // null.
            String columnName = column.BE() != null ? column.BE() : column.U();
            columnIndexes.j(columnName.ToLower(), (Object)((int)i));
         }
         // The token slot comes right after the last column; with three columns, "rows@next" maps
         // to index 3.
         columnIndexes.j("rows@next", (Object)((int)columns.Length));
         // Schema items are pushed only on the first page. A request that carried a "rows@next"
         // input gets rows only.
         if( !isPaging ) {
            for( int i = 0; i < columns.Length; i++ ) {
               DDW column = columns[i];
               context.SetOutput("Ordinal", System.Convert.ToString(i));
               context.SetOutput("@isschema", "true");
               context.SetOutput("IsKey", column.sq() ? "true" : "false");
               context.SetOutput("NumericScale", System.Convert.ToString(column.t()));
               context.SetOutput("NumericPrecision", System.Convert.ToString(column.p()));
               context.SetOutput("ColumnSize", System.Convert.ToString(column.j()));
               context.SetOutput("DataTypeName", gWf.EM(column.b()));
               context.SetOutput("Description", column.sR());
               context.SetOutput("IsAutoIncrement", column.sA() ? "true" : "false");
               context.SetOutput("BaseCatalogName", column.G());
               context.SetOutput("BaseSchemaName", column.R());
               context.SetOutput("BaseTableName", column.w());
               context.SetOutput("TableName", column.Bq());
               context.SetOutput("BaseColumnName", column.U());
               context.SetOutput("ColumnName", column.BE());
               context.PushItem();
            }
         }
               
         // This cast requires the context object to implement JJs as well as RSBContext.
         JJs scriptContext = (JJs)context;
         JWW output = scriptContext.j();
         JAL row = null;
         bool tokenWritten = false;
         while( reader.VX() ) {
            row = new JAL(columnIndexes.Q());
            row.y(columnIndexes.Q());
            for( int i = 0; i < columns.Length; i++ ) {
               // Non-string values are formatted by valueFormatter.Aq, while strings are stored as
               // they are.
               Object value = reader.DY(i, 16);
               if( !(value is string) ) {
                  row.o(i, valueFormatter.Aq(value));
               } else {
                  row.o(i, (string)value);
               }
            }
            // The token is checked for each row, so it lands in the first row read after AL has
            // supplied it, and it is written only once.
            if( !tokenWritten && nextPageToken != null ) {
               row.o((int)columnIndexes.S("rows@next"), nextPageToken);
               tokenWritten = true;
            }
            JWq record = new JWq(false, columnIndexes, row, (JAL)null);
            JJY entry = new JJY((string)null, record);
            output.XM(entry);
         }
         // If the token appeared only after the last row was read, it is set on that last row
         // object, which has already been passed to output.
         if( !tokenWritten && nextPageToken != null && row != null ) {
            row.o((int)columnIndexes.S("rows@next"), nextPageToken);
         }
      }

      /// <summary>
      /// Returns null for text that LA.Gh accepts, so Exec falls back to the context objects. A
      /// parse result with no b() but a j() error throws that error's message. Otherwise, the
      /// context "parameters" are bound into the query through IO.U.
      /// </summary>
      private static gZr p(RSBContext context, string text)
      {
         if (LA.Gh(text)) {
            return null;
         }
         gZr query = gZr.U(text);
         if (query.b() == null && query.j() != null) {
            throw new RSBException("", LA.hx(query.j()));
         }
         try {
            DJu parameters = (DJu)context.GetObject("parameters");
            IO.U(query, parameters, Dsr.A);
         } catch (System.Exception ex) {
            throw new RSBException("ExecOperation", LA.hx(ex), ex);
         }
         return query;
      }

      public void AE(object state)
      {
      }

      public void AL(DJA token)
      {
         nextPageToken = token.n();
      }
   }
}
