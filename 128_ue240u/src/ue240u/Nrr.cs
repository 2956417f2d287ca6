/*
 * Implements GREATEST over one or more arguments. Sh keeps a running winner and asks the context's
 * CNs comparer, through ud with (Cgr)3, whether each later argument should replace it. It returns
 * null as soon as the first argument is null or base.X flags a later one. wY builds the result
 * column descriptor from the arguments' type codes. GetResultType chooses that code by a fixed
 * priority, with 16 as the fallback.
 */
namespace ue240u
{
    internal class Nrr : Clr
    {
        public Nrr()
            : base("GREATEST", -99, 1, -1)
        {
        }


        public override object Sh(CNH context, object[] args)
        {
            base.n(args);



            // A single argument is returned as is, even when null, without consulting the
            // comparer.
            if (args.Length == 1)
            {
                return args[0];
            }

            object greatest = args[0];
            // A null first argument ends the call before the comparer is fetched from the context.
            if (greatest == null)
            {
                return null;
            }

            CNs cmpMan = context.hT();
            for (int i = 1; i < args.Length; i++)
            {
                object obj2 = args[i];
                if (base.X(obj2))
                {
                    // A flagged later argument makes the whole result null, even after a larger
                    // value has already been kept.
                    return null;
                }


                // The candidate is the first operand and the current winner the second. Only a
                // non-null true result replaces the winner, and the cast assumes ud returns a bool
                // whenever it returns a value.
                object ok = cmpMan.ud(obj2, greatest, (Cgr)3);
                if (ok != null && (bool)ok)
                {
                    greatest = obj2;
                }
            }

            return greatest;


        }


        /// <summary>
        /// Each argument's type code comes from wc().g() when wc() is set, or else from wi().m().
        /// When neither is set the code stays 0, which is outside the set AreAllNumericTypes
        /// accepts, so GetResultType takes its second branch.
        /// </summary>
        public override Clu wY(Clu[] args)
        {
            int[] argtypes = new int[args.Length];

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].wc() != null)
                {
                    argtypes[i] = args[i].wc().g();
                }
                else if (args[i].wi() != null)
                {
                    argtypes[i] = args[i].wi().m();
                }
            }


            int type = GetResultType(argtypes);


            // Only the computed type varies between calls. this.wA() fills two slots, and the
            // remaining arguments are fixed.
            Nol type2 = new Nol(-1, "", "", "", "", this.wA(), this.wA(), type, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return new Cls(type2, null);
        }





        /// <summary>
        /// When every code is in the accepted set, the first code found in the priority order 7, 8,
        /// 15, 12, 11 wins regardless of position, so {11, 8, 12} gives 8, and codes that are all
        /// 10 give 16. Otherwise a code shared by every argument among 6, 5 and 17 is returned, and
        /// any mix gives 16, so {6, 5} gives 16. An empty array passes the first check and yields
        /// 16.
        /// </summary>
        private static int GetResultType(int[] types)
        {
            int num = 16;
            int result;
            if (AreAllNumericTypes(types))
            {
                int[] array = types;
                for (int i = 0; i < array.Length; i++)
                {
                    int num2 = array[i];
                    if (num2 == 7)
                    {
                        result = 7;
                        return result;
                    }
                }
                array = types;
                for (int i = 0; i < array.Length; i++)
                {
                    int num2 = array[i];
                    if (num2 == 8)
                    {
                        result = 8;
                        return result;
                    }
                }
                array = types;
                for (int i = 0; i < array.Length; i++)
                {
                    int num2 = array[i];
                    if (num2 == 15)
                    {
                        result = 15;
                        return result;
                    }
                }
                array = types;
                for (int i = 0; i < array.Length; i++)
                {
                    int num2 = array[i];
                    if (num2 == 12)
                    {
                        result = 12;
                        return result;
                    }
                }
                array = types;
                for (int i = 0; i < array.Length; i++)
                {
                    int num2 = array[i];
                    if (num2 == 11)
                    {
                        result = 11;
                        return result;
                    }
                }
                result = num;
            }
            else
            {
                if (AreAllOfType(types, 6))
                {
                    result = 6;
                }
                else
                {
                    if (AreAllOfType(types, 5))
                    {
                        result = 5;
                    }
                    else
                    {
                        if (AreAllOfType(types, 17))
                        {
                            result = 17;
                        }
                        else
                        {
                            int[] array = types;
                            for (int i = 0; i < array.Length; i++)
                            {
                                int num2 = array[i];
                                if (num2 == 16)
                                {
                                    result = 16;
                                    return result;
                                }
                            }
                            result = num;
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Accepts only 12, 7, 15, 8, 11 and 10. Code 10 is accepted here but never chosen by
        /// GetResultType's priority list, and an empty array passes.
        /// </summary>
        private static bool AreAllNumericTypes(int[] types)
        {
            int[] array = types;
            bool result;
            for (int i = 0; i < array.Length; i++)
            {
                int num = array[i];
                if (num != 12 && num != 7 && num != 15 && num != 8 && num != 11 && num != 10)
                {
                    result = false;
                    return result;
                }
            }
            result = true;
            return result;
        }


        /// <summary>
        /// True when every code equals type. GetResultType never calls it with an empty array,
        /// since an empty array already passes AreAllNumericTypes.
        /// </summary>
        private static bool AreAllOfType(int[] types, int type)
        {
            int[] array = types;
            bool result;
            for (int i = 0; i < array.Length; i++)
            {
                int num = array[i];
                if (num != type)
                {
                    result = false;
                    return result;
                }
            }
            result = true;
            return result;
        }
    }
}
