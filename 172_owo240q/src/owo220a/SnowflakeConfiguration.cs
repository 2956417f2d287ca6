/*
 * Builds the shared Snowflake settings that the other classes read. The static constructor empties
 * the shared XmX.W list and refills it, fills DefaultConfiguration, and maps operation names to
 * types in Transformations. Configure writes flags, escape quoting, a SnowflakeDialect, Arrow
 * types, and bulk, batch and metadata values into whatever XWN it is given, so
 * DefaultConfiguration and SnowflakeDataSource.WX start from the same base. CreateChain links a
 * fixed sequence of handlers and returns the outermost one; each handler receives the one built
 * before it. The XWY.m case adds a VEC link between XBG and Zs.
 */
using System;
using owo108;
using owo220a;
using owo2343;
using owo4d9;

namespace owo220a
{
    /// <summary>
    /// Configuration constants for Snowflake.
    /// </summary>
    internal class SnowflakeConfiguration
    {
        /// <summary>
        /// Storage for transformations.
        /// </summary>
        public static VBG<string, Type> Transformations = new VBG<string, Type>();

        /// <summary>
        /// Storage for class to transpile with.
        /// </summary>
        public static VBG<string, Type> Transpilers = new VBG<string, Type>();

        /// <summary>
        /// Identifier Quote for Snowflake.
        /// </summary>
        public static XLp IdentifierQuote = new XLp("\"{0}\"", "?", true, false, true, false, false);

        /// <summary>
        /// Default value of the Arrow connection setting.
        /// </summary>
        public static bool EnableArrowDefault = true;

        /// <summary>
        /// C# runs static field initializers before the static constructor body, so
        /// DefaultConfiguration already exists when the constructor writes to it.
        /// </summary>
        public static XWN DefaultConfiguration = new XWN();

        static SnowflakeConfiguration()
        {
            // Clear empties the shared XmX.W list before the fourteen objects below are added, so
            // entries placed there earlier are not kept alongside them.
            XmX.W.Clear();
            XmX.W.Add(new GLm());
            XmX.W.Add(new GLQ());
            XmX.W.Add(new GLW());
            XmX.W.Add(new GLs());
            XmX.W.Add(new GLC());
            XmX.W.Add(new GLZ());
            XmX.W.Add(new GLR());
            XmX.W.Add(new Gpk());
            XmX.W.Add(new GpX());
            XmX.W.Add(new GpV());
            XmX.W.Add(new GpG());
            XmX.W.Add(new GpA());
            XmX.W.Add(new GpU());
            XmX.W.Add(new GpI());

            // XWL.z is set here and set again to the same value inside Configure. XWL.w names
            // SnowflakeDataSource as the data source type for this default configuration.
            DefaultConfiguration.j(XWL.z, "HEXTEXT");
            DefaultConfiguration.j(XWL.w, typeof(SnowflakeDataSource));
            Configure(DefaultConfiguration);

            // Each dotted operation name is mapped to one type, and every key below is distinct.
            Transformations.cu("COREOPS.LOGINIMPL", typeof(GdQ));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.LISTCATALOG", typeof(Gps));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.LISTSCHEMA", typeof(Gok));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.LISTTABLES", typeof(GoX));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.LISTVIEWS", typeof(GoV));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.LISTCOLUMNS", typeof(GpC));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.EXECUTESELECT", typeof(Gpj));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.EXECUTEDELETE", typeof(GpL));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.EXECUTEPOST", typeof(Gpo));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.EXECUTEUPDATE", typeof(Gpm));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.LISTPROCEDURES", typeof(GpZ));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.LISTPROCEDUREPARAMETERS", typeof(GpR));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.EXECUTECALL", typeof(GpE));
            Transformations.cu("MELMETRO.SNOWFLAKEADOOPS.EXECUTEOPERATION", typeof(Gpp));
        }

        /// <summary>
        /// Main configuration method for Snowflake
        /// </summary>
        /// <param name="a">Instance of LU class.</param>
        /// <param name="b">Instance of XWY class.</param>
        /// <returns>YA</returns>
        public static YA CreateChain(LU a, XWY b)
        {
            // csec5 is only assigned and used in the XWY.m branch; the other branch links Zs
            // straight onto XBG.
            YA csec1, csec2, csec3, csec4, csec5;
            Zs csec6;
            sG csec7;
            YA csec8;
            // Both branches build from the inside out. XBj gets a null predecessor, each later
            // link receives the one before it, and the outermost CL is returned. The cast through
            // object always compiles, but it throws InvalidCastException at run time if a is not
            // an LY.
            if (b == XWY.m)
            {
                csec1 = new XBj(a, null);
                csec2 = new XBL(a, csec1);
                csec3 = new GFY(a, csec2);
                csec4 = new XBG(a, csec3);
                csec5 = new VEC(a, csec4);
                csec6 = new Zs(a, csec5);
                // GFI is the only link given a SnowflakeAlternativeEngine, whose TW method uses
                // the connection properties to decide whether the alternative engine applies.
                csec7 = new GFI((LY)(object) a, csec6, new SnowflakeAlternativeEngine());
                csec8 = new CL(a, csec7);
                return csec8;
            }
            csec1 = new XBj(a, null);
            csec2 = new XBL(a, csec1);
            csec3 = new GFY(a, csec2);
            csec4= new XBG(a, csec3);
            csec6 = new Zs(a, csec4);
            csec7 = new GFI((LY)(object) a, csec6, new SnowflakeAlternativeEngine());
            csec8 = new CL(a, csec7);
            return csec8;
        }

        /// <summary>
        /// Set Class dependent configuration.
        /// </summary>
        /// <param name="csec9">Instance of XWN class</param>
        public static void Configure(XWN csec9)
        {
            // Configure writes only into the object passed in. SnowflakeDataSource.WX can
            // therefore call it on a fresh XWN and add its own keys on top without touching
            // DefaultConfiguration.
            csec9.j(XWL.f, false);
            csec9.j(XWL.x, true);
            csec9.j(XWL.cH, true);
            csec9.j(XWL.c, new string[] {"TICKS", "TIMETICKS"});
            csec9.j(XWL.cI, true);

            // Stacking Rules
            csec9.j(XWL.C, true);
            csec9.j(XWL.q, true);
            csec9.j(XWL.Y, XLI.I("-CoreFunctionSubstitute,+FunctionSubstitute,-RemoveDistinctIfColumnUnique,-distinct,-OperationExpression,+ExpandAsterisk,-DummyTable,-ImplicitNaturalJoin,-ReplaceAliasInOrderBy,-ReplaceAliasInGroupBy"));
            csec9.j(XWL.T, "FullFunction");

            // Escape Configuration
            csec9.j(XWL.k, "\"");
            // Both escape strings are a double quote: the same character that the IdentifierQuote
            // format "\"{0}\"" wraps names in, and that SnowflakeDialect.YX doubles.
            csec9.j(XWL.t, "\"");
            // Each Configure call creates its own SnowflakeDialect, so dialect warnings are
            // collected separately in each configuration's instance.
            csec9.j(XWL.V, new SnowflakeDialect());

            // Database type
            csec9.j(XWL.i, "Database");

            // Configurations
            csec9.j(XWL.cs, false);
            csec9.j(XWL.cJ, true);

            csec9.j(XWL.cd, new string[] {"Url", "User", "Account", "Warehouse", "Database", "Schema"});

            // Arrow Connection
            csec9.j(XWL.u, true);
            // XWL.u turns Arrow on here. SnowflakeDataSource.Wc separately selects the sf_arrow
            // configuration from the enablearrow connection setting, using EnableArrowDefault when
            // that setting is absent.
            csec9.j(XWL.p, typeof(GoE));
            csec9.j(XWL.Q, typeof(GoI));

            // Type Overrides
            csec9.j(XWL.K, "NoFormula");

            // Bulk
            csec9.j(XWL.z, "HEXTEXT");
            csec9.j(XWL.cZ, 5242880);

            // Batch Operations
            csec9.j(XWL.B, "BatchSize=100000,CommandTimeout=3000");
            csec9.j(XWL.d, true);

            // Metadata
            csec9.j(XWL.cE, "*");
            csec9.j(XWL.cG, new string[] {"InternalType=sf_internaltype"});
            csec9.j(XWL.cK, true);

            csec9.j(XWL.cB, 8);

            csec9.j(XWL.cl, false);
            csec9.j(XWL.b, false);
            csec9.j(XWL.m, false);
            csec9.j(XWL.W, false);
            csec9.j(XWL.S, false);
            csec9.j(XWL.o, false);
            csec9.j(XWL.e, false);
            csec9.j(XWL.cC, true);

            csec9.j(XWL.J, new GLF());
        }

        // Default Constructor
        public SnowflakeConfiguration()
        {
        }
    }
}
