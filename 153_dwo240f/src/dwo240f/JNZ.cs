/*
 * Turns a byte count held in the attribute value into a readable size in GB, MB, KB or Bytes. It
 * picks the largest unit the value reaches, stepping by 1024. Any parse or format failure becomes
 * an RSBException named GetFileSize.
 */
namespace dwo240f {

internal class JNZ :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | " +
      dwo240f.LA.hn((object)this) +
      "([bytes])]' desc='Returns a readable, formatted size.'>" +
      "  <input name='bytes' desc='The optional size in bytes.'/>" +
      "  <output desc='The formatted size.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    string result = "";
    try {
      // double.Parse follows the current culture, so which decimal separator is accepted depends
      // on the host.
      double size = double.Parse(value);
      // The ##.## pattern shows at most two decimals and no trailing zeros: 1536 gives 1.5 KB and
      // 1048576 gives 1 MB.
      if(size >= 1024 * 1024 * 1024) {
        result = string.Format(
          "{0:##.##}", 
          size / (1024 * 1024 * 1024)) + " GB";
      }
      else if(size >= 1024 * 1024) {
        result = string.Format(
          "{0:##.##}", 
          size / (1024 * 1024)) + " MB";
      }
      else if(size >= 1024) {
        result = string.Format(
          "{0:##.##}", 
          size / 1024) + " KB";
      }
      else {
        result = string.Format(
          "{0:##}", 
          size) + " Bytes";
      }
    }
    catch(System.Exception exception) {
      throw new MelmeTro.RSBException(
        @"GetFileSize", 
        exception.Message);
    }
    return result;
  }

  public JNZ() {
  }
}

}
