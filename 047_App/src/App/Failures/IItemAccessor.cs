/*
 * Gets or removes the tBg item at an int index.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IItemAccessor {
    tBg GetItemAt(int index);
    void RemoveItemAt(int index);
  }
}
