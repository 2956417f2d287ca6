/*
 * Reads values out of a JSON text for the path cursor. StartReading parses the text and positions
 * the document on the root path. The other overrides query the document, and all of them treat a
 * null document as having no match.
 */
namespace DataProvider {
  internal sealed class JsonPathCursor:PathCursorBase {
    private JsonDocument document;
    private bool boRequiresRoot;
    public JsonPathCursor(ResultSet amIn,int intRes,CsvDialect bxrID):base(amIn,intRes,bxrID) {
    }

    /// <summary>
    /// Null or empty input is returned unchanged, which keeps the Length-1 bound from going
    /// negative. Other input is sliced by StringSlicer.g between 1 and Length-1.
    /// </summary>
    private string _Sanitize(string strToSanitize) {
      if (strToSanitize==null||strToSanitize.Length==0) {
        return (strToSanitize);
      }
      return (StringSlicer.g(strToSanitize,1,strToSanitize.Length-1));
    }

    protected internal override string NormalizePattern(string strOrig) {
      return StringUtil.vO(strOrig)?"$":strOrig;
    }

    protected internal override void ResetReader(bool boRestart) {
      if (boRestart==true) {
        document=null;
      }
    }

    /// <summary>
    /// The index is nLevelsUp-1 because the occurrence level reaches 1 before the first match is
    /// tried, so the first match checks index 0.
    /// </summary>
    protected internal override bool MatchesAt(string strColumnFolderName,int nLevelsUp) {
      return document!=null&&document.g(FormatIndexed(strColumnFolderName,nLevelsUp-1,boRequiresRoot));
    }

    protected internal override string ResolveName(string strFolderName) {
      return document==null?null:base.ResolveName(strFolderName);
    }

    protected internal override string ReadValue(string folderNameIn) {
      string s;
      // A missing path yields null, except when the document has no nodes and the name matches
      // "##value". Node kinds 3 and 4 return the raw text, kind 2 goes through _Sanitize, and any
      // other kind gives null.
      if (document.g(folderNameIn)==false&&(document.P()>0||StringUtil.tA("##value",folderNameIn)==false)) {
        return (null);
      }
      {
        s=(null);
        switch (document.r()){
          case (3):
          case (4): {
            s=document.o();
            break;
          }
          case (2): {
            s=_Sanitize(document.o());
            break;
          }
        }
        return (s);
      }
    }

    protected internal override int CountNodes() {
      return document.P();
    }

    protected internal override string GetNodeName(int nLevel) {
      return document.v(nLevel);
    }

    /// <summary>
    /// The result is {root needs an index, document has no nodes}. The base class keeps these as
    /// canAdvance and pathPending.
    /// </summary>
    protected internal override bool[] StartReading(string strRes,string strTableName) {
      document=new JsonDocument();
      document.p(true);
      document.m(strRes);
      document.H();
      document.l(strTableName);
      boRequiresRoot=document.r()==(1);
      return new bool[]{boRequiresRoot,document.P()==0};
    }
  }
}
