/*
 * Empty subclass that gives lessthan exactly the behaviour of IsLessFormatter.
 */
using DataProvider;
namespace DataProvider {
class LessThanFormatter : IsLessFormatter {
}
}
