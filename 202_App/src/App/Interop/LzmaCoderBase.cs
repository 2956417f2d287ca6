/*
 * Shared helpers for an LZMA-style coder: a mapping from length to slot, and a small state machine
 * that records whether recent symbols were literals, matches or repeats.
 */
namespace App.Interop
{
  internal abstract class LzmaCoderBase
  {
    /// <summary>
    /// Lengths 2 to 5 map to 0 to 3, and longer lengths map to 3. Below 2 the subtraction wraps,
    /// which also yields 3.
    /// </summary>
    public static uint GetLenToPosState(uint len)
    {
      len -= 2;
      if (len < 4)
        return len;
      return 3;
    }

    protected LzmaCoderBase()
    {
    }

    public struct CoderState
    {
      public uint Value;

      public void Reset()
      {
        Value = 0;
      }

      /// <summary>
      /// States 0 to 3 drop to 0, 4 to 9 lose 3, and 10 and above lose 6; for example, 8 becomes 5.
      /// </summary>
      public void UpdateLiteral()
      {
        if (Value < 4)
          Value = 0;
        else if (Value < 10)
          Value -= 3;
        else
          Value -= 6;
      }

      public void UpdateMatch()
      {
        Value = (uint)(Value < 7 ? 7 : 10);
      }

      public void UpdateShortRep()
      {
        Value = (uint)(Value < 7 ? 8 : 11);
      }

      public void UpdateRep()
      {
        Value = (uint)(Value < 7 ? 9 : 11);
      }

      /// <summary>
      /// Values 0 to 6 follow a literal, since the match, rep and short-rep updates all land at 7
      /// or above.
      /// </summary>
      public bool IsLiteral()
      {
        return Value < 7;
      }
    }
  }
}
