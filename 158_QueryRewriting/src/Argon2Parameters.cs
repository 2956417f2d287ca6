using System;
using System.Data.Common;
namespace QueryRewriting{
/// Class for helping with Argon2
internal sealed class Argon2Parameters{
/// The iterations
public int Iterations;
/// The parallelism
public int Parallelism;
/// The encoded memory size
public int MemoryExponent;
/// The constructor
public Argon2Parameters(){
this.Reset();
}
/// Initialize the object's fields
public void Reset(){
// With MemoryExponent 16 the memory size is 1<<16 = 65536, the value DeriveKey passes on.
this.Iterations=3;
this.Parallelism=4;
MemoryExponent=16;
}
/// To String override
public override string ToString(){
TraceLog sb=new TraceLog();
sb.Vww("Iterations = ");
sb.Vww(this.Iterations);
sb.Vww(", Parallelism = ");
sb.Vww(this.Parallelism);
sb.Vww(", Memory size exponent = ");
sb.Vww(MemoryExponent);
string s=sb.u();
return s;
}
}
}
