using System;
namespace owo240q
{
    /// <summary>
    /// CAST(x AS DATETIME) is rewritten so that time values and Virtualization TimeOfDay values keep their time part.
    /// This is different from others using this pattern since this only transforms on datetime, not all data types
    /// </summary>
    ///     <transformer returns="VARIANT">CAST(<arg ref="0" type="actual expression"/> AS DATETIME) * CASE WHEN IS_TIME(TO_VARIANT(<arg ref="0" type="actual expression"/>)) THEN TO_TIMESTAMP('1900-01-01 ' || TO_VARCHAR(<arg ref="0" type="actual expression"/>)) ELSE TO_TIMESTAMP(TO_VARIANT(<arg ref="0" type="actual expression"/>)) END</transformer>
    internal sealed class RLf : eDX
    {
        private static readonly String CAST = "CAST";
		private static readonly mBh DEFAULT = new mBh(mBY.String, "1900-01-01 ");
		
		public eYO Hk(eYf etvalue) 
		{
			eYu metvalue = (eYu) etvalue;
			String name = "CASE";
			String alias;
			eYO result;
			
			alias = metvalue.m() ? metvalue.b() : null;

			eYO[] parameters = {
				null,
				createExpression("IS_TIME", null, createExpression("TO_VARIANT", null, metvalue.q().J(0))),
				createExpression("TO_TIMESTAMP", null, createExpression("CONCAT", null, new mBc(DEFAULT), createExpression("TO_VARCHAR", null, metvalue.q().J(0)))),
				createExpression("TO_TIMESTAMP", null, createExpression("TO_VARIANT", null, metvalue.q().J(0)))
			};

			result = createExpression(name, alias, parameters);

			return result;
		}
		
		private static eYu createExpression(String name, String alias, params eYO[] parameters) 
		{
			eYi<eYO> params_ = new eYi<eYO>();
			
			for (int i = 0; i < parameters.Length; i++) {
				params_.Add(parameters[i]);
			}
			
			return alias != null ? new eYu(name, alias, params_) : new eYu(name, params_);
		}
		
		public bool Hg(eYf etvalue) 
		{
			bool result = ((etvalue is eYu) && 
				    JQ.IM(CAST, etvalue.T()) && 
				    JQ.IM("datetime", ((eYu) etvalue).q().J(1).kB().u("")));
		    return result;
		}
	}

    /// <summary>
	/// SYSUTCDATETIME() with no arguments. Rewrites to SYSDATE().
	/// </summary>
	///     <transformer>SYSUTCDATETIME()</transformer>
	internal sealed class RLu : eDX
    {
		public eYO Hk(eYf etvalue) 
        {
			eYu metvalue = (eYu) etvalue;
			eYO result;
			
			if (metvalue.m()) {
				result = new eYu("SYSDATE", metvalue.b(), metvalue.q());
			} else {
				result = new eYu("SYSDATE", metvalue.q());
			}
			
			return result;
		}
		
		public bool Hg(eYf etvalue) 
		{
			bool result;
			if (!(etvalue is eYu)) 
			{
				result = false;
			} 
			else 
			{
				eYu metvalue = (eYu) etvalue;
				result = (JQ.IM("SYSUTCDATETIME", metvalue.T()) && metvalue.q().R() == 0);
			}
			return result;
		}
    }

    /// <summary>
	/// GETUTCDATE() with no arguments rewrites to SYSDATE(). With one argument it rewrites to
	/// CONVERT_TIMEZONE('UTC', TO_TIMESTAMP_LTZ(x)).
	/// </summary>
	///     <transformer returns="DATE">GETUTCDATE()</transformer>
	///     <transformer returns="DATE">GETUTCDATE(<arg ref="0" type="NUMERIC"/>)</transformer>
	internal sealed class RLp : eDX
	{
		public eYO Hk(eYf etvalue) 
        {
			eYu metvalue = (eYu) etvalue;
			eYi<eYO> false_exp;
			eYO result;
			
			if (metvalue.q().R() == 1) {
				false_exp = new eYi<eYO>();
				false_exp.Add(new mBc(mBY.String,"UTC"));
				false_exp.Add(new eYu("TO_TIMESTAMP_LTZ", metvalue.q()));
				
				if (metvalue.m()) {
					result = new eYu("CONVERT_TIMEZONE", metvalue.b(), false_exp);
				} else {
 					result = new eYu("CONVERT_TIMEZONE", false_exp);
				}
			} else {
				if (metvalue.m()) {
					result = new eYu("SYSDATE", metvalue.b(), metvalue.q());
				} else {
					result = new eYu("SYSDATE", metvalue.q());
				}
			}
			
			return result;
		}
		
		public bool Hg(eYf etvalue) 
        {
			bool result;
			if (!(etvalue is eYu)) 
			{
				result = false;
			} 
			else 
			{
				eYu metvalue = (eYu) etvalue;
				result = (JQ.IM("GETUTCDATE", metvalue.T()) && (metvalue.q().R() == 0 || 1 == metvalue.q().R()));
			}
			return result; 
		}
    }

    /// <summary>
	/// Base transformer that matches a function call by its name.
	/// </summary>
    internal abstract class RLJ : eDX
    {
        private string functionName;
        public virtual eYO Hk(eYf etvalue) 
        {
            eYO result = etvalue;
            return result;
        }
        public virtual bool Hg(eYf etvalue)
        {
            bool result;
            if (!(etvalue is eYu))
            {
                result = false;
            }
            else
            {
                result = JQ.IM(etvalue.T(), this.functionName);
            }
            return result;
        }
        public void a(String name)
        {
            this.functionName = name;
        }
    }

    /// <summary>
    /// Maps function names to their Snowflake equivalents, e.g. STDEV to STDDEV.
    /// </summary>
    ///     <transformer returns="NUMBER">STDEV(x)</transformer>
    ///     <transformer returns="NUMBER">STDEVP(x)</transformer>
    ///     <transformer returns="NUMBER">VAR(x)</transformer>
    ///     <transformer returns="NUMBER">VARP(x)</transformer>
    ///     <transformer returns="VARCHAR">SPLIT(x, delim, index)</transformer>
    ///     <transformer returns="NUMBER">DATEPART(WEEKOFYEAR, x)</transformer>
    ///     <transformer returns="DATE">STRTODATE(x)</transformer>
    internal sealed class RLk : RLJ
    {
        private static Ruf funcNames = new Ruf();

		public RLk() 
		{
			funcNames.P("STDEV", "STDDEV");
			funcNames.P("STDEVP", "STDDEV_POP");
			funcNames.P("VAR", "VAR_SAMP");
			funcNames.P("VARP", "VAR_POP");
			
			funcNames.P("SPLIT", "SPLIT_PART");

			funcNames.P("DATEPART", "DATE_PART");

			funcNames.P("STRTODATE", "TO_TIMESTAMP_NTZ");
		}

		public override eYO Hk(eYf etvalue) 
		{
			eYO result;
			if (!Hg(etvalue))
			{
				result = base.Hk(etvalue);
			}
			else
			{
				if (etvalue.m())
				{
					result = new eYu((string) funcNames.h(etvalue.T().ToUpper()), etvalue.b(), ((eYu)etvalue).q()); 
				}	
				else
				{
					result = new eYu((string) funcNames.h(etvalue.T().ToUpper()), ((eYu) etvalue).q());
				}
			}
			return result;
		}

		public override bool Hg(eYf etvalue) 
		{
			bool result;
			if (!(etvalue is eYu))
			{
				result = false;
			}
			else
			{
				result = funcNames.ContainsKey(etvalue.T().ToUpper());
			}
			return result;
		}
	}

	/// <summary>
	/// DATEADD / DATEDIFF / DATE_TRUNC2
	/// Maps DATEADD to DATEADD, DATEDIFF to DATEDIFF and DATE_TRUNC2 to DATE_TRUNC.
	/// The date parts weekday and dayofyear are replaced with day.
	/// </summary>
	/// <transformer returns="VARIANT">DATEADD(weekday, x, date)</transformer>
	/// <transformer returns="VARIANT">DATEADD(dayofyear, x, date)</transformer>
	/// <transformer returns="VARIANT">DATEDIFF(weekday, x, date)</transformer>
	/// <transformer returns="VARIANT">DATEDIFF(dayofyear, x, date)</transformer>
	/// <transformer returns="VARIANT">DATE_TRUNC2(dayofyear, x)</transformer>
    internal sealed class RLa : RLJ
    {
        private static Ruf funcNames = new Ruf();

		public RLa() {
			funcNames.P("DATEADD", "DATEADD");
			funcNames.P("DATEDIFF", "DATEDIFF");
			funcNames.P("DATE_TRUNC2", "DATE_TRUNC");
		}

		public override eYO Hk(eYf etvalue) 
		{
			eYO result;
			if (!Hg(etvalue))
			{
				result = base.Hk(etvalue);
			}
			else
			{
				eYi<eYO> args = ((eYu) etvalue).q();
				if ((args.R() == 2 || args.R() == 3) && args.J(0) is ezB)
				{
					ezB date_part = (ezB) args.J(0);
					String name = date_part.o();
					if (JQ.IM(name, "weekday") || JQ.IM(name, "dayofyear"))
					{
						ezB time = new ezB("day");
						args.m(0, time);
					}
					if (etvalue.m())
					{
						result = new eYu((string) funcNames.h(etvalue.T().ToUpper()), etvalue.b(), args); 
					}	
					else
					{
						result = new eYu((string) funcNames.h(etvalue.T().ToUpper()), args);
					}
				}
				else
				{
					result = base.Hk(etvalue);
				}
			}
			return result;
		}

		public override bool Hg(eYf etvalue) 
		{
			bool result;
			if (!(etvalue is eYu))
			{
				result = false;
			}
			else
			{
				result = funcNames.ContainsKey(etvalue.T().ToUpper());
			}
			return result;
		}
	}

    /// <summary>
	/// DATENAME
	/// Maps DATENAME(day, x) to DAYNAME(x), DATENAME(month, x) to MONTHNAME(x) and other date parts to DATE_PART.
	/// </summary>
	///     <transformer returns="STRING">DATENAME(MONTH, date)</transformer>
    internal sealed class RLX : RLJ
    {
		public RLX() {
		  this.a("DATENAME");
		}
		
		public override eYO Hk(eYf etvalue) 
		{
			eYO result;
			if (!Hg(etvalue))
			{
				result = base.Hk(etvalue);
			}
			else
			{				
				eYi<eYO> args = ((eYu) etvalue).q();
				if (args.R() == 2 && args.J(0) is ezB)
				{
					ezB date_part = (ezB) args.J(0);
					String name = date_part.o();
					if (JQ.IM(name, "day"))
					{
						args.RemoveAt(0);
						if (etvalue.m())
						{
							result = new eYu("DAYNAME", etvalue.b(), args); 
						}	
						else
						{
							result = new eYu("DAYNAME", args);
						}
					}
					else if (JQ.IM(name, "month"))
					{
						args.RemoveAt(0);
						if (etvalue.m())
						{
							result = new eYu("MONTHNAME", etvalue.b(), args); 
						}	
						else
						{
							result = new eYu("MONTHNAME", args);
						}
					}
					else
					{
						if (etvalue.m())
						{
							result = new eYu("DATE_PART", etvalue.b(), args); 
						}	
						else
						{
							result = new eYu("DATE_PART", args);
						}
					}
				}
				else
				{
					result = base.Hk(etvalue);
				}
			}
			return result;
		}
	}
}
