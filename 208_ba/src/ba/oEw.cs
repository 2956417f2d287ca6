/*
 * Holds static metadata property keys, date patterns and defaults, and builds REST requests and
 * response parsers. r builds a request from settings with Basic auth from MH, a resource URL, the
 * error paths from x and a REST-Framework-Version header. KP sends such a request through oyn,
 * with oEE filtering errors, into a parser made by Y. c and w are static and shared, so oEo.Ra and
 * every r call affect all later requests.
 */
using System;

namespace ba
{
    /// <summary>
    /// A wrapper class for metadata constants.
    /// </summary>
    internal class oEw
    {
        /// <summary>
        /// Overwritten by every r call with the current API version.
        /// </summary>
        public static string w = null;

        /// <summary>
        /// Resource path template that r fills with w; oEo.Ra swaps it.
        /// </summary>
        public static string c = "/fscmRestApi/resources/{0}/";

        public static string e = "describe";

        public static string H = "other:select";

        public static string s = "other:relativexpath";

        public static string dff = "other:parenttable";

        public static string I = "other:childhref";

        public static string t = "other:parentxpath";

        public static string K = "other:metadataxpath";

        public static string O = "other:filterable";

        public static string U = "other:supportedoperators";

        public static string A = "other:aggregatecolumns";

        public static string dfg = "other:expand";

        public static string G = "other:childapiname";

        public static string q = "other:findercolumn";

        public static string L = "other:isforeignkey";

        public static string N = "other:actualtablename";

        /// <summary>
        /// Timestamp pattern oyB uses for filter values on column type 6.
        /// </summary>
        public static string p = "yyyy-MM-dd'T'HH:mm:ss.fffZ";

        public static string m = "yyyy-MM-dd";

        

        /// <summary>
        /// Sent by r as the REST-Framework-Version header.
        /// </summary>
        public static string J = "9";
        /// <summary>
        /// Page size fallback passed to HX.YY by oEG and oEa when reading the pagesize setting.
        /// </summary>
        public static int dfh = 100;


        public virtual void Ra()
        {


        }



        /// <summary>
        /// Creates the Request with the correct Header parameters and Url.
        /// </summary>
        public static wz r(Ul config, String query, bool isodata)
        {
            wz queryparam = JB.aC(config);
                // Drops one trailing slash from url so the resource path can follow; an empty url
                // makes the index -1 and throws.
                String url = config.Ev("url")[config.Ev("url").Length - 1] == '/' ? config.Ev("url").Substring(0,config.Ev("url").Length - 1)  :  config.Ev("url");
                MH(config,queryparam);

                queryparam.lg("EvdeFen Data Provider Engine");
                w = HX.YE(config.Ev("apiversion"),"latest");

                // With isodata the query follows url and the resource path; otherwise query must
                // already be the full URL.
                if (isodata) {
                    queryparam.lI(url + HX.dx(c, w) + query);
                } else {
                    queryparam.lI(query);
                }

                queryparam.g(x());
                queryparam.cH().k("REST-Framework-Version", J);

                    return queryparam;
            }

        /// <summary>
        /// Creates the query builder for the given table metadata.
        /// </summary>
        public static oyB KW(rki conn, BE md, rcy pm, rJG provType) 
        {
                oyB builderob = new oyB(conn, md);
                builderob.m(pm);
                builderob.C(provType);
                return builderob;
        }

        /// <summary>
        /// Error paths in the JSON response.
        /// </summary>
        public static wEn<String, String[]> x() 
        {
            wEn<String, String[]> errorpath = new wEn<String, String[]>();
            errorpath.i("errormessagepath", new String[] { "/json/o:errorDetails/*/detail" });
            errorpath.i("errorcodepath", new String[] { "/json/status/" });
            return errorpath;
        }
        /// <summary>
        /// Builds the auth header.
        /// </summary>
        public static void MH(Ul config, wz request)
        {
            // The check stops the request with nB 500 before any header is set when HX.gx flags
            // either setting.
            if (HX.gx(config.Ev("user")) || HX.gx(config.Ev("password")))
            {
                throw new nB("500", "Username and Password must be specified.");
            }
            else
            {
                // The Basic scheme value is built by HX.Ra from user:password.
                request.h("Basic " + HX.Ra(config.Ev("user") + ":" + config.Ev("password")));
            }
        }

        public static Gn Kt(wFa md, ov pro, String keyPaths, bool isodata)
        {
            return Y(md, pro, keyPaths, isodata, null);
        }

        /// <summary>
        /// Builds a parser over md tied to pro, with '.' as separator and the given key paths; o,
        /// when present, maps JSON paths to columns as oEG.BuildPathMap does.
        /// </summary>
        public static Gn Y(wFa md, ov pro, String path, bool isodata, wtB o)
        {

            Gn gs = new Gn(md);
            gs.o(pro);
            gs.p('.');
            ((Gr)gs).w(isodata);
            gs.U(Gr.alc);
            gs.x(false);
            gs.aW(HX.BR(HX.dY(path, ";")));
            if (o != null) gs.at(o);
            return gs;
        }


        /// <summary>
        /// Builds the request with r and runs it at once with oEE as the error filter.
        /// </summary>
        public static void KP(Ul conn, Gn builderob, String query, bool isodata)
        {
            wz sbrequest = r(conn, query, isodata);
            oyn gv = new oyn(sbrequest, builderob);
            gv.f(new oEE());
            gv.x();
        }

    }



    

    internal class oEo : oEw
    {
        /// <summary>
        /// Repoints the shared static c to hcmRestApi, so every later r call from any class builds
        /// URLs under that path.
        /// </summary>
        public override void Ra()
        {
            oEw.c = "/hcmRestApi/resources/{0}/";
       }
    }
}
