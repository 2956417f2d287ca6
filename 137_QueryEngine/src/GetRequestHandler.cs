/*
 * Runs a TCP server that requires client certificates, accepts every client, and answers GET
 * requests by sending the request target back to the connection that sent it. Incoming data is
 * buffered until a chunk marked complete arrives. Start first calls Shutdown2 to reset, then
 * begins listening. Shutdown2 clears the active flag, stops listening, disconnects, and flushes
 * responses until all connections close. While the active flag is false, received data is ignored.
 */
namespace QueryEngine {
  internal sealed class GetRequestHandler : TcpServer {
    public void SetActive2(bool value) {
      active = value;
    }

    public bool IsActive() {
      bool value = active;
      return value;
    }

    public void Start(string host, int port) {
      Shutdown2();
      LoadSettings();
      bool noHost = ByteStringHelper.IsNullOrEmpty(host);
      if (!noHost) {
        SetLocalHost(host);
      }

      SetClientCertRequired(true);
      this.Activate(true);
      this.SetListening(true);
    }

    public void Shutdown2() {
      active = false;
      this.SetListening(false);
      this.Disconnect(false, false);
      // Flushes and waits between checks so pending responses can drain before the server is
      // deactivated.
      while (!AllConnectionsClosed()) {
        ResponseWriter.Flush();
        ApplyTimeout(20);
      }

      this.Activate(false);
    }

    protected internal override void NotifyDataReceived(string connectionId, byte[] data, bool complete) {
      bool skip = !active || !(data.Length > 0);
      if (!skip) {
        RequestBuffer.Append(data);
        if (complete) {
          bool clear = true;
          bool isGet = RequestBuffer.StartsWith("GET ");
          if (isGet) {
            // The target starts at index 4 and must end at a space found at or after index 5.
            bool invalid = RequestBuffer.Length() <= 5 || RequestBuffer.IndexOfFrom(" ", 5) < 0;
            if (!invalid) {
              RequestBuffer.Slice(4, RequestBuffer.IndexOfFrom(" ", 5));
              ResponseWriter.Send(connectionId, RequestBuffer.GetText());
            } else {
              // An unterminated GET target keeps the buffer, so later data can complete the
              // request.
              clear = false;
            }
          }

          // Complete data that is not a GET request is discarded.
          if (clear) {
            RequestBuffer.Clear();
          }
        }
      }
    }

    protected internal override bool HasCapacity() {
      bool value = true;
      return value;
    }

    protected internal override void OnClientCheck(string address, int port, bool[] accept) {
      accept[0] = true;
    }
  }
}
