/*
 * Builds an FH on 1970-01-01 from hour, minute, second, fraction and precision arguments. Each
 * argument is read with SJ under its own error message, and hour, minute, second and precision are
 * range-checked. The fraction is resized as digits, and its first three digits become the last FH
 * argument.
 */
using System;

namespace ue240u {
internal class Nvt:Clr {
public Nvt(): base("TIMEFROMPARTS",17,5,5) {
}
public override Object Sh(CNH context,Object[] args) {
n(args);
int hour, minute, second, fraction, precision;
try {
hour=Clr.K.SJ(args[0],0);
} catch (Exception) {
throw Nro.X("Function",Nro.e("Hour is not a valid value."));
}
try {
minute=Clr.K.SJ(args[1],0);
} catch (Exception) {
throw Nro.X("Function",Nro.e("Minutes is not a valid value."));
}
try {
second=Clr.K.SJ(args[2],0);
} catch (Exception) {
throw Nro.X("Function",Nro.e("Seconds is not a valid value."));
}
try {
fraction=Clr.K.SJ(args[3],0);
} catch (Exception) {
throw Nro.X("Function",Nro.e("Fraction is not valid."));
}
try {
precision=Clr.K.SJ(args[4],0);
} catch (Exception) {
throw Nro.X("Function",Nro.e("Precision parameter is not valid."));
}
bool cond=hour>=0&& !(hour>23);
if (!cond) {
throw Nro.X("Function",Nro.e("Value of hour does not fall into the valid range."));
}
cond=minute>=0&& !(minute>59);
if (!cond) {
throw Nro.X("Function",Nro.e("Value of minute does not fall into the valid range."));
}
cond=second>=0&& !(second>59);
if (!cond) {
throw Nro.X("Function",Nro.e("Value of seconds does not fall into the valid range."));
}
cond=precision>=0&& !(precision>7);
if (!cond) {
throw Nro.X("Function",Nro.e("Value of precision does not fall into the valid range."));
}
string fractionText;
fractionText=Convert.ToString(fraction);
// The fraction's digits are padded with zeros or cut to precision: fraction 5 at precision 3
// becomes "500", and 12345 at precision 4 becomes "1234".
cond=precision<=fractionText.Length;
if (!cond) {
int padding=precision-fractionText.Length;
while (padding>0) {
fractionText+="0";
padding--;
}
} else {
cond=precision>0;
if (!cond) {
fractionText="";
} else {
fractionText=fractionText.Substring(0,precision);
}
}
int fractionValue=0;
cond=jj.Yd(fractionText);
if (!cond) {
// Only the first three digits are kept, with zeros padding short text: "1234" gives 123 and "5"
// gives 500.
fractionValue=Int32.Parse((fractionText+"000").Substring(0,3));
}
Object result=new FH(1970,1,1,hour,minute,second,fractionValue);
return result;
}
}
}
