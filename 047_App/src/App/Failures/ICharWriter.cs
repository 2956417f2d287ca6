/*
 * Declares one write of a char array range given by offset and count.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ICharWriter {
    void WriteChars(char[] buffer,int offset,int count);
  }
}
