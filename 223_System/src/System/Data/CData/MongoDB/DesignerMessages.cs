namespace System.Data.CData.MongoDB {
  /// <summary>
  /// This class defines all of the source code strings used in the Designer.
  /// </summary>
  public class DesignerMessages {
    public const string CONN_FAILED = "テスト接続が失敗しました。メッセージ：{0}";
    public const string CONN_SUCCEEDED = "テスト接続に成功しました。";
    public const string V4_NEEDED = "コンポーネントの.NET 2.0用のバージョンでは、設計時のサポートはありません。設計時のサポートを有効にするには、.NET 4.0用のアセンブリをご使用ください。";
    public const string VERB_CONF_ADAPTER = "データアダプタ構成";
    public const string VERB_GENERATE = "データセットの生成";
    public const string VERB_PREVIEW = "データのプレビュー";
    public const string VERB_CONNSTRING = "接続文字列";
  }
}
