/*
 * Loads object and field descriptions for a list of object names through the metadata API, in
 * parallel batches of ten. Pc caches two maps in the context, so a later call finds them and
 * returns at once. Otherwise it queues one xVc worker per batch on an IcQ pool, and the workers
 * fill the shared maps. The pool reports back through Nb and E, which count finished batches. Pc
 * waits on that count and then throws the recorded error, if any. x and u read the maps with
 * lower-cased object names.
 */
using System;
using rfo230H;

namespace rfo230H {
internal class xVM : xJP, VI, yx {
   private readonly IcB<string> objectNames;

   internal static byte[] kr;
   private System.Exception error = null;
   private AcR<string, string> objectDescriptions = new AcR<string, string>();
   private AcR<string, AcR<string, string>> columnDescriptions = new AcR<string, AcR<string, string>>();
   private int completedCount = 0;
   public xVM(IcB<string> objectNames) {
      this.objectNames = objectNames;
   }
   public void Pc(AVM context) {
      int batchCount;
      int start;
      int end;
      IcB<string> batch;
      xRV input;
      agw = context;
      this.objectDescriptions = (AcR<string, string>)xPB.S(agw, "ObjectDescriptionsMap");
      this.columnDescriptions = (AcR<string, AcR<string, string>>)xPB.S(agw, "ColumnDescriptionsMap");
      // When both maps are already cached, the descriptions were loaded earlier in this context
      // and nothing is fetched.
      bool check = this.objectDescriptions == null || this.columnDescriptions == null;
      if (!check) {
         return;
      }
      this.objectDescriptions = new AcR<string, string>();
      this.columnDescriptions = new AcR<string, AcR<string, string>>();
      // The empty maps are stored before loading, so the workers and later callers share the same
      // instances.
      xPB.F(agw, "ObjectDescriptionsMap", (object)this.objectDescriptions);
      xPB.F(agw, "ColumnDescriptionsMap", (object)this.columnDescriptions);
      check = !Ec.DA(agw.yE("sessionid"));
      if (!check) {
         x(agw);
      }
      // Without metadataServerUrl, the endpoint comes from serverurl with '/c/' replaced by '/m/'.
      check = !Ec.DA(agw.yE("metadataServerUrl"));
      if (!check) {
         dla = agw.yE("sessionid");
         dlb = Ec.Mc(Ec.IV(agw.yE("serverurl"), y), "/c/", "/m/");
      } else {
         dla = agw.yE("sessionid");
         dlb = agw.yE("metadataServerUrl");
      }
      // Pool size comes from MaxThreads, with 5 as the default.
      IcQ pool = new IcQ(this, Ec.Ik(agw.yE("MaxThreads"), 5));
      try {
         // Example: 23 names give batches 0–9, 10–19 and 20–22, so batchCount ends at 3.
         for (batchCount = 0, start = 0; start < objectNames.Kw(); start = end) {
            batch = new IcB<string>();	
            for (end = start; end < start + 10 && end < objectNames.Kw(); end++) {
               batch.Add(this.objectNames.lZ(end));
            }
            input = agw.ir();
            Ec.QY(agw.iX(), input, false);
            pool.B(new xVc(batchCount++, agw, input, dlb, dla, batch, this.objectDescriptions, this.columnDescriptions));
         }
         // Polls every 20 until each queued batch has called Nb or E. With no names, the loop runs
         // once and exits.
         do {
            Ec.I(new object(), 20);
         } while (this.completedCount < batchCount);
         if (this.error != null) {
            throw new os("", Ec.tt(this.error));
         }
      } finally {
         pool.C();
      }
   }
   public string x(string objectName) {
      objectName = objectName.ToLower();
      string description = this.objectDescriptions.W(objectName);
      return description;
   }
   public string u(string objectName, string columnName) {
      objectName = objectName.ToLower();
      string description;
      // Column names are used as given; only the object name is lower-cased.
      bool missing = !this.columnDescriptions.ContainsKey((object)objectName);
      if (!missing) {
         description = this.columnDescriptions.W(objectName).W(columnName);
      } else {
         description = null;
      }
      return description;
   }
   public string gy() {
      string result = null;
      return result;
   }
   public void NX(IBQ task) {
   }
   public void NK(IBQ task) {
   }
   public void Nb(IBQ task) {
   }
   public void NK(IBQ task, yy worker) {
   }
   public void Nb(IBQ task, yy worker) {
      System.Threading.Interlocked.Increment(ref this.completedCount);
   }
   public void E(IBQ task, yy worker, System.Exception ex) {
      System.Threading.Interlocked.Increment(ref this.completedCount);
      // Only the latest failure is kept; Pc rethrows its message after all batches finish.
      this.error = ex;
   }
}
}
