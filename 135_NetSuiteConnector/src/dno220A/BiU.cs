/*
 * Maps English error messages to Japanese and creates error objects through the shared instance P.
 * The constructor fills E with fixed pairs keyed by the exact English text, placeholders included,
 * so a lookup succeeds only for the identical string. k returns the stored translation only when
 * the language equals fH.y and the entry is present; any other language, or text with no entry,
 * comes back unchanged. A passes P together with the operation name, the message and its arguments
 * to fH.E, as in BiU.A("Login", ...) when no account id is set.
 */
using System;
using System.Linq;
using dno4AK;
using dno220A;
using EvdeFen.EvdeFenException.dc;
using EvdeFen.EvdeFenException.dc.A;
using EvdeFen.EvdeFenF.dc;
using EvdeFen.EvdeFenSystem;


namespace dno220A {
 internal class BiU: dno212c.S{
  /// <summary>
  /// English text to translated text; filled once by the constructor and only read afterwards.
  /// </summary>
  private UEM<string, string> E = null;

  public string k(string language, string text) {
   string result = text;
   // For any language other than fH.y, E is not consulted at all.
   bool useOriginal = !language.Equals(fH.y);
   if (!useOriginal) {
    string translated = E.E(text);
    // When uW reports the looked-up value, the original text is kept, so an unknown message still
    // produces readable English.
    useOriginal = dno6C.ap.uW(translated);
    if (!useOriginal)  {
     result = translated;
    }
   }
   string output = result;
   return output;
  }

  /// <summary>
  /// Keys must match the text later passed to k character for character, including punctuation,
  /// {0}/{1} placeholders and "\r\n"; editing an English message without editing its key makes it
  /// fall back to English. Translations keep the same placeholder indices even where their order in
  /// the sentence changes, as in "The type {0} for element {1}", so format arguments still land in
  /// the right place.
  /// </summary>
  protected internal BiU() {
   E = new UEM<string, string>();

   this.E.L("An account must be specified in order to login to NetSuite.", "NetSuite にログインするには、アカウントを指定する必要があります。");
E.L("Specify a value for {0}", " {0} に値を指定してください。");
E.L("An HTTPS URL must be used in order to connect to NetSuite Web Services.", "NetSuite Web サービスに接続するには、HTTPS URL を使用する必要があります。");
E.L("Subdirectories cannot be specified in the Web services URL. Use only the root, for example, webservices.na1.netsuite.com.", "Web サービスURL にはサブディレクトリを指定できません。ルートディレクトリのみ使用してください（例：webservices.na1.netsuite.com）。");
E.L("Specify the user, password, and account Id to authenticate to NetSuite. Otherwise, specify the account Id and Token credentials to authenticate.", "NetSuite への認証には、ユーザー、パスワード、アカウントId を指定してください。");
E.L("NetsuiteMetadataFolder must be specified.", "NetsuiteMetadataFolder を指定する必要があります。");
E.L("The URL {0} could not be parsed. The URL must end with .xsd.", "URL {0} をパースできませんでした。URL は.xsd で終わる必要があります。");
E.L("The type {0} for element {1} was not recognized.", "エレメント {1} のタイプ {0} を認識できませんでした。");
E.L("The number of inputs for type, baseref, and internalId must all match in order to perform a GetList call.", "GetList 呼び出しを実行するには、type、baseref、およびinternalId の入力数をすべて同じにする必要があります。");
E.L("{0}\r\n Inner Exception: {1}", "{0}\r\n 内部例外: {1}");
E.L("The page size for searches must be at least 10 and can be no greater than 1000.", "検索のページサイズは、10以上1000以下でなければなりません。");
E.L("The {0} table is not defined.", " {0} テーブルは定義されていません。");
E.L("Error when reading information about the columns.", "カラム情報の読み出しエラー。");
E.L("Error when reading the table metadata.", "テーブルメタデータの読み出しエラー。");
E.L("A valid path could not be determined given the table model.", "テーブルモデルで有効なパスが決定できませんでした。");
E.L("The aggregate is not valid XML.", "アグリゲートが有効なXML ではありません。");
E.L("The name of the temporary table used to perform the bulk operation could not be determined.", "バルク操作の実行に使用するテンポラリテーブル名が判断できませんでした。");
E.L("The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.", "Location 接続文字列プロパティを設定する必要があります。Location はスキーマファイルが作成されるフォルダで、新しいスキーマを定義するために指定する必要があります。");
E.L("A table could not be found that matches {0}.", "{0} に一致するテーブルが見つかりませんでした。");
E.L("Only one table was requested, yet information for multiple tables was returned when searching for {0}", "1つのテーブルのみリクエストされましたが、{0} の検索時に複数のテーブルの情報が返されました。");
E.L("The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", "テーブル {0} は現在非表示です。子テーブルを表示するには、IncludeChildTables 接続プロパティをTrue に設定してください。");
E.L("Enumeration values can only be retrieved from native tables in NetSuite. Enumeration information is not available for custom tables.", "列挙値はNetSuite のネイティブテーブルからのみ取得可能です。カスタムテーブルの列挙情報は使用できません。");
E.L("Both a SearchType and a SavedSearchId must be specified to execute a saved search.", "保存検索を実行するには、SearchType およびSavedSearchId を指定する必要があります。");
E.L("A TableName must be specified to retrieve column information.", "カラム情報の取得には、TableName を指定する必要があります。");
E.L("Criteria could not be specified on the {0} table when joining from the {1} table. The query is not supported in the NetSuite Web API.", "{1} テーブルからの結合時に{0} テーブルでクライテリア を指定できませんでした。クエリがNetSuite Web API でサポートされていません。");
E.L("The column {0} can only have one value specified in the criteria.", "カラム{0} はクライテリアで指定された1つの値のみ持つことができます。");
E.L("Functions can not be used to filter results at this time.", "現時点では、結果をフィルタするために関数を使用できません。");
E.L("Found two different operators when querying for {0}. All of the operators for values of {0} must be the same.", "{0} をクエリする際、2つの異なる演算子が見つかりました。すべての{0} の値の演算子は同じである必要があります。");
E.L("Unknown attribute or element {0} specified for the record reference {1}.", "レコード参照{1} に指定された不明な属性またはエレメント {0}。");
E.L("At most only two criteria may be specified for {0}.", "{0} には多くても2つのクライテリアのみ指定できます。");
E.L("Unable to convert the specified multiple criteria for the {0}. The operators must indicate a valid range.", "{0} の指定された複数のクライテリアを変換できません。演算子で有効な範囲を指定する必要があります。");
E.L("GetDeleted query must be of the form: GETDELETED FROM TABLE WHERE lastModifiedDate > DateTime and lastModifiedDate < DateTime;", "GetDeleted クエリは次の形式である必要があります: GETDELETED FROM TABLE WHERE lastModifiedDate > DateTime and lastModifiedDate < DateTime;");
E.L("Unsupported request: {0}.", "サポートされていない要求: {0}。");
E.L("The columns [{0}] may not be selected in a join query.", "結合クエリでは、カラム[{0}] を選択できない場合があります。");
E.L("The column(s) [{0}] may not be selected from NetSuite.", "このタイプのクエリでは、カラム {0} を選択できない場合があります。");
E.L("Joining with a child table is not supported.", "子テーブルとの結合はサポートされていません。");
E.L("Joins are not supported for the table {0}.", "テーブル{0} では結合はサポートされていません。");
E.L("There was a problem retrieving join metadata for the {0} table.", "{0} テーブルの結合メタデータ取得に問題がありました。");
E.L("Only LEFT OUTER joins are supported by NetSuite.", "NetSuite では左外部結合のみがサポートされています。");
E.L("Joining to a custom record table is not currently supported.", "カスタムレコードテーブルへの結合は、現在サポートされていません。");
E.L("Unable to find a way to join the {0} table to the {1} table.", "{0} テーブルを {1} テーブルに結合する方法が見つかりません。");
E.L("Unable to obtain a valid session from NetSuite.", "NetSuite から有効なセッションを取得できません。");
E.L("The connection has timed out attempting to find a valid connection to NetSuite.", "NetSuite への有効な接続を検出する試みがタイムアウトになりました。");
  }
  /// <summary>
  /// Static entry point used by BiS and BoZ; it always goes through the shared P instance, so
  /// callers never build their own table.
  /// </summary>
  public static To A(string operation, string message, params object[] args )
  {
   To R = fH.E(P, operation, message, args);
   return R;
  }
  /// <summary>
  /// Initialized with the class, so the translation table is built once and shared by every call to
  /// A.
  /// </summary>
  public static BiU P = new BiU();
 }
}
