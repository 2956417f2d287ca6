/*
 * Holds a list of timestamp strings and writes them as a JSON array inside an object of type
 * TimestampsFilter. It has the same empty-list behavior as the multiple-prefix filter.
 */
using System;

namespace rho230R
{
    internal sealed class TimestampsFilter : WAM
    {
        public TimestampsFilter(LAQ<String> timestamps)
        {
            this.timestamps = timestamps;
        }


        public static TimestampsFilter Create(LAQ<String> timestamps)
        {
            TimestampsFilter filter = new TimestampsFilter(timestamps);
            return filter;
        }

        private LAQ<String> timestamps;

        public override String Rz()
        {
            WWM builder = new WWM();

            // The opening and closing parts appear only for a non-null list whose Wa() is above 0.
            // With no timestamps, nothing is passed to kW.
            if (this.timestamps != null && this.timestamps.Wa() > 0)
            {
                builder.kW("{\"type\":\"TimestampsFilter\",\"timestamps\":[");
            }

            for (int i = 0; this.timestamps != null && i < this.timestamps.Wa(); i++)
            {
                // Each timestamp goes through KO.ju only, not KO.jo, and is quoted. Commas
                // separate items, so two entries give "t1","t2".
                builder.kW("\"").kW(KO.ju(this.timestamps.UO(i))).kW("\"");

                if (i < this.timestamps.Wa() - 1)
                {
                    builder.kW(",");
                }
            }

            if (this.timestamps != null && this.timestamps.Wa() > 0)
            {
                builder.kW("]}");
            }

            String result = builder.ToString();
            return result;
        }
    }
} 
