using owo2339;
using owo2343;
using owo64d;
using owo99c;


namespace owo220a
{
    /// <summary>
    /// <para>Snowflake Escape Configuration</para>
    /// </summary>
    internal class SnowflakeEscapeConfiguration : XLC
    {
        private SnowflakeEscapeProcessor escapeProcessor;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public SnowflakeEscapeConfiguration() : base(new SnowflakeDialect())
        {
            escapeProcessor = new SnowflakeEscapeProcessor(this);


            D(escapeProcessor);
            jv(SnowflakeConfiguration.IdentifierQuote);
        }

        /// <summary>
        /// Provides the name used to identify the standard behavior configuration
        /// of this <see cref="pU"/>.
        /// </summary>
        /// <returns>The behavior name.</returns>
        public virtual string GetBehaviorName()
        {
            return "Snowflake";
        }

        /// <summary>
        /// Creates a duplicate instance of this <see cref="XLC"/> object.
        /// </summary>
        public override XLC df()
        {
            return new SnowflakeEscapeConfiguration();
        }
    }

    /// <summary>
    /// Snowflake Escape Processor
    /// </summary>
    internal sealed class SnowflakeEscapeProcessor : XFk
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="e"></param>
        public SnowflakeEscapeProcessor(XLC e) : base(e) { }

        /// <summary>
        /// Specifies the scalar function to use to represent the TRIM scalar function.
        /// </summary>
        /// <param name="e">the function object representing the scalar function.</param>
        /// <returns>the escape-code string that Snowflake uses to represent the indicated function.</returns>
        protected internal override string JA(XoV e)
        {
            VCR csec1 = new VCR();

            string cs = ((XdY) e.y().b(0)).L();
            if (VCm.a(cs, "LEADING"))
            {
                csec1.AT("LTRIM(");
            }
            else if (VCm.a(cs, "TRAILING"))
            {
                csec1.AT("RTRIM(");
            }
            else
            {
                csec1.AT("TRIM(");
            }

            if (e.y().o() == 3)
            {
                csec1.AT(qH(e.y().b(2)));

                XpI pcs = e.y().b(1);
                if (pcs != null)
                {
                    csec1.AT(", ");
                    csec1.AT(qH(e.y().b(1)));
                }
            }
            else
            {
                csec1.AT(qH(e.y().b(1)));
            }

            csec1.AT(")");

            string a = csec1.ToString();
            return a;
        }

        /// <summary>
        /// Defines the format for an unnamed stored procedure call.
        /// </summary>
        /// <returns>an unnamed stored procedure call string.</returns>
        public override string dS(){
          VCR pGZ = new VCR();
          pGZ.AT("CALL ").AT(bti.ToString());
          
          VCR p0 = new VCR();
          XpG<XpY> p1 = btf.dO();
          for (int p2 = 0; p2 < p1.o(); p2++)
          {
              if (p1.b(p2).dJ() is XdY)
              {
                  XdY p3 = (XdY) p1.b(p2).dJ();
                  if (p3.I()){
                        p0.AT("?");
                  } else if (p3.dP()){
                      p0.AT(qn(p3));
                  }

                  if (p2 + 1 < p1.o()){
                      p0.AT(", ");
                  }
              }
          }

          pGZ.AT("(").AT(p0.ToString()).AT(")");

          string p4 = pGZ.ToString();
          return p4;
         
         
        }
          /// <summary>
        /// Defines the format for a column list using column alias.
        /// </summary>
        /// <returns>a column list string.</returns>
        public override string dl()
        {

            XpG<XdY> p0 = (XpG<XdY>) btf.I();
            VCR p4 = new VCR();
            p4.AT(base.dl());
                      
            if (p0.o() == 0)
            {
                p4.AT("()");
            }
            
            string p5 = p4.ToString();
            return p5;

        }
        
    }
}
