/*
 * Caches a script's results either in the ASP.NET memory cache under a key or in a file, and
 * replays them on a fresh hit. The constructor reads and validates the tag's attributes. Bk sets
 * bfl, cacheKey or fKey, and handled, which v and b read, so it must run before them. On a fresh
 * hit Bk replays stored items or raw bytes, or answers 304 through CheckConditionalRequest. On a
 * miss in raw mode it registers an XqU capture around runtime.mp(), which b commits via xo.j()
 * after a clean run; in item mode v stores the produced items unless handled is set.
 */
using System;
using System.Resources;
using System.Web.Caching;
using System.Web.Security;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Management;
using System.Security;
namespace rno150J {
      internal sealed class Xql : XqC {
        private XbW context;
        private XqU xo=null;
        private string priority="default";
        /// <summary>
        /// Minutes; -1 means the attribute was absent. A file cache needs it or a dependency, while
        /// a key cache without it stores entries with no time expiry.
        /// </summary>
        internal long duration=-1;
        private XeR file=null;
        private XeR dependency=null;
        private XeR key=null;
        private XeR update=null;
        private string tableName=null;
        /// <summary>
        /// Bk sets exactly one of cacheKey and fKey: cacheKey when a key attribute exists, which
        /// wins over file, otherwise fKey.
        /// </summary>
        private string cacheKey=null;

        private string fKey=null;
        /// <summary>
        /// True caches result items, false caches raw response bytes; Bk picks false for .rst or
        /// .aspx targets that have an output stream.
        /// </summary>
        public bool bfl=true;
        /// <summary>
        /// Set once cached content or a 304 has answered the request; v then skips storing, and Bn
        /// reports it.
        /// </summary>
        private bool handled=false;
        /// <summary>
        /// 0 stores items through XJW, 1 stores them through XAD into tableName.
        /// </summary>
        private int serializedFormat=0;
		

        public Xql(XbW context)
        {
            this.context=context;

            XCq.G(context.b());

            // The cache tag must sit directly inside a script element, so any other parent is
            // rejected when the tag is built.
            if(
                !context.b().H().Equals(
                    "script"
                )
            ) {
			    throw new XeX("rsb:cache","Only results of a script can be cached, rsb:cache cannot be a child of " + context.b().v() + ".",this.context);
		    }    		
            int i=0;
            XFG attribs = context.bzp.E();
            while(attribs.Ld()) {
                XTZ attrib = (XTZ)attribs.LY();
                string name = attrib.H();
                string v = attrib.D();			    			    
                if(name.Equals("duration")) {
                    try{
                        // Whole minutes only: '15' gives 15, while '1.5' or 'abc' makes int.Parse
                        // throw, which is reported as XeX.
                        duration=int.Parse(v);
                    } catch(Exception) {
                        throw new XeX("rsb:cache","Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + v + "' does not represent minutes.",context);
                    }
                } else if(name.Equals("file")) {
                    file = new XeR(v,context);
                } else if(name.Equals("key")) {
                    key = new XeR(v,context);
                } else if(name.Equals("update")) {
                    update = new XeR(v,context);
                } else if(name.Equals("priority")) {
                    // Lower-cased so that N can compare against exact lowercase names.
                    v=v.ToLower();
                    if(
                        !(
                            v.Equals("low") || 
                            v.Equals("belownormal") || 
                            v.Equals("normal") || 
                            v.Equals("abovenormal") ||
                            v.Equals("high") || 
                            v.Equals("notremoveable") ||
                            v.Equals("notremovable")
                        ) 
                    ) {
                        throw new XeX("rsb:cache","Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.",context);    			    
                    }
                    priority=v;; 
                } else if(name.Equals("dependency")) {
                    dependency = new XeR(v,context);
                } else if(name.Equals("format")) {
                    v=v.ToLower();	
                    if(v.Equals("rss")) {
                        serializedFormat=0;
                    }
                    else if(v.Equals("sqlite")) {
                        serializedFormat=1;
                    } else {
    			    	throw new XeX("rsb:cache","Format must be one of the following: Rss, Sqlite.",context);    			    			    
                    }
                } else if(name.Equals("table")) {
                    tableName=v;					
                } else {
				    // Any attribute not in the list above is an error.
				    throw new XeX("rsb:cache","Unknown attribute " + name + ".",context); 
                }
                i++;
            }

            // A file cache needs an expiry rule, either duration or dependency; a key cache may
            // have neither.
            if((duration==-1) && (dependency==null) && (file!=null)) {
                throw new XeX("rsb:cache","The 'duration' (in minutes) or dependency must be specified to use the file cache.",this.context);
            }
            if(file==null && key==null) {
                throw new XeX("rsb:cache","Either a file or a key must be specified to cache contents.",this.context);																		
            }
        }

        /// <summary>
        /// Runs after the script and stores its items unless a cached copy already answered or Bk
        /// set no key. File keys go to XAD.u or XJW.j by format, and memory keys go to the
        /// HttpContext cache. Every failure is swallowed, so storing never breaks the response.
        /// </summary>
        public void v(XJY runtime, XAZ data) {    		
            if(!handled && (fKey!=null || cacheKey!=null) ) {
                try{
                    if(fKey!=null) {
                        if(serializedFormat==1) {
    			            XAD.u(runtime,data,fKey,tableName);
                        }
                        else {
    			            XJW.j(runtime,data,fKey);
                        }
                    } else {
                        // cd stays null without a dependency attribute, which Insert accepts as no
                        // dependency.
                        CacheDependency cd=null;
                        if(dependency!=null) {
                            String dep=dependency.E(runtime);
                            cd=Xqb.c(dep,runtime);
                        }
                        // A positive duration sets an absolute expiry: inserted at 12:00 with
                        // duration 10, the entry expires at 12:10, and this overload uses the
                        // default priority. Zero or -1 gives no time expiry and applies the
                        // configured priority through N.
                        if(duration>0) {        				
                            System.Web.HttpContext.Current.Cache.Insert(cacheKey, data, cd, System.DateTime.Now.Add(new System.TimeSpan(0,(int)duration,0)), System.Web.Caching.Cache.NoSlidingExpiration);
                        } else {
                            System.Web.HttpContext.Current.Cache.Insert(cacheKey, data, cd, System.Web.Caching.Cache.NoAbsoluteExpiration,System.Web.Caching.Cache.NoSlidingExpiration,N(priority),null);
                        }        				
                    }
                } catch(Exception e) {    				
                }
            }	    				
    	}

        /// <summary>
        /// Looks up cacheKey in the HttpContext cache. In item mode a hit replays the stored list:
        /// entry 0 fills runtime.mm(), and each later entry fills runtime.mV() and is emitted
        /// through Xp. In raw mode the stored bytes go through BF. A stored value of the wrong type
        /// is swallowed and leaves handled false.
        /// </summary>
        private void ReadFromMemoryCache(XJY runtime) {
            Object o=null;

            // Without an HTTP request nothing is read and no capture is set up.
            if(System.Web.HttpContext.Current==null) return;
            o=System.Web.HttpContext.Current.Cache[cacheKey];
            if(o!=null) {            
                if(bfl) {
                    try{
                    XAZ xd = (XAZ)o;
                        // An empty stored list counts as a miss, so handled stays false.
                        if(xd.c() > 0) {                                        
                            XeC xdlist= (XeC)xd.D(0);
                            runtime.mm().nM(xdlist,false);                       
                            for(int i=1;i<xd.c();++i) {
                                runtime.mV().LI("*");
                                runtime.mV().nM((XeC)xd.D(i),false);
                                runtime.Xp(runtime.mV());
                            }
                            handled=true;
                        }			    
                    } catch(Exception e) {
                    }
                } else {			
                    try {
                        byte[] b = (byte[])o;
                        runtime.mp().BF(b);
                        handled=true;
                    } catch (Exception e) {				
                    }				
                }
            } else if(!bfl) {
                try {
                    string dep=null;
                    if(dependency!=null) {
                        dep=((string)dependency.E(runtime));
                    }
                    Xqb xqb=new Xqb(cacheKey,(int)duration,priority,dep);
                    XqU xqu=new XqU(runtime.mp(),xqb,runtime);
                    xo=xqu;            
                    runtime.XA(xqu);          
                } catch(Exception e) {            
                    runtime.biq.o("Could not open the cache file " + fKey + ".",e);                
                }
            }
        }

        /// <summary>
        /// Chooses the mode and key. For a file cache it then checks freshness from c, the cache
        /// file's Bt time: c must exceed the newest dependency time, or, with no dependency,
        /// XAY.p() must be below c plus duration in milliseconds.
        /// </summary>
        public void Bk(XJY runtime) {
            string i=null;
			
            if(context.O.car!=null && (context.O.car.EndsWith(".rst") || context.O.car.EndsWith(".aspx") ) && runtime.mp()!=null) {
                bfl=false;
            }
            if(key!=null) {
                // The key is prefixed, so key 'news' becomes XpH.G() + "_news".
                cacheKey=XpH.G()+ "_" + key.E(runtime);
                ReadFromMemoryCache(runtime);
                return;
            }
            bool ignoreDependency=false;
            // If update evaluates to true, the Bt lookup is skipped and valid stays false, so the
            // cache is treated as stale and written again.
            if(update!=null) {
                string u = update.E(runtime);
                if(XFY.i(u, "true")) {
                    ignoreDependency = true;
                }
            }
            i=file.E(runtime);
            fKey = XpH.td(runtime,i);       
            XGJ fs = (XGJ)runtime.S("file.service");
            Int64 mtime = 0;
            Int64 ttime=0;
            bool valid = false;
            Int64 c=0;
            Int64 c1=0;

            if (!ignoreDependency)
            {
                try
                {
                    // If Bt throws, for example because no cache file exists yet, valid stays
                    // false and the call counts as a miss.
                    c = fs.Bt(fKey);
                    valid = true;
                }
                catch (Exception e) { }
            }
          
            // mtime is the newest time across all dependencies and ttime is the cache file time,
            // so the cache is fresh only while every dependency is older than the file.
            if(valid && dependency!=null) {
                string dep=dependency.E(runtime);
                if(!dep.Equals("")) {
                    c1=GetDependencyModifiedTime(dep, fs);
                } else {
                    // An empty dependency string is rejected; it does not mean "no dependency".
                    throw new XeW("rsb:cache","The dependency list should not be empty.");
                }
                mtime = c1;
                ttime = c;
            } else {
                // Minutes become milliseconds: c = 1,000,000 and duration 5 give ttime 1,300,000,
                // fresh while XAY.p() is below that.
                mtime = XAY.p();
                ttime = c + duration*60*1000;
            }            

            XAS kc = new XAS(context.O.car);
            // Freshness also requires the N() of an XAS built from context.O.car to be below c.
            if(valid && mtime<ttime && kc.N()<c ) {
                bool isValid=CheckConditionalRequest(runtime,i,c);
                if(isValid) {
                    if(bfl) {
                        if(serializedFormat==1) {
                            ReadSqliteCache(runtime);        		
                        } else {
                            ParseCacheFile(runtime,fs);        		
                        }
                    } else {
                        CopyCacheFile(runtime,fs);
                    }
                } else {
                    // CheckConditionalRequest has already set 304, so nothing is replayed and
                    // handled marks the request as answered.
                    handled=true;
                }
            } else if(!bfl) {
                try {
                    Xqb xqb=new Xqb(fKey,runtime);
                    XqU xqu=new XqU(runtime.mp(),xqb,runtime);
                    xo=xqu;            
                    runtime.XA(xqu);
                } catch(Exception e) {
                    runtime.biq.o("Could not open the cache file " + fKey + ".",e);
                }
            }	
        }

        /// <summary>
        /// Returns the larger of currMtime and u's modified time. A file is read with Bt. A
        /// directory is scanned only when w is true, and only one level deep, because each entry is
        /// checked with w false. Any other kind leaves currMtime unchanged.
        /// </summary>
        private Int64 GetModifiedTime(string u, XGC fs, Int64 currMtime, bool w) {
            Int64 mtime=currMtime;
            String xt = fs.tJ(u, "");            
            if(xt.Equals("file"))
            {
                Int64 x = fs.Bt(u);
                if(x>mtime) 
                {
                    mtime=x;
                }
            } else if(xt.Equals("dir")&&w) {
                XpM[] x = fs.aV(u, "*", "");	
                if(x!=null) {
                    for(int j=0;j<x.Length;++j) {
                        Int64 y = GetModifiedTime(x[j].a, fs, mtime, false);
                        if(y>mtime) {
                            mtime=y;
                        }
                    }
                }
            }
            return mtime;       
        }

        /// <summary>
        /// Splits dep on commas and returns the newest modified time of all entries, or 0 if there
        /// are none. Directories are expanded only when fs is an XGC. A failing entry aborts with
        /// an XeW that names it.
        /// </summary>
        private Int64 GetDependencyModifiedTime(string dep, XGJ fs) {
            Int64 mtime=0;
            XAZ ar1= XpH.tZ(dep, ",");
            for(int k=0;k<ar1.c();++k) {
                string d1 = (string)ar1.D(k);
                try {
                    Int64 c1=0;
                    if(fs is XGC)
                    {
                        c1=GetModifiedTime(d1, (XGC)fs,mtime, true); 
                    } else {
                        c1=fs.Bt(d1);
                    }
    				
                    if(c1>mtime) {
                        mtime=c1;
                    }
                } catch(Exception e) {                                        
                    throw new XeW("rsb:cache","Could not check the last modified time for the dependency: " + d1 + ". The error was " + XTv.c(e));
                }
            }  
            return mtime;
        }

        /// <summary>
        /// If XAD.j throws, the error is swallowed and handled stays false.
        /// </summary>
        private void ReadSqliteCache(XJY runtime) {
            try {
                XAD.j(runtime,fKey,tableName);  
                handled=true;
                return;
            }
            catch(Exception e) {}		  
        }

        /// <summary>
        /// Streams the cache file to runtime.mp() in 2048-byte chunks until Bs returns -1, and sets
        /// handled only after the last chunk. The reader is closed in finally, and close errors are
        /// ignored.
        /// </summary>
        private void CopyCacheFile(XJY runtime, XGJ fs) {
            XqT fw = null;
            byte[] bb = new byte[2048];
            try
            {		
                fw = (XqT)fs.aB(fKey,"r", false);          		
                int l;
                while((l = fw.Bs(bb))!=-1) {
                    runtime.mp().aW(bb, 0, l);
                }
                handled=true;
                return;
            }
            catch(Exception e) { }
            finally{
                if(fw!=null) {try{fw.Ba();}catch(Exception e){} }
            }	
        }

        /// <summary>
        /// Reads the whole cache file into memory, decodes it with XTK.pE and passes the text to an
        /// XGp built on runtime. Any failure leaves handled false.
        /// </summary>
        private void ParseCacheFile(XJY runtime, XGJ fs) {
            XqT fw =  null;            
            byte[] bb = new byte[2048];
            XGp ccc = new XGp(runtime);
            try {		                 
                fw = (XqT)fs.aB(fKey,"r", false);          		
                int l;
                System.IO.MemoryStream all = new System.IO.MemoryStream();
                while((l = fw.Bs(bb))!=-1) {
                    all.Write(bb, 0, l);
                }
                // Decoded once, so no multibyte character is split at a chunk boundary.
                ccc.H(XTK.pE(all.ToArray(), 0, (int)all.Length));
                handled=true;
                return;
            }
            catch(Exception e) { }
            finally{
                if(fw!=null) {try{fw.Ba();}catch(Exception e){} }
            }
        }

        /// <summary>
        /// The initial "default" and any unmatched value both map to Normal.
        /// </summary>
        public static CacheItemPriority N(string priority) {
            if(priority.Equals("abovenormal")) {
                return CacheItemPriority.AboveNormal;
            } else if(priority.Equals("belownormal")) {
                return CacheItemPriority.BelowNormal;
            } else if(priority.Equals("default")) {
                return CacheItemPriority.Normal;
            } else if(priority.Equals("high")) {
                return CacheItemPriority.High;
            } else if(priority.Equals("low")) {
                return CacheItemPriority.Low;
            } else if(priority.Equals("normal")) {
                return CacheItemPriority.Normal;
            } else if(priority.Equals("notremovable")) {
                return CacheItemPriority.NotRemovable;
            } else {
                return CacheItemPriority.Normal;
            }
        }

        /// <summary>
        /// Appends Last-Modified and ETag headers for the cache file time ot. It returns false
        /// after setting 304 when the client's copy matches, and true when cached content should be
        /// sent. It always returns true when there is no HTTP request.
        /// </summary>
        private bool CheckConditionalRequest(XJY runtime, string f, Int64 ot)
        {

            if(System.Web.HttpContext.Current == null) return true;

            bool queueValid = true;            
            String etag = XpH.N(runtime, f, Convert.ToString(ot));
            // XAM.y turns ot into DateTime ticks, which are then converted to UTC and formatted as
            // RFC 1123 ("R").
            DateTime dt = new DateTime(XAM.y(ot)).ToUniversalTime();            
            System.Web.HttpContext.Current.Response.AppendHeader("Last-Modified", dt.ToString("R"));

            System.Web.HttpContext.Current.Response.AppendHeader("Etag", etag);

            DateTime ifModifiedSince = new DateTime(0);
            String header = System.Web.HttpContext.Current.Request.Headers["If-Modified-Since"];
            if (header != null) {
                try {
                    ifModifiedSince = DateTime.ParseExact(header, "R", null);
                } catch {
                    // An unparseable If-Modified-Since returns true at once, so If-None-Match is
                    // not checked.
                    return queueValid;
                }
            }
            // Both times are cut to whole seconds (10,000,000 ticks), because the header carries
            // no fraction. A file at 12:00:00.7 and a header of 12:00:00 fall in the same second,
            // so 304 is sent. Without the header, time2 is 0.
            long time1= (dt.Ticks) / (10000000);
            long time2 = (ifModifiedSince.Ticks) / (10000000);
			
            if(time2 >= time1) {
                System.Web.HttpContext.Current.Response.StatusCode = 304;
                System.Web.HttpContext.Current.Response.StatusDescription = "Not Modified";
                queueValid = false;  
            }

            // Each If-None-Match value must equal the ETag exactly, and any match also gives 304.
            String[] incomingEtags = System.Web.HttpContext.Current.Request.Headers.GetValues("If-None-Match");

            if (incomingEtags != null) {
                foreach (String e in incomingEtags) {
                    if (etag == e) {
                        System.Web.HttpContext.Current.Response.StatusCode = 304;
                        System.Web.HttpContext.Current.Response.StatusDescription = "Not Modified";
                        queueValid = false;
                    }
                }
            }
            return queueValid;
        }

        public bool Bn()
        {
            return handled;
        }

        /// <summary>
        /// Receives the run's error, if any. xo.j() is called only after a clean run that set up a
        /// capture. Errors from it are logged and not rethrown.
        /// </summary>
        public void b(XJY runtime, Exception err)
        {
            try
            {
                if (!(xo == null) && err == null)
                {
                    xo.j();
                }
            }
            catch (Exception e)
            {
                runtime.biq.o("Could not write to the cache.", e);
            }
        }

    }
}
