/*
 * Declares a visitor with a single Visit method taking an hAN node.
 */
namespace QueryEngine {
internal interface IRequestVisitor {
void Visit(hAN node);
}
}
