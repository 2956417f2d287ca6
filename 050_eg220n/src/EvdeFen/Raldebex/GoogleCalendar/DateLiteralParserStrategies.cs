using System;
using System.Collections;
using System.Collections.Generic;

using evdefen.api;
using evdefen.extended.logic.planningprocess;
using evdefen.api.extended;
using EvdeFen.SQLExpression;
using aST = evdefen.resx.Environment;
using evdefen.util;

namespace EvdeFen.Raldebex.GoogleCalendar {
  /// <summary>
  /// DateLiteralMmodifier factory class.
  /// </summary>
  internal sealed class DateLiteralModifierFactory {
    /// <summary>
    /// The list is shared by all connections. Once it is built it is never rebuilt, so the
    /// connection passed on the first call stays in every modifier.
    /// </summary>
    protected internal static List<DateLiteralModifier> modifiers;

    /// <summary>
    /// Setting DateLiteralModifiers. 
    /// This method will not run more than once. It's not necessary even though many methods call it.
    /// </summary>
    ///
    /// <param name="connection"> IProviderConnection. </param>
    protected internal static void Initialize(IProviderConnection connection) {
      // This check runs outside the lock for speed. The second null check inside the lock stops
      // two threads from both building the list.
      if(modifiers != null) // Configured.
        return;

      // The setting comes from the environment, not from the connection, and defaults to "All".
      String CONFIG = aST.frp.Q(Eyq.DateLiterals, "All");
      
      // When the setting is empty, or is any value other than "All", modifiers stays null. Every
      // later call then checks the setting again and GetModifier returns null.
      if(StringUtility.IsNullOrEmpty(CONFIG)) // Do nothing.
        return;
      
      lock(lockObject) {
        if(modifiers == null) {
          if(StringUtility.Equals("All", CONFIG)) {
            List<DateLiteralModifier> list = new List<DateLiteralModifier>();
            list.Add(new YesterdayModifier(connection));
            list.Add(new TodayModifier(connection));
            list.Add(new TomorrowModifier(connection));
            list.Add(new LastWeekModifier(connection));
            list.Add(new ThisWeekModifier(connection));
            list.Add(new NextWeekModifier(connection));
            list.Add(new LastMonthModifier(connection));
            list.Add(new ThisMonthModifier(connection));
            list.Add(new NextMonthModifier(connection));
            list.Add(new LastQuarterModifier(connection));
            list.Add(new ThisQuarterModifier(connection));
            list.Add(new NextQuarterModifier(connection));
            list.Add(new LastYearModifier(connection));
            list.Add(new ThisYearModifier(connection));
            list.Add(new NextYearModifier(connection));
            list.Add(new Last90DaysModifier(connection));
            list.Add(new Next90DaysModifier(connection));
            list.Add(new LastNDaysModifier(connection));
            list.Add(new NextNDaysModifier(connection));
            list.Add(new LastNWeeksModifier(connection));
            list.Add(new NextNWeeksModifier(connection));
            list.Add(new LastNMonthsModifier(connection));
            list.Add(new NextNMonthsModifier(connection));
            list.Add(new LastNQuartersModifier(connection));
            list.Add(new NextNQuartersModifier(connection));
            list.Add(new LastNYearsModifier(connection));
            list.Add(new NextNYearsModifier(connection));
            System.Threading.Volatile.Write(ref modifiers, list);
          }
        }
      }
    }
    
    /// <summary>
    /// Return a modifier corresponding to literal. If specified literal is not supported, return null.
    /// </summary>
    ///
    /// <param name="fe"> function expression described literal, matching string of modifier to literal </param>
    /// <param name="connection"> IProviderConnection </param>
    protected internal static DateLiteralModifier GetModifier(FunctionExpression fe, IProviderConnection connection) {
      
      if(fe != null && fe.Token != null) {
        String s = fe.Token;
        // Date literals arrive as function expressions whose token has the "L_" prefix. A function
        // without that prefix is never treated as a literal.
        if( s.StartsWith("L_") ) {
          s = s.Substring(2); // If FunctionExpression regard literal a function, ex. "YESTERDAY" -> "L_YESTERDAY"
        }
        else {
          return null;
        }

        // Only "L_" tokens trigger the setup, so ordinary function calls never touch the shared
        // list.
        Initialize(connection);

        if (modifiers != null) {
          for (int i = 0; i < modifiers.Count; i++) {
            DateLiteralModifier dlm = modifiers[i];
            if (StringUtility.Equals(s, dlm.GetLiteral())) {
              IList<IExpression> Parameters = fe.Parameters;
              // Without a parameter the shared modifier instance is returned. With one, a new
              // instance of the same modifier carries N, so concurrent queries do not share it.
              if(Parameters.Count > 0) {
                EqD parameter = Parameters[0].Pl();
                // A parameter is accepted only when there is exactly one, its kind code is 11, and
                // c(0) > 0. The value passed to SetParameter is c(1). Anything else throws, and so
                // does adding a parameter to a literal that takes none.
                if (Parameters.Count == 1 && parameter.c() == 11 && parameter.c(0) > 0) {// literal has 1 parameter. ex. NEXT_N_DAYS(7).
                  dlm = (DateLiteralModifier)Activator.CreateInstance(dlm.GetType(), dlm.connection);
                  dlm.SetParameter(parameter.c(1));
                }
                else {
                  throw new System.Exception(String.Format( EVb.e("Invalid parameter in literal '{0}'", new object[0]),(Object)fe.Token));
                }
              }

              return dlm;
            }
          }
        }
      }
      return null;
    }

    private static object lockObject = new object();
  }

  /// <summary>
  /// Base class of the modifiers which convert a date literal into the range of timestamps it stands for.
  /// </summary>
  internal abstract class DateLiteralModifier {

    protected internal IProviderConnection connection;
    /// <summary>
    /// N defaults to 0; it is set only on a modifier made for a literal with a parameter.
    /// </summary>
    protected internal int N;                 //this number is integer value argument which literal needs.

    public abstract String GetLiteral();
    public abstract LiteralExpression GetStart();
    public abstract LiteralExpression GetEnd();

    protected internal DateLiteralModifier(IProviderConnection connection) {
      this.connection = connection;
    }

    protected internal void SetParameter(int n) {
      N = n;
    }
  }
  
  /// <summary>
  /// This is TODAY modifier.
  /// </summary>
  internal sealed class TodayModifier : DateLiteralModifier {
    public TodayModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "TODAY";
    }
  
    // Start Of Today. 2013-12-03 00:00:00.000000
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      // The date is rebuilt with the time set to 00:00:00, so every bound falls at midnight of the
      // chosen day, not at the current time.
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      // The boundary is formatted by the connection, so the literal text follows that source's own
      // timestamp format.
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // Start Of Tomorrow. 2013-12-04 00:00:00.000000
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      // The day is moved before the time is cut to midnight. 2013-12-03 15:20 becomes 2013-12-04
      // 00:00.
      d.e(1);
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }

  /// <summary>
  /// This is YESTERDAY modifier.
  /// </summary>
  internal sealed class YesterdayModifier : DateLiteralModifier {
    public YesterdayModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "YESTERDAY";
    }
  
    // Start Of Yesterday. 2013-12-02 00:00:00.000000
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d.e(-1);
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // Start Of Today. 2013-12-03 00:00:00.000000
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is TOMORROW modifier class.
  /// </summary>
  internal sealed class TomorrowModifier : DateLiteralModifier {
    public TomorrowModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "TOMORROW";
    }
  
    // Start Of Tomorrow. 2013-12-04 00:00:00.000000
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d.e(1);
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // Start Of The Day After Tomorrow. 2013-12-05 00:00:00.000000
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d.e(2);
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is LAST_WEEK modifier class.
  /// </summary>
  internal sealed class LastWeekModifier : DateLiteralModifier {
    public LastWeekModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "LAST_WEEK";
    }
  
    // Last Monday. When you run this on 2013-12-03 (Tuesday), It returns 2013-11-25 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      // jn() is taken here as days since Monday, as the worked dates show. On Tuesday 2013-12-03,
      // jn() is 1, so the date moves back 1 + 7 = 8 days to 2013-11-25.
      d.e(-1 * (d.jn() + 7));
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // This Monday. When you run this on 2013-12-03 (Tuesday), It returns 2013-12-02 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d.e(-1 * d.jn());
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is THIS_WEEK modifier.
  /// </summary>
  internal sealed class ThisWeekModifier : DateLiteralModifier {
    public ThisWeekModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "THIS_WEEK";
    }
  
    // Monday. When you run this on 2013-12-03 (Tuesday), It returns 2013-12-02 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d.e(-1 * d.jn());
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // Next Monday. When you run this on 2013-12-03 (Tuesday), It returns 2013-12-09 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      // On Tuesday 2013-12-03 the date moves forward 7 - 1 = 6 days, to Monday 2013-12-09.
      d.e(7 - d.jn());
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }

  /// <summary>
  /// This is NEXT_WEEK modifier.
  /// </summary>
  internal sealed class NextWeekModifier : DateLiteralModifier {
    public NextWeekModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "NEXT_WEEK";
    }
  
    // Next Monday. When you run this on 2013-12-03 (Tuesday), It returns 2013-12-09 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d.e( 7 - d.jn() );
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // Next Next Monday. When you run this on 2013-12-03 (Tuesday), It returns 2013-12-16 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d.e(7 - d.jn() + 7);
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is LAST_MONTH modifier.
  /// </summary>
  internal sealed class LastMonthModifier : DateLiteralModifier {
    public LastMonthModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "LAST_MONTH";
    }
  
    // First day of last month. When you run this in December of 2013, It returns 2013-11-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      // The month is moved while the day is still today's. The day is then set to 1, so the result
      // does not depend on how long the month is.
      d.Q(-1);
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of this month. When you run this in December of 2013, It returns 2013-12-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }

  /// <summary>
  /// This is THIS_MONTH modifier.
  /// </summary>
  internal sealed class ThisMonthModifier : DateLiteralModifier {
    public ThisMonthModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "THIS_MONTH";
    }
  
    // First day of this month. When you run this in December of 2013, It returns 2013-12-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of next month. When you run this in December of 2013, It returns 2014-01-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d.Q(1);
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is NEXT_MONTH modifier.
  /// </summary>
  internal sealed class NextMonthModifier : DateLiteralModifier {
    public NextMonthModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "NEXT_MONTH";
    }
  
    // First day of next month. When you run this in December of 2013, It returns 2014-01-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();      
      d.Q(1);
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of month after next. When you run this in December of 2013, It returns 2014-02-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d.Q(2);
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is LAST_YEAR modifier.
  /// </summary>
  internal sealed class LastYearModifier : DateLiteralModifier {
    public LastYearModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "LAST_YEAR";
    }
  
    // First day of last year. When you run this in 2013, It returns 2012-01-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      // The year is moved first, then month and day are set to 1 and 1, so a leap day does not
      // change the result.
      d.Pm(-1);
      d = new cXn(d.U(), 1, 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of this year. When you run this in 2013, It returns 2013-01-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d = new cXn(d.U(), 1, 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }

  /// <summary>
  /// This is THIS_YEAR modifier.
  /// </summary>
  internal sealed class ThisYearModifier : DateLiteralModifier {
    public ThisYearModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "THIS_YEAR";
    }
  
    // First day of this year. When you run this in 2013, It returns 2013-01-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d = new cXn(d.U(), 1, 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of next year. When you run this in 2013, It returns 2014-01-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d.Pm(1);
      d = new cXn(d.U(), 1, 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is NEXT_YEAR modifier.
  /// </summary>
  internal sealed class NextYearModifier : DateLiteralModifier {
    public NextYearModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "NEXT_YEAR";
    }
  
    // First day of next year. When you run this in 2013, It returns 2014-01-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d.Pm(1);
      d = new cXn(d.U(), 1, 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of year after next. When you run this in 2013, It returns 2015-01-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d.Pm(2);
      d = new cXn(d.U(), 1, 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is LAST_QUARTER modifier.
  /// </summary>
  internal sealed class LastQuarterModifier : DateLiteralModifier {
    public LastQuarterModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "LAST_QUARTER";
    }
  
    // First day of last Quarter. When you run this in February 2013, It returns 2012-10-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      // (Q - 1) % 3 is the number of months past the start of the quarter. In February it is 1, so
      // the date moves back 1 + 3 = 4 months, to October 2012.
      d.Q(-1 * (((d.Q() - 1) % 3) + 3));
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of this Quarter. When you run this in February 2013, It returns 2013-01-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d.Q(-1 * (((d.Q() - 1) % 3)));
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }

  /// <summary>
  /// This is THIS_QUARTER.
  /// </summary>
  internal sealed class ThisQuarterModifier : DateLiteralModifier {
    public ThisQuarterModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "THIS_QUARTER";
    }
  
    // First day of this Quarter. When you run this in February 2013, It returns 2013-01-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d.Q(-1 * (((d.Q() - 1) % 3)));
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of Next Quarter. When you run this in February 2013, It returns 2013-04-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      // In February the date moves forward 3 - 1 = 2 months, to April, the start of the next
      // quarter.
      d.Q(3 - ((d.Q() - 1) % 3));
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is NEXT_QUARTER.
  /// </summary>
  internal sealed class NextQuarterModifier : DateLiteralModifier {
    public NextQuarterModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "NEXT_QUARTER";
    }
  
    // First day of Next Quarter. When you run this in February 2013, It returns 2013-04-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d.Q(3 - ((d.Q() - 1) % 3));
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of the Quarter after next. When you run this in February 2013, It returns 2013-07-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      // In February the date moves forward 6 - 1 = 5 months, to July, two quarters ahead.
      d.Q(6 - ((d.Q() - 1) % 3));
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is LAST_90_DAYS modifier.
  /// </summary>
  internal sealed class Last90DaysModifier : DateLiteralModifier {
    public Last90DaysModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "LAST_90_DAYS";
    }
  
    // 90 days ago. run this on 2013-12-03, It returns 2013-09-04 00:00:00.000000
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      // Ninety calendar days back from the start of today. The range ends at the start of today,
      // so today itself is not included.
      d.e(-90);
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // Start Of today. run this on 2013-12-03, It returns 2013-12-03 00:00:00.000000
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }

  /// <summary>
  /// This is NEXT_90_DAYS modifier.
  /// </summary>
  internal sealed class Next90DaysModifier : DateLiteralModifier {
    public Next90DaysModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "NEXT_90_DAYS";
    }
  
    // Start Of today. run this on 2013-12-03, It returns 2013-12-03 00:00:00.000000
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // 90 days after today. run this on 2013-12-03, It returns 2014-03-03 00:00:00.000000
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d.e(90);
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is NEXT_N_DAYS modifier.
  /// </summary>
  internal sealed class NextNDaysModifier : DateLiteralModifier {
    public NextNDaysModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "NEXT_N_DAYS";
    }
  
    // Start Of today. run this on 2013-12-03, It returns 2013-12-03 00:00:00.000000
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // N days after today. run this on 2013-12-03 and N is 21, It returns 2013-12-24 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      // With N = 0 the end is the same as the start, which gives an empty range.
      d.e(N);
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }

  /// <summary>
  /// This is LAST_N_DAYS modifier.
  /// </summary>
  internal sealed class LastNDaysModifier : DateLiteralModifier {
    public LastNDaysModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "LAST_N_DAYS";
    }
  
    // N days ago. run this on 2013-12-03 and N is 21, It returns 2013-11-12 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d.e(-1 * N);
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // Start Of today. run this on 2013-12-03, It returns 2013-12-03 00:00:00.000000
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is NEXT_N_WEEKS modifier.
  /// </summary>
  internal sealed class NextNWeeksModifier : DateLiteralModifier {
    public NextNWeeksModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "NEXT_N_WEEKS";
    }
  
    // Next Monday. When you run this on 2013-12-03 (Tuesday), It returns 2013-12-09 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d.e(7 - d.jn());
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // After N week's monday. When you run this on 2013-12-03 (Tuesday), It returns 2013-12-23 when n is 2.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      // On Tuesday with N = 2 the date moves forward 6 + 14 = 20 days. 2013-12-03 becomes
      // 2013-12-23.
      d.e(7 - d.jn() + 7 * N);
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is LAST_N_WEEKS modifier.
  /// </summary>
  internal sealed class LastNWeeksModifier : DateLiteralModifier {
    public LastNWeeksModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "LAST_N_WEEKS";
    }
  
    // N weeks before monday. When you run this on 2013-12-03 (Tuesday) and N is 3, It returns 2013-11-11 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      // On Tuesday with N = 3 the date moves back 1 + 21 = 22 days. 2013-12-03 becomes 2013-11-11.
      // The current week is not included.
      d.e(-1 * (d.jn() + 7 * N));
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // This Monday. When you run this on 2013-12-03 (Tuesday), It returns 2013-12-02 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d.e(-1 * d.jn());
      d = new cXn(d.U(), d.Q(), d.t(), 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is NEXT_N_MONTHS modifier.
  /// </summary>
  internal sealed class NextNMonthsModifier : DateLiteralModifier {
    public NextNMonthsModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "NEXT_N_MONTHS";
    }
  
    // First date of next month. When you run this on 201312 , It returns 2014-01-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d.Q(1);
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First date of N months as from next month. When you run this on 201312 and N is 3, It returns 2014-04-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      // The range starts next month, so the end is 1 + N months ahead. In December 2013 with N = 3
      // that is April 2014.
      d.Q(1 + N);
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is LAST_N_MONTHS modifier.
  /// </summary>
  internal sealed class LastNMonthsModifier : DateLiteralModifier {
    public LastNMonthsModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "LAST_N_MONTHS";
    }
  
    // N month becore. When you run this on 2013/12 and N is 3, It returns 2013-09-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      // The current month is not included. In December 2013 with N = 3 the range runs from
      // 2013-09-01 up to 2013-12-01.
      d.Q(-1 * N);
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of this month. run this on 2013-12-03, It returns 2013-12-01 00:00:00.000000
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is NEXT_N_QUARTERS modifier.
  /// </summary>
  internal sealed class NextNQuartersModifier : DateLiteralModifier {
    public NextNQuartersModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "NEXT_N_QUARTERS";
    }

    // First day of next Quarter. When you run this in February 2013, It returns 2013-04-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d.Q(3 - ((d.Q() - 1) % 3));
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of N Quarters after next Quarter. When you run this in February 2013 and N is 2, It returns 2013-10-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      // In February with N = 2 the date moves forward 2 + 6 = 8 months, to October.
      d.Q(3 - ((d.Q() - 1) % 3) + 3 * N);
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is LAST_N_QUARTERS modifier.
  /// </summary>
  internal sealed class LastNQuartersModifier : DateLiteralModifier {
    public LastNQuartersModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "LAST_N_QUARTERS";
    }
  
    // First day of N Quarters before this Quarter. When you run this in December 2013 and N is 2, It returns 2013-04-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();      
      // In December with N = 2 the date moves back 2 + 6 = 8 months, to April, the first month of
      // the quarter two quarters before this one.
      d.Q(-1 * (((d.Q() - 1) % 3) + 3 * N));
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of this Quarter. When you run this in December 2013, It returns 2013-10-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d.Q(-1 * (((d.Q() - 1) % 3)));
      d = new cXn(d.U(), d.Q(), 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is NEXT_N_YEARS modifier.
  /// </summary>
  internal sealed class NextNYearsModifier : DateLiteralModifier {
    public NextNYearsModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "NEXT_N_YEARS";
    }
  
    // First day of next year. When you run this in 2013, It returns 2014-01-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      d.Pm(1);
      d = new cXn(d.U(), 1, 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // first day of n years as from next year. When you run this in 2013 and N is 3, It returns 2017-01-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      // The range starts next year, so the end is 1 + N years ahead. In 2013 with N = 3 that is
      // 2017-01-01.
      d.Pm(1 + N);
      d = new cXn(d.U(), 1, 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
  
  /// <summary>
  /// This is LAST_N_YEARS modifier.
  /// </summary>
  internal sealed class LastNYearsModifier : DateLiteralModifier {
    public LastNYearsModifier(IProviderConnection connection) : base(connection) { }

    public override String GetLiteral() {    
      return "LAST_N_YEARS";
    }
  
    // First day of n year ago. When you run this in 2013 and N is 3, It returns 2010-01-01 00:00:00.000000.
    public override LiteralExpression GetStart() {
      cXn d = new cXn();
      // The current year is not included. In 2013 with N = 3 the range runs from 2010-01-01 up to
      // 2013-01-01.
      d.Pm(-1 * N);
      d = new cXn(d.U(), 1, 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  
    // First day of this year. When you run this in 2013, It returns 2013-01-01 00:00:00.000000.
    public override LiteralExpression GetEnd() {
      cXn d = new cXn();
      d = new cXn(d.U(), 1, 1, 0, 0, 0);
      return new LiteralExpression(LiteralType.Timestamp, connection.FW().NG(d));
    }
  }
}
