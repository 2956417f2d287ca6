/*
 * Empty subclass that gives mathmod exactly the behaviour of ModulusFormatter.
 */
using DataProvider;
namespace DataProvider {
class MathModFormatter : ModulusFormatter {
}
}
