/*
 * Executes a named operation. ps picks the service with g from the operationname input, runs it
 * with byu, then calls e to flatten the results that pz stored as each item's j() view. e writes
 * every value under each netsuite: path to byt as name#n, with n counting from 1, and calls Gi
 * once per result.
 */
namespace dno150U
{
    internal class Pgc : Pgb, Um, TX
    {
        public void ps(PnY operation)
        {
            d(operation);
            Um service = g(operation.GE("operationname"));
            // The clear is needed because pz only appends, so items from an earlier run would
            // otherwise be flattened again.
            i.Clear();
            this.T(service, operation, byu, (TX)this);
            e();
        }
        public void e()
        {
            for (int index = 0; index < i.e(); index++)
            {
                PnZ item = (PnZ)i.v(index);
                Pes paths = item.Y("netsuite:*");
                for (int pathIndex = 0; pathIndex < paths.e(); pathIndex++)
                {
                    // Substring(9) drops the nine-character netsuite: prefix. For example,
                    // netsuite:amount with two values yields amount#1 and amount#2, read from
                    // item.e at 1-based positions.
                    string name = ((string)paths.W(pathIndex)).Substring(9);
                    string path = (string)paths.W(pathIndex);
                    for (int valueIndex = 0; valueIndex < item.X(path); valueIndex++)
                    {
                        byt.ii(string.Concat((object)name, (object)"#", (object)(valueIndex + 1)), item.e(path, valueIndex + 1));
                    }
                }
                byt.Gi();
            }
        }
        public string @is()
        {
            PHU phu = new PHU();
            phu.ac("<rsb:info                     desc='Executes a stored procedure.'>");
            phu.ac("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
            phu.ac("<input name='*'               desc='Inputs may vary for various operations.' />");
            phu.ac("<output name='*'              desc='Outputs may be returned with many values.' />");
            phu.ac("</rsb:info>");
            string text = phu.ToString();
            return text;
        }
        public void pz(PbT item)
        {
            PnZ obj = ((Pbg)(object)item).j();
            i.Add((object)obj);
        }
        public Pgc()
        {
        }
    }
}
