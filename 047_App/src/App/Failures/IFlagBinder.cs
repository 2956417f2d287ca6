/*
 * Enables a flag, reports on and off state, and returns flag text by name. It maps a
 * ColumnExpression to a ColumnDefinition and binds an nIn target, returning a bool.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IFlagBinder {
    void SetFlagEnabled(bool enabled);
    bool IsFlagOn();
    bool IsFlagOff();
    string GetFlagText(string name);
    ColumnDefinition GetFlagFor(ColumnExpression column);
    bool BindFlag(nIn target);
  }
}
