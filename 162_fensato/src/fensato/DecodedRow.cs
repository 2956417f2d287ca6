/*
 * Wraps one row's decoded cell values, which h returns as the stored array itself.
 */
using System.Runtime.CompilerServices;



namespace fensato

{
    internal class DecodedRow

    {



        private object[] values;



        public DecodedRow(object[] rowValues)

        {

            values = rowValues;

        }



        public object[] h()

        {

            return values;

        }

    }

}
