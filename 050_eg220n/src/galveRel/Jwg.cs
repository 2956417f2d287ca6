/*
 * Overrides Tj so the base class's result is returned wrapped in a JwR.
 */
using System.Security.Cryptography;
using EvdeFen.Raldebex.GoogleCalendar.GoogleCalendar;
namespace galveRel {
internal sealed class Jwg : JwJ {

public Jwg(Jws first, JwA second):base(first,second) {
}
public override JFx Tj(JOO source, gAJ options) {
// The cast throws InvalidCastException if the base result is not a JTZ.
JTZ inner = (JTZ)base.Tj(source, options);
JFx d = new JwR(inner);
return d;
}
}
}
