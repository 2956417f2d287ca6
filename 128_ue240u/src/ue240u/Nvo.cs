/*
 * Truncates a number toward zero. It keeps the given count of decimal places or, when that count
 * is negative, zeroes that many integer digits. Decimal, string, double, float, long, int and
 * short inputs are first made into a Decimal, and other types throw.
 */
using System;

namespace ue240u {
internal class Nvo:Clr {
public Nvo(): base("TRUNC",7,1,2) {
}
public override Object Sh(CNH context,Object[] args) {
n(args);
int digits;
Decimal number,integerPart,fractionPart;
int factor;
Object result;
bool cond= !X(args[0]);
if (!cond) {
result=null;
}
else {
digits=0;
cond=args.Length<=1;
if (!cond) {
digits=Clr.K.SJ(args[1],0);
}
cond= !(args[0] is Decimal);
if (!cond) {
number=(Decimal)args[0];
} else {
cond= !(args[0] is String);
if (!cond) {
// A string that fails to parse leaves number at 0, which the zero check below then returns.
Decimal.TryParse((String)args[0],out number);
} else {
cond= !(args[0] is Double);
if (!cond) {
number=new Decimal((Double)args[0]);
} else {
cond= !(args[0] is float);
if (!cond) {
number=new Decimal((double)((float)args[0]));
} else {
cond= !(args[0] is Int64);
if (!cond) {
number=new Decimal((Int64)args[0]);
} else {
cond= !(args[0] is Int32);
if (!cond) {
number=new Decimal((int)args[0]);
} else {
cond= !(args[0] is Int16);
if (!cond) {
number=new Decimal((short)args[0]);
} else {
throw Nro.X("Function",Nro.e("Invalid date-part string."));
}
}
}
}
}
}
}
cond= !(number==new Decimal(0));
if (!cond) {
result=number;
}
else {
cond=digits==0;
if (!cond) {
integerPart=System.Decimal.Truncate(number);
fractionPart=number-integerPart;
cond=digits<=0;
if (!cond) {
// With digits 2 and 3.14159, factor is 100, so the fraction 0.14159 becomes 14.159, truncates to
// 14 and divides back to 0.14, giving 3.14.
factor=(int)Math.Pow((Double)10.0,(Double)digits);
fractionPart=System.Decimal.Truncate(fractionPart*(Decimal)factor)/(Decimal)factor;
} else {
cond=digits >= 0;
if (!cond) {
fractionPart=new Decimal(0);
// With digits -2 and 1234.5, the fraction is dropped, 1234 / 100 = 12.34 truncates to 12, and 12
// times 100 gives 1200.
factor=(int)Math.Pow((Double)10.0,(Double)(-digits));
integerPart=System.Decimal.Truncate(integerPart/(Decimal)factor)*(Decimal)factor;
}
}
result=integerPart+fractionPart;
} else {
result=System.Decimal.Truncate(number);
}
}
}
return result;
}
}
}
