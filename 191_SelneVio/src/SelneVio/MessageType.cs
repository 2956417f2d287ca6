/*
 * Two message kinds with explicit values: no change and submit.
 */
namespace SelneVio {
  internal enum MessageType {
    NoChange = 0,
    Submit = 1,
  }
}
