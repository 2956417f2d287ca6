/*
 * Collects job results for the chunked upload. Du and WQ each count a finished job with
 * Interlocked, whether it succeeded or failed. WQ also keeps the most recent error, and V and O
 * expose both for polling.
 */
using System;
namespace rxo220u {
internal sealed class SMR:JJS {
private int completed=0;
private Exception lastError;
public SMR() { }
public void aN(JcY queue) {
     }
public void ae(JcY queue) {
     }
public void ao(JcY queue) {
     }
public void Dv(JcY queue,JJc job) {
     }
public void Du(JcY queue,JJc job) {
      System.Threading.Interlocked.Increment(ref completed);
     }
public void WQ(JcY queue,JJc job,Exception error) {
      System.Threading.Interlocked.Increment(ref completed);
      lastError = error;
     }
public Exception O() {
      Exception error = lastError;
      return error;
     }
public int V() {
      int count = completed;
      return count;
     }
}
}
