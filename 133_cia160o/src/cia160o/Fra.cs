/*
 * Copies every byte written to an inner stream into a cache stream, so a response can be captured
 * while it is sent. While f is true, cache write failures are logged and dropped, but inner write
 * failures always propagate. T closes and detaches the cache early, after which writes reach only
 * the inner stream.
 */
using System;
namespace cia160o {
using rsb = global::cia160o;
internal sealed class Fra : Fri {
 private Fri inner = null;

 private Frn cache = null;

 private Fee context = null;

 /// <summary>
 /// When true, the default, a failing cache write is logged through the context instead of thrown.
 /// </summary>
 public bool f = true;


 public Fra(Fri stream, Frn cacheStream, Fee owner) {
   inner = stream;
   cache = cacheStream;
   this.context = owner;
 }

 /// <summary>
 /// Each reference is nulled after closing, so a second call does nothing.
 /// </summary>
 public override void cy() {
   if (inner != null) {
     inner.cy();
     inner = null;
   }

   if (cache != null) {
     cache.cy();
     cache = null;
   }
 }

 public void T() {
   if (cache != null) {
     cache.cy();
     cache = null;
   }
 }

 public Frn j() {
   Frn result = cache;
   return result;
 }

 public override void cX() {
   if (inner != null) {
     inner.cX();
   }

   if (cache != null) {
     cache.cX();
   }
 }

 public override void oH(byte[] data) {
   if (inner != null) {
     inner.oH(data);
   }

   if (cache != null) {
   	 bool ignoreErrors = f;
   	 if (!ignoreErrors) {
     	cache.oH(data);
   	 } else {
   	 	try {
     		cache.oH(data);
     	} catch (Exception error) {
     		this.context.bji.w("Could not write to cache stream.", error);
     	}
     }
   }
 }

 public override void oH(int value) {
   if (inner != null) {
     inner.oH(value);
   }

   if (cache != null) {
  	 bool ignoreErrors = f;
   	 if (!ignoreErrors) {
     	cache.oH(value);
   	 } else {
   	 	try {
     		cache.oH(value);
     	} catch (Exception error) {
     		this.context.bji.w("Could not write to cache stream.", error);
     	}
     }
   }
 }
}}
