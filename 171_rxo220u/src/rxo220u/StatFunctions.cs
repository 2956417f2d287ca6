using System.Collections.Generic;


namespace rxo220u
{

    /// <summary>
    /// Represents the COUNT function.
    /// </summary>
    internal sealed class CountFunction : WAX
    {
        /// <summary>
        /// Gets whether the function is aggregate.
        /// </summary>
        /// <param name="count">The argument count of the function.</param>
        /// <returns>Whether the function is aggregate.</returns>
        public override bool tt(System.Int32 count)
        {
            // COUNT reports itself aggregate only when it has at least one argument.
            System.Boolean result = count != 0;

            return result;
        }

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            // Only values that WJO.G accepts add to the count; errors, nulls and values it rejects
            // are skipped and never stop the count.
            System.Int32 count = 0;

            for (System.Int32 index = 0; index < arguments.Length; index++)
            {
                if (arguments[index] is WJI)
                {
                    // Range cells are counted one by one, so a 2 by 3 range holding 4 accepted
                    // values adds 4.
                    System.Object[] values = ((WJI)arguments[index]).S(true);

                    for (System.Int32 position = 0; position < values.Length; position++)
                    {
                        if (WJO.G(values[position]))
                        {
                            count++;

                        }
                    }
                }
                else if (WJO.G(arguments[index]))
                {
                    count++;

                }
            }

            // The count is boxed as an Int32, not a double.
            System.Object result = (System.Object)count;

            return result;
        }

        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 255;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 1;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "COUNT";

            return result;
        }
    }

    /// <summary>
    /// Represents the COUNTA function.
    /// </summary>
    internal sealed class CountAFunction : WAX
    {
        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            // COUNTA counts every non-null value, including errors, strings and booleans.
            System.Int32 count = 0;

            for (System.Int32 index = 0; index < arguments.Length; index++)
            {
                if (arguments[index] is WJI)
                {
                    System.Object[] values = ((WJI)arguments[index]).S(true);

                    for (System.Int32 position = 0; position < values.Length; position++)
                    {
                        // A null cell stands for a blank and is the only value not counted.
                        if (values[position] != null)
                        {
                            count++;

                        }
                    }
                }
                else if (arguments[index] != null)
                {
                    count++;

                }
            }

            System.Object result = (System.Object)count;

            return result;
        }

        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 255;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 1;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "COUNTA";

            return result;
        }
    }

    /// <summary>
    /// Represents the COUNTBLANK function.
    /// </summary>
    internal sealed class CountBlankFunction : WAX
    {
        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            // COUNTBLANK reads only its first argument; a null single value counts as one blank.
            System.Int32 count = 0;

            if (arguments[0] is WJI)
            {
                System.Object[] values = ((WJI)arguments[0]).S(true);

                for (System.Int32 index = 0; index < values.Length; index++)
                {
                    // Inside a range, every null cell adds one; for example a range of five cells
                    // with two nulls gives 2.
                    if (values[index] == null)
                    {
                        count++;

                    }
                }
            }
            else if (arguments[0] == null)
            {
                count++;

            }

            System.Object result = (System.Object)count;

            return result;
        }

        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 1;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 1;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "COUNTBLANK";

            return result;
        }

    }


    /// <summary>
    /// Represents the COUNTIF function.
    /// </summary>
    internal sealed class CountIfFunction : WAX
    {
        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            // The criteria object is built once from the second argument and then tested against
            // every value.
            WcY criteria = WJk.i(arguments[1], bulk);

            System.Object result;
            if (arguments[0] is WJI)
            {
                System.Int32 count = 0;

                // S is called with false here, unlike the true used by COUNT and OR.
                System.Object[] values = ((WJI)arguments[0]).S(false);

                for (System.Int32 index = 0; index < values.Length; index++)
                {
                    if (criteria.ta(values[index]))
                    {
                        count++;

                    }
                }

                result = count;

            }
            else
            {
                // A single non-range value is matched against the criteria and counts as 1 or 0.
                result = criteria.ta(arguments[0]) ? 1 : 0;

            }

            return result;
        }


        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 2;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 2;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "COUNTIF";

            return result;
        }
    }

    /// <summary>
    /// Represents the MAX function.
    /// </summary>
    internal sealed class MaxFunction : WAX
    {

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            // A one-element buffer that WJO.n fills with each converted number.
            System.Double[] number = new System.Double[1];

            // With no numeric value at all, maximum keeps its initial value, so MAX of no numbers
            // returns 0.
            System.Double maximum = 0;
            // first makes the first number found replace the initial 0, so all-negative inputs
            // such as -5 and -2 give -2, not 0.
            System.Boolean first = true;

            for (System.Int32 index = 0; index < arguments.Length; index++)
            {
                if (arguments[index] is WJI)
                {
                    System.Object[] values = ((WJI)arguments[index]).S(true);

                    for (System.Int32 position = 0; position < values.Length; position++)
                    {
                        System.Object value = values[position];

                        if (value is WJR)
                        {
                            // An error value in a range stops the scan and is returned as the
                            // result.
                            return value;

                        }
                        else if (WJO.n(value, number, bulk))
                        {
                            // Values that WJO.n cannot convert are ignored rather than causing an
                            // error.
                            if (first || number[0] > maximum)
                            {
                                maximum = number[0];
                                first = false;
                            }
                        }
                    }
                }
                else if (arguments[index] is WJR)
                {
                    return arguments[index];

                }
                else if (WJO.n(arguments[index], number, bulk))
                {
                    if (first || number[0] > maximum)
                    {
                        maximum = number[0];
                        first = false;
                    }
                }
            }

            // The result is boxed as a double.
            System.Object result = maximum;

            return result;
        }

        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 255;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 1;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "MAX";

            return result;
        }
    }

    /// <summary>
    /// Represents the MIN function.
    /// </summary>
    internal sealed class MinFunction : WAX
    {

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            // A one-element buffer that WJO.n fills with each converted number.
            System.Double[] number = new System.Double[1];

            // With no numeric value, minimum keeps its initial value, so MIN of no numbers returns
            // 0.
            System.Double minimum = 0;
            // first makes the first number found replace the initial 0, so positive inputs such as
            // 3 and 7 give 3, not 0.
            System.Boolean first = true;

            for (System.Int32 index = 0; index < arguments.Length; index++)
            {
                if (arguments[index] is WJI)
                {
                    System.Object[] values = ((WJI)arguments[index]).S(true);

                    for (System.Int32 position = 0; position < values.Length; position++)
                    {
                        System.Object value = values[position];

                        if (value is WJR)
                        {
                            // An error value in a range stops the scan and is returned as the
                            // result.
                            return value;

                        }
                        else if (WJO.n(value, number, bulk))
                        {
                            // Values that WJO.n cannot convert are ignored rather than causing an
                            // error.
                            if (first || number[0] < minimum)
                            {
                                minimum = number[0];
                                first = false;
                            }
                        }
                    }
                }
                else if (arguments[index] is WJR)
                {
                    return arguments[index];

                }
                else if (WJO.n(arguments[index], number, bulk))
                {
                    if (first || number[0] < minimum)
                    {
                        minimum = number[0];
                        first = false;
                    }
                }
            }

            System.Object result = minimum;

            return result;
        }

        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 255;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 1;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "MIN";

            return result;
        }
    }


    /// <summary>
    /// Represents the STDEV function.
    /// </summary>
    internal class StdevFunction : WAX
    {
        /// <summary>
        /// Indicates the type of the function.
        /// </summary>
        /// <returns>The type of the function.</returns>
        protected internal virtual System.Int32 Kind()
        {
            // Kind 0 selects the statistic for STDEV; the subclasses return 1, 2 and 3.
            System.Int32 result = 0;
            return result;
        }

        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            System.Double[] number = new System.Double[1];

            // All numeric values are gathered first because the statistic needs the whole set at
            // once.
            JQl<System.Double> numbers = (JQl<System.Double>)new List<System.Double>();

            for (System.Int32 index = 0; index < arguments.Length; index++)
            {
                if (arguments[index] is WJI)
                {
                    System.Object[] values = ((WJI)arguments[index]).S(true);

                    for (System.Int32 position = 0; position < values.Length; position++)
                    {
                        System.Object value = values[position];

                        if (value is WJR)
                        {
                            // An error value in a range aborts the calculation and is returned
                            // unchanged.
                            return value;

                        }
                        else if (WJO.n(value, number, bulk))
                        {
                            numbers.Add(number[0]);
                        }
                    }
                }
                else if (arguments[index] is WJR)
                {
                    return arguments[index];

                }
                else if (WJO.n(arguments[index], number, bulk))
                {
                    numbers.Add(number[0]);
                }
            }

            // With zero numbers collected, every kind returns WJR.X; with one, only STDEV and VAR
            // do.
            if (numbers.Count == 0 || (numbers.Count == 1 && (Kind() == 0 || Kind() == 2)))
            {
                return WJR.X;

            }

            // The values are copied into an array because the WJu methods take a double array.
            System.Double[] samples = new System.Double[numbers.Count];

            for (System.Int32 index = 0; index < numbers.Count; index++)
            {
                samples[index] = numbers[index];

            }

            System.Object result;
            // Each kind maps to one WJu method, and the result goes through WJO.j before being
            // returned.
            switch (Kind())
            {
                case 1:
                    result = WJO.j(WJu.q(samples));
                    break;
                case 2:
                    result = WJO.j(WJu.d(samples));
                    break;
                case 3:
                    result = WJO.j(WJu.l(samples));
                    break;
                case 0:
                    result = WJO.j(WJu.S(samples));
                    break;
                // A Kind value outside 0 to 3 gives WJR.F.
                default:
                    result = WJR.F;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Gets the maximum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The maximum number of argument for the function.
        /// </returns>
        public override int Py()
        {
            int result = 255;

            return result;
        }

        /// <summary>
        /// Gets the minimum number of argument for the function.
        /// </summary>
        /// <returns>
        /// The minimum number of argument for the function.
        /// </returns>
        public override int Pa()
        {
            int result = 1;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "STDEV";

            return result;
        }

        /// <summary>
        /// Gets whether the function is aggregate.
        /// </summary>
        /// <param name="count">The argument count of the function.</param>
        /// <returns>Whether the function is aggregate.</returns>
        public override bool tt(System.Int32 count)
        {
            // The statistic functions report themselves aggregate whenever they have at least one
            // argument.
            System.Boolean result = count > 0;

            return result;
        }
    }

    /// <summary>
    /// Represents the STDEVP function.
    /// </summary>
    internal sealed class StdevPFunction : StdevFunction
    {
        /// <summary>
        /// Indicates the type of the function.
        /// </summary>
        /// <returns>The type of the function.</returns>
        protected internal override System.Int32 Kind()
        {
            // Selects case 1 in the base ov.
            System.Int32 result = 1;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "STDEVP";

            return result;
        }

    }

    /// <summary>
    /// Represents the VAR function.
    /// </summary>
    internal sealed class VarFunction : StdevFunction
    {
        /// <summary>
        /// Indicates the type of the function.
        /// </summary>
        /// <returns>The type of the function.</returns>
        protected internal override System.Int32 Kind()
        {
            // Selects case 2 in the base ov.
            System.Int32 result = 2;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "VAR";

            return result;
        }

    }

    /// <summary>
    /// Represents the VARP function.
    /// </summary>
    internal sealed class VarPFunction : StdevFunction
    {
        /// <summary>
        /// Indicates the type of the function.
        /// </summary>
        /// <returns>The type of the function.</returns>
        protected internal override System.Int32 Kind()
        {
            // Selects case 3 in the base ov.
            System.Int32 result = 3;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "VARP";

            return result;
        }

    }
}
