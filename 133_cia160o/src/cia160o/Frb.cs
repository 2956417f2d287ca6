/*
 * Replays a saved feed instead of making a live call. The URL built from the base and the suffix
 * selects either an in-memory feed kept in the context or a disk cache read through Ftv, and the
 * stored items are pushed into the context. Any other URL, or a saved feed that is not found,
 * raises an Fcv.
 */
using System;
namespace cia160o {
using rsb = global::cia160o;
internal sealed class Frb : FrL {
 private string baseUrl = "";

 private string url;

 private string suffix = "";

 public Frb(string source) {
   baseUrl = source;
 }

 public void ok(string value) {
   this.suffix = value;
 }

 public void bE(Fee context, bool flag)
 {
   url = baseUrl + this.suffix;
   Ftv cache = null;
   FhO feed = null;
   string name = "";
   int mode = 0;

   if (url.IndexOf("rsbcache://local/mem/") != -1) {
     feed = (FhO)context.R.f(url);
   } else if (url.IndexOf("rsbcache://local/disk/") != -1) {
     name = FOv.h(url, "rsbcache://local/disk/".Length);
     mode = Ftv.bih;
     cache = new Ftv((String)context.bjj.L(), FFr.qS(name));
     cache.bik = mode;
     cache.G = Ftv.o;
     cache.B(context);
     feed = cache.u();
   } else {
     throw new Fcv("rsb:saved_feed", "The URL specified '" + url +
 "', is not a valid MelmeTro saved feed URL.");
   }

   // The first stored item is merged into the context's x() item and each later one into the
   // shared h() item, which is passed to context.Do after every merge. An empty list produces no
   // items and no error.
   if (feed != null)
   {
  	 if(feed.K() > 0) {
   	   FcG first = context.x();
       FcG current = context.h();

       first.bF((FcG)feed.T(0), true);

       for (int index = 1; index < feed.K(); index++) {
       	 FcG chunk = (FcG)feed.T(index);
       	 current.oU("*");
       	 current.bF(chunk, true);
       	 context.Do(current);
       }
   	} 
   } else {
     throw new Fcv("rsb:saved_feed", "The feed '" + url +
 "' is not one of the saved feeds.");
   }
 }


 /// <summary>
 /// Cached calls carry no operation info, so this always throws.
 /// </summary>
 public Fer oF(Fee context) {
   throw new Fcv("info_not_available", "Info is not available for cached calls.");
 }
}}
