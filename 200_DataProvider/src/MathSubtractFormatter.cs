/*
 * Empty subclass that gives mathsub exactly the behaviour of SubtractFormatter.
 */
using DataProvider;
namespace DataProvider {
class MathSubtractFormatter : SubtractFormatter {
}
}
