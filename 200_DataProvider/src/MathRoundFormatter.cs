/*
 * Empty subclass that gives mathround exactly the behaviour of RoundFormatter.
 */
using DataProvider;
namespace DataProvider {
class MathRoundFormatter : RoundFormatter {
}
}
