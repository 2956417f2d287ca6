/*
 * Declares nine void writes, and every one begins with an int index and a string name. They go on
 * to add texts, byte arrays, offset and count ranges, string arrays, or an exception.
 * IBaseContext.GetHistory returns an implementation.
 */
namespace App.Failures {
  using System;
  using System.Windows.Forms;

  internal interface IBlobWriter {
    void WriteBlobText(int index,string name,string text);
    void WriteBlobFull(int index,string name,string value,string text,string detail);
    void WriteBlobBytes(int index,string name,byte[] data);
    void WriteBlobMixed(int index,string name,byte[] data,string value,string text);
    void WriteBlobRange(int index,string name,byte[] data,int offset,int count);
    void WriteBlobSpan(int index,string name,byte[] data,int offset,int count,string value,string text);
    void WriteBlobList(int index,string name,string value,string[] values);
    void WriteBlobGroup(int index,string name,string value,string[] values,string text,string detail);
    /// <summary>
    /// Takes the exception object itself rather than its message text.
    /// </summary>
    void WriteBlobError(int index,string name,System.Exception exception);
  }
}
