/*
 * Keeps a fixed table that maps English message templates to Japanese translations, plus a shared
 * static Instance used by the static helpers. The constructor fills the table once. Localize
 * returns the Japanese text only when the language equals TextUtil.cmr and the exact English text
 * has an entry; otherwise it returns the text unchanged. FormatMessage and CreateException pass
 * Instance, the English template and its arguments to TextUtil. A template passed to them
 * therefore has a translation only if it matches a table key exactly.
 */
using System;

namespace SapConnector {
    class MessageCatalog : ConnectorBase {
        /// <summary>
        /// Keys are the full English texts and are matched exactly, including punctuation and
        /// placeholders such as {0}.
        /// </summary>
        private TableMap<string, string> translations = null;

        protected internal MessageCatalog() {
            // Each Japanese value keeps the same {0}, {1} and {2} placeholders as its English key,
            // so arguments format into either text. Changing a placeholder on one side needs the
            // same change on the other.
            translations = new TableMap<string, string>();
            translations.w("Only single characters are supported as a column separator at this time.", "現時点では、一文字の列区切りだけがサポートされています。");
            translations.w("ERROR: {0}. Message: {1}", "エラー: {0}. メッセージ: {1}");
            translations.w("An error occurred while reading the selection criteria.", "選択基準の読み取り中にエラーが発生しました。");
            translations.w("The specified parameter {0} is not recognized as a valid selection criteria.", "指定されたパラメーター{0}は、有効な選択基準として認識されません。");
            translations.w("An equal number of input values for the table names, table columns, table values, and table rows must be specified.", "テーブル名、テーブル列、テーブル値、およびテーブル行には、同じ数の入力値を指定する必要があります。");
            translations.w("The row count could not be determined. Make sure the custom RFC_READ_TABLE has been added.", "行数を特定できませんでした。カスタムRFC_READ_TABLEが追加されていることを確認してください。");
            translations.w("The connection type {0} is invalid. Valid values are Netweaver, Classic, Classic_Unicode, Soap, or Jco", "接続タイプ{0}は無効です。有効な値は、Netweaver、Classic、Classic_Unicode、Soap、またはJcoです");
            translations.w("The Host, MessageServer, or RFCURL must be specified.", "Host、MessageServer、またはRFCURLを指定する必要があります。");
            translations.w("The Location connection property must be specified. The Location is the folder where schema files are created.", "Location接続プロパティを指定する必要があります。Locationは、スキーマファイルが作成されるフォルダーです。");
            translations.w("The query cannot contain a '*' when creating a schema for the query.", "クエリーのスキーマを作成する場合、クエリーに'*'を含めることはできません。");
            translations.w("A variant cannot not be specified for this query. There are no variants available for the query.", "このクエリーにバリアントは指定できません。このクエリーで使用できるバリアントはありません。");
            translations.w("The specified variant is not available for this query. The available variants are the following: {0}.", "指定されたバリアントは、このクエリーで使用できません。使用できるバリアントは次のとおりです: {0}。");
            translations.w("Error returned from SAP when retrieving data from {0}. {1} = {2}", "{0}からデータを取得するときにSAPからエラーが返されました。{1} = {2}");
            translations.w("You have selected to return {0} bytes worth of data per row. However, SAP only allows 512 bytes to be returned. Select fewer columns to avoid this error. If you need to select more than 512 bytes of data, you can install the Z_CUSTOM_READ_TABLE function to SAP and update the connection to refer to it.", "1行あたり{0}バイトのデータを返すように選択されていますが、SAPは512バイトまでしか返すことができません。このエラーを避けるには、選択する列の数を減らしてください。512バイトを超えるデータを選択する必要がある場合は、Z_CUSTOM_READ_TABLE関数をSAPにインストールし、それを参照するように接続を更新します。");
            translations.w("{0} SAP row buffer exceeded. Fewer columns must be selected.", "{0} SAP行バッファを超えました。選択する列の数を減らしてください。");
        }

        public string Localize(string language, string text) {
            string result = text;
            // A null language throws NullReferenceException here. Any language other than
            // TextUtil.cmr returns the text as given, so "ERROR: {0}. Message: {1}" comes back
            // unchanged.
            if (language.Equals(TextUtil.cmr)) {
                string translated = translations.a(text);
                // A null lookup result is treated as no entry, so unknown texts fall back to the
                // English input.
                if (translated != null) {
                    result = translated;
                }
            }
            return result;
        }

        public static string FormatMessage(string message, params object[] args) {
            string formatted = TextUtil.s(Instance, message, args);
            return formatted;
        }

        public static RfcException CreateException(string source, string message, params object[] args) {
            RfcException exception = TextUtil.w(Instance, source, message, args);
            return exception;
        }

        /// <summary>
        /// This instance is created when the class is first used; FormatMessage and CreateException
        /// both read this field.
        /// </summary>
        public static MessageCatalog Instance = new MessageCatalog();
    }
}
