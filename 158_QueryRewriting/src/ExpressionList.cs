/*
 * Row list of data values that keeps a length and capacity apart from its element count, and
 * stamps each instance with a sequential id from a static counter. Nested row lists other than ssU
 * are flattened into their items when added. Clones copy the items and both sizes.
 */
using System;
namespace QueryRewriting {
class ExpressionList : ValueList<IDataValue>, IRowList2 {
public ExpressionList(int size) {
length = size;
capacity = size;
}
public ExpressionList(int size, int count) {
length = size;
capacity = size;
this.i(count);
}
protected ExpressionList(IRowList2 source) {
this.i(source.Count);
foreach(IDataValue item in source) {
AddFlattened(item);
}
length = source.GetLength();
capacity = source.GetCapacity();
}
public int GetLength() {
int result = length;
return result;
}
public int GetCapacity() {
int result = capacity;
return result;
}
public void SetCapacity(int value) {
capacity = value;
}
protected virtual ExpressionList CloneList() {
ExpressionList copy = new ExpressionList(this);
return copy;
}
public IRowList2 Clone() {
IRowList2 copy = CloneList();
return copy;
}
public virtual void AddFlattened(IDataValue value) {
// Flattening goes one level deep, because nested items are added with Add rather than
// AddFlattened.
if(value is IRowList2 && !(value is ssU)) {
foreach(IDataValue item in (IRowList2)value) {
Add(item);
}
}else {
Add(value);
}
}
public void InsertFirst(IDataValue value) {
this.i(0, value);
}
/// <summary>
/// Values at or above the modulus are returned unchanged. Otherwise the value is squared modulo
/// 4294967291, and for values above half the modulus the result is the modulus minus that square,
/// e.g. 3 gives 9.
/// </summary>
long Scramble(long value) {
long modulus = 4294967291L;
if(value >= modulus) {
return value;
}
var square = value * value % modulus;
return value <= modulus / 2L ? square : modulus - square;
}
public void AppendAll(IRowList2 other) {
foreach(IDataValue item in other) {
AddFlattened(item);
}
length += (int)Scramble(Scramble(other.GetLength()) + 1000000L);
}
public virtual object GetValue() {
object value = GetHashCode();
return value;
}
public int GetId() {
int result = id;
return result;
}
int length;
int capacity = 0;
readonly int id = nextId++;
static int nextId = 0;
}
}
