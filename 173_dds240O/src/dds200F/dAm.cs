/*
 * Deletes one item. ab builds a DeleteItem body from the row's key lists and options and passes it
 * to jb.A, then ignores whatever that returns. Unlike the table classes, it parses no reply and
 * writes nothing back into the row.
 */
using System;

namespace dds200F
{
    class dAm : dAU , pt
    {
        public string aP()
        {
            string result = "";
            return result;
        }

        public void ab(joK input)
        {
            T(input);
            string tableName = n(input, "tablename");
            // Each option defaults to NONE, and O limits it to its listed values.
            string consumedCapacity = O(input, "returnconsumedcapacity", "NONE", "NONE,INDEXES,TOTAL");
            string itemMetrics = O(input,"returnitemcollectionmetrics","NONE", "NONE,SIZE");
            string returnValues = O(input, "returnvalues", "NONE", "NONE,ALL_OLD,UPDATED_OLD,ALL_NEW,UPDATED_NEW");

            jpd body = new jpd();
            body.SF("{\r\n");
            // A non-blank expected input is copied in raw, so it must be a whole JSON member. A
            // comma follows it here.
            if (!nb.bF(input.Cj("expected")))
            {
                body.SF(input.Cj("expected") + ",\r\n");
            }
            for (int keyIndex = 0; keyIndex < input.CX("key_name"); keyIndex++)
            {
                if (keyIndex == 0)
                {
                    body.SF("  \"Key\": {\r\n");
                }
                else
                {
                    body.SF(",\r\n");
                }
                body.SF("    " + nb.xp(input.wN("key_name", keyIndex)) + ": {\r\n");
                // A key whose value list or value type list is too short is written as an empty
                // object. For example, 2 key names with 1 value gives the second key {}.
                if (input.CX("key_value") > keyIndex && input.CX("key_valuetype") > keyIndex)
                {
                    string valueType = input.wN("key_valuetype", keyIndex);
                    // Set types are inserted raw, so key_value must hold a JSON array. Scalar
                    // types B, S and N pass through nb.xp.
                    if (valueType.Equals("BS") || valueType.Equals("NS") || valueType.Equals("SS"))
                    {
                        body.SF("      " + nb.xp(valueType) + ": " + input.wN("key_value", keyIndex) + "\r\n");
                    }
                    else if (valueType.Equals("B") || valueType.Equals("S") || valueType.Equals("N"))
                    {
                        body.SF("      " + nb.xp(valueType) + ": " + nb.xp(input.wN("key_value", keyIndex)) + "\r\n");
                    }
                    else
                    {
                        throw dAZ.U("DeleteItemException","The input value type of {0} is invalid. Only the value types of B, BS, S, SS, N, and NS are available.",input.wN("key_valuetype",keyIndex));
                    }
                }
                body.SF("    }");
            }
            if(input.CX("key_name") > 0)
            {
                body.SF("\r\n  },\r\n");
            }


            s(body, "ReturnConsumedCapacity", consumedCapacity);
            s(body, "ReturnItemCollectionMetrics", itemMetrics);
            s(body, "ReturnValues", returnValues);
            s(body, "TableName", tableName);
            // R runs after the four named fields and just before the closing brace.
            R(body);
            body.SF("}");
            g(body, "DeleteItem",input);
            jr request = new jr(cri);
            request.T(nb.pY(body.ToString(), "utf-8"));
            try
            {
                (new jb()).A(request);
            }
            finally
            {
                request.g();
            }
        }
    }
}
