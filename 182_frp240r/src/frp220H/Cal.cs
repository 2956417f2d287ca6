/*
 * Provides Japanese text for a fixed set of English messages. The constructor fills a table keyed
 * by the exact English text. i returns the Japanese entry only when language equals dQ.m and the
 * lookup yields text; otherwise it returns the English message unchanged. Both p overloads hand
 * the static instance o to dQ together with the message and its arguments.
 */
using frp220H;
using System;
using System.Net.Security;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Media;
using System.Management;

namespace frp220H
{
	internal class Cal : G
	{
		/// <summary>
		/// Keys must match the caller's text exactly, punctuation included: "Invalid sort option."
		/// with a period would miss and stay in English.
		/// </summary>
		private GMw<string, string> messages;
		/// <summary>
		/// Created when the type initializes, so the table is built once and every p call shares
		/// it.
		/// </summary>
		public static Cal o = new Cal();
		protected internal Cal()
		{
			this.messages = new GMw<string, string>();
			this.messages.wh("SELECT statement was not specified.", "SELECTステートメントが指定されていません。");
			this.messages.wh("No items found.", "項目が見つかりませんでした。");
			this.messages.wh("You must input an equal number of AttributeDefinitions_AttributeName and AttributeDefinitions_AttributeType.", "attributedefinitions_attributenameとattributedefinitions_attributetypeの同数を入力する必要があります。");
			this.messages.wh("An equal number of inputs for each of the GlobalSecondaryIndexes must be specified.", "各GlobalSecondaryIndexesに対して同数の入力を指定する必要があります。");
			this.messages.wh("At least one primary key must be specified and no more than two can be specified. If more keys are needed, insert them as GlobalSecondaryIndexes or LocalSecondaryIndexes.", "1個以上のプライマリキーを指定する必要がありますが、2個以上のプライマリキーを指定できません。2個以上のキーが必要な場合は、GlobalSecondaryIndexesまたはLocalSecondaryIndexesとしてご入力ください。");
			this.messages.wh("An equal number of primary attribute names and key types must be specified.", "プライマリ属性名とキー型の同数を指定する必要があります。");
			this.messages.wh("An equal number of inputs for each of the LocalSecondaryIndexes must be specified.", "各LocalSecondaryIndexesに対して同数の入力を指定する必要があります。");
			// The translations keep the {0} and {1} markers, so the same arguments fill either
			// language.
			this.messages.wh("The input value type of {0} is invalid. Only the value types of B, BS, S, SS, N, and NS are available.", "入力した{0}の値型は無効です。B、BS、S、SS、N、NSの値型だけが利用可能です。");
			this.messages.wh("At least one attribute must be specified. A value and value type must be specified for each input attribute.", "1つ以上の属性を指定する必要があります。入力した各属性に対する値と値型を指定する必要があります。");
			this.messages.wh("A value and value type must be specified for each input ExclusiveStartKey.", "入力した各exclusivestartkeyに対する値と値型を指定する必要があります。");
			this.messages.wh("Both ReadCapacityUnits and WriteCapacityUnits must be specified in order to update Provisioned Throughput for the table.", "テーブル用のProvisioned Throughputを更新するには、ReadCapacityUnitsとWriteCapacityUnitsの両方を指定する必要があります。");
			this.messages.wh("This operation is not supported for the GAE platform.", "この動作はGAEプラットフォームでサポートされていません。");
			this.messages.wh("Invalid sort option", "無効なソートオプション。");
			this.messages.wh("Sort option cannot be inverted", "ソートオプションを反転できません。");
			this.messages.wh("The number of input parameter names (param_name) must match the number of parameter values (param_value)", "パラメーター名（param_name）のエントリ数はパラメーター値（param_value）のエントリ数と同じでなければなりません。");
			this.messages.wh("Unable to determine the name of the temporary table used to perform the batch operation.", "バッチ操作の実行に使用する一時テーブルの名前を特定できません。");
			this.messages.wh("An Access Key must be specified.", "アクセスキーを指定する必要があります。");
			this.messages.wh("A Secret Key must be specified.", "シークレットキーを指定する必要があります。");
			this.messages.wh("Invalid JSON input for the column {0}. Input the array in JSON format with no child elements.", "列{0}のJSON入力が無効です。子要素を持たないJSON形式の配列を入力してください。");
			this.messages.wh("Multiple values returned for a single-value column.", "単一値の列に対して複数の値が返されました。");
			this.messages.wh("OR is not available: DynamoDB supports combining conditions with only the AND operator.", "OR演算子は使用できません。DynamoDBは、AND演算子を使用した条件の組み合わせだけをサポートします。");
			this.messages.wh("An array column must be filtered by the CONTAINS or BETWEEN keyword.", "配列列は、CONTAINSまたはBETWEENキーワードによってフィルター処理する必要があります。");
			this.messages.wh("No tables found. Please check your connection settings.", "テーブルがありません。接続設定を確認してください。");
			this.messages.wh("The conditions for an update must use the = or IS operator. More advanced conditions are not supported by DynamoDB.", "更新の条件には、=またはIS演算子を使用する必要があります。DynamoDBは、これより高度な条件をサポートしていません。");
			// This entry maps to the English text itself, so Japanese callers get the English
			// message.
			this.messages.wh("Unknown region [{0}], please select one of the following: [{1}].", "Unknown region [{0}], please select one of the following: [{1}].");
		}
		public string i(string language, string message)
		{
			string text = message;
			// A null language throws NullReferenceException because Equals is called on it; any
			// language other than dQ.m skips the lookup.
			bool isJapanese = language.Equals(dQ.m);
			if (isJapanese)
			{
				string translated = this.messages.d(message);
				// When kN.YB is true for the lookup result, text keeps the English message passed
				// in.
				bool notFound = kN.YB(translated);
				if (!notFound)
				{
					text = translated;
				}
			}
			return text;
		}
		public static string p(string a, params object[] c)
		{
			return dQ.d(Cal.o, a, c);
		}
		/// <summary>
		/// This overload returns a jH instead of text, the same type that Caw.k builds for S3 error
		/// codes.
		/// </summary>
		public static jH p(string a, string c, params object[] d)
		{
			return dQ.E(Cal.o, a, c, d);
		}
	}
}
