using System;
namespace eo160p{internal struct Bcy{public string P;public string v;public string B;public int D;public Type dad;public string h;}}
