/*
 * A growable character buffer: characters are appended into an array that doubles when full, and
 * ToString returns the filled part.
 */
namespace SapConnector{
internal sealed class CharBuffer
{

public CharBuffer():this(16){}



char[] chars=null;

int length=0, capacity=0;



public CharBuffer
 (int a)
{

chars=new char[
  a];

capacity=a;

}



private void Grow()
{

capacity*=2;

if (capacity<0)
{

capacity=int.MaxValue;

}

char[] a=new char[
  capacity];

ArrayHelper.G(chars, 0, a, 0, length);

chars=a;

}



public void Append
 (char a)
{

chars[length++]=a;

// Growing as soon as the last slot fills keeps one free slot for the next Append.
if (length==capacity)
{

this.Grow();

}

}



public int
  Length()
{

int a=length;

return a;

}



public void Reset()
{

length=0;

}



public
 override string ToString()
{

string a=new
  string(chars, 0, length);

return a;

}

}

}
