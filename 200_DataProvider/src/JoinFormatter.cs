/*
 * Adds no members, so join behaves exactly like ImplodeFormatter.
 */
using DataProvider;
namespace DataProvider {
class JoinFormatter : ImplodeFormatter {
}
}
