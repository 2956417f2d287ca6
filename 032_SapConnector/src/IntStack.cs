/*
 * A growable stack of ints; Pop and Peek assume the stack is not empty.
 */
namespace SapConnector{
internal sealed class IntStack
{

int[] items=new
 int[16];

int capacity=16, count=0;



public void Clear()
{

count=0;

}



public void Push(int a)
{

items[count++]=a;

// Capacity doubles as soon as the array fills, so 16 becomes 32 before the next Push.
if (count==capacity)
{

capacity*=2;

int[] grown=new int[
  capacity];

ArrayHelper.G(items, 0, grown, 0, count);

items=grown;

}

}



public int
  Pop()
{

int a=items[--count];

return a;

}



public int
  Peek()
{

int a=items[count-1];

return a;

}



public int
  Count()
{

int a=count;

return a;

}

}

}
