/*
 * Implements DATE: an LC argument is used directly, anything else goes through Py.t.q with a new
 * LC, and the result is a new LC built from the Y, z and BM values.
 */
namespace draleRex {

    // DATE()
    internal class DateFunction : Py
    {
        public DateFunction() : base("DATE", 5, 1, 1)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);
            LC value;

            if (args[0] is LC) {
                value = (LC)args[0];
            }
            else {
                value = Py.t.q(args[0], new LC());
            }

            return new LC(value.Y(), value.z(), value.BM());
        }

    }

}
