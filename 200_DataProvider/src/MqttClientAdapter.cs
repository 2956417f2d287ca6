/*
 * Adapts a WebSocket connection for MQTT: the constructor sets the "mqtt" subprotocol, and each
 * connection, error, write-ready, status and data callback is forwarded to the owning MqttClient.
 */
namespace DataProvider {
internal sealed class MqttClientAdapter : WebSocketConnection
{
  private MqttClient client = null;
  private bool suppressMessages = false;
  public MqttClientAdapter(MqttClient owner) : base(null, owner.P)
  {
    this.client = owner;
    this.Configure();
  }

  /// <summary>
  /// Disconnects while incoming frames are ignored. The flag is reset in finally, so later frames
  /// are still delivered even if Disconnect throws.
  /// </summary>
  public void ReceiveQuietly()
  {
    this.suppressMessages = true;
    try
    {
      base.Disconnect();
    }
    finally
    {
      this.suppressMessages = false;
    }
  }

  public override void ForwardStateChanged(int code, string text) => this.client.OnConnected(code, text);

  public override void CloseConnection(int code, string text)
  {
    // The base close runs first; only then is the client told the connection is lost.
    base.CloseConnection(code, text);
    this.client.OnConnectionLost(code, text);
  }

  public override void OnError(int code, string text) => this.client.OnError(code, text);

  public override void FlushPending() => this.client.OnWriteReady();

  public override void ForwardMessage(string text) => this.client.Q(text);

  protected internal override void OnMessage(int opcode, byte[] data, bool final, bool masked)
  {
    // Frames arriving during ReceiveQuietly are dropped here and never reach the client.
    bool flag = this.suppressMessages;
    if (flag)
      return;
    this.client.OnDataReceived(data, final);
  }

  public override void ReportStatus(string source, int level, string message, string detail)
  {
    this.client.LogConnectionEvent(source, level, message, detail);
  }

  public override void ForwardPublish(byte[] data, string first, string second, string third, bool[] result)
  {
    this.client.u(data, first, second, third, result);
  }

  private void Configure()
  {
    this.SetSubprotocol("mqtt");
    this.SetFragmentMode(2);
    ((ComponentBase) this).F(false);
  }
}
}
