/*
 * Serves rows through one of two providers, a direct one and a paged one, and forwards each call
 * to whichever useDirect selects. Both providers get this object as their "pageprovider". When the
 * paged provider carries bpx settings, pages are requested as "CLIENTPAGE=offset:count" strings,
 * and the offset advances with each request until a row cap is reached. Each batch from EV is then
 * filtered so that rows whose key values appeared in the previous batch are removed, with key
 * columns resolved once from the paged provider's statement.
 */
namespace dwo240f {
using MelmeTro;
using System;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Security.Cryptography;
internal sealed class gJh : gDf, gDZ, qM {
   /// <summary>
   /// Offset sent with the next page request; each request advances it by the count it asked for.
   /// </summary>
   private int nextOffset;
   private int pageSize;
   /// <summary>
   /// Set when every page slot is already filled; EV retries the request after its next fetch.
   /// </summary>
   private bool pagePending;
   private gOL directProvider = null;
   private gOL pagedProvider;
   /// <summary>
   /// A value of zero or less means no cap on requested rows.
   /// </summary>
   private int maxRows = -1;
   /// <summary>
   /// Rows checked at each end of a batch: half at the start and half at the end.
   /// </summary>
   private int duplicateCheckCount;
   /// <summary>
   /// Total rows requested so far, counted against maxRows.
   /// </summary>
   private int fetchedRows = 0;
   private System.Exception lastError;
   private bool useDirect = false;
   private bool hasPaging = false;
   private static readonly string ClientPagePrefix = "CLIENTPAGE=";
   public static readonly string w = "CUSTOM:";
   private static readonly int DefaultDuplicateCheckCount = 100;
   private gEA<string> keyColumns;
   private fk connection;
   /// <summary>
   /// Keys of the rows checked in the previous batch; rows in the current batch that match one of
   /// these are removed.
   /// </summary>
   private DPL<string, string> previousKeys;
   /// <summary>
   /// Stays null until EV runs LoadKeyColumns with the paged provider selected.
   /// </summary>
   private DPL<string, XM> keyInfo;

   public gJh (fk conn, gOL direct, gOL paged) {
      this.nextOffset = 0;
      this.pageSize = -1;
      this.directProvider = direct;
      this.directProvider.D.SetObject("pageprovider", (object)this);
      this.pagedProvider = paged;
      this.pagedProvider.D.SetObject("pageprovider", (object)this);
      this.connection = conn;
      this.previousKeys = new DPL<string, string>();
      // LA.LQ is given DefaultDuplicateCheckCount as the fallback for the connection's
      // DUPLICATECHECKCOUNT setting.
      this.duplicateCheckCount = LA.LQ(this.connection.Wu("DUPLICATECHECKCOUNT"), DefaultDuplicateCheckCount);
      if (paged.bpx != null) {
         this.pageSize = paged.bpx.c();
         this.nextOffset = paged.bpx.l();
         this.maxRows = paged.bpx.b();
         this.hasPaging = true;
         // When bpx.G() holds, the first pages are requested here, before any request reaches DX.
         if (paged.bpx.G()) {
            this.RequestPages(this.pagedProvider);
         }
      }
   }

   public void DX (string a) {
      if (LA.Gh(a)) {
      } else {
         // A request starting with "CUSTOM:" goes to the paged provider only when paging is set up
         // and bpx.x() holds. Any other request on the paged path is not forwarded; it only
         // triggers page requests.
         if (this.hasPaging && this.pagedProvider.bpx.x() && LA.oY(a, w, true)) {
            this.pagedProvider.DX(JqD.H(a, w.Length));
         } else {
            if (this.useDirect) {
               this.directProvider.DX(a);
            } else {
               this.RequestPages(this.pagedProvider);
            }
         }
      }
   }

   public void Eg () {
      this.directProvider.Q();
      this.directProvider.Eg();
      this.pagedProvider.Eg();
   }

   public bool ED () {
      return this.useDirect ? this.directProvider.ED() : this.pagedProvider.ED();
   }

   public string EJ () {
      return this.useDirect ? this.directProvider.EJ() : this.pagedProvider.EJ();
   }

   public gEA<MelmeTro.RSBItem> EV () {
      gEA<MelmeTro.RSBItem> items;
      try {
         items = this.useDirect ? this.directProvider.EV() : this.pagedProvider.EV();
      } catch (MelmeTro.RSBException ex) {
         // Only gJT errors are absorbed, and only while ThrowsKeyNotFound is off. After such an
         // error EV tries the next fetch if ED() reports more; otherwise it returns an empty list
         // and keeps the error for EA.
         if (!LA.TM(ex, typeof(gJT)) || this.connection.Jg("ThrowsKeyNotFound", false)) {
            throw;
         }

         if (this.ED()) {
            return this.EV();
         } else {
            items = new gEA<MelmeTro.RSBItem>();
            this.lastError = ex;
         }
      }

      // Key columns are looked up once, after the first paged fetch.
      if (this.keyInfo == null && !this.useDirect) {
         this.LoadKeyColumns();
      }

      if (this.pagePending) {
         this.pagePending = false;
         this.RequestPages(this.useDirect ? this.directProvider : this.pagedProvider);
      }

      this.RemoveDuplicates(items);
      return items;
   }

   public gEA<MelmeTro.RSBItem> EW () {
      return this.useDirect ? this.directProvider.EW() : this.pagedProvider.EW();
   }

   public XM EO () {
      return this.useDirect ? this.directProvider.EO() : this.pagedProvider.EO();
   }

   public System.Exception EA () {
      return this.lastError;
   }

   private void RequestPages (gOL provider) {
      // The lock on the page list keeps the free-slot count and the requests made from it
      // consistent. For example, with bpz 4 and one entry in D, three pages are requested.
      if (this.pagedProvider is gOM) {
         gOM pagedList = (gOM)provider;
         bool lockTaken = false;

         try {
            System.Threading.Monitor.Enter(pagedList, ref lockTaken);
            int missing;
            if ((missing = pagedList.bpz - pagedList.D.Count) > 0) {
               for (int i = 0; i < missing; ++i) {
                  this.RequestPage(provider);
               }
            } else {
               this.pagePending = true;
            }
         } finally {
            if (lockTaken) {
               System.Threading.Monitor.Exit(pagedList);
            }

         }
      } else {
         this.RequestPage(provider);
      }
   }

   private void RequestPage (gOL provider) {
      // For example, with pageSize 50, maxRows 120 and 100 rows fetched, count is 20. The request
      // then becomes "CLIENTPAGE=100:20" if nextOffset is 100, and any later count is 0, so
      // nothing more is sent.
      int count = this.maxRows > 0 ? Math.Min(this.pageSize, this.maxRows - this.fetchedRows) : this.pageSize;
      if (count > 0) {
         string request;
         provider.DX(request = LA.EV(ClientPagePrefix + "{0}:{1}", new string[]{Convert.ToString(this.nextOffset), Convert.ToString(count)}));
         this.nextOffset += count;
         this.fetchedRows += count;
      }
   }

   private void LoadKeyColumns () {
      gYX statement;
      // Only a gZh statement is examined, and only while the connection's Bv() is false.
      if ((statement = this.pagedProvider.M.BM().b()) is gZh && !this.connection.Bv() && statement != null) {
         this.keyInfo = this.connection.WY(statement);
         JAN keys = this.keyInfo.w();
         bool complete = true;

         while (keys.Tq() && complete) {
            string key = (string)keys.TA();
            XM columns = this.keyInfo.S(key);
            JAM<string> keyNames = new JAM<string>();

            for (int i = 0; i < columns.c(); ++i) {
               if (columns.XP(i)) {
                  if (this.keyColumns == null) {
                     this.keyColumns = new gEA<string>();
                  }

                  keyNames.Add((string)columns.w(i));
               }
            }

            for (int i = 0; i < keyNames.TA(); ++i) {
               bool found = false;
               string name = (string)keyNames.Pk(i);
               gXL<gXg> fields = statement.uu();

               for (int j = 0; j < fields.v(); ++j) {
                  gXg field = fields.e(j);
                  // A DsC field matches any key name. A ghM field matches when LA.NL holds for its
                  // R(), and if js((DDP)136) holds the name is replaced by the field's K().
                  if (field is DsC) {
                     found = true;
                  } else if (field is ghM && LA.NL(name, field.R())) {
                     if (this.connection.js((DDP)136)) {
                        keyNames.EM(field.K(), i);
                        name = (string)keyNames.Pk(i);
                     }

                     found = true;
                     break;
                  }
               }

               // One unmatched name clears keyColumns, which turns off duplicate removal entirely.
               if (!found) {
                  this.keyColumns = null;
                  complete = false;
                  break;
               }

               this.keyColumns.Add(name);
            }
         }
      }
   }

   private void RemoveDuplicates (gEA<MelmeTro.RSBItem> items) {
      if (this.keyColumns != null && items != null && this.duplicateCheckCount > 0) {
         int index;
         DPL<string, string> currentKeys = new DPL<string, string>();
         // With duplicateCheckCount 100 and 80 rows, rows 0 to 49 are checked first, then rows 30
         // to 79. With 20 rows the first loop covers all of them and the second is skipped,
         // because 50 exceeds 20.
         for (index = 0; index < items.Lq() && index < this.duplicateCheckCount / 2; ++index) {
            int count = items.Lq();
            this.CheckDuplicate(items, index, currentKeys);
            if (items.Lq() < count) --index;
         }

         if ((index = this.duplicateCheckCount / 2) <= items.Lq()) {
            index = items.Lq() - index;
         }

         for (; index < items.Lq(); ++index) {
            int count = items.Lq();
            this.CheckDuplicate(items, index, currentKeys);
            if (items.Lq() < count) --index;
         }

         // Only repeats from the immediately preceding batch are removed.
         this.previousKeys = currentKeys;
      }
   }

   private void CheckDuplicate (gEA<MelmeTro.RSBItem> items, int index, DPL<string, string> currentKeys) {
      MelmeTro.RSBItem item = items.EN(index);
      // Rows whose @isschema attribute is true are never checked or removed.
      if (!LA.LS(item.GetAttr("@isschema"), false)) {
         bool hasKey = false;
         JqO keyBuilder = new JqO();
         string value;

         for (int i = 0; i < this.keyColumns.Lq(); ++i) {
            // Each key value is prefixed with its length; a row whose key values are all empty is
            // never removed.
            if (!LA.Gh(value = item.GetAttr(this.keyColumns.EN(i)))) {
               hasKey = true;
            }
            // For example, the values "ab" and "c" give "2:ab1:c", which keeps them apart from "a"
            // and "bc". A null value adds "0:".
            keyBuilder.Pu((value == null ? 0 : value.Length) + ":" + value);
         }

         if (hasKey) {
            if (this.previousKeys.ContainsKey(value = keyBuilder.ToString())) {
               // Removing the row shifts the following rows down one place; the caller then
               // checks the same index again.
               items.Remove(item);
            } else {
               currentKeys.e(value, value);
            }
         }
      }
   }
}
}
