/*
 * Holds one staged notification for an MqttClient and delivers it later. A Stage method records an
 * action code from 1 to 5 plus that call's arguments. Dispatch then takes the lock object obtained
 * from the owner, reads and clears the code, and calls the matching Notify method on the client.
 * It then signals through SystemUtils.PulseAll on the same object, and IsIdle reports whether a
 * code is still waiting.
 */
using System.Threading;

namespace DataProvider {
internal sealed class DeferredCall2
{
  private MqttClient client = null;
  private object syncRoot = null;
  /// <summary>
  /// Action code: 0 means nothing staged; 1 to 5 select NotifyAcknowledged, NotifyMessage,
  /// NotifyTopicStatus, NotifyRetainedStatus and NotifyPublishMessage. Fields from earlier staging
  /// are not cleared, so each case reads only what its own Stage method set.
  /// </summary>
  private int pendingAction = 0;
  private int packetId = 0;
  private int ackKind = 0;
  private int ackReason = 0;
  internal string topic = null;
  internal int qos = 0;
  internal byte[] payload = null;
  internal bool retain = false;
  internal bool duplicate = false;
  internal string filter = null;
  internal int filterQos = 0;
  /// <summary>
  /// Shared by StageAck, StageSubscribe and StageUnsubscribe, and passed as the last argument of
  /// their Notify calls.
  /// </summary>
  internal int expiry = 0;
  internal string filterName = null;

  internal DeferredCall2(MqttClient owner)
  {
    this.client = owner;
    this.syncRoot = owner.P;
  }

  internal void StageAck(int id, int kind, int reason, int value)
  {
    this.pendingAction = 1;
    this.packetId = id;
    this.ackKind = kind;
    this.ackReason = reason;
    this.expiry = value;
  }

  internal void StagePublish(int id, string topicName, int qosLevel, byte[] data, bool retained, bool dup)
  {
    this.pendingAction = 2;
    this.packetId = id;
    this.topic = topicName;
    this.qos = qosLevel;
    this.payload = data;
    this.retain = retained;
    this.duplicate = dup;
  }

  internal void StageSubscribe(string topicFilter, int grantedQos, int value)
  {
    this.pendingAction = 3;
    this.filter = topicFilter;
    this.filterQos = grantedQos;
    this.expiry = value;
  }

  internal void StageUnsubscribe(string name, int value)
  {
    this.pendingAction = 4;
    this.filterName = name;
    this.expiry = value;
  }

  internal void StageRelease(int id, string topicName, int qosLevel, byte[] data, bool retained, bool dup)
  {
    this.pendingAction = 5;
    this.packetId = id;
    this.topic = topicName;
    this.qos = qosLevel;
    this.payload = data;
    this.retain = retained;
    this.duplicate = dup;
  }

  internal void Dispatch()
  {
    int action;
    bool lockTaken = false;
    object lockObject = null;
    try
    {
      Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
      action = this.pendingAction;
      // The code is cleared before the callback runs. A Stage call made from inside the callback
      // on the same thread, where the monitor is reentrant, therefore stays pending. A zero or
      // unknown code makes no call.
      this.pendingAction = 0;
      switch (action)
      {
        case 1:
          this.client.NotifyAcknowledged(this.packetId, this.ackKind, this.ackReason, this.expiry);
          break;
        case 2:
          this.client.NotifyMessage(this.packetId, this.topic, this.qos, this.payload, this.retain, this.duplicate);
          break;
        case 3:
          this.client.NotifyTopicStatus(this.filter, this.filterQos, this.expiry);
          break;
        case 4:
          this.client.NotifyRetainedStatus(this.filterName, this.expiry);
          break;
        case 5:
          this.client.NotifyPublishMessage(this.packetId, this.topic, this.qos, this.payload, this.retain, this.duplicate);
          break;
      }
      // Sent while the lock is still held and after pendingAction is already zero, so a thread
      // woken on this object that checks IsIdle sees the cleared state.
      SystemUtils.PulseAll(this.syncRoot);
    }
    finally
    {
      // Exit only when Enter actually acquired the lock.
      if (lockTaken)
        Monitor.Exit(lockObject);
    }
  }

  internal bool IsIdle() => this.pendingAction == 0;
}
}
