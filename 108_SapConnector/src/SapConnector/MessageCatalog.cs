/*
 * Supplies Japanese renderings of a fixed set of English connector messages. The constructor fills
 * a table that pairs each English text with its translation. MapValue swaps the English default
 * for that translation when the culture name equals Resources.h. FormatMessage and CreateException
 * pass the shared Instance to Resources.i as the IValueMapper, so messages built through them can
 * be translated by MapValue.
 */
using System;
using System.Resources;

namespace SapConnector
{
	/// <summary>
	/// MessageCatalog : ローカライズされた文字列等を取得するためのラッパー クラス。
	/// </summary>
	internal class MessageCatalog : IValueMapper
	{
		/// <summary>
		/// ローカライズされた文字列を保持するハッシュ テーブル。
		/// </summary>
		private LookupTable<String, String> table;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		protected internal MessageCatalog()
			: base()
		{
			// Each entry has the English message first and its Japanese text second. MapValue
			// looks up the caller's default text, so a translation is found only when that text
			// matches the English entry character for character, placeholders such as {0}
			// included.
			this.table = new LookupTable<string, string>();

			table.Y("Only single characters are supported as a column separator at this time.", "現時点では、一文字の列区切りだけがサポートされています。");
			table.Y("ERROR: {0}. Message: {1}", "エラー: {0}. メッセージ: {1}");
			table.Y("An error occurred while reading the selection criteria.", "選択基準の読み取り中にエラーが発生しました。");
			table.Y("The specified parameter {0} is not recognized as a valid selection criteria.", "指定されたパラメーター{0}は、有効な選択基準として認識されません。");
			table.Y("An equal number of input values for the table names, table columns, table values, and table rows must be specified.", "テーブル名、テーブル列、テーブル値、およびテーブル行には、同じ数の入力値を指定する必要があります。");
			table.Y("The row count could not be determined. Make sure the custom RFC_READ_TABLE has been added.", "行数を特定できませんでした。カスタムRFC_READ_TABLEが追加されていることを確認してください。");
			table.Y("The connection type {0} is invalid. Valid values are Netweaver, Classic, Classic_Unicode, Soap, or Jco", "接続タイプ{0}は無効です。有効な値は、Netweaver、Classic、Classic_Unicode、Soap、またはJcoです");
			table.Y("The Host, MessageServer, or RFCURL must be specified.", "Host、MessageServer、またはRFCURLを指定する必要があります。");
			table.Y("The Location connection property must be specified. The Location is the folder where schema files are created.", "Location接続プロパティを指定する必要があります。Locationは、スキーマファイルが作成されるフォルダーです。");
			table.Y("The query cannot contain a '*' when creating a schema for the query.", "クエリーのスキーマを作成する場合、クエリーに'*'を含めることはできません。");
			table.Y("A variant cannot not be specified for this query. There are no variants available for the query.", "このクエリーにバリアントは指定できません。このクエリーで使用できるバリアントはありません。");
			table.Y("The specified variant is not available for this query. The available variants are the following: {0}.", "指定されたバリアントは、このクエリーで使用できません。使用できるバリアントは次のとおりです: {0}。");
			table.Y("Error returned from SAP when retrieving data from {0}. {1} = {2}", "{0}からデータを取得するときにSAPからエラーが返されました。{1} = {2}");
			table.Y("You have selected to return {0} bytes worth of data per row. However, SAP only allows 512 bytes to be returned. Select fewer columns to avoid this error. If you need to select more than 512 bytes of data, you can install the Z_CUSTOM_READ_TABLE function to SAP and update the connection to refer to it.", "1行あたり{0}バイトのデータを返すように選択されていますが、SAPは512バイトまでしか返すことができません。このエラーを避けるには、選択する列の数を減らしてください。512バイトを超えるデータを選択する必要がある場合は、Z_CUSTOM_READ_TABLE関数をSAPにインストールし、それを参照するように接続を更新します。");
			table.Y("{0} SAP row buffer exceeded. Fewer columns must be selected.", "{0} SAP行バッファを超えました。選択する列の数を減らしてください。");
		}

		/// <summary>
		/// ローカライズされた文字列を返す。(UI 言語)
		/// </summary>
		/// <param name="sCultureName">カルチャ名。</param>
		/// <param name="defValue">指定した文字列が見つからない場合に返される文字列。</param>
		/// <returns>ローカライズされた文字列。</returns>
		public string MapValue(string sCultureName, string defValue)
		{
			// The default is the fallback: any other culture, or a null result from the table,
			// returns defValue unchanged.
			string _value = defValue;

			// Equals is called on sCultureName, so a null culture name throws
			// NullReferenceException.
			if (sCultureName.Equals(Resources.h))
			{
				string msg = table.Y(defValue);

				if (msg != null)
				{
					_value = msg;
				}
			}

			return _value;
		}

		#region ローカライズされた文字列を返す static メソッド

		/// <summary>
		/// ローカライズされた文字列を得る。(UI)
		/// </summary>
		/// <param name="sDefault">デフォルト メッセージ 系。</param>
		/// <param name="args">パラメータ可変。</param>
		/// <returns>ローカライズされた文字列。</returns>
		public static string FormatMessage(string sDefault, params Object[] args)
		{
			// Instance is passed as the IValueMapper together with the English default and the
			// format arguments.
			string ret = Resources.i((IValueMapper)MessageCatalog.Instance, sDefault, args);
			return ret;
		}

		/// <summary>
		/// ローカライズされた文字列メッセージを持つ例外クラス。
		/// </summary>
		/// <param name="sAdviceName">アドバイス名。</param>
		/// <param name="sDefault">デフォルト メッセージ 系。</param>
		/// <param name="args">パラメータ可変。</param>
		/// <returns>RfcException オブジェクト。</returns>
		public static RfcException CreateException(string sAdviceName, String sDefault, params Object[] args)
		{
			// sAdviceName is passed through to Resources.i with the same Instance mapper. The
			// resulting RfcException is returned, not thrown, so the caller must throw it.
			RfcException tex = Resources.i((IValueMapper)MessageCatalog.Instance, sAdviceName, sDefault, args);
			return tex;
		}

		/// <summary>
		/// One shared catalog whose table is filled once by this static initializer, before
		/// FormatMessage or CreateException can use it.
		/// </summary>
		public static MessageCatalog Instance = new MessageCatalog();

		#endregion
	}
}
