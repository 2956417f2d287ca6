/*
 * Splits a parameter status payload into a name and a value, each a zero-terminated string, and
 * keeps them for V, n and ToString.
 */
namespace fpp240k
{
    /// <summary>
    /// This class correspond to ParameterStatus (B) message.
    /// </summary>
    internal sealed class HKZ : HKy
    {
        private string name;
        private string value;

        public override MessageType Qj()
        {
            return BackendMessageType.i;
        }

        protected internal override byte[] PQ(byte[] data, HeH d)
        {

            // T gives the position just past the name's terminator, so the name is nb - 1
            // characters long.
            int nb = T(data, 0);
            name = A(data, 0, nb - 1);
            // For example, with "ab\0cd\0" (length 6), nb is 3, so the name is "ab", and a second
            // pass gives a value of "cd". If no bytes follow the name, the value becomes empty.
            if (nb < data.Length - 1)
            {
                int prevpos = nb;
                nb = T(data, prevpos);
                value = A(data, prevpos, nb - prevpos - 1);
            }
            else { value = ""; }

            return data;
        }

        public string V()
        {
            return name;
        }

        public string n()
        {
            return value;
        }

        public override string ToString()
        {
            return "ParameterStatus{" + "name='" + name + '\'' + ", value='" + value + '\'' + '}';
        }
    }
}
