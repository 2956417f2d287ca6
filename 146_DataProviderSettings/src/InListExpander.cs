/*
 * Splits one SELECT request into several requests, each covering part of an IN list, when
 * InListValues has an entry under CurrentKey. Expand returns null for passthrough connections, for
 * non-SELECT statements, and when no request was built. Otherwise it collects the statement's
 * column conditions into Columns, calls Initialize, and then builds one cloned and rewritten
 * statement per value entry. Requests, InListValues and Columns are cleared before Expand returns,
 * including when rewriting throws.
 */
using System;
using evdefen.core;
using evdefen.fs;
using cloudmodel;
using DataProviderSettings;
namespace DataProviderSettings
{
   internal abstract class InListExpander : IBucketSource
   {
      protected internal IDataSource Source;
      protected internal string CurrentKey;

      public CommandRequest[] Expand(SageConnection a, CommandRequest b)
      {
         ParsedStatement e;
         CommandRequest[] g, j;
         if (a.IsQueryPassthrough()) j = null;
         else {
            Source = a;
            e = b.L();
            g = null;
            if (e.GetKind() == ParameterKind.Select)
            {
               CurrentKey = e.GetStatement().G().ToLower();
               try
               {
                  CollectFilters((ParsedStatement)e.Clone());
                  // Initialize runs after Columns has been filled and before requests are built,
                  // so an override can read the collected conditions and set InListValues and
                  // BatchSize.
                  Initialize();
                  BuildRequests(b);
                  // The requests are copied into the returned array before they are cleared; the
                  // finally block clears them again on every exit.
                  if (requests.sB() > 0) { g = requests.R(typeof(CommandRequest)); requests.Clear(); }
               }
               finally
               {
                  // Clearing here leaves the instance empty for the next Expand call, even after a
                  // rewrite failure.
                  requests.Clear();
                  InListValues.Clear();
                  Columns.Clear();
               }
            }
            j = g;
         }
        return j;
      }
      
      /// <summary>
      /// Looks at the columns listed under CurrentKey in order and expands only the first column
      /// whose list, filled by nc.i or nc.L, has entries. Each entry gets its own clone of the
      /// statement, rewritten by SqlFilterRewriter. Example: columns A and B, where A yields
      /// nothing and B yields two entries, give two requests for B.
      /// </summary>
      private void BuildRequests(CommandRequest a)
      {
         ParsedStatement b = a.L();
         Expression e;
         string g;
         RowList<string> j;
         string k;
         SqlFilterRewriter l;
         ParsedStatement m;
         if (HasInListValues(CurrentKey))
         {
            e = b.AsSelectModel().sQ();
            if (e != null)
            {
               string[] columnNames = InListValues.L(CurrentKey);
               for (int index = 0; index < columnNames.Length; index++)
               {
                  g = columnNames[index];
                  j = new RowList<string>();
                  // BatchSize starts at -1, so the nc.L path is used unless Initialize sets a
                  // positive value.
                  if (BatchSize > 0)
                  {
                     nc.i((EntityLink)e, j, g, BatchSize);
                  }
                  else
                  {
                     nc.L((EntityLink)e, j, g);
                  }
                  if (j.sB() > 0)
                  {
                     ColumnEnumerator<string> values = j.k();
                     try
                     {
                        while (values.MoveNext())
                        {
                           k = values.Current;
                           try
                           {
                              l = new SqlFilterRewriter(g, k, BatchSize);
                              m = (ParsedStatement)b.Clone();
                              l.v(m);
                              requests.Add(new CommandRequest(m, 1));
                           }
                           catch (Exception ex)
                           {
                              // Any rewrite failure stops the loop and propagates out of Expand as
                              // ProviderException, after the finally blocks have cleared the
                              // state.
                              throw new ProviderException("", ch.WA(ex));
                           }
                        }
                     }
                     finally
                     {
                        if (values != null)
                        {
                           ((IDisposable)values).Dispose();
                        }
                     }
                     // Returning here means later columns are never visited once one column has
                     // produced requests.
                     return;
                  }
               }
            }
         }
      }
      
      private bool HasInListValues(string a)
      {
         bool b = InListValues.ContainsKey(a);
         return b;
      }
      
      /// <summary>
      /// Uses the collecting form of SqlFilterRewriter, which records each column-versus-value
      /// condition into Columns under the lower-cased column name.
      /// </summary>
      private void CollectFilters(ParsedStatement a)
      {
         SqlFilterRewriter b = new SqlFilterRewriter(Columns);
         try
         {
            b.v(a);
         }
         catch (Exception e)
         {
            throw new ProviderException("", ch.WA(e));
         }
      }
      
      public abstract void Initialize();
      protected internal ColumnMap<string, string[]> InListValues = new ColumnMap<string, string[]>();
      protected internal ColumnMap<string, FilterValue> Columns = new ColumnMap<string, FilterValue>();
      protected internal int BatchSize = -1;
      private RowList<CommandRequest> requests = new RowList<CommandRequest>();
      
      protected InListExpander()
      {
      }
   }
}
