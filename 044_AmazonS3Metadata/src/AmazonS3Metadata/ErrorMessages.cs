/*
 * Holds a catalog that maps English message text to Japanese text, with static helpers that route
 * every message through the shared Instance into Localizer. Localize returns the text unchanged
 * unless the language is Localizer.JapaneseLanguage and a non-empty translation exists. A lookup
 * key must match the exact English text a caller passes, including its placeholders such as {0}. A
 * text with no entry, or an entry whose value is English, comes back in English.
 */
using System;

namespace AmazonS3Metadata
{
    internal class ErrorMessages : IErrorCatalog
    {
        /// <summary>
        /// Filled once in the constructor and only read afterwards, by Localize.
        /// </summary>
        private MessageDictionary<string, string> translations = null;

        /// <summary>
        /// Every pair is added here, so the catalog is complete as soon as Instance is built.
        /// </summary>
        protected internal ErrorMessages()
        {
            this.translations = new MessageDictionary<string, string>();
            this.translations.Put("URL is null or empty.", "URL が null または空です。");
            this.translations.Put("The new attachment URL could not be retrieved: {0}", "新しい添付ファイルのURLが取得できませんでした: {0}");
            this.translations.Put("The local filename is invalid.", "指定されたローカルファイル名が無効です。");
            // This key is the text BatchUpdateAction passes to CreateException. Changing the
            // wording on either side breaks the match, and the message then stays in English.
            this.translations.Put("Your parameter names and values must contain the same number of entries.", "パラメータ名のエントリ数はパラメータ値のエントリ数と同じでなければなりません。");
            this.translations.Put("This operation is not supported in the GAE platform.", "この操作はGAEプラットフォームでサポートされていません。");
            this.translations.Put("Invalid URL: {0}", "無効なURL: {0}");
            this.translations.Put("The remote file must be specified.", "リモートファイルを指定する必要があります!");
            this.translations.Put("The user, password, or site URL cannot be empty.", "ユーザー、パスワード、またはWebサイトのURLを空にすることはできません。");
            this.translations.Put("The site URL cannot be empty.", "WebサイトのURLを空にすることはできません。");
            this.translations.Put("Each MetadataName must have a corresponding MetadataValue.", "各MetadataNameに対応するMetadataValueを指定する必要があります。");
            this.translations.Put("To perform Single Sign On, you must use the NTLM or NEGOTIATE Auth Scheme.", "NTLMとNEGOTIATE認証方式でシングルなサインオンのみを使用することができます。");
            this.translations.Put("You must either set a password, provide an auth cookie, or enable SSO to connect to SharePoint.", "SharePointに接続するには、パスワードの設定、認証クッキーの設定、SSOの有効化のいずれかを行う必要があります。");
            this.translations.Put("You must either set an auth cookie or specify a username and password to connect to SharePoint Online.", "SharePointオンラインに接続するには、認証クッキーを設定するか、またはユーザー名とパスワードを指定する必要があります。");
            this.translations.Put("You must specify the Location connection string property or specify the Schema Directory where the schema file will be written.", "Location接続文字列プロパティを指定するか、またはスキーマファイルが書き込まれるSchemaDirectoryを指定する必要があります。");
            this.translations.Put("The list must be specified.", "リストを指定する必要があります。");
            this.translations.Put("Specify the {0} to delete data from {1}.", "{1}からデータを削除するためには、{0}を指定します。");
            this.translations.Put("The list in which the item is to be inserted must be specified.", "項目が挿入されるリストを指定する必要があります。");
            this.translations.Put("Specify the {0} column  to update data in the {1} table.", "{1}テーブルにデータを更新するためには、{0}列を指定します。");
            this.translations.Put("Invalid Id.", "無効なID。");
            this.translations.Put("A taxonomy field with the name {0} could not be located.", "{0}という分類法フィールドが見つかりませんでした。");
            this.translations.Put("Unsupported operator in filter criteria: [{0}]", "フィルタ基準にサポートされていない演算子があります: [{0}]");
            this.translations.Put("There may be additional results to return that were missed by the query. Specify a higher page size to get all results.", "クエリによって返さない結果があるかもしれません。すべての結果を取得するためには、より大きなページサイズを指定してください。");
            // From this entry on, most values are English, so a Japanese lookup returns English
            // text for these messages.
            this.translations.Put("The request to SharePoint Online could not be authenticated. {0}", "The request to SharePoint Online could not be authenticated. {0}");
            this.translations.Put("The authentication cookie could not be retrieved from SharePoint Online.", "The authentication cookie could not be retrieved from SharePoint Online. {0}");
            this.translations.Put("The table name is required", "The table name is required");
            this.translations.Put("The File connection property is required", "The File connection property is required");
            this.translations.Put("The connection Id does not exist.", "The connection Id does not exist.");
            this.translations.Put("The URL is required", "The URL is required");
            this.translations.Put("Connection set property error, Property: {0} , Value: {1}", "Connection set property error, Property: {0} , Value: {1}");
            this.translations.Put("Connection set property failed.", "Connection set property failed.");
            this.translations.Put("The XML could not be parsed: {0}", "The XML could not be parsed: {0}");
            this.translations.Put("Retrieving SharePoint host name failed.", "Retrieving SharePoint host name is failed.");
            this.translations.Put("Retrieving SharePoint realm failed.", "Retrieving SharePoint realm is failed.");
            this.translations.Put("The {0} column is not found.", "The {0} column is not found.");
            this.translations.Put("The {0} query is invalid. Error: {1}", "The {0} query is invalid. Error: {1}");
            this.translations.Put("The value in set clause could not be evaluated.", "The value in set clause could not be evaluated.");
            this.translations.Put("The column in set clause MUST be the general column.", "The column in set clause MUST be the general column.");
            this.translations.Put("The statement is not an UPDATE statement.", "The statement is not the update statement.");
            this.translations.Put("The '{0}' table is not supported in REST API.", "The '{0}' table is not supported in REST API.");
            this.translations.Put("The batch operation is not supported for the '{0}' table.", "The batch operation does not support for the '{0}' table.");
            this.translations.Put("Both a List and an ItemId must be specified to return Attachments.", "添付ファイルを返すには、ListとItemIdの両方を指定する必要があります。");
            this.translations.Put("Both a List and an ColumnName must be specified to return GetValidTerms.", "Both a List and an ItemId must be specified to return GetValidTerms.");
            this.translations.Put("The List must be specified to return Views.", "クエリで要求するビューの基になるリストを指定してください。");
        }

        /// <summary>
        /// Calls Equals on language, so language must not be null. Any other language returns the
        /// text as given.
        /// </summary>
        public string Localize(string language, string text)
        {
            string result = text;
            if (language.Equals(Localizer.JapaneseLanguage))
            {
                string translated = this.translations.Lookup(text);
                // A missing or empty translation falls back to the original text instead of
                // returning an empty message.
                if (!ResponseDecoder.IsNullOrEmpty(translated))
                {
                    result = translated;
                }
            }
            return result;
        }

        /// <summary>
        /// Localizes through the shared Instance and fills in args. The lookup uses the unformatted
        /// text, so the key keeps its placeholders.
        /// </summary>
        public static string FormatMessage(string text, params object[] args)
        {
            string message = Localizer.Localize(Instance, text, args);
            return message;
        }

        /// <summary>
        /// Builds the exception but does not throw it, so every caller has to write "throw" itself.
        /// </summary>
        public static FlattenException CreateException(string code, string text, params object[] args)
        {
            FlattenException error = Localizer.CreateError(Instance, code, text, args);
            return error;
        }

        /// <summary>
        /// A static field initializer, so it runs before the first static member of the type is
        /// used, even though it is declared last.
        /// </summary>
        public static ErrorMessages Instance = new ErrorMessages();
    }
}
