/*
 * Builds a write-only file output by handing the path, create-or-append mode and a share setting
 * (default none) to LSt.I.
 */
namespace bs160q{
internal sealed class FileOutputStream:LvS{
internal FileOutputStream(string path):this(path,false){}
internal FileOutputStream(string path,bool append):this(path,append,System.IO.FileShare.None){}
internal FileOutputStream(string path,bool append,System.IO.FileShare share){
// Any failure is rethrown as IOException, keeping the original message and exception as the inner
// cause.
try{p=LSt.I(path,append?System.IO.FileMode.Append:System.IO.FileMode.Create,System.IO.FileAccess.Write,share);}
catch(System.Exception ex){throw new System.IO.IOException(ex.Message,ex);}
}}}
