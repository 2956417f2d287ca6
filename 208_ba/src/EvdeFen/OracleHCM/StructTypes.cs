/*
 * Small unsigned state helpers: Indexes maps a value into 0 to 3, and ArrayLists steps a counter
 * between fixed levels.
 */
namespace EvdeFen.OracleHCM {
  abstract internal class StructTypes {

    public static uint Indexes(uint psydoIndicator) {
      uint ptIndicator;
      // Unsigned subtraction wraps for 0 or 1, so those inputs give 3, like any result above 3; an
      // input of 4 gives 2.
      psydoIndicator -= 2;
      if (psydoIndicator < 4) {
        ptIndicator = psydoIndicator;
      } else {
        ptIndicator = 3;
      }
      return ptIndicator;
    }

    public struct ArrayLists {
      public uint __need;

      public void Reset() {
        __need = 0;
      }
      /// <summary>
      /// Example: starting at 0, PushArray gives 7, PushObject gives 11, PushRoot gives 5, and
      /// PushRoot again gives 2.
      /// </summary>
      public void PushRoot() {
        if (__need < 4) {
          __need = 0;
        } else {
          if (__need < 10)
            __need -= 3;
          else
            __need -= 6;
        }
      }
      public void PushArray() {
        __need = (uint)(__need < 7 ? 7 : 10);
      }
      public void PushObject() {
        __need = (uint)(__need < 7 ? 8 : 11);
      }
      public void PushString() {
        __need = (uint)(__need < 7 ? 9 : 11);
      }
      public bool IsNeedNull() {
        return __need < 7;
      }
    }
  }
}
