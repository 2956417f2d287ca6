/*
 * Provides static helpers for OData metadata. StripReservedParams removes reserved query options
 * from a custom parameter string and rebuilds the rest. BuildColumnMap and FindColumn work as a
 * pair: the map from the first is the fallback lookup for the second, which resolves a container
 * reference to an entity type. SafeSubstring turns a failed substring into null.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Schema;

namespace App.ConnectionMetadata
{
    class ODataHelpers
    {

        /// <summary>
        /// Query options that are dropped from custom parameters, matched by name through
        /// TextUtil.c.
        /// </summary>
        static string[] odataFiltersParams = new string[] {
        "$expand",
        "$filter",
        "$format",
        "$orderby",
        "$skip",
        "$top",
        "$skiptoken",
        "$inlinecount",
        "$select"};

        /// <summary>
        /// Returns "" for input that TextUtil.Wv rejects. Otherwise it splits the string into pairs
        /// on "&amp;" and each pair on "=". It drops pairs whose name is in the reserved list, and
        /// keeps the others in order; a pair with no "=" is kept with an empty value. Example: in
        /// "a=1&amp;$top=5" the $top pair is dropped and a=1 is kept.
        /// </summary>
        public static string StripReservedParams(string url)
        {
            
            if (TextUtil.Wv(url))
            {
                return "";
            }

            HeaderList<Kt> args = new HeaderList<Kt>();

            String[] argSplits = TextUtil.Jq(url, "&");

            foreach (String arg in argSplits)
            {
                String[] argSplit = TextUtil.Jq(arg, "=");

                if (!TextUtil.c(odataFiltersParams, argSplit[0], true))
                {
                    args.Add(new Kt(argSplit[0], argSplit.Length > 1 ? argSplit[1] : ""));
                }
            }
            return MetadataHelper.I(args, true, false);
        }



        /// <summary>
        /// Maps each entity descriptor's d to its v for FindColumn's last lookup step.
        /// </summary>
        public static LookupTable<String, String> BuildColumnMap(EntityItem schemaIndex){

            LookupTable<String, String> navigationProperties = new LookupTable<String, String>();

            foreach (EntityDescriptor entityType in schemaIndex.dqe)
            {
                navigationProperties.Q(entityType.d, entityType.v);
            }

            return navigationProperties;
        }

        /// <summary>
        /// First tries entitySetName as a direct key of v. If that fails, it strips one prefix,
        /// tested in this order: y.h, then y, then j. y.h is tested first because it also starts
        /// with "y.". The remaining name is then looked up as j plus "." plus the name, and after
        /// that through navigationProperties. Example: with y "S" and h "C", "S.C.Orders" passes
        /// offset 4 (3 + 1) to StringUtil.a. Returns null when nothing matches or when anything
        /// throws, including for a null name.
        /// </summary>
        public static EntityDescriptor FindColumn(EntityItem schemaIndex, string entitySetName, LookupTable<string, string>  navigationProperties)
        {
            EntityDescriptor entityType = null;

            string navigationPropertyName = null;

            try
            {

                if (schemaIndex.v.ContainsKey(entitySetName))
                {
                    entityType = schemaIndex.v.bb(entitySetName);
                }
                else
                {
                    if (entitySetName.StartsWith(schemaIndex.y + "." + schemaIndex.h))//format: schemaName.containerName
                    {
                        navigationPropertyName = StringUtil.a(entitySetName, (schemaIndex.y + "." + schemaIndex.h).Length + 1);
                    }
                    else if (entitySetName.StartsWith(schemaIndex.y + "."))//format: schemaName.entitySetName
                    {
                        navigationPropertyName = StringUtil.a(entitySetName, schemaIndex.y.Length + 1);
                    }
                    else if (entitySetName.Contains(schemaIndex.j + "."))//format: entityTypeShortName.entitySetName
                    {
                        navigationPropertyName = StringUtil.a(entitySetName, schemaIndex.j.Length + 1);
                    }


                    if (navigationPropertyName != null)
                    {
                        String shortName = schemaIndex.j + "." + navigationPropertyName;

                        if (schemaIndex.v.ContainsKey(shortName))
                        {
                            entityType = schemaIndex.v.bb(shortName);
                        }
                        else if (navigationProperties.ContainsKey(navigationPropertyName))
                        {
                            entityType = schemaIndex.v.bb(navigationProperties.bb(navigationPropertyName));
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                return null;
            }



            return entityType;
        }


        /// <summary>
        /// Returns null instead of throwing when StringUtil.m fails.
        /// </summary>
        public static string SafeSubstring(string str, int startIndex, int length)
        {
            string ret = null;
            try
            {
                ret = StringUtil.m(str, startIndex, length);
            }
            catch (System.Exception) { }

            return ret;
        }
  }
}
