/*
 * Pushes and pops IStackFrame objects and gets or sets the top frame. It reads items as
 * IHeaderReader and pushes indexed name arrays.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IStackHolder {
    void PushNames(int index,string[] names);
    IStackFrame GetStackTop();
    void SetStackTop(IStackFrame frame);
    IHeaderReader GetStackItem(int index);

    void PushFrame(IStackFrame frame);
    void PopFrame();
  }
}
