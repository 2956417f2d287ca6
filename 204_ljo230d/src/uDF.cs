/*
 * Its single member SA returns the uDJ interface declared alongside it.
 */
using System.Runtime.InteropServices;using IL4374;namespace ljo230d {internal interface uDF{
uDJ SA();}}
