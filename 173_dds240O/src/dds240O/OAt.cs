/*
 * Tracks, per column name, a type description held by a Ct and an integer type code held here. m
 * registers a column once and keeps an earlier code, while l overwrites both. n reads the
 * description back, turning "unknown" into string and forcing string for code 2 unless the
 * description is a date or time type.
 */
using System;

namespace dds240O
{
    internal class OAt
    {
        private readonly Ct TypeInfo;
        private readonly Oky columnTypes;

        public OAt() : this("", "")
        {
        }

        public OAt(nX conn) : this(conn.LM("ignoretypes"), conn.LM("TypeDetectionScheme"))
        {
        }

        public OAt(String ignoreTypes, String typedetectionScheme)
        {
            columnTypes = new Oky();
            CL typeSettings = new CL();
            typeSettings.a(ignoreTypes);
            if (jd.We(typedetectionScheme, "None"))
                typeSettings.P();
            TypeInfo = new Ct(typeSettings);
        }

        public LCd<string> F()
        {
            LCd<string> columns = TypeInfo.k();
            return columns;
        }

        public void m(String columnName, String description, int type)
        {

            if (!columnTypes.ContainsKey(columnName))//no need to overwrite metadata/schema types
            {
                columnTypes.T(columnName, type);
                // F returns this same Ct list, so each name appears in it once.
                TypeInfo.k().Add(columnName);
            }
            TypeInfo.P(columnName, description);

        }

        public String n(String columnName)
        {
            string type = TypeInfo.R(columnName);

            if (type.Equals("unknown"))
                type = "string";

            // Example: code 2 with detected "int" yields string and stores string back; code 2
            // with "date" keeps date.
            if ((int)columnTypes.l(columnName) == 2 && !(type.Equals("date") || type.Equals("time") || type.Equals("datetime")))
            {
                type = "string";
                TypeInfo.P(columnName, type);
            }
            return type;
        }

        public void l(String columnName, string type, int sqlType)
        {
            TypeInfo.T(columnName, type);
            columnTypes.T(columnName, sqlType);
        }

        public String i(String columnName)
        {
            String type = OAH.B((int)columnTypes.l(columnName));
            return type;
        }

    }
}
