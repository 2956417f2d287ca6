/*
 * Maps English message texts to Japanese ones in a table built by the constructor. f returns the
 * Japanese text only when the locale equals Fr.u and a translation exists, and otherwise returns
 * the input text. The static helpers format messages or build de exceptions, handing the shared
 * instance u to Fr.e or to the riW builder.
 */
namespace rys250J
{
    /// <summary>
    /// Provides Japanese translations for the SAP provider messages.
    /// </summary>
    internal class iSW : Q {
        
        /// <summary>
        /// Keyed by the full English message text, including its {0}-style placeholders.
        /// </summary>
        private rkB<System.String,System.String> translations = null;
        
        /// <summary>
        /// Initializes a new instance with the known translations.
        /// </summary>
        protected internal iSW() {
            this.translations = new rkB<System.String,System.String>();
            // Each Japanese value keeps the same numbered placeholders as its key, so formatting
            // after translation still fills every argument, e.g. {0}, {1} and {2} in the SAP
            // retrieval error.
            this.translations.e("Only single characters are supported as a column separator at this time.", "現時点では、一文字の列区切りだけがサポートされています。");
            this.translations.e("ERROR: {0}. Message: {1}", "エラー: {0}. メッセージ: {1}");
            this.translations.e("An error occurred while reading the selection criteria.", "選択基準の読み取り中にエラーが発生しました。");
            this.translations.e("The specified parameter {0} is not recognized as a valid selection criteria.", "指定されたパラメーター{0}は、有効な選択基準として認識されません。");
            this.translations.e("An equal number of input values for the table names, table columns, table values, and table rows must be specified.", "テーブル名、テーブル列、テーブル値、およびテーブル行には、同じ数の入力値を指定する必要があります。");
            this.translations.e("The row count could not be determined. Make sure the custom RFC_READ_TABLE has been added.", "行数を特定できませんでした。カスタムRFC_READ_TABLEが追加されていることを確認してください。");
            this.translations.e("The connection type {0} is invalid. Valid values are Netweaver, Classic, Classic_Unicode, Soap, or Jco", "接続タイプ{0}は無効です。有効な値は、Netweaver、Classic、Classic_Unicode、Soap、またはJcoです");
            this.translations.e("The Host, MessageServer, or RFCURL must be specified.", "Host、MessageServer、またはRFCURLを指定する必要があります。");
            this.translations.e("The Location connection property must be specified. The Location is the folder where schema files are created.", "Location接続プロパティを指定する必要があります。Locationは、スキーマファイルが作成されるフォルダーです。");
            this.translations.e("The query cannot contain a \'*\' when creating a schema for the query.", "クエリーのスキーマを作成する場合、クエリーに\'*\'を含めることはできません。");
            this.translations.e("A variant cannot not be specified for this query. There are no variants available for the query.", "このクエリーにバリアントは指定できません。このクエリーで使用できるバリアントはありません。");
            this.translations.e("The specified variant is not available for this query. The available variants are the following: {0}.", "指定されたバリアントは、このクエリーで使用できません。使用できるバリアントは次のとおりです: {0}。");
            this.translations.e("Error returned from SAP when retrieving data from {0}. {1} = {2}", "{0}からデータを取得するときにSAPからエラーが返されました。{1} = {2}");
            this.translations.e("You have selected to return {0} bytes worth of data per row. However, SAP only allows 512 bytes to be returned. Select fewer columns to avoid this error. If you need to select more than 512 bytes of data, you can install the Z_CUSTOM_READ_TABLE function to SAP and update the connection to refer to it.", "1行あたり{0}バイトのデータを返すように選択されていますが、SAPは512バイトまでしか返すことができません。このエラーを避けるには、選択する列の数を減らしてください。512バイトを超えるデータを選択する必要がある場合は、Z_CUSTOM_READ_TABLE関数をSAPにインストールし、それを参照するように接続を更新します。");
            this.translations.e("{0} SAP row buffer exceeded. Fewer columns must be selected.", "{0} SAP行バッファを超えました。選択する列の数を減らしてください。");
        }
        
        /// <summary>
        /// Returns the localized version of the specified string.
        /// </summary>
        public System.String f(System.String locale, System.String text) {
            string result ;
            result = text;
            string translated;
            string returned;
            // locale must not be null, since Equals is called on it; any locale other than Fr.u
            // returns text unchanged.
            if (locale.Equals(Fr.u)) {
                translated = this.translations.l(text);
                // If tQ.nd returns true for the lookup result, result keeps the original text;
                // e.g. "ERROR: {0}. Message: {1}" under Fr.u yields its Japanese form, while an
                // unlisted message comes back as given.
                if (!tQ.nd(translated)) {
                    result = translated;
                }
            }
            returned = result;
            return returned;
        }
        
        /// <summary>
        /// Returns the localized and formatted message.
        /// </summary>
        public static System.String T(System.String format, params System.Object[] args) {
            string result ;
            // Formatting is delegated to Fr.e, which receives the shared instance u together with
            // the format and arguments.
            result = Fr.e(u, format, args);
            return result;
        }
        
        /// <summary>
        /// Creates an exception with the localized and formatted message.
        /// </summary>
        public static de j(System.String format, params System.Object[] args) {
            de result ;
            // Builds a riW through its Hs builder from u, the format and arguments, then eo.A
            // turns it into the de that callers throw, as iSA does.
            result = eo.A(new riW.Hs().q(u, format, args).q());
            return result;
        }
        
        /// <summary>
        /// Creates an exception with the specified code and the localized and formatted message.
        /// </summary>
        public static de V(rio code, System.String format, params System.Object[] args) {
            de result ;
            // Same as j, but the builder also gets the code and U(0) before the message is set.
            result = eo.A(new riW.Hs().q(code).U(0).q(u, format, args).q());
            return result;
        }
        
        /// <summary>
        /// The shared localization instance.
        /// </summary>
        public static iSW u = new iSW();
    }
}
