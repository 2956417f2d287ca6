/*
 * MAKEDATE: builds a date from a year and a 1-based day of the year, and returns null when either
 * part is out of range.
 */
namespace ceo230G {
  sealed class dYr: cn {
    public dYr(): base("MAKEDATE", 5, 2, 2) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      if (u(args[0]) || u(args[1])) {
        return null;
      }

      int year = qd.yE("" + args[0], -1);
      int dayOfYear = qd.yE("" + args[1], -1);

      // Text that does not parse reads as -1, so it also lands here.
      if (dayOfYear < 1 || year < 0 || year > 9999) {
        return null;
      }

      // Years 0-69 become 2000-2069 and 70-99 become 1900-1999, so 5 gives 2005 and 85 gives 1985.
      if (year < 70) {
        year += 2000;
      }
      if (year >= 70 && year <= 99) {
        year += 1900;
      }

      bs maxDate = new bs(9999, 12, 31);
      bs date = new bs(year, 1, 1);
      if ((dayOfYear - 1) > maxDate.v(date, 0)) {
        return null;
      }

      date.p(dayOfYear - 1);

      return date;
    }
  }
}
