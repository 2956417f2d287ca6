/*
 * Runs a break element: attributes are rejected when it is built, and running it calls context.n()
 * and DX with the element's g value, then leaves by throwing FcW, so control continues only where
 * that exception is caught.
 */
namespace cia160o {
using rsb = global::cia160o;
internal sealed class Frj : FrG {
 private FXq element;

 public Frj(FXq source) {
   element = source;
   if (source.u != null && source.u.K() > 0) {
     throw new FcX("rsb:break", "rsb:break should not have any attributes.",
 element);
   }
 }

 public void oG(Fee context) {
   context.n();
   context.DX(element.g);
   throw new FcW(element);
 }
}}
