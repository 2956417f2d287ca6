/*
 * Wraps another hF and forwards every callback to it, while also tracking one listener across all
 * instances. dt records a listener and adds it to a static list guarded by listenersLock. N runs
 * the inner handler first, then removes one entry of that listener and calls its ux once no copies
 * remain, logging instead of rethrowing any failure.
 */
using System;

namespace dmp220p
{
	 internal sealed class WYS : hF
	 {
		 /// <summary>
		 /// Can hold the same listener several times, once per registration.
		 /// </summary>
		 private static laK<dI> activeListeners = new laK<dI>();
		 private static object listenersLock = new object();
		 private readonly hF inner;
		 private readonly ml logger;

		 private dI listener;

		 internal WYS(hF inner, ml logger)
		 {
			 this.inner = inner;
			 this.logger = logger;
		 }

		 public void O(int code, string text)
		 {
			 inner.O(code, text);
		 }

		 public void x(string source, int code, string text)
		 {
			 inner.x(source, code, text);
		 }

		 public void p(byte[] data, bool flag)
		 {
			 inner.p(data, flag);
		 }

		 public void N(int code, string text)
		 {
			 inner.N(code, text);
			 if (listener == null)
			 {
				 return;
			 }
			 bool release = false;
			 lock (listenersLock)
			 {
				 if (activeListeners.Contains(listener))
				 {
					 activeListeners.Remove(listener);
					 // Example: a listener registered by two proxies appears twice; the first N
					 // leaves one copy so release stays false, and the second removes the last
					 // copy and triggers ux.
					 release = !activeListeners.Contains(listener);
				 }
			 }
			 if (release)
			 {
				 if (listener != null)
				 {
					 try
					 {
						 listener.ux();
					 }
					 catch (Exception e)
					 {
						 if (logger != null)
						 {
							 logger.ha(PvP.R, "MySQLEventProxy", Bd.MY(e));
						 }
					 }
				 }
			 }
		 }

		 public void m(int code, string text)
		 {
			 inner.m(code, text);
		 }

		 public void K()
		 {
			 inner.K();
		 }

		 public void h(byte[] data, string first, string second, string third, bool[] flags)
		 {
			 inner.h(data, first, second, third, flags);
		 }

		 public void d(string text)
		 {
			 inner.d(text);
		 }

		 public void dt(dI value)
		 {
			 listener = value;
			 lock (listenersLock)
			 {
				 activeListeners.Add(value);
			 }
		 }
	 }
}
