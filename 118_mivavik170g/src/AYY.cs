/*
 * Byte-chunk queues where a writer and a reader coordinate through the monitor on f. C returns aYT
 * for 0 and akk otherwise. aYT's Rw appends a chunk and wakes any waiters. Rc hands out chunks in
 * order, waiting up to ten seconds for one, and reports the end once the bytes read reach the
 * total set with e.
 */
namespace mivavik170g
{
  internal abstract class aYY
  {
    protected internal readonly object f = new object();

    protected internal int bxy;

    protected internal int K;

    protected internal int p;

    protected internal aYY()
    {
      this.K = 0;
      this.bxy = 0;
      // p is the index of the last byte read, so -1 means nothing has been read yet.
      this.p = - 1;
    }

    public void e(int a)
    {
      this.bxy = a;
    }

    public static aYY C(int a)
    {
      if (0 == a)
      {
        return new aYT();
      }
      return new akk();
    }

    public abstract int Rw(byte[] p0);

    public abstract int Rc(byte[] p0);

    protected internal static void u(object a, int b)
    {
      System.Threading.Monitor.Wait(a, b);
    }

    protected internal static void r(object a)
    {
      System.Threading.Monitor.PulseAll(a);
    }
  }

  internal sealed class aYT : aYY
  {
    private CfE<byte[]> chunks;

    private int count;

    private int readIndex;

    public aYT()
    {
      this.chunks = new CfE<byte[]>();
      this.readIndex = -1;
      this.count = 0;
    }

    public override int Rw(byte[] a)
    {
      int result;
      lock (this.f)
      {
        this.chunks.Add(a);
        this.K += a.Length;
        this.count++;
        aYY.r(this.f);
      }
      result = a.Length;
      return result;
    }

    public override int Rc(byte[] a)
    {
      int result;
      // With bxy set to 100 and chunks of 60 and 40, p becomes 59 and then 99, and the next call
      // returns -1. A result of 0 means the wait timed out with no new chunk. Each call copies one
      // whole chunk.
      if (this.p + 1 >= this.bxy && this.count > 0)
      {
        result = - 1;
      }
      else
      {
        lock (this.f)
        {
          if (this.readIndex + 1 >= this.count)
          {
            aYY.u(this.f, 10000);
          }
          if (this.readIndex + 1 >= this.count)
          {
            result = 0;
          }
          else
          {
            // This read is inside the lock and happens only once the chunk exists.
            byte[] chunk = this.chunks.TU(this.readIndex + 1);
            CSH.U(chunk, 0, a, 0, chunk.Length);
            this.p += chunk.Length;
            this.readIndex++;
            int num =  chunk.Length;
            result = num;
          }
        }
      }
      return result;
    }
  }
}
