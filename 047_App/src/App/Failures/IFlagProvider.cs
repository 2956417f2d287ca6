/*
 * Tests, counts and sets int flags, returns an int state, and reports three boolean conditions.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IFlagProvider {
    bool HasFlag(int flag);
    int GetFlagCount();
    void SetFlag(int flag);
    int GetFlagState();
    bool IsFlagSet();
    bool IsFlagClear();
    bool IsFlagEnabled();
  }
}
