/*
 * Empty subclass that gives mathpow exactly the behaviour of PowerFormatter.
 */
using DataProvider;
namespace DataProvider {
class MathPowFormatter : PowerFormatter {
}
}
