/*
 * Keeps a table that pairs English messages with Japanese texts, and offers L, which returns the
 * paired text for one language or else the message it was given. A single shared instance g is
 * built when the type is first used. The static helpers n and R pass g to pJ.G and pJ.f together
 * with the caller's text and arguments. Other handlers in this document use these helpers: SGB
 * uses SGd.n for the cpS message, and SGA, SOG, SOO, SOe and SOk throw the Af that SGd.R returns.
 */
using cefs;
using System;
using System.IO;
using System.Collections.Generic;

namespace rxo220u
{
    internal class SGd : Y
    {
        /// <summary>
        /// Starts as null and is replaced in the constructor, so every instance has its full table
        /// before L can run.
        /// </summary>
        private clp<string, string> messages = null;

        /// <summary>
        /// Each HQ call is keyed by the full English text, placeholders included. The paired text
        /// keeps the same numbered placeholders so that the same arguments fill either version.
        /// </summary>
        protected internal SGd()
        {
            this.messages = new clp<string, string>();
            // A message changed at a call site keeps matching only if its key here is changed to
            // the same text.
            this.messages.HJ("URL is null or empty.", "URL が null または空です。");
            this.messages.HJ("The new attachment URL could not be retrieved: {0}", "新しい添付ファイルのURLが取得できませんでした: {0}");
            this.messages.HJ("The local filename is invalid.", "指定されたローカルファイル名が無効です。");
            this.messages.HJ("Your parameter names and values must contain the same number of entries.", "パラメータ名のエントリ数はパラメータ値のエントリ数と同じでなければなりません。");
            this.messages.HJ("This operation is not supported in the GAE platform.", "この操作はGAEプラットフォームでサポートされていません。");
            this.messages.HJ("Invalid URL: {0}", "無効なURL: {0}");
            this.messages.HJ("The remote file must be specified.", "リモートファイルを指定する必要があります!");
            this.messages.HJ("The user, password, or site URL cannot be empty.", "ユーザー、パスワード、またはWebサイトのURLを空にすることはできません。");
            this.messages.HJ("The site URL cannot be empty.", "WebサイトのURLを空にすることはできません。");
            this.messages.HJ("Each MetadataName must have a corresponding MetadataValue.", "各MetadataNameに対応するMetadataValueを指定する必要があります。");
            this.messages.HJ("To perform Single Sign On, you must use the NTLM or NEGOTIATE Auth Scheme.", "NTLMとNEGOTIATE認証方式でシングルなサインオンのみを使用することができます。");
            this.messages.HJ("You must either set a password, provide an auth cookie, or enable SSO to connect to SharePoint.", "SharePointに接続するには、パスワードの設定、認証クッキーの設定、SSOの有効化のいずれかを行う必要があります。");
            this.messages.HJ("You must either set an auth cookie or specify a username and password to connect to SharePoint Online.", "SharePointオンラインに接続するには、認証クッキーを設定するか、またはユーザー名とパスワードを指定する必要があります。");
            this.messages.HJ("You must specify the Location connection string property or specify the Schema Directory where the schema file will be written.", "Location接続文字列プロパティを指定するか、またはスキーマファイルが書き込まれるSchemaDirectoryを指定する必要があります。");
            this.messages.HJ("The list must be specified.", "リストを指定する必要があります。");
            // The Japanese text puts {1} before {0}. Because the placeholders are numbered, the
            // arguments still land correctly. For ("Id", "Items"), the English reads "Specify the
            // Id to delete data from Items." and the Japanese text names Items first.
            this.messages.HJ("Specify the {0} to delete data from {1}.", "{1}からデータを削除するためには、{0}を指定します。");
            this.messages.HJ("The list in which the item is to be inserted must be specified.", "項目が挿入されるリストを指定する必要があります。");
            this.messages.HJ("Specify the {0} column  to update data in the {1} table.", "{1}テーブルにデータを更新するためには、{0}列を指定します。");
            this.messages.HJ("Invalid Id.", "無効なID。");
            this.messages.HJ("A taxonomy field with the name {0} could not be located.", "{0}という分類法フィールドが見つかりませんでした。");
            this.messages.HJ("Unsupported operator in filter criteria: [{0}]", "フィルタ基準にサポートされていない演算子があります: [{0}]");
            this.messages.HJ("There may be additional results to return that were missed by the query. Specify a higher page size to get all results.", "クエリによって返さない結果があるかもしれません。すべての結果を取得するためには、より大きなページサイズを指定してください。");
            // From this entry on, most values are English text, some worded differently from their
            // key; for example, the cookie entry's value adds a {0} that its key lacks. L
            // therefore returns English for these even when the language matches.
            this.messages.HJ("The request to SharePoint Online could not be authenticated. {0}", "The request to SharePoint Online could not be authenticated. {0}");
            this.messages.HJ("The authentication cookie could not be retrieved from SharePoint Online.", "The authentication cookie could not be retrieved from SharePoint Online. {0}");
            this.messages.HJ("The table name is required", "The table name is required");
            this.messages.HJ("The File connection property is required", "The File connection property is required");
            this.messages.HJ("The connection Id does not exist.", "The connection Id does not exist.");
            this.messages.HJ("The URL is required", "The URL is required");
            this.messages.HJ("Connection set property error, Property: {0} , Value: {1}", "Connection set property error, Property: {0} , Value: {1}");
            this.messages.HJ("Connection set property failed.", "Connection set property failed.");
            this.messages.HJ("The XML could not be parsed: {0}", "The XML could not be parsed: {0}");
            this.messages.HJ("Retrieving SharePoint host name failed.", "Retrieving SharePoint host name is failed.");
            this.messages.HJ("Retrieving SharePoint realm failed.", "Retrieving SharePoint realm is failed.");
            this.messages.HJ("The {0} column is not found.", "The {0} column is not found.");
            this.messages.HJ("The {0} query is invalid. Error: {1}", "The {0} query is invalid. Error: {1}");
            this.messages.HJ("The value in set clause could not be evaluated.", "The value in set clause could not be evaluated.");
            this.messages.HJ("The column in set clause MUST be the general column.", "The column in set clause MUST be the general column.");
            this.messages.HJ("The statement is not an UPDATE statement.", "The statement is not the update statement.");
            this.messages.HJ("The '{0}' table is not supported in REST API.", "The '{0}' table is not supported in REST API.");
            this.messages.HJ("The batch operation is not supported for the '{0}' table.", "The batch operation does not support for the '{0}' table.");
            this.messages.HJ("Both a List and an ItemId must be specified to return Attachments.", "添付ファイルを返すには、ListとItemIdの両方を指定する必要があります。");
            this.messages.HJ("Both a List and an ColumnName must be specified to return GetValidTerms.", "Both a List and an ItemId must be specified to return GetValidTerms.");
            this.messages.HJ("The List must be specified to return Views.", "クエリで要求するビューの基になるリストを指定してください。");
        }

        /// <summary>
        /// result starts as the input message. The table is consulted only when language equals
        /// pJ.E, and the looked-up text replaces result only when pO.YF(translated) is false. For
        /// example, L(pJ.E, "Invalid Id.") returns "無効なID。", and any other language returns
        /// "Invalid Id." unchanged. language must not be null, because Equals is called on it.
        /// </summary>
        public string L(string language, string message)
        {
            string result = message;
            string translated;
            bool flag = !language.Equals(pJ.E);
            if (!flag)
            {
                translated = this.messages.m(message);
                flag = pO.YF(translated);
                if (!flag)
                {
                    result = translated;
                }
            }
            return result;
        }

        /// <summary>
        /// Passes the shared g, the format and the arguments to pJ.G and returns the string it
        /// produces.
        /// </summary>
        public static string n(string format, params object[] args)
        {
            string text = pJ.G(g, format, args);
            return text;
        }

        /// <summary>
        /// Passes the shared g, the code, the message and the arguments to pJ.f and returns the Af.
        /// Callers throw that Af themselves.
        /// </summary>
        public static Af R(string code, string message, params object[] args)
        {
            Af error = pJ.f(g, code, message, args);
            return error;
        }

        /// <summary>
        /// Created once when SGd is first used. Its constructor fills the message table before n or
        /// R can hand it on.
        /// </summary>
        public static SGd g = new SGd();

    }

}
