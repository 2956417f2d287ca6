/*
 * Holds a mutable pair of integer coordinates; both fields default to zero until assigned.
 */
namespace QueryRewriting {
  internal sealed class Point {
    public int X;
    public int Y;
  } //Point
} //QueryRewriting
