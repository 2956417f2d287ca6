/*
 * Wraps a queue of strings: D appends, m peeks at the head, p removes it, and F counts entries.
 * Peek and Dequeue throw InvalidOperationException when the queue is empty.
 */
using EvdeFen.Redshift;
using System.Collections.Generic;

namespace frp200W {
  internal class JJf {
    public void D(string b) {
      queue.Enqueue(b);
    }
    public void p() {
      queue.Dequeue();
    }
    public string m() {
      string b = queue.Peek();
      return b;
    }
    public int F() {
      int b = queue.Count;
      return b;
    }
    private System.Collections.Generic.Queue<string> queue = new System.Collections.Generic.Queue<string>();
  }
}
