/*
 * vC takes a uEJ<TItem> and one TItem and returns a TResult.
 */
using IL4374;namespace ljo230d{internal interface uQW<TResult,TItem>{
TResult vC(uEJ<TItem>p0,TItem p1);}}
