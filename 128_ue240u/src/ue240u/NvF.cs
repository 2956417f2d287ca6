/*
 * Gives the week of the year for the first argument's date under the current calendar, with weeks
 * starting on Sunday and week one starting on January 1; it gives null when X(args[0]) holds.
 */
using System;
using System.Globalization;

namespace ue240u {
internal class NvF:Clr {
public NvF(): base("WEEK",11,1,1) {
}
public override Object Sh(CNH context,Object[] args) {
n(args);
FH date;
Object result;
bool cond= !X(args[0]);
if (!cond) {
result=null;
}
else {
date=Clr.K.Yp(args[0],new FH());
result=CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.am(),CalendarWeekRule.FirstDay,DayOfWeek.Sunday);
}
return result;
}
}
}
