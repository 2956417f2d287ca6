/*
 * Empty subclass that gives mathadd exactly the behaviour of AddFormatter.
 */
using DataProvider;
namespace DataProvider {
class MathAddFormatter : AddFormatter {
}
}
