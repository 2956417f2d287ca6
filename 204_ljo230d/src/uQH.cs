/*
 * OX returns an int and hh takes one; hS takes a uaS and OM returns Car<uaS>.
 */
using IL4374;namespace ljo230d{internal interface uQH{
int OX();void hh(int p0);void hS(uaS p0);Car<uaS>OM();}}
