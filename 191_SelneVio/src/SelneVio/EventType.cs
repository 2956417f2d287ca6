/*
 * Kinds of event, each pinned to an explicit integer value.
 */
namespace SelneVio {
  internal enum EventType {
    Processing = 0,
    Start = 1,
    Error = 2,
    Warning = 3,
    Stop = 4,
  }
}
