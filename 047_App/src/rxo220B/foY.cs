/*
 * Translates error messages into Japanese. English message text is the lookup key. KT returns the
 * translation only for the pCu.H map key and only when the translation is non-empty; in every
 * other case it returns the English text. O builds each pqV through pCu.O with the single instance
 * V, so messages thrown through foY.O can be localized.
 */
using System;

namespace rxo220B
{
  /// <summary>
  /// Class to help localize error messages.
  /// </summary>
  internal class foY : pDk
  {
    /// <summary>
    /// Keys must match the text passed to foY.O character for character, including placeholders
    /// such as {0}. Entries with an empty translation fall back to English, and some entries map to
    /// English on purpose.
    /// </summary>
    private oVC<string, string> messages = null;

    protected foY()
    {
      this.messages = new oVC<string, string>();
      this.messages.ma("You must specify a sheet", "シートを指定する必要があります");
      this.messages.ma("The RowId [{0}] is invalid.", "無効なRowID[{0}]が見つかりました。");
      this.messages.ma("This Excel file version is not supported.", "このバージョンのファイルはサポートされていません。");
      this.messages.ma("The handle was not specified.", "接続IDを指定する必要があります。");
      this.messages.ma("No cells specified", "\"excelUpdateRow\"で属性\"cell#\"が必要です。");
      this.messages.ma("The cells and values must match.", "セルと値が一致する必要があります。");
      this.messages.ma("Sheet is invalid: {0}", "シートは無効です：{0}");
      this.messages.ma("The cell name cannot be null", "セル名をnullにすることはできません");
      this.messages.ma("File exists and overwrite was set to false.", "ファイルが存在し、上書きがfalseに設定されました。");
      this.messages.ma("The row count to delete from the document was not a positive integer.", "ドキュメントから削除する行数には、正の値を指定する必要があります。");
      this.messages.ma("Enable SupportEnhancedSQL to support queries.", "クエリーをサポートするには、SupportEnhancedSQLを有効にしてください。");
      this.messages.ma("The operation to execute was not specified.", "executeOperationに対して操作が指定されていませんでした。");
      this.messages.ma("The operation [{0}] is not supported.", "操作[{0}]はサポートされていません。");
      this.messages.ma("You must specify an Excel file: Set the URI property to an .xlsx file.", "接続するExcelファイルを指定する必要があります。");
      this.messages.ma("Test connection failed: {0}", "接続テストに失敗しました:{0}");
      this.messages.ma("The stream data could not be modified", "");
      this.messages.ma("The creating ExcelDoc action failed", "");
      this.messages.ma("The retrieving columns operation failed.", "");
      this.messages.ma("The open operation failed.", "");
      this.messages.ma("The stream data could not be reopen.", "");
      this.messages.ma("The cell[{0}:{1}] could not be accessed. Please use the Doc Mode.", "");
      this.messages.ma("The \"{0}\" method is not supported.", "");
      this.messages.ma("The \"{0}\" columnName is invalid.", "");
      this.messages.ma("The selected range is out of the index.", "The selected range is out of the index.");
      this.messages.ma("The \"{0}\" sheet already exists.", "The \"{0}\" sheet already exists.");
      this.messages.ma("The \"{0}\" sheet does not exist", "The \"{0}\" sheet does not exist");
      this.messages.ma("Error parsing {0} value [{1}].", "Error parsing {0} value [{1}].");
      this.messages.ma("Downloading the excel file failed. Error: {0}", "Downloading the excel file failed. Error: {0}");
      this.messages.ma("The value \"{0}\" is not supported in the URI.", "The value \"{0}\" is not supported in the ProviderExcel.");
    }

    /// <summary>
    /// A key other than pCu.H returns message unchanged. So does a message that is missing or maps
    /// to "", such as "The open operation failed.".
    /// </summary>
    public string KT(string stringsMapKey, string message)
    {
      string localizedMsg = message;
      bool b_0 = stringsMapKey.Equals(pCu.H);

      if (b_0)
      {
        string msg = messages.R(message);

        b_0 = pEG.ry(msg);

        if (!(b_0))
        {
          localizedMsg = msg;
        }
      }

      return localizedMsg;
    }

    public static pqV O(string e, string c, params object[] p)
    {
      pqV result = pCu.O(V, e, c, p);

      return result;
    }

    /// <summary>
    /// The one instance that O passes as the localizer; the protected constructor keeps other code
    /// from creating more.
    /// </summary>
    public static foY V = new foY();
  }
}
