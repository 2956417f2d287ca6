/*
 * Job-queue listener that counts finished jobs, whether they succeeded or failed, and remembers
 * the last error. The counter is incremented atomically, so jobs finishing on different threads
 * are all counted.
 */
namespace rxo220u {
  internal sealed class SIt:JJS {
    private System.Exception lastError;
    private int finishedCount=0;
    public void aN(JcY queue) {
    }
    public void ae(JcY queue) {
    }
    public void ao(JcY queue) {
    }
    public void Dv(JcY queue,JJc job) {
    }
    public void Du(JcY queue,JJc job) {
      System.Threading.Interlocked.Increment(ref finishedCount);
    }
    public void WQ(JcY queue,JJc job,System.Exception error) {
      System.Threading.Interlocked.Increment(ref finishedCount);
      // A later failure overwrites an earlier one, so only the most recent error is kept.
      lastError=error;
    }
    public System.Exception Y() {
      System.Exception error=lastError;
      return error;
    }
    public int d() {
      int count=finishedCount;
      return count;
    }
  }
}
