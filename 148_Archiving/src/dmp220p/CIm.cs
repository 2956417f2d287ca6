/*
 * Pushes a new entry with the given state, major and minor values onto the parser's stack, or
 * passes minor to pB once the stack is full.
 */
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

namespace dmp220p {
  internal partial class CIm {
    private static void ShiftStack(CIm.mf parser, int newState, int major, CIm.qh minor) {
      CIm.qK entry = new CIm.qK();
      parser.R++;
      // R is incremented before this check, so index 99 is the highest slot that gets written.
      bool hasRoom = parser.R < 100;
      if (!hasRoom) {
        pB(parser, minor);
      } else {
        parser.D[parser.R] = entry;
        entry.R = newState;
        entry.c = major;
        entry.fwk = minor;
      }
    }
  }
}
