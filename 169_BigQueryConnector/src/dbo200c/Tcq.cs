/*
 * Holds one target column's name, type code, timestamp flag and repeated flag, and writes a source
 * string as that column's JSON value.
 */
using System.Globalization;

namespace dbo200c {
  internal sealed class Tcq {

    public readonly string r;
    public readonly int v;
    public readonly bool eiu;

    public readonly bool Y;

    public Tcq(string name, int type, bool timestamp, bool repeated) {
      this.r = name;
      this.v = type;
      this.eiu = timestamp;
      this.Y = repeated;
    }

    /// <summary>
    /// Values for which DZ.Kn is true become null, and repeated columns are copied raw. Other
    /// values are reformatted by type code and written via DZ.iq; for type 6, the timestamp flag
    /// selects the offset-bearing pattern.
    /// </summary>
    public void c(string value, fJk writer) {
      if (DZ.Kn(value)) writer.ii("null");
      else if (Y) writer.ii(value);
      else if (v == 6) {
        string text;
        if (eiu) {
          text = BA.r(value, false, true).Ae("yyyy-MM-dd'T'HH:mm:ss.FFFFFFzzz");
        }
        else {
          text = BA.r(value, false, true).Ae("");
        }
        DZ.iq(text, true, writer);
      }
      else if (v == 5) {
        string text = BA.r(value, false, true).Ae("yyyy-MM-dd");
        DZ.iq(text, true, writer);
      }
      else if (v == 17) {
        string text = BA.r(value, false, true).Ae("");
        DZ.iq(text, true, writer);
      }
      else if (v == 3) {
        string text = DZ.th(value, false) ? "true" : "false";
        DZ.iq(text, true, writer);
      }
      else if (v == 8) {
        // The value is parsed in the current culture and printed invariantly, so under a
        // comma-decimal culture 1,5 becomes 1.5.
        string text = double.Parse(value, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
        DZ.iq(text ?? "", true, writer);
      }
      else {
        DZ.iq(value, true, writer);
      }
    }
	}
}
