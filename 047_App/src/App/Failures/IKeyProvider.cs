/*
 * Sets two byte-array keys and a named key at an index.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IKeyProvider {
    void SetKeyA(byte[] key);
    void SetKeyB(byte[] key);
    void SetKeyNamed(int index,string name);
  }
}
