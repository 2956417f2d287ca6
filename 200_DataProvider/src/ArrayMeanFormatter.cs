/*
 * Exposes ArrayAverageFormatter's descriptor and averaging unchanged under another class.
 */
namespace DataProvider {
  internal class ArrayMeanFormatter: ArrayAverageFormatter {
  }
}
