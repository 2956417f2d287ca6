/*
 * Creates a table. RK reads the table name, partition and sort keys, billing mode and capacity
 * units from the processing guide, and builds a CreateTable JSON request. It sends the request
 * without a response handler, then writes a single result row with Success set to true.
 */
namespace dds230x {
    internal class hvT : hrQ {
        public void RK(En cnx, kPZ operation, hrY resultset_metadata) {
            UGL processing_guide = resultset_metadata.F();
            hLj request_values = processing_guide.YU();

            // Name of the table and primary key name/datatype
            string TableName = request_values.OK("TableName");
            string PrimaryKeyName = request_values.OK("PartitionKeyName");
            string PrimaryKeyType = request_values.OK("PartitionKeyType");
            string SecondaryPKName = request_values.OK("SortKeyName");
            string SecondaryPKType = request_values.OK("SortKeyType");
            string BillingMode = request_values.OK("BillingMode");
            string ReadCapacityUnits = request_values.OK("ReadCapacityUnits");
            string WriteCapacityUnits = request_values.OK("WriteCapacityUnits");

            // add common stuff in request
            Tb json_request = new Tb();
            json_request.u("/json/AttributeDefinitions[0]/AttributeName", PrimaryKeyName, TW<TQ>.apq);
            json_request.u("/json/AttributeDefinitions[0]/AttributeType", PrimaryKeyType, TW<TQ>.apq);

            // Detect if seconday primary key definition exists, and add it to request.
            if (!@if.Fg(SecondaryPKName) && !@if.Fg(SecondaryPKType)) {
                json_request.u("/json/AttributeDefinitions[1]/AttributeName", SecondaryPKName, TW<TQ>.apq);
                json_request.u("/json/AttributeDefinitions[1]/AttributeType", SecondaryPKType, TW<TQ>.apq);
            }

            json_request.u("/json/BillingMode", BillingMode, TW<TQ>.apq);

            json_request.u("/json/KeySchema[0]/AttributeName", PrimaryKeyName, TW<TQ>.apq);
            // The partition key is always the HASH key at index 0, and the sort key the RANGE key
            // at index 1.
            json_request.u("/json/KeySchema[0]/KeyType", "HASH", TW<TQ>.apq);

            if (!@if.Fg(SecondaryPKName) && !@if.Fg(SecondaryPKType)) {
                json_request.u("/json/KeySchema[1]/AttributeName", SecondaryPKName, TW<TQ>.apq);
                json_request.u("/json/KeySchema[1]/KeyType", "RANGE", TW<TQ>.apq);
            }

            // Capacity units are included only when @if.Fy matches the billing mode to
            // PROVISIONED. They are written with TW<TQ>.T instead of the apq kind used for the
            // other fields.
            if (@if.Fy("PROVISIONED", BillingMode)) {
                json_request.u("/json/ProvisionedThroughput/ReadCapacityUnits", ReadCapacityUnits, TW<TQ>.T);
                json_request.u("/json/ProvisionedThroughput/WriteCapacityUnits", WriteCapacityUnits, TW<TQ>.T);
            }

            json_request.u("/json/TableName", TableName, TW<TQ>.apq);
            hc json_request_props = hvj.x(resultset_metadata.u());
            json_request_props.MF(hvj.r(resultset_metadata.u()));
            hvj.m(json_request_props, cnx, "post", json_request.ToString(), "CreateTable");

            // No response properties are given, and v() is called instead of the x("POST") used by
            // the other requests.
            hrW json_request_data = new hrW(json_request_props, null);
            json_request_data.E(json_request.ToString());

            json_request_data.v();

            processing_guide.YV().OX("*");
            processing_guide.BP("Success", "true");
            processing_guide.YL();
        }
    }
}
