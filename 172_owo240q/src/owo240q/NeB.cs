/*
 * Builds a NeB from a JSON string by reading seven paths ($.type, $.precision, $.scale, $.length,
 * $.byteLength, $.nullable, $.fixed) through one mp instance and copying each value into a field.
 * Each field is set only when P returns true for its path, so an absent path leaves the field at
 * its default of null, 0 or false.
 */
namespace owo240q
{
    
    using CBi;
    
    internal sealed class NeB
    {
        
        public string B;
        
        public int ens;
        
        public int y;
        
        public int C;
        
        public int t;
        
        public bool ent;
        
        public bool enu;
        
        public static NeB w(string json)
        {
            mp parser;
            NeB info;
            string typeName;
            int precision;
            int scale;
            int length;
            int byteLength;
            bool skip;
            NeB result;
            parser = new mp();
            parser.S("StringProcessingOptions=3");
            parser.R(true);
            parser.D(json);
            parser.x();
            info = new NeB();
            skip = !parser.P("$.type");
            if (!skip)
            {
                parser.e("$.type");
                typeName = parser.J();
                // When JQ.IM(typeName, "FIXED") holds, NUMBER is stored in place of the type name
                // read; any other name is stored as read.
                skip = !JQ.IM(typeName, "FIXED");
                if (!skip)
                {
                    typeName = "NUMBER";
                }
                info.B = typeName;
            }
            skip = !parser.P("$.precision");
            if (!skip)
            {
                parser.e("$.precision");
                // Integer paths go through JQ.AB with a fallback of 0.
                precision = JQ.AB(parser.J(), 0);
                info.ens = precision;
            }
            skip = !parser.P("$.scale");
            if (!skip)
            {
                parser.e("$.scale");
                scale = JQ.AB(parser.J(), 0);
                info.y = scale;
            }
            skip = !parser.P("$.length");
            if (!skip)
            {
                parser.e("$.length");
                length = JQ.AB(parser.J(), 0);
                info.C = length;
            }
            skip = !parser.P("$.byteLength");
            if (!skip)
            {
                parser.e("$.byteLength");
                byteLength = JQ.AB(parser.J(), 0);
                info.t = byteLength;
            }
            // If $.nullable is absent, ent stays false, even though the fallback handed to JQ.Ae
            // below is true.
            skip = !parser.P("$.nullable");
            if (!skip)
            {
                parser.e("$.nullable");
                bool nullable = JQ.Ae(parser.J(), true);
                info.ent = nullable;
            }
            skip = !parser.P("$.fixed");
            if (!skip)
            {
                parser.e("$.fixed");
                bool isFixed = JQ.Ae(parser.J(), false);
                info.enu = isFixed;
            }
            result = info;
            return result;
        }
    }
}
