/*
 * Turns a stream of documents into one JSON-style string per document, driven by the parser aGu.
 * The parser calls back VM when an element starts, Rl with each scalar value and Rj when an
 * element ends. A null name in VM and Rj marks the start and end of the top-level document. Each
 * open document or array has a Frame whose text collects its members, and current holds the
 * innermost frame's text. The finished text goes into a one-slot row that is handed to the sink U.
 */
namespace mivavik170g
{
  using System;

  internal sealed class aYa : aYC, aGN
  {
    protected internal aYa(aTm m, aYX a) : base(m, a)
    {
      this.parser = new aGu(this);
      this.frames = new FrameStack();
    }

    private readonly aGu parser;

    public override void XB(byte[] a, int b, int c)
    {
      this.parser.r(a, b, c);
    }

    /// <summary>
    /// Formats one scalar, taking its type from the parser, and appends it to the innermost frame.
    /// m.I picks the $-keyed extended form; otherwise shell helpers such as ObjectId("...") are
    /// used. Dates are passed to aGL.n as the raw string.
    /// </summary>
    public void Rl(string a)
    {
      int type = this.parser.K();
      CJC output = this.current;
      switch (type)
      {
        case 2:
        case 65535:
          output.jG(XE.cB(a, true));
          break;
        case 7:
          if (this.m.I)
          {
            output.jG(string.Format(aYG.U, a));
          }
          else
          {
            output.jG(aYG.n(aYG.Q, a, true));
          }
          break;
        case 18:
          if (this.m.I)
          {
            output.jG(string.Format(aYG.w, a));
          }
          else
          {
            output.jG(aYG.n(aYG.E, a, true));
          }
          break;
        case 19:
          if (this.m.I)
          {
            output.jG(string.Format(aYG.b, a));
          }
          else
          {
            output.jG(aYG.n(aYG.K, a, true));
          }
          break;
        case 9:
          if (this.m.I)
          {
            output.jG(string.Format(aYG.i, a));
          }
          else
          {
            string date = aGL.n(a);
            output.jG(aYG.n(aYG.D, date, true));
          }
          break;
        case 17:
          // A failed conversion leaves 0L, so the output is 0 and 0. aYG.x splits the long into
          // its high and low 32 bits: 0x0000000500000003 gives 5 and 3, written as Timestamp(5,
          // 3).
          object value = 0L;
          try
          {
            value = kJ.v.n(a, 12, 255);
          }
          catch (Exception)
          {
          }
          int[] parts = aYG.x((long)value);
          if (this.m.I)
          {
            output.jG(string.Format(aYG.H, parts[0], parts[1]));
          }
          else
          {
            output.jG(aYG.n(aYG.t, parts[0] + ", " + parts[1], false));
          }
          break;
        case 5:
          // Subtype 4 keeps the string as it is. Other subtypes are turned into ISO-8859-1 bytes
          // and passed to XE.QV. Any failure leaves the data empty, but the value is still
          // written.
          int subtype = this.parser.g();
          string data = "";
          try
          {
            if (subtype == 4)
            {
              data = a;
            }
            else
            {
              byte[] bytes = XE.mj(a, "ISO-8859-1");
              data = XE.QV(bytes);
            }
          }
          catch (Exception)
          {
          }
          if (this.m.I)
          {
            output.jG(string.Format(aYG.X, data, subtype));
          }
          else
          {
            output.jG(aYG.n(aYG.A, subtype + ", \"" + data + "\"", false));
          }
          break;
        // These types are written as their raw string. Types not listed, such as 3 and 4, add
        // nothing here; their text comes from VM and Rj.
        case 1:
        case 6:
        case 8:
        case 10:
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
        case 16:
        case 127:
        case 255:
          output.jG(a);
          break;
      }
    }

    /// <summary>
    /// A null name ends the top-level document: its text, wrapped in braces, becomes row[0] and the
    /// row goes to U.RI. For a document (3) or array (4), the inner frame is popped and its wrapped
    /// text is appended to the enclosing frame, which becomes current again.
    /// </summary>
    public void Rj(string a)
    {
      if (null == a)
      {
        Frame frame = this.frames.Pop();
        this.row[0] = "{" + frame.text.ToString() + "}";
        this.U.RI(this.row);
        frame.text = null;
        return;
      }
      int type = this.parser.K();
      if (type == 3)
      {
        Frame inner = this.frames.Pop();
        Frame outer = this.frames.Peek();
        outer.text.jG("{").jG(inner.text.ToString()).jG("}");
        inner.text = null;
        this.current = outer.text;
      }
      else if (type == 4)
      {
        Frame inner = this.frames.Pop();
        Frame outer = this.frames.Peek();
        outer.text.jG("[").jG(inner.text.ToString()).jG("]");
        inner.text = null;
        this.current = outer.text;
      }
    }

    public void VI(int a, String b)
    {
    }

    /// <summary>
    /// A null name starts a document with a fresh row and root frame. For a named element, a comma
    /// goes first once the current text has content (F() above zero). The quoted key is skipped
    /// inside array frames (kind 4), so arrays hold bare values. Documents and arrays push a new
    /// frame, and type 10 writes null.
    /// </summary>
    public void VM(string a, int b)
    {
      if (null == a)
      {
        this.row = new object[1];
        Frame frame = new Frame();
        frame.kind = b;
        this.frames.Push(frame);
        this.current = frame.text;
        return;
      }
      if (this.current.F() > 0)
      {
        this.current.jG(", ");
      }
      Frame parent = this.frames.Peek();
      if (parent.kind != 4)
      {
        this.current.jG("\"").jG(a).jG("\"").jG(": ");
      }
      if (b == 3)
      {
        Frame document = new Frame();
        document.kind = b;
        this.frames.Push(document);
        this.current = document.text;
      }
      else if (b == 4)
      {
        Frame array = new Frame();
        array.kind = b;
        this.frames.Push(array);
        this.current = array.text;
      }
      else if (b == 10)
      {
        this.current.jG("null");
      }
    }

    private readonly FrameStack frames;

    private object[] row;

    private CJC current;

    /// <summary>
    /// kind lets VM tell array frames from document frames.
    /// </summary>
    private sealed class Frame
    {
      public int kind;

      public CJC text = new CJC();
    }

    /// <summary>
    /// A stack whose top is the list's last node. Peek and Pop on an empty stack throw, because
    /// Last is null.
    /// </summary>
    private sealed class FrameStack
    {
      private System.Collections.Generic.LinkedList<Frame> items;

      public FrameStack()
      {
        this.items = new System.Collections.Generic.LinkedList<Frame>();
      }

      public Frame Peek()
      {
        Frame last = this.items.Last.Value;
        return last;
      }

      public Frame Pop()
      {
        Frame last = this.items.Last.Value;
        this.items.RemoveLast();
        Frame result = last;
        return result;
      }

      public void Push(Frame b)
      {
        this.items.AddLast(b);
      }
    }
  }
}
