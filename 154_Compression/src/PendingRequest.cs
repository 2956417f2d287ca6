/*
 * Holds one request for a DeliveryState owner. Each Begin or Set method records a command code and
 * stores only the fields that command uses, and IsIdle reports whether any command has been
 * recorded.
 */
using System.Data.Common;

namespace Compression {
  sealed class PendingRequest {

    private DeliveryState owner;

    private object syncRoot;

    /** Command to be processed. */
    private int command = 0;

    private string text;

    private string name;

    private string definition;

    private int[] indexes;

    private int count;

    private int limit;

    private int errorCode;

    private string errorMessage;

    internal PendingRequest(DeliveryState owner) {
      this.owner = owner;
      syncRoot = owner.ekt;
    }

    internal void BeginTransfer(string text, string name, string definition, int[] indexes) {
      // Codes: 1 transfer by index list, 2 range transfer with count and limit, 3 error, 4 target
      // change, 5 query, 0 idle. Fields that a call does not set keep the values from earlier
      // calls.
      command = 1;
      this.text = text;
      this.name = name;
      this.definition = definition;
      this.indexes = indexes;
    }

    internal void BeginRangeTransfer(string text, string name, string definition, int count, int limit) {
      command = 2;
      this.text = text;
      this.name = name;
      this.definition = definition;
      this.count = count;
      this.limit = limit;
    }

    internal void SetError(int code, string message) {
      command = 3;
      errorCode = code;
      errorMessage = message;
    }

    internal void SetTarget(string target) {
      command = 4;
      name = target;
    }

    internal void BeginQuery(string text, string name, string definition) {
      command = 5;
      this.text = text;
      this.name = name;
      this.definition = definition;
    }

    internal bool IsIdle() {
      bool idle = command == 0;
      return idle;
    }
  }
}
