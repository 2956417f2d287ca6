/*
 * Registers the gateway's commands and settings. The static constructor maps each procedure name
 * to a command type and registers SchemaModeOptions. SchemaModeOptions builds two option sets from
 * ConfigureDefaults and picks MULTI_SCHEMA or DEFAULT_SCHEMA from the connection's service and url
 * values. CreateProcessor chains DbSession layers, each wrapping the one created before it, and
 * adds a caching layer only for wwQ.R.
 */
using System;
using System.Linq;

namespace App.ConnectionMetadata
{
    class SapGatewayProvider
    {


        /// <summary>
        /// Maps a procedure name to the command type that handles it; the static constructor fills
        /// it.
        /// </summary>
        public static LookupTable<String, Type> procedureTypes = new LookupTable<String, Type>();

        public static LookupTable<String, Type> fallbackTypes = null;


        public static wwK registry = new wwK();

        /// <summary>
        /// Runs once, before the class is first used, so the map and registry are filled before any
        /// lookup.
        /// </summary>
        static SapGatewayProvider()
        {

            //User options
            registry.P(ColumnType.LN, typeof(SchemaModeOptions));


            //Procedures;
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.LISTPROCEDURES", typeof(ListProcedures));
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.LISTPROCEDUREPARAMS", typeof(ListProcedureParams));
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.EXECPROCEDURE", typeof(XmlFeedCommand));

            //Overwrite
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.TESTCONNECTION", typeof(TestConnection));
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.EXECUTESEARCH", typeof(ODataQueryCommand));
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.EXECUTEINSERT", typeof(ODataJsonCommand));
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.EXECUTEUPDATE", typeof(ODataUpdateCommand));
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.EXECUTEDELETE", typeof(ODataBatchCommand));

  
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.LISTSCHEMAS", typeof(ListSchemas));
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.LISTTABLES", typeof(ListTables));
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.LISTCOLUMNS", typeof(ODataMetadataCommand));
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.LISTVIEWS", typeof(ListViews));

            //OAuth procedures overrides from base 
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.GETOAUTHACCESSTOKEN", typeof(SapOAuthTokenCommand));
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.GETOAUTHAUTHORIZATIONURL", typeof(OAuthAuthorizationUrlCommand));
            procedureTypes.Q("MELMETRO.SAPGATEWAYADOOPS.REFRESHOAUTHACCESSTOKEN", typeof(RefreshOAuthAccessToken));

        }

        /// <summary>
        /// Writes the same defaults into whichever wwK it is given: the date format, the metadata
        /// kinds, the query translator, the metadata cache types and the extra table and column
        /// descriptors. One dK instance is shared by all nine descriptors created here.
        /// </summary>
        static void ConfigureDefaults(wwK d)
        {
            d.P(ColumnType.keyOfSupportStringParameters, "yyyy-MM-dd\'T\'HH:mm:ss.fffffff", "ODATA");
            d.P(ColumnType.IPt, "Tables", "Views", "Columns", "Procedures", "SPParameters");


            d.P(ColumnType.JF, typeof(ODataQueryTranslator));
            d.P(ColumnType.u, true);

            d.P(ColumnType.N, "*");
            d.P(ColumnType.V, "User,Password");

            d.P(ColumnType.keyOfMetadataCacheAccess, typeof(xdK));
            d.P(ColumnType.keyOfMetadataCacheUpdate, typeof(xdK));

            d.P(ColumnType.keyOfMetadataCacheableDefaultValue, true);


            dK odataMetadataProvider = new dK(null);


            // Six extra columns are registered under dqA.
            d.P(ColumnType.dqA, new SapColumnDescriptor("IsCreatable", "other:isCreatable", 3, odataMetadataProvider)
                , new SapColumnDescriptor("IsUpdatable", "other:isUpdatable", 3, odataMetadataProvider)
                , new SapColumnDescriptor("ColumnType", "other:odatacolumntype", 16, odataMetadataProvider)
                , new SapColumnDescriptor("ComplexTypeName", "complexTypeName", 16, odataMetadataProvider)
                , new SapColumnDescriptor("FieldControl", "other:fieldControl", 16, odataMetadataProvider)
                , new SapColumnDescriptor("IsSAPMessage", "other:isSAPMessage", 3, odataMetadataProvider));


            // Three extra columns are registered under Tag.
            d.P(ColumnType.Tag, new SapColumnDescriptor("IsCreatable", "other:isCreatable", 3, odataMetadataProvider)
                , new SapColumnDescriptor("IsDeletable", "other:isDeletable", 3, odataMetadataProvider)
                , new SapColumnDescriptor("ODataVersion", "other:odataVersion", 8, odataMetadataProvider));
        }



        /// <summary>
        /// Layers are built inside-out, so the zf returned sits outermost, and QAs is innermost.
        /// Only wwQ.R puts wdc between QAA and QQB.
        /// </summary>
        public static DbSession CreateProcessor(ConnectionSettings sqlGw, wwQ mdProvider)
        {

            if (mdProvider == wwQ.R)
            {
                DbSession live = new QAs(sqlGw, null);
                DbSession session = new QAA(sqlGw, live);
                DbSession cache = new wdc(sqlGw, session);


                DbSession multischema = new QQB(sqlGw, cache);

                DbSession ret = new zf(sqlGw, multischema);


                return ret;


            }
            else
            {

                DbSession live = new QAs(sqlGw, null);
                DbSession session = new QAA(sqlGw, live);

                DbSession multischema = new QQB(sqlGw, session);

                DbSession ret = new zf(sqlGw, multischema);


                return ret;

            }



        }


        /// <summary>
        /// Defines two option sets, both starting from ConfigureDefaults. MULTI_SCHEMA also turns
        /// on SignUsingFirstRoot and sets the ResolveObjectNames alias; DEFAULT_SCHEMA uses QNx.x
        /// as its alias.
        /// </summary>
        private sealed class SchemaModeOptions : QUf
        {
            //We must to do the scheme relaxation for the search of some SAP services
            //This feature must to be manage by a user option 

            public override void lp()
            {


                wwK d1 = new wwK();
                ConfigureDefaults(d1);

                d1.P(ColumnType.SignUsingFirstRoot, true);

                d1.P(ColumnType.keyOfAlias, QNx.k("ResolveObjectNames"));
                this.r("MULTI_SCHEMA", d1);


                wwK d2 = new wwK();
                ConfigureDefaults(d2);
                d2.P(ColumnType.keyOfAlias, QNx.x);
                this.r("DEFAULT_SCHEMA", d2);

            }


            /// <summary>
            /// Chooses MULTI_SCHEMA when TextUtil.N finds a comma in the service value. It also
            /// chooses it when the service value is empty and the url does not match "opu/odata".
            /// Examples: "A,B" gives MULTI_SCHEMA, and "A" gives DEFAULT_SCHEMA. An empty service
            /// with a url containing "opu/odata" gives DEFAULT_SCHEMA.
            /// </summary>
            protected internal override String lE()
            {

                string url = Rx().EU("service");

                bool useMS = TextUtil.N(url, ",", false);

                bool fromUrl = TextUtil.Wv(url) && !TextUtil.N(this.Rx().EU("url"), "opu/odata", true);


                if (useMS || fromUrl)
                {
                    return "MULTI_SCHEMA";

                }

                // schema-less query
                return "DEFAULT_SCHEMA";




            }


        }




    }
}
