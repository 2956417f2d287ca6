/*
 * Constructors chain down to one that requests write access in Create or Append mode, defaulting
 * to no append and FileShare.None.
 */
using FileOutput;
namespace FileOutput{
internal sealed class ExclusiveFileWriter : WriterBase {
#region Constructors
internal ExclusiveFileWriter(string path):this(path,false){}
internal ExclusiveFileWriter(string path,bool append):this(path,append,System.IO.FileShare.None){}
/// <summary>
/// Any exception is rethrown as an IOException that wraps the original, so callers catch one type.
/// </summary>
internal ExclusiveFileWriter(string path,bool append,System.IO.FileShare share){try{k=FileOpener.o(path,append?System.IO.FileMode.Append:System.IO.FileMode.Create,System.IO.FileAccess.Write,share);}
catch(System.Exception e){throw new System.IO.IOException(e.Message,e);}}
#endregion
}}
