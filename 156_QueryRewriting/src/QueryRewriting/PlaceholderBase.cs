/*
 * Declares an empty internal class with no fields or methods.
 */
using System; using System.Text;
namespace QueryRewriting {
internal class PlaceholderBase
{
}}
