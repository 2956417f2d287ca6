/*
 * Carries out an insert in two steps, InitializeInsert and then SaveRecords. SaveRecords looks for
 * a source command, which exists only for an InsertCommand. If there is one, Location and Store
 * are set from it, and OnInserted gets the InsertRecord from Store.G, or null when ch.Qk(Location)
 * holds. If there is none, the subclass's LoadDefault runs. When cve is set, w gets cva, cvb and
 * the method before h is called. Records then go through nc.J when Store is set; otherwise
 * EntryProcessor.d gets the count of cvf, or 1 for a bulk insert with an empty cvf.
 */
using System;
using evdefen.core;
using evdefen.fs;
using evdefen.odbc;
using cloudmodel;
using DataProviderSettings;
namespace DataProviderSettings
{
   internal abstract class InsertOperation
   : ProviderOperation, IHandler, IPathProvider, IInsertOperation
   {
      protected internal DbSession Store;
      protected internal string Location;
      protected internal IndexedStringList<IValueTree> Records = new IndexedStringList<IValueTree>();
      protected internal ColumnInfo[] Columns = null;
      protected internal bool IsBulk = false;
      
      public virtual void Execute(IEntryTree b)
      {
         InitializeInsert(b);
         SaveRecords();
      }
      
      public virtual void InitializeInsert(IEntryTree b)
      {
         Pz(b);
         cvb = "/";
         base.W = "post";
      }
      
      public virtual void SaveRecords()
      {
         CommandBase b = this.ResolveCommand(V);
         InsertRecord e;
         bool l = b == null;
         if (!l)
         {
            Location = b.G();
            Store = G.GetCommandBuilder();
            try
            {
               // A failure from Store.G is rethrown as DataAccessException, so OnInserted is not
               // reached.
               e = ch.Qk(Location) ? null : Store.G(new ClientInfo(Location));
            }
            catch (Exception k)
            {
               throw new DataAccessException(ErrorHelper.S(k));
            }
            OnInserted(e);
         }
         else
         {
            LoadDefault();
         }
         l = cve != null;
         if (l)
         {
            w.MT(cva);
            w.J(cvb);
            w.d(base.W);
            this.h(cve, H, this, w);
         }
         l = Store != null;
         if (l)
         {
            nc.J(Columns, Store, this.Records);
         }
         else
         {
            l = cvf.sB() <= 0;
            if (!l)
            {
               EntryProcessor.d(j, cvf.sB());
               EntryProcessor.O(j, cvf);
            }
            else
            {
               l = !IsBulk;
               if (!l)
               {
                  EntryProcessor.d(j, 1);
               }
            }
         }
      }
      
      /// <summary>
      /// Returns null for anything but an InsertCommand, which sends SaveRecords down the
      /// LoadDefault branch.
      /// </summary>
      public virtual CommandBase ResolveCommand(ParsedStatement b)
      {
         CommandBase e = b.GetStatement();
         CommandBase k;
         bool l = !(e is InsertCommand);
         if (!l)
         {
            k = b.AsQueryStatement().J();
         }
         else
         {
            k = null;
         }
         return k;
      }
      
      public abstract void LoadDefault();
      
      /// <summary>
      /// Must be overridden: SaveRecords calls it whenever a source command exists, even when the
      /// record is null.
      /// </summary>
      public virtual void OnInserted(InsertRecord b)
      {
         throw new ProviderException("Generic Insert", "You must override this method.");
      }
      
      public virtual void InsertRecord(IValueTree b)
      {
         throw new ProviderException("Generic Insert", "You must override this method.");
      }
      
      public virtual void AddItem(IValueTree b)
      {
         // Records reach InsertRecord only while Store is non-null; otherwise OnRecordSkipped
         // handles them.
         bool e = Store == null;
         if (!e)
         {
            InsertRecord(b);
         }
         else
         {
            OnRecordSkipped(b);
         }
      }
      
      public virtual void OnRecordSkipped(IValueTree b)
      {
         j.Pg();
      }
      
      public string GetDescription()
      {
         string b = null;
         return b;
      }
      
      protected InsertOperation()
      {
      }
   }
}
