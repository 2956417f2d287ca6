namespace dlo150p {

using System;

// The rsb:cache tag caches the results of the script it wraps.
//
// The cached results are invalidated when the duration expires, or when the dependency
// files or the script itself have been modified more recently than the cache file.
//
// Attributes
//    duration   number           Specifies how many minutes the cached results stay valid.
//    file       {expression}     The path to place cached results.
//    key        {expression}     The name of the object in the cache.
//    dependency {expression}     A comma delimited list of files that if modified
//                                should force a refresh of the cached results.
//    priority   Low, BelowNormal, Normal, AboveNormal, High or NotRemovable.
//    update     {expression}     When true, the cache file is not read and the results
//                                are refreshed.
//    format     rss or sqlite    The format of the cached data.
//    table      string           The table name used with the sqlite format.
//
// Either a file or a key must be specified. With a file, a duration or a dependency
// is required.
//
// Returns 
//   Any results of its body.
//
internal sealed class CaS : Cot {

   Cxe    body;           // The body script creating the data to be cached or served from the cache.
   CoZ    fcache = null;  // The writer receiving the data to be cached.
   String grp    = "default";
   internal long bun = -1;                // The number of minutes to cache the data for.
   CJa    file   = null;  // The expression giving the cache file name.
   CJa    key    = null;  // The key name of the object stored in the cache.
   CJa    dependency = null;
   CJa    update = null;
   String outl = null;    // The resolved path of the cache file.
   String fmtStr = null;  // The table name when the format is sqlite.
   String keyname = null; // The name of the object as it is stored in the cache.
   public bool  x = true;
   bool   cached   = false;
   int    format   = 0;   // Zero (0) for RSS and one (1) for Sqlite3
   
   public CaS(Cxe buff)
      : base() {
      body = buff;

      ChG.S(body.t());
      if  (!body.t().F().Equals("script")) {throw new Cad("rsb:cache", "Only results of a script can be cached, rsb:cache cannot be a child of " + body.t().S() + ".", body);}
      for (ListEnumerator enu = body.cpf.L(); enu.jW(); ) {
         Cxh current = (Cxh)enu.ji();
         String name = current.r();
         String value = current.X();
         if      (name.Equals("duration")) {
            // The value is whole minutes. -1 marks an unset duration, so an explicit "-1" is read
            // the same as leaving it out.
            try {bun         = Int32.Parse(value);} catch (Exception e) {throw new Cad("rsb:cache", "Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + value + "' does not represent minutes.", body);}
         } else if (name.Equals("file"))       {this.file = new CJa(value, body);
         } else if (name.Equals("key"))        {key        = new CJa(value, body);
         } else if (name.Equals("update"))     {update     = new CJa(value, body);
         } else if (name.Equals("priority"))   {
            value = value.ToLower();
            // Both spellings "notremovable" and "notremoveable" are accepted. The value is stored
            // lowercased.
            if  (!(value.Equals("low")||value.Equals("belownormal")||value.Equals("normal")||value.Equals("abovenormal")||value.Equals("high")||value.Equals("notremovable")||value.Equals("notremoveable"))) {throw new Cad("rsb:cache", "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", body);}
            grp         = value;
         } else if (name.Equals("dependency")) {this.dependency = new CJa(value, body);
         } else if (name.Equals("format")) {
            value = value.ToLower();
            if        (value.Equals("rss"))    {this.format = 0;
            } else if (value.Equals("sqlite")) {this.format = 1;
            } else                             {throw new Cad("rsb:cache", "Format must be one of the following: Rss, Sqlite.", body);}
         } else if (name.Equals("table"))      {this.fmtStr = value;
         } else {throw new Cad("rsb:cache", "Unknown attribute " + name + ".", body);}
      }
      // These checks run only after every attribute has been read, because attributes may come in
      // any order.
      if  (bun == -1 && this.dependency == null && file != null) {throw new Cad("rsb:cache", "The 'duration' (in minutes) or dependency must be specified to use the file cache.", body);}
      if  (file == null && key == null) {throw new Cad("rsb:cache", "Either a file or a key must be specified to cache contents.", body);}
      return;
   }
   
   // Writes the restored results to the cache file.
   public void g(ChJ request, ObjectList restored) {
      // When the results were served from the cache there is nothing new to store, so the file is
      // not rewritten with its own contents.
      if  (cached || outl == null && keyname == null) {return;}
      try {if  (this.outl != null) {
         if  (format != 1) {
            CJu.t(request, restored, outl);
         } else {
            Cyo.k(request, restored, outl, fmtStr);
         }
      }} catch (Exception e) {}
      return;
   }
   
   void CheckKeyedCache(ChJ request) {
      return;
   }

   public void jO(ChJ request) {
      // Scripts ending in .rst or .aspx that have an output stream are cached as raw output bytes
      // rather than as parsed results.
      if  (body.cpk.cqh != null && 
           (body.cpk.cqh.EndsWith(".rst") || body.cpk.cqh.EndsWith(".aspx")) &&
           request.Vr() != null) {
         this.x = false;
      }
      
      // Check for a named cache key.
      if  (key != null) {
         // The key is prefixed with the value of Cff.D(), so the same key text can map to
         // different stored names.
         keyname = Cff.D() + "_" + key.J(request);

         this.CheckKeyedCache(request);
         return;
      }
      
      // This local shadows the field. When true, the cache file time is never read, so the cache
      // always counts as stale.
      bool update = false;
      if (this.update != null) {
         string upval = this.update.J(request);
         if (Cuo.S(upval, "true")) {update = true;}
      }
      string file = this.file.J(request);
      outl = Cff.Q(request, file);
      
      CfB vfs = (CfB)request.VQ("file.service");
      long cached = 0;
      long modified = 0;
      bool got = false;
      long filetime = 0;
      
      // Get the last modified time for the cache file to compare to because dependent files may have been modified more recently than the cache.
      if (!update) {
         // If the time cannot be read, got stays false and the request is treated as a cache miss.
         try {filetime = vfs.bH(outl); got = true;} catch (Exception e) {}
      }
      // A dependency takes precedence over duration whenever both are given. In that case the
      // duration is not checked.
      if (got && this.dependency != null) {
         string dep = this.dependency.J(request);
         // An empty list only throws when the cache file exists. On a miss the list is never
         // evaluated.
         if (!dep.Equals("")) {
            modified = LatestModified(dep, vfs);
         } else {throw new CodedException("rsb:cache", "The dependency list should not be empty.");}
         // The values are swapped so the test below reads the same in both branches. Here it is
         // fresh when the newest dependency is older than the cache file. For example, dependency
         // 1000 and file 2000 gives 1000 < 2000, so the cache is used.
         cached = modified;
         modified = filetime;
      } else {
         cached = SystemUtil.X();
         // The cache is fresh while now is before file time plus the duration. For example, a 5
         // minute duration gives filetime + 300000 ms.
         modified = filetime + this.bun * 60 * 1000;
      }
      
      Cye uri = new Cye(body.cpk.cqh);
      // The script itself must also be older than the cache file, or an edited script would keep
      // serving stale results.
      if (got && cached < modified && uri.n() < filetime) { // Use the file if we got it and it's fresh.
         if  (!IsCacheReadable(request, file, filetime)) {
            this.cached = true;
         } else if (!x) {
            CopyToOutput(request, vfs);
         } else if (format == 1) {
            CopyTableCache(request);
         } else {
            ReadIntoResults(request, vfs);
         }
         return;
      } else if (!x) {
         try {
            // Opening the cache file can fail. Failure is only logged, and the script still runs
            // uncached.
            Coq fos = new Coq(outl, request);
            fcache = new CoZ(request.Vr(), fos, request);
            request.ig(fcache);
         } catch (Exception e) {request.j.e("Could not open the cache file " + outl + ".", e);}
      }
      return;
   }
   
   // This method copies a SQLite cache file based on the RST <rsb:cache/> tag
   void CopyTableCache(ChJ request) {
      // cached is set only after the copy succeeds. A failed copy leaves it false.
      try {Cyo.o(request, outl, this.fmtStr); cached = true;} catch (Exception e) {}
      return;
   }
   
   // This method copies the cache file to the output based on the RST <rsb:cache/> tag
   void CopyToOutput(ChJ request, CfB vfs) {
      Col din = null;
      try {
         // The file is streamed in 2048-byte chunks. jM returns -1 at the end.
         byte[] dat = new byte[2048];
         din = (Col)vfs.dk(outl, "r", false);
         int dlength = 0;
         while ((dlength = din.jM(dat)) != -1) {request.Vr().Vb(dat, 0, dlength);}
         cached = true;
      } catch (Exception e) {
      } finally {if (din != null) {try {din.bq();} catch (Exception e) {}}}
      return;
   }
   
   // This method reads the cache file into the results based on the RST <rsb:cache/> tag
   void ReadIntoResults(ChJ request, CfB vfs) {
      Col din = null;
      Cfx restored = new Cfx(request);
      try {
         byte[] dat = new byte[2048];
         din = (Col)vfs.dk(outl, "r", false);
         int dlength = 0;
         while ((dlength = din.jM(dat)) != -1) {restored.r(CxS.t(dat, 0, dlength));}
         cached = true;
      } catch (Exception e) {
      } finally {if (din != null) {try {din.bq();} catch (Exception e) {}}}
      return;
   }
   
   bool IsCacheReadable(ChJ request, string loc, long limit) {
      bool read = true;
      return read;
   }
   
   long LatestModified(string deps, CfB vfs) {
      long modified = 0;
      // The list is split on commas. The result is the newest modification time across all
      // entries, or 0 if there are none.
      ObjectList buffer = Cff.Iy(deps, ",");
      for (int i = 0; i < buffer.t(); ++i) {
         string depend = (string)buffer.u(i);
         try {
            long dmod = 0;
            // Only a Cft service can tell files from directories. Other services are asked for
            // each entry's time directly.
            if      (vfs is Cft) {
               dmod = LatestModified(depend, (Cft)vfs, modified, true);
            } else {
               dmod = vfs.bH(depend);
            }
            if  (dmod > modified) {modified = dmod;}
         } catch (Exception e) {throw new CodedException("rsb:cache", "Could not check the last modified time for the dependency: " + depend + ". The error was " + CxP.p(e));}
      }
      return modified;
   }

   // Returns the latest modified time of a file, or of the entries directly in a directory.
   long LatestModified(string path, Cft dirs, long modified, bool doDir) {
      // Starting from the running maximum means the result never drops below the times already
      // seen.
      long high = modified;
      string type = dirs.Rb(path, "");
      if      (type.Equals("file")) {
         long fdate = dirs.bH(path);
         if  (fdate > high) {high = fdate;}
      } else if (type.Equals("dir") && doDir) {
         Cfh[] dent = dirs.Vd(path, "*", "");
         if  (dent != null) {
            for (var iy = 0; iy < dent.Length; ++iy) {
               // doDir is false here, so only entries directly in the directory count.
               // Subdirectories are not searched.
               long uhh = LatestModified(dent[iy].q, dirs, high, false);
               if  (uhh > high) {high = uhh;}
            }
         }
      }
      return high;
   }
   
   // This method indicates whether the results were served from the cache.
   public bool g() {
      bool valid = cached;
      return valid;
   }

   // This method should flush and close any cached resources.
   public void Q(ChJ request, System.Exception error) {
      try {
         // Nothing is flushed when the script failed, or when no writer was opened.
         if (fcache == null || error != null) return;
         fcache.p();
      } catch (Exception e) {request.j.e("Could not write to the cache.", e);}
   }
   
}

// A script handler that provides callbacks during the parsing of a request's results.
// The only function provided currently is one that caches the request contents when 
// the request finishes parsing.
//
// @internal
internal sealed class CaC : Coa { mx handle = null;

   /**
    * @param handle A handler to use caching the final results.
    */
   public CaC(mx handle) 
      : base() {
      this.handle = handle;
   }

   /**
    * Caches the final results.
    */
   public void Ri(ChJ request, Cat cline) {
      if  (handle != null) {
         Chd restore = new Chd(cline);
         restore.J(true);
         handle.GN(restore);
      }
   }

}

}
