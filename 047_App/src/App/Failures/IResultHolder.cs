/*
 * Reports whether a result exists and returns it as text, two ConfigProvider lists, an IndexList
 * code or an exception, with a Reset call.
 */
namespace App.Failures {
  using System;
  using System.Windows.Forms;

  internal interface IResultHolder {
    void Reset();
    bool HasResult();
    string GetResultText();
    CellList<ConfigProvider> GetResultA();
    CellList<ConfigProvider> GetResultB();
    IndexList GetResultCode();
    System.Exception GetResultError();
  }
}
