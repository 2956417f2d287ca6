/*
 * Inherits CurrentDateFormatter unchanged, including its descriptor and evaluation.
 */
namespace DataProvider {
  internal class CurrentDateAltFormatter: CurrentDateFormatter {
  }
}
