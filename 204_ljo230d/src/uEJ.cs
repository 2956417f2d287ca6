/*
 * MA takes a uQW for any TResult over TItem, and Ay returns a uEJ<TItem>.
 */
using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal interface uEJ<TItem>{
void MA<TResult>(uQW<TResult,TItem>p0);uEJ<TItem>Ay();}}
