/*
 * Implements JSON_AVG. Every argument is converted to a string and handed to NrD.P. Each non-null
 * item it yields is converted by jj.ln and averaged. With nothing to average the result is null,
 * and an item that jj.ln rejects throws an error naming that item.
 */
using System;

namespace ue240u
{
    internal class Nrx : Clr
    {

        public Nrx()
            : base("JSON_AVG", 8, 1, 2)
        {
        }

        public override Object Sh(CNH context, Object[] args)
        {
            n(args);
            string[] args2 = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                object argValue = args[i];
                args2[i] = K.SM(argValue, null);
            }

            IFZ iterable = NrD.P(args2);
            double sum = 0;
            int size = 0;

            foreach (object o in iterable)
            {
                if (o == null)
                {
                    continue;
                }
                // size is counted before conversion, but a conversion failure ends the call, so
                // the count never goes stale.
                size++;
                // The cast expects NrD.P to yield strings, and it sits outside the try, so a
                // different type throws InvalidCastException rather than the error below.
                string value = (string)o;
                try
                {
                    sum += jj.ln(value, 0);
                }
                catch (Exception)
                {
                    throw Nro.X("Function", Nro.e("The value {0} is not a numeric.", value));
                }
            }

            if (size == 0)
            {
                return null;
            }
            else
            {
                // sum is a double, so values converted to 1 and 2 average to 1.5 rather than being
                // truncated.
                return sum / size;
            }
        }

    }
}
