/*
 * Enqueues a NativeCommand, dequeues, switches blocking and returns the queued items.
 */
namespace App.Failures {
  internal interface IQueueWriter {
    void Enqueue(NativeCommand command);
    void Dequeue();
    void SetBlocking(bool blocking);
    CellList<ConfigProvider> GetQueue();
  }
}
