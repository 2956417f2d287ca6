/*
 * Implements a cache keyword that stores a script's output under a key or in a file and reuses it.
 * The constructor reads and checks the attributes. kI runs before the script body. It either sends
 * a still-valid cache file to sw and sets cached, or, in copy mode, wraps the current result
 * stream in a JDA tee so new output is also buffered. l closes the tee's cache side after a run
 * without an exception. y lists the cache file in vArrayDeps only when nothing was served from
 * cache. kY and e handle compiling.
 */
using System;
using System.IO;
using MelmeTro;

namespace dwo240f {
internal sealed class JDq : JgX {

    /// <summary>
    /// Shared by all instances; its j method gives the keyword name stored in keywordName.
    /// </summary>
    internal static JWr crg = new JWr("cache", "rsb:cache", "api:cache", "arc:cache", new string[0]);

    private JJN parser = null;
    private string keywordName = null;
    private JDA resultStream = null;
    private string priority = "default";
    private string scriptPath = null;
    /// <summary>
    /// Cache lifetime in minutes; -1 means no duration attribute was given.
    /// </summary>
    internal long cri = -1L;
    private JVW fileName = null;
    private JVW dependency = null;
    private JVW recurseDependency = null;
    private JVW key = null;
    private JVW update = null;
    private string cacheFile = null;
    private string table = null;
    private string cacheKey = null;
    /// <summary>
    /// Chooses how a valid cache is served. True replays it through JsI; false copies raw bytes to
    /// the result stream and tees fresh output into a cache buffer.
    /// </summary>
    public Boolean D = true;
    /// <summary>
    /// Set once cached content has been delivered in full, so y skips registering the cache file.
    /// </summary>
    private Boolean cached = false;
    private int format = 0;

    public JDq(JJN argParser){


      this.parser = argParser;

      this.keywordName = crg.j(argParser);

      scriptPath = parser.cvv.P; 

      JWN.n(parser.b());

      // Only a parent accepted by JON.dad.F is allowed, otherwise a JDs names the parent.
      if(!JON.dad.F(parser.b().c())) {
        throw new JDs(this.keywordName, "Only results of a script can be cached, " + this.keywordName + " cannot be a child of " + parser.b().a() + ".", parser);
      }

      int attrCount = 0;
      JAN wJAN = parser.cvq.w();
      Object wObject;
      while(wJAN.Tq()) {
        wObject = wJAN.TA();
        String n = ((JJM)wObject).c();
        String v = ((JJM)wObject).i();

        if(n.Equals("duration")) {
          try{
            // Must be a whole number: "15" gives 15 minutes, while "15.5" or "abc" throws a JDs.
            cri = Int32.Parse(v);
          }catch(System.Exception){
            throw new JDs(this.keywordName, "Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + v + "' does not represent minutes.", this.parser);
          }
        } else if(n.Equals("file")) {
          fileName = new JVW(v, parser);
        } else if(n.Equals("key")) {
          key = new JVW(v, parser);
        } else if(n.Equals("update")) {
          update = new JVW(v, parser);
        } else if(n.Equals("priority")) {
          v = v.ToLower();
          // Lowercased first, so "High" and "HIGH" both pass; both spellings of notremovable are
          // accepted.
          if(v.Equals("low") || v.Equals("belownormal") || v.Equals("normal") || v.Equals("abovenormal") || v.Equals("high") || v.Equals("notremoveable") || v.Equals("notremovable")) {
            priority = v;
          } else {
            throw new JDs(this.keywordName, "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", this.parser);
          }
        } else if(n.Equals("dependency")) {
          dependency = new JVW(v, parser);
        } else if(n.StartsWith("recursedep")) {
          recurseDependency = new JVW(v, parser);
        } else if(n.Equals("format")) {
          v = v.ToLower();
          if(v.Equals("rss")) {
            format = 0;
          } else {
            throw new JDs(this.keywordName, "Format must be one of the following: Rss.", this.parser);
          }
        } else if(n.Equals("table")) {
          table = v;
        } else {
          throw new JDs(keywordName, "Unknown attribute " + n + ".", parser);
        }
        attrCount++;
      }

      // A file cache needs either a duration or a dependency list to decide freshness; a key cache
      // does not.
      if((cri == -1L) && (dependency == null) && (fileName != null)) {
        throw new JDs(this.CZ(), "The 'duration' (in minutes) or dependency must be specified to use the file cache.", parser);
      }
      if((fileName == null) && (key == null)) {
        throw new JDs(this.CZ(), "Either a file or a key must be specified to cache contents.", parser);
      }
    }

    public void y(JWW sw, JAL vArrayDeps){

      // Only a cache file path is registered, via JVL.n; any failure there is ignored.
      if(!cached && (cacheFile != null || cacheKey != null)){
        try{
          if(cacheFile != null) {
            JVL.n(sw, vArrayDeps, cacheFile);
          }
        }catch (System.Exception){
        }
      }

    }
    
    private void UseKeyCache(JWW sw){}
    
    public void kI(JWW sw){


      if(scriptPath != null) {
        // Scripts ending in .rst or .aspx switch to copy mode when sw already has a result stream.
        if((scriptPath.EndsWith(".rst") || scriptPath.EndsWith(".aspx")) && (sw.qH() != null)) {
          D = false;
        }
      }
      // A key takes precedence: the key is built as Jsu.b() + "_" + the evaluated key, and the
      // method returns before the file attribute is evaluated.
      if(key != null) {
        cacheKey = Jsu.b() + "_" + key.PE(sw);
        UseKeyCache(sw);
        return;
      }

      //Get the path to the file.
      String v = fileName.PE(sw);

      //get the absolute path of the file.
      cacheFile = Jsu.sg(sw, v);
      
      RSBFileService wFileService = (RSBFileService)sw.Mi("file.service");

      // One-element array used to pass the cache file's last-modified time back from IsCacheValid.
      long[] wLastmod = new long[1];
      if(IsCacheValid(sw, wLastmod, wFileService)) {

        //Should the cached file be used?
        if(IsCacheUsable(sw, v, wLastmod[0])) {

          if(D) {
            ReplayCache(sw, wFileService);
          } else {
            CopyCache(sw, wFileService);
          }

        } else {

          //Tell the caching process to not write the cache file.
          cached = true;

        }

      } else {

        //Write the results to the cache file while they are sent to the result stream.
        if(!D) {
          // The tee writes to the existing sw.qH() stream and to a JDO for cacheFile. If building
          // it fails, the error is logged and the script runs without caching.
          try{
            JDO fs = new JDO(cacheFile, sw);
            JDA rs = new JDA(sw.qH(), fs, sw);
            resultStream = rs;
            sw.XN(rs);
          }catch(System.Exception e){
            sw.cyg.m("Could not open the cache file " +  cacheFile + ".", e);
          }
        }

      }
    }

    private Boolean IsCacheValid(JWW sw, long[] vLastmod, RSBFileService vFileService){
      if(update != null) {
        String v = update.PE(sw);
        // An update expression that JqD.t matches against "true" forces the cache to be rebuilt.
        if(JqD.t(v, "true")) {
          return false;
        }
      }
      Boolean r = true;

      //Get the last modified timestamp of the cached file.
      try{
        // A cache file that is missing or unreadable counts as invalid.
        vLastmod[0] = vFileService.GetLastModified(cacheFile);
      }catch(System.Exception){
        r = false;
        return r;
      }

      JAE wScriptDate = new JAE(scriptPath);
      // A script as new as the cache or newer invalidates it; equal timestamps also invalidate.
      if(wScriptDate.K() >= vLastmod[0]) {
        r = false;
        return r;
      }

      if(dependency != null) {
        String deps = dependency.PE(sw);
        // An empty dependency list is an error, not a cache miss.
        if(LA.Gh(deps)) {
          throw new RSBException(this.CZ(), "The dependency list should not be empty.");
        }
        Boolean wRecurse = recurseDependency != null && (LA.LH(recurseDependency.PE(sw), false));
        r = !DependencyModified(vLastmod[0], deps, wRecurse, vFileService);
      } else {
        // Without dependencies, the cache must not be dated in the future and must be younger than
        // cri minutes. With cri 10, an age of 599999 ms is valid but 600000 ms is not.
        r = vLastmod[0] <= JAA.t() && ((JAA.t() - vLastmod[0]) < cri * (60L * 1000L));
      }
      return r;
    }
    
    private Boolean DependencyModified(long vLastDateOfModification, String vDependencies, Boolean vIsRecurseMode, RSBFileService vFileService){
      // Dependencies are split on commas and checked in order; the first changed one stops the
      // loop.
      JAL depsArray = Jsu.so(vDependencies, ",");
      for(int i = 0; i < depsArray.m(); i++) {
        String depFile = (String)depsArray.l(i);

        try{
          if(vFileService is JsZ) {
            if(PathModified(vLastDateOfModification, depFile, vIsRecurseMode, (JsZ)vFileService)) {
              return true;
            }
          }else if (vIsRecurseMode) {
            throw new RSBException(this.CZ(), "File service does not support Recurse Dependency mode. " + vFileService.ToString());
          }else{
            if(vFileService.GetLastModified(depFile) > vLastDateOfModification) {
              return true;
            }
          }
        } catch (System.Exception e){
          // Every failure in the loop, including the recurse-mode refusal, is rethrown wrapped
          // with the dependency's name.
          throw new RSBException(this.CZ(), "Could not check the last modified time for the dependency: " + depFile + ". The error was " + JJq.PV(e));
        }
      }
      return false;
    }

    private Boolean PathModified(long vLastDateOfModification, string vPath, Boolean vIsRecurse, JsZ vFileService){
      // A path counts as changed when its own timestamp is newer. For a directory, child files are
      // compared directly; child directories are descended into only in recurse mode and otherwise
      // not checked.
      if(vFileService.GetLastModified(vPath) > vLastDateOfModification) {
        return true;
      }else if (LA.NE(vFileService.qL(vPath, ""), "dir")) {
        JsP[] wListing = vFileService.Vk(vPath, "*", "");
        for(int i = 0; wListing != null && i < wListing.Length; i++) {
          String wChildPath = wListing[i].B;
          if(LA.NE(vFileService.qL(wChildPath, ""), "dir"))  {
            if(vIsRecurse && PathModified(vLastDateOfModification, wChildPath, vIsRecurse, vFileService)) {
              return true;
            }
          } else {
            if(vFileService.GetLastModified(wChildPath) > vLastDateOfModification) {
              return true;
            }
          }
        }
      }
      return false;
    }

    private void CopyCache(JWW sw, RSBFileService vFileService){

      JDW source = null;

      try{
        // Reads 200 KB at a time until H returns -1.
        byte[] buffer = new byte[200 * 1024];

        //Open the already cached file into the result stream.
        source = (JDW)(Stream)vFileService.Open(cacheFile, "r", false);

        int numRead = 0;
        while((numRead = source.H(buffer)) != -1) {
          // Raw bytes go straight to the current result stream.
          sw.qH().U(buffer, 0, numRead);
        }

        //Completed writing the cached data, tell the end of the cache service not to try again.
        cached = true;

      } catch (System.Exception ){
      }finally{
        //Close the input stream.
        if(source != null) {
          try{
            source.Ts();
          }catch(System.Exception){}
        }
      }
      return;
    }
    
    private void ReplayCache(JWW sw, RSBFileService vFileService){

      JDW source = null;
      JsI u = new JsI(sw);

      try{
        byte[] buffer = new byte[200 * 1024];

        //Open the already cached file.
        source = (JDW)(Stream)vFileService.Open(cacheFile, "r", false);

        int numRead = 0;
        while((numRead = source.H(buffer)) != -1) {
          // Each chunk is converted by JJT.m and fed to u on its own.
          u.U(JJT.m(buffer, 0, numRead));
        }
        cached = true;

      } catch (System.Exception){
      }finally{
        //Close the input stream.
        if(source != null) {
          try{
            source.Ts();
          }catch(System.Exception){}
        }
      }
      return;
    }
    
    private Boolean IsCacheUsable(JWW sw, string vPath, long vLastmod){
      Boolean r = true;
      return r;
    }

    public Boolean p(){
      return cached;
    }

    public void l(JWW sw, System.Exception e){
      try{
        // The tee's cache side is closed only after a run without an exception. Only the cache
        // side is closed, so the output stream stays open.
        if(resultStream != null && e == null) {
          resultStream.w();
        }
      }catch (System.Exception d){
        sw.cyg.m("Could not write to the cache.", d);
      }
    }

    public string CZ(){
      return keywordName;
    }

    /// <summary>
    /// Requests through Jsq are refused here; any other word gets the keyword name through H.
    /// </summary>
    public void kY(JsA vWord){
      //Is the keyword being used as a Write keyword?
      if(vWord is Jsq) {
        RejectCompile((Jsq)vWord);
      }else{
        //Otherwise.. the provider doesn't support this keyword.
        vWord.H(this.CZ());
      }
    }

    private void RejectCompile(Jsq  vStart){
      throw new RSBException(this.CZ(), "RSBCacheKeyWord only should be compiled via RSBRootKeyWord.");
    }


    public string e(JsA vWord) {
      if(vWord is Jsq) {
          return GenerateCode((Jsq) vWord);

      } else {
        //Otherwise.. the provider doesn't support this keyword.
        vWord.H(this.CZ());
        return null;
      }
    }
    
    private string GenerateCode(Jsq va) {
      if(parser != null) {
        va.Q(parser).o();
      }  
      // Emits an RSBCacheKeyWord constructor call with arguments in a fixed order: name, duration,
      // file, key, priority, dependency, recurse flag, format, table, update, then the
      // getFileBeingParsed() text.
      var returnValue = va.i("RSBCacheKeyWord", new object[] { this.CZ(), cri, fileName, key, priority, dependency, recurseDependency, format, table, update, "getFileBeingParsed()" });
      va.l();
      return returnValue;
    }
    
    public void i(string vPath){
      // Replaces the script path used for the extension check in kI and for the script date in
      // IsCacheValid.
      scriptPath = vPath;
    }

  }
}
