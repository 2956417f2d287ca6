/*
 * Extends IHeaderReader with Enter, Leave, an indexed item setter and IsTop.
 */
namespace App.Failures {
  using System.Windows.Forms;





  internal interface IStackFrame : IHeaderReader {
    void Enter();
    void SetFrameItem(int index,string value);
    bool IsTop();
    void Leave();
  }
}
