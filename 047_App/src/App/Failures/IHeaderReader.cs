/*
 * Lists header strings, reports count and index, reads a value by row and column, and resets.
 */
namespace App.Failures {
  using System.Windows.Forms;





  internal interface IHeaderReader {
    string[] GetHeaders();
    int GetHeaderCount();
    int GetHeaderIndex();
    string GetHeaderValue(int row,int column);

    void ResetHeaders();
  }
}
