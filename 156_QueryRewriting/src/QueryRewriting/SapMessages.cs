/*
 * Supplies Japanese translations for the driver's English message templates and builds formatted
 * messages and exceptions from them. The singleton Instance is passed as the ITextJoiner to
 * MessageFormatter and to ErrorRecord builders. Join swaps in the Japanese text only for the
 * language MessageFormatter.C and only when the lookup finds a translation; every other case keeps
 * the English template.
 */
using EvdeFen.Sql;
using System;

namespace QueryRewriting
{
    internal class SapMessages : ITextJoiner
    {
        /// <summary>
        /// English templates as keys, Japanese texts as values, filled once in the constructor.
        /// </summary>
        private PropertyDictionary<string, string> translations = null;

        /// <summary>
        /// Shared instance that every static helper here passes on as the joiner.
        /// </summary>
        public static SapMessages Instance = new SapMessages();

        /// <summary>
        /// Each translation keeps the placeholders of its English key, such as {0}, {1} and {2}, so
        /// the same arguments fill either text; the QueryMode entry keeps the doubled quotes around
        /// {0} in both languages.
        /// </summary>
        protected internal SapMessages()
        {
            translations = new PropertyDictionary<string, string>();
            translations.W("Only single characters are supported as a column separator at this time.", "現時点では、一文字の列区切りだけがサポートされています。");
            translations.W("ERROR: {0}. Message: {1}", "エラー: {0}. メッセージ: {1}");
            translations.W("An error occurred while reading the selection criteria.", "選択基準の読み取り中にエラーが発生しました。");
            translations.W("The specified parameter {0} is not recognized as a valid selection criteria.", "指定されたパラメーター{0}は、有効な選択基準として認識されません。");
            translations.W("An equal number of input values for the table names, table columns, table values, and table rows must be specified.", "テーブル名、テーブル列、テーブル値、およびテーブル行には、同じ数の入力値を指定する必要があります。");
            translations.W("The row count could not be determined. Make sure the custom RFC_READ_TABLE has been added.", "行数を特定できませんでした。カスタムRFC_READ_TABLEが追加されていることを確認してください。");
            translations.W("The connection type {0} is invalid. Valid values are Netweaver, Classic, Classic_Unicode, Soap, or Jco", "接続タイプ{0}は無効です。有効な値は、Netweaver、Classic、Classic_Unicode、Soap、またはJcoです");
            translations.W("The Host, MessageServer, or RFCURL must be specified.", "Host、MessageServer、またはRFCURLを指定する必要があります。");
            translations.W("The Location connection property must be specified. The Location is the folder where schema files are created.", "Location接続プロパティを指定する必要があります。Locationは、スキーマファイルが作成されるフォルダーです。");
            translations.W("The query cannot contain a '*' when creating a schema for the query.", "クエリーのスキーマを作成する場合、クエリーに'*'を含めることはできません。");
            translations.W("A variant cannot not be specified for this query. There are no variants available for the query.", "このクエリーにバリアントは指定できません。このクエリーで使用できるバリアントはありません。");
            translations.W("The specified variant is not available for this query. The available variants are the following: {0}.", "指定されたバリアントは、このクエリーで使用できません。使用できるバリアントは次のとおりです: {0}。");
            translations.W("Error returned from SAP when retrieving data from {0}. {1} = {2}", "{0}からデータを取得するときにSAPからエラーが返されました。{1} = {2}");
            translations.W("You have selected to return {0} bytes worth of data per row. However, SAP only allows 512 bytes to be returned. Select fewer columns to avoid this error. If you need to select more than 512 bytes of data, you can install the Z_CUSTOM_READ_TABLE function to SAP and update the connection to refer to it.", "1行あたり{0}バイトのデータを返すように選択されていますが、SAPは512バイトまでしか返すことができません。このエラーを避けるには、選択する列の数を減らしてください。512バイトを超えるデータを選択する必要がある場合は、Z_CUSTOM_READ_TABLE関数をSAPにインストールし、それを参照するように接続を更新します。");
            translations.W("{0} SAP row buffer exceeded. Fewer columns must be selected.", "{0} SAP行バッファを超えました。選択する列の数を減らしてください。");
            translations.W("The value ''{0}'' is not valid for the QueryMode connection property. Valid values are: None, Global, Local, All.", "値''{0}''はQueryMode接続プロパティに対して有効ではありません。有効な値は: None、Global、Local、Allです。");
        }

        /// <summary>
        /// Falls back to the given text unless the language equals MessageFormatter.C and the
        /// lookup result passes the CZ test. A null language throws NullReferenceException from
        /// Equals.
        /// </summary>
        public String Join(String language, String text)
        {
            string NoData = text;

            if (language.Equals(MessageFormatter.C))
            {
                string translated = translations.Y(text);
                if (!StringUtil2.CZ(translated))
                {
                    NoData = translated;
                }
            }
            return (NoData);
        }

        /// <summary>
        /// Formats through MessageFormatter.Y, passing Instance as the joiner.
        /// </summary>
        public static String Format(String format, params Object[] args)
        {
            string result = MessageFormatter.Y(Instance, format, args);
            return (result);
        }
        /// <summary>
        /// Builds an ErrorRecord whose message is resolved through Instance and wraps it as a
        /// LogException.
        /// </summary>
        public static LogException CreateError(String format, params object[] args)
        {
            return (ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithResourceMessage(Instance, format, args).BuildRecord()));
        }
        /// <summary>
        /// Like CreateError, but it also records the given ErrorCode as the source and sets the
        /// numeric code to 0.
        /// </summary>
        public static LogException CreateErrorWithCode(ErrorCode code, String format, params Object[] args)
        {
            return (ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithSource(code).WithCode(0).WithResourceMessage(Instance, format, args).BuildRecord()));
        }
        /// <summary>
        /// Converts any exception to a DriverException and calls I(false) on it before returning
        /// it.
        /// </summary>
        public  static DriverException ToDriverException(System.Exception exception)
        {
            DriverException driverException = ExceptionConverter.ConvertToDriver(exception);
            driverException.I(false);
            return (driverException);
        }
    }
}
