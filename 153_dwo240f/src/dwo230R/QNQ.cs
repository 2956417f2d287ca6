/*
 * Keeps one table that maps English messages to Japanese text, and exposes a single shared
 * instance, o, through which the static helpers F and E route message formatting and exception
 * creation via yc. The constructor fills the table once. l looks a message up only when the
 * requested language code equals yc.u. Otherwise, or when no usable translation is found, it
 * returns the English text unchanged.
 */
using System;
using System.Security;
using System.Collections.Generic;
using MelmeTro;

namespace dwo230R {
  /// <summary>
  /// Stores the localized messages for providers.
  /// </summary>
  class QNQ : B {
    /// <summary>
    /// This body runs after the field initializer sets translations to null, so the table built
    /// here is the one l reads.
    /// </summary>
    protected internal QNQ() {
      translations = new Nmy<string, string>();
      // Each key is the English message that callers pass to l. Each value keeps the same {0}/{1}
      // placeholders, so the arguments given to F or E still have slots to fill.
      translations.rB("URL is null or empty.", "URL が null または空です。");
      translations.rB("The new attachment URL could not be retrieved: {0}", "新しい添付ファイルのURLが取得できませんでした: {0}");
      translations.rB("The local filename is invalid.", "指定されたローカルファイル名が無効です。");
      translations.rB("Your parameter names and values must contain the same number of entries.", "パラメータ名のエントリ数はパラメータ値のエントリ数と同じでなければなりません。");
      translations.rB("This operation is not supported in the GAE platform.", "この操作はGAEプラットフォームでサポートされていません。");
      translations.rB("Invalid URL: {0}", "無効なURL: {0}");
      translations.rB("The remote file must be specified.", "リモートファイルを指定する必要があります!");
      translations.rB("The user, password, or site URL cannot be empty.", "ユーザー、パスワード、またはWebサイトのURLを空にすることはできません。");
      translations.rB("The site URL cannot be empty.", "WebサイトのURLを空にすることはできません。");
      translations.rB("Each MetadataName must have a corresponding MetadataValue.", "各MetadataNameに対応するMetadataValueを指定する必要があります。");
      translations.rB("To perform Single Sign On, you must use the NTLM or NEGOTIATE Auth Scheme.", "NTLMとNEGOTIATE認証方式でシングルなサインオンのみを使用することができます。");
      translations.rB("You must either set a password, provide an auth cookie, or enable SSO to connect to SharePoint.", "SharePointに接続するには、パスワードの設定、認証クッキーの設定、SSOの有効化のいずれかを行う必要があります。");
      translations.rB("You must either set an auth cookie or specify a username and password to connect to SharePoint Online.", "SharePointオンラインに接続するには、認証クッキーを設定するか、またはユーザー名とパスワードを指定する必要があります。");
      translations.rB("You must specify the Location connection string property or specify the Schema Directory where the schema file will be written.", "Location接続文字列プロパティを指定するか、またはスキーマファイルが書き込まれるSchemaDirectoryを指定する必要があります。");
      translations.rB("The list must be specified.", "リストを指定する必要があります。");
      // The Japanese sentence puts {1} before {0}, and the indexed placeholders let it reorder
      // them. Callers therefore keep passing arguments in the English order.
      translations.rB("Specify the {0} to delete data from {1}.", "{1}からデータを削除するためには、{0}を指定します。");
      translations.rB("The list in which the item is to be inserted must be specified.", "項目が挿入されるリストを指定する必要があります。");
      translations.rB("Specify the {0} column  to update data in the {1} table.", "{1}テーブルにデータを更新するためには、{0}列を指定します。");
      translations.rB("Invalid Id.", "無効なID。");
      translations.rB("A taxonomy field with the name {0} could not be located.", "{0}という分類法フィールドが見つかりませんでした。");
      translations.rB("Unsupported operator in filter criteria: [{0}]", "フィルタ基準にサポートされていない演算子があります: [{0}]");
      translations.rB("There may be additional results to return that were missed by the query. Specify a higher page size to get all results.", "クエリによって返さない結果があるかもしれません。すべての結果を取得するためには、より大きなページサイズを指定してください。");
      // From here on, many values repeat the English key, so asking for Japanese still returns
      // English for these messages.
      translations.rB("The request to SharePoint Online could not be authenticated. {0}", "The request to SharePoint Online could not be authenticated. {0}");
      translations.rB("The authentication cookie could not be retrieved from SharePoint Online.", "The authentication cookie could not be retrieved from SharePoint Online. {0}");
      translations.rB("The table name is required", "The table name is required");
      translations.rB("The File connection property is required", "The File connection property is required");
      translations.rB("The connection Id does not exist.", "The connection Id does not exist.");
      translations.rB("The URL is required", "The URL is required");
      translations.rB("Connection set property error, Property: {0} , Value: {1}", "Connection set property error, Property: {0} , Value: {1}");
      translations.rB("Connection set property failed.", "Connection set property failed.");
      translations.rB("The XML could not be parsed: {0}", "The XML could not be parsed: {0}");
      translations.rB("Retrieving SharePoint host name failed.", "Retrieving SharePoint host name is failed.");
      translations.rB("Retrieving SharePoint realm failed.", "Retrieving SharePoint realm is failed.");
      translations.rB("The {0} column is not found.", "The {0} column is not found.");
      translations.rB("The {0} query is invalid. Error: {1}", "The {0} query is invalid. Error: {1}");
      translations.rB("The value in set clause could not be evaluated.", "The value in set clause could not be evaluated.");
      translations.rB("The column in set clause MUST be the general column.", "The column in set clause MUST be the general column.");
      translations.rB("The statement is not an UPDATE statement.", "The statement is not the update statement.");
      translations.rB("The '{0}' table is not supported in REST API.", "The '{0}' table is not supported in REST API.");
      translations.rB("The batch operation is not supported for the '{0}' table.", "The batch operation does not support for the '{0}' table.");
      translations.rB("Both a List and an ItemId must be specified to return Attachments.", "添付ファイルを返すには、ListとItemIdの両方を指定する必要があります。");
      translations.rB("Both a List and an ColumnName must be specified to return GetValidTerms.", "Both a List and an ItemId must be specified to return GetValidTerms.");
      translations.rB("The List must be specified to return Views.", "クエリで要求するビューの基になるリストを指定してください。");
    }

    /// <summary>
    /// Returns msg unchanged unless iswc equals yc.u and the lookup gives text that KK.aG does not
    /// flag. For example, with iswc equal to yc.u and msg "Invalid Id.", the result is the Japanese
    /// entry, while any other iswc returns "Invalid Id." itself.
    /// </summary>
    public String l(String iswc, String msg){
      String ret = msg;
      // Equals is called on iswc, so a null iswc throws here instead of falling back to English.
      if (iswc.Equals(yc.u)) {
        String jmsg = translations.b(msg);
        if(!KK.aG(jmsg)) {
          ret = jmsg;
        }
      }
      return ret;
    }

    /// <summary>
    /// This instance is created once, when the class is first used. F and E both pass it to yc, so
    /// every message and exception they produce goes through this one table.
    /// </summary>
    public static QNQ o = new QNQ();
    /// <summary>
    /// F formats a message and E builds an RSBException, both through yc with o as the translator.
    /// Callers here pass "500" or "SharePoint Exception" as r.
    /// </summary>
    public static string F(String msg, params object[] messageArgs) { return yc.I(o, msg, messageArgs); }
    public static RSBException E(string r, string msg, params object[] messageArgs) { return yc.Y(o, r, msg, messageArgs); }
    private Nmy<string, string> translations = null;
  }
}
