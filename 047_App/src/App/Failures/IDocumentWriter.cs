/*
 * Declares a document writer with begin and end calls and setters for flag, title, author and
 * subject. It reads parts, properties, named values and the title, and gets and sets many page
 * attributes. SetPageRange, SetPageOffset, SetPageSpan and SetPageSize all take two ints.
 * SetPageName returns a string rather than void, and GetPageBreaks is declared void.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IDocumentWriter {





    void BeginDocument();
    void EndDocument();
    void SetDocumentFlag(bool flag);
    void SetDocumentTitle(string title);
    void SetDocumentAuthor(string author);
    SheetEntry[] GetDocumentParts();
    KeyValueMap<string,string> GetDocumentProperties();
    string GetDocumentValue(string name);
    string GetDocumentTitle();
    void SetDocumentSubject(string subject);
    int GetPageCount();
    int GetPageIndex();
    string SetPageName(string name);
    string GetPageName();
    string GetPageText();
    void SetPageNumber(int number);
    void SetPageWidth(int width);
    void SetPageHeader(string header);
    void SetPageFooter(string footer);
    void SetPageMargin(string margin);
    void AppendDocumentText(string text);
    void GetPageBreaks();
    void SetPageRange(int start,int end);
    void SetPageOffset(int start,int end);
    void SetPageSpan(int start,int end);
    void SetPageSize(int width,int height);
  }
}
