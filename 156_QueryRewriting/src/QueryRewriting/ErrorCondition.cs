/*
 * Error value built with D(29): the condition goes with index 0 through kj and the description
 * with index 1 through kc, while index 2 is read as a Hashtable. FromFrame builds a new
 * ErrorCondition from another value through kh, and the other frame classes use it for their error
 * fields.
 */
namespace QueryRewriting
{
    using System.Collections;

    internal sealed class ErrorCondition : EncodedValue
    {
        public ErrorCondition()
        {
            W(EncodedValue.D(29L));
            c(192);
        }

        public ErrorCondition(string h, string e)
        {
            W(EncodedValue.D(29L));
            c(192);
            SetCondition(h);
            SetDescription(e);
        }

        public string Condition()
        {
            // Condition defaults to null while Description defaults to "", so a caller must check
            // the condition for null.
            return F(k(0), (string) null);
        }

        public string Description()
        {
            return k(k(1), "");
        }

        public Hashtable Info()
        {
            return kp(k(2));
        }

        public bool HasDescription()
        {
            return N(1);
        }

        public bool HasInfo()
        {
            return N(2);
        }

        public void SetCondition(string g)
        {
            c(EncodedValue.kj(g), 0);
        }

        public void SetDescription(string g)
        {
            c(EncodedValue.kc(g), 1);
        }

        public static ErrorCondition FromFrame(EncodedValue value)
        {
            // Returns null for a null value and whenever Y() is true.
            if ((value != null) && !value.Y())
            {
                ErrorCondition condition = new ErrorCondition();
                condition.kh(value);
                return condition;
            }
            return null;
        }
    }
}
