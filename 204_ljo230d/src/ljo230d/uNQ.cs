/*
 * Has one member per type, from string through the numeric types and bool to FE, each taking an
 * object and a value of the type it returns; pp returns object.
 */
using IL4374;using System.Runtime.InteropServices;
namespace ljo230d{
public interface uNQ{
string tX(object p0, string p1);long tM(object p0, long p1);int th(object p0, int p1);short tS(object p0, short p1);
byte tA(object p0, byte p1);bool tO(object p0, bool p1);double tn(object p0, double p1);float tD(object p0, float p1);
decimal tb(object p0, decimal p1);FE tG(object p0, FE p1);object pp(object p0, int p1, int p2, object p3);}}
