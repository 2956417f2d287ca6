/*
 * Returns an error's displayDataType entry, or null when jF.oI rejects it; COU registers this type
 * as FFe.ErrorExtractor.
 */
namespace fi240Q
{
    internal class COs : OOZ
    {
        public override string Pq(FFt error)
        {
            string dataType = null;
            string value = error.XG("displayDataType");
            bool hasValue = jF.oI(value) == false;
            if (hasValue)
            {
                dataType = value;
            }
            string result = dataType;
            return result;
        }
    }
}
