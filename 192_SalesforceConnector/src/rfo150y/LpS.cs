/*
 * Wraps lookups on the owner's bqv: ea queries it directly, while Rp passes this object to bqv.m
 * and keeps a handler that DG feeds with results as LEM arrays.
 */
using System.Data.Common;
using System.Management;
using System.Security.Principal;
using System.Windows.Forms;

namespace rfo150y {
 internal sealed class LpS : Lph, LpM {
 private LEd owner;
 private GFh handler;

 public LpS(LEd source) {
 owner = source;
 }

 public void Rp(string name, LEM item, GFh resultHandler) {
 LMY key = ((LES)item).X();
 // Each call replaces the stored handler, so DG results reach only the latest one.
 handler = resultHandler;
 owner.bqv.m(name, key, this);
 }

 public LEM[] ea(string name, LEM item) {
 LMY key = ((LES)item).X();
 LVh found = owner.bqv.P(name, key);
 LEM[] results = found == null ? null : (LEM[])found.ToArray(typeof(LEM));
 return results;
 }

 public void DG(LVh found) {
 // A null result is dropped rather than passed to the handler.
 bool skip = handler == null || found == null;
 if (!skip) {
 handler.H((LEM[])found.ToArray(typeof(LEM)));
 }
 }
 }
}
