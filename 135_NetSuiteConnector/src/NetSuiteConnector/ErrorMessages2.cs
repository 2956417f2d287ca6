/*
 * Turns the connector's English error messages into Japanese text for a single locale. The
 * constructor fills a LookupTable whose keys are English message templates and whose values are
 * their Japanese counterparts. Translate swaps a message for its counterpart only when the
 * requested locale equals ProviderInitializer.X; for any other locale it returns the text
 * untouched. CreateException passes a message, its source and its format arguments to
 * ProviderInitializer.f, together with the shared Instance.
 */
using System;
using System.Data.Common;

namespace NetSuiteConnector {
  internal class ErrorMessages2 : MessageProviderBase {
    /// <summary>
    /// Shared object created during static initialization, so its table is filled once.
    /// CreateException always hands this object on and never builds a new one. The field is not
    /// readonly, so reassigning it changes what CreateException passes.
    /// </summary>
    public static ErrorMessages2 Instance = new ErrorMessages2();
    /// <summary>
    /// Null only until the constructor body runs. Every entry is added there, and nothing else in
    /// this class adds entries.
    /// </summary>
    private LookupTable<string ,string> translations = null;
    protected internal ErrorMessages2(): base() {
      translations = new LookupTable<string ,string>();
      // Keys are full English sentences, punctuation included. LoginHandler and LogoutHandler pass
      // this first sentence word for word to CreateException, so any edit to a key must be made at
      // those call sites as well for the texts to stay identical.
      translations.J("An account must be specified in order to login to NetSuite.", "NetSuite にログインするには、アカウントを指定する必要があります。");
      translations.J("Specify a value for {0}", " {0} に値を指定してください。");
      translations.J("An HTTPS URL must be used in order to connect to NetSuite Web Services.", "NetSuite Web サービスに接続するには、HTTPS URL を使用する必要があります。");
      translations.J("Subdirectories cannot be specified in the Web services URL. Use only the root, for example, webservices.na1.netsuite.com.", "Web サービスURL にはサブディレクトリを指定できません。ルートディレクトリのみ使用してください（例：webservices.na1.netsuite.com）。");
      translations.J("Specify the user, password, and account Id to authenticate to NetSuite. Otherwise, specify the account Id and Token credentials to authenticate.", "NetSuite への認証には、ユーザー、パスワード、アカウントId を指定してください。");
      translations.J("NetsuiteMetadataFolder must be specified.", "NetsuiteMetadataFolder を指定する必要があります。");
      translations.J("The URL {0} could not be parsed. The URL must end with .xsd.", "URL {0} をパースできませんでした。URL は.xsd で終わる必要があります。");
      // Placeholders keep their numbers in each translation even where Japanese word order moves
      // them, as here with {1} ahead of {0}. Arguments therefore still line up by index rather
      // than by their place in the sentence.
      translations.J("The type {0} for element {1} was not recognized.", "エレメント {1} のタイプ {0} を認識できませんでした。");

      translations.J("The number of inputs for type, baseref, and internalId must all match in order to perform a GetList call.", "GetList 呼び出しを実行するには、type、baseref、およびinternalId の入力数をすべて同じにする必要があります。");
      translations.J("{0}\r\n Inner Exception: {1}", "{0}\r\n 内部例外: {1}");
      translations.J("The page size for searches must be at least 10 and can be no greater than 1000.", "検索のページサイズは、10以上1000以下でなければなりません。");
      translations.J("The {0} table is not defined.", " {0} テーブルは定義されていません。");
      translations.J("Error when reading information about the columns.", "カラム情報の読み出しエラー。");
      translations.J("Error when reading the table metadata.", "テーブルメタデータの読み出しエラー。");
      translations.J("A valid path could not be determined given the table model.", "テーブルモデルで有効なパスが決定できませんでした。");
      translations.J("The aggregate is not valid XML: {0}.", "アグリゲートが有効なXML ではありません。: {0}");
      translations.J("The name of the temporary table used to perform the bulk operation could not be determined.", "バルク操作の実行に使用するテンポラリテーブル名が判断できませんでした。");
      translations.J("The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.", "Location 接続文字列プロパティを設定する必要があります。Location はスキーマファイルが作成されるフォルダで、新しいスキーマを定義するために指定する必要があります。");
      translations.J("A table could not be found that matches {0}.", "{0} に一致するテーブルが見つかりませんでした。");
      translations.J("Only one table was requested, yet information for multiple tables was returned when searching for {0}", "1つのテーブルのみリクエストされましたが、{0} の検索時に複数のテーブルの情報が返されました。");
      translations.J("The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", "テーブル {0} は現在非表示です。子テーブルを表示するには、IncludeChildTables 接続プロパティをTrue に設定してください。");
      translations.J("Enumeration values can only be retrieved from native tables in NetSuite. Enumeration information is not available for custom tables.", "列挙値はNetSuite のネイティブテーブルからのみ取得可能です。カスタムテーブルの列挙情報は使用できません。");
      translations.J("Both a SearchType and a SavedSearchId must be specified to execute a saved search.", "保存検索を実行するには、SearchType およびSavedSearchId を指定する必要があります。");
      translations.J("A TableName must be specified to retrieve column information.", "カラム情報の取得には、TableName を指定する必要があります。");

      translations.J("Criteria could not be specified on the {0} table when joining from the {1} table. The query is not supported in the NetSuite Web API.", "{1} テーブルからの結合時に{0} テーブルでクライテリア を指定できませんでした。クエリがNetSuite Web API でサポートされていません。");
      translations.J("The column {0} can only have one value specified in the criteria.", "カラム{0} はクライテリアで指定された1つの値のみ持つことができます。");
      translations.J("Functions can not be used to filter results at this time.", "現時点では、結果をフィルタするために関数を使用できません。");
      translations.J("Found two different operators when querying for {0}. All of the operators for values of {0} must be the same.", "{0} をクエリする際、2つの異なる演算子が見つかりました。すべての{0} の値の演算子は同じである必要があります。");
      translations.J("Unknown attribute or element {0} specified for the record reference {1}.", "レコード参照{1} に指定された不明な属性またはエレメント {0}。");
      translations.J("At most only two criteria may be specified for {0}.", "{0} には多くても2つのクライテリアのみ指定できます。");
      translations.J("Unable to convert the specified multiple criteria for the {0}. The operators must indicate a valid range.", "{0} の指定された複数のクライテリアを変換できません。演算子で有効な範囲を指定する必要があります。");
      translations.J("GetDeleted query must be of the form: GETDELETED FROM TABLE WHERE lastModifiedDate > DateTime and lastModifiedDate < DateTime;", "GetDeleted クエリは次の形式である必要があります: GETDELETED FROM TABLE WHERE lastModifiedDate > DateTime and lastModifiedDate < DateTime;");
      translations.J("Unsupported request: {0}.", "サポートされていない要求: {0}。");

      translations.J("The columns [{0}] may not be selected in a join query.", "結合クエリでは、カラム[{0}] を選択できない場合があります。");
      translations.J("The column(s) [{0}] may not be selected from NetSuite.", "このタイプのクエリでは、カラム {0} を選択できない場合があります。");

      translations.J("Joining with a child table is not supported.", "子テーブルとの結合はサポートされていません。");
      translations.J("Joins are not supported for the table {0}.", "テーブル{0} では結合はサポートされていません。");
      translations.J("There was a problem retrieving join metadata for the {0} table.", "{0} テーブルの結合メタデータ取得に問題がありました。");
      translations.J("Only LEFT OUTER joins or CROSS joins are supported by NetSuite.", "NetSuite では左外部結合のみがサポートされています。");
      translations.J("Joining to a custom record table is not currently supported.", "カスタムレコードテーブルへの結合は、現在サポートされていません。");
      translations.J("Unable to find a way to join the {0} table to the {1} table.", "{0} テーブルを {1} テーブルに結合する方法が見つかりません。");

      translations.J("Unable to obtain a valid session from NetSuite.", "NetSuite から有効なセッションを取得できません。");
      translations.J("The connection has timed out attempting to find a valid connection to NetSuite.", "NetSuite への有効な接続を検出する試みがタイムアウトになりました。");
    }

    /// <summary>
    /// Placeholders are not filled here. Both the Japanese and the English forms still contain {0}
    /// and {1}, and the caller supplies the arguments afterwards.
    /// </summary>
    public string Translate(string locale, string text) {
      String result = text;

      // A null locale throws a NullReferenceException at this call.
      if (locale.Equals(ProviderInitializer.X)) 
      {
        string translated = translations.w(text);
        // The value from translations.w replaces the English text only when StringUtil.Ot returns
        // false for it. Otherwise the text that was passed in is returned.
        if (!StringUtil.Ot(translated)) 
        {
          result = translated;
        }
      }

      return result;
    }

    /// <summary>
    /// Passes the shared Instance, the source label ('Login' or 'Logout' from the handlers), the
    /// English message and its arguments to ProviderInitializer.f. It returns the resulting
    /// ConnectorException2, and callers throw it themselves.
    /// </summary>
    public static ConnectorException2 CreateException(string source, string message, params object[] args) {
      return ProviderInitializer.f(Instance, source, message, args);
    }
  }
}
