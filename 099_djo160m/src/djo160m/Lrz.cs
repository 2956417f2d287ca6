/*
 * Holds static state: the static constructor calls G on v with three key=value strings and adds
 * three upper-case operation names to chr, each mapped to a type, with the provider "GET" name
 * mapped to Lrx.
 */
using System;

using Microsoft.VisualBasic;
using djo160m;

namespace djo160m
{
    internal class Lrz
    {
        public static bool f = false;
        public static bool R = false;
        public static String [] B = null;
        public static String [] d = null;
        public static LUi<String, Type> chr = new LUi<String, Type>();
        /// <summary>
        /// S, B and d start null and nothing here assigns them.
        /// </summary>
        public static LUi<String, Type> S = null;
        public static rx v = new rx();

        static Lrz()
        {
            v.G("UseOAuth=*");
            v.G("XAuthProperties=Token");
            v.G("UseOAuthForSchemaQuery=false");
            chr.X("MELMETRO.JSONPROVIDEROPS.GET", typeof(Lrx));
            chr.X("MELMETRO.OAUTHOPS.GETACCESSTOKEN", typeof(Lqi));
            chr.X("MELMETRO.OAUTHOPS.GETUSERAUTHORIZATIONURL", typeof(LqT));
        }

        public Lrz()
        {
        }
    }
}
