namespace rxo220u
{

    /// <summary>
    /// Represents the IF function.
    /// </summary>
    internal sealed class IfFunction : WAX
    {
        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            // WJO.f writes its converted boolean into the first slot of this array, so the array
            // must have at least one element.
            System.Boolean[] condition = new System.Boolean[1];

            // A condition that cannot be read as a boolean makes the whole IF return the WJR.F
            // error value, without looking at either branch.
            System.Boolean converted = WJO.f(arguments[0], condition, bulk);

            System.Object result;
            if (!converted)
            {
                result = WJR.F;

            }
            else
            {
                System.Object chosen;
                // When the condition is false and no third argument was given, chosen is null,
                // which the next step turns into zero.
                chosen = condition[0] ? arguments[1] : (arguments.Length > 2 ? arguments[2] : null);

                // A null chosen value, whether from a missing else branch or an empty argument, is
                // returned as the number 0 rather than as null.
                converted = chosen == null;
                if (!converted)
                {
                    result = chosen;

                }
                else
                {
                    // For example, IF(FALSE, 5) has no third argument and therefore evaluates to
                    // 0.
                    result = 0;

                }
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
            // IF accepts a condition, a value for true and an optional value for false.
            int result = 3;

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
            System.String result = "IF";

            return result;
        }

        /// <summary>
        /// Gets whether the function is volatile.
        /// </summary>
        /// <returns>Whether the function is volatile.</returns>
        public override System.Boolean Pe()
        {
            // IF is reported as volatile, so callers that consult Pe do not treat its result as
            // fixed for given inputs.
            System.Boolean result = true;

            return result;
        }
    }

    /// <summary>
    /// Represents the FALSE function.
    /// </summary>
    internal sealed class FalseFunction : WAX
    {
        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            System.Object result;

            // FALSE takes no arguments and ignores both its arguments array and bulk.
            result = false;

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
            int result = 0;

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
            int result = 0;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "FALSE";

            return result;
        }

    }

    /// <summary>
    /// Represents the TRUE function.
    /// </summary>
    internal sealed class TrueFunction : WAX
    {
        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            System.Object result;

            // TRUE takes no arguments and ignores both its arguments array and bulk.
            result = true;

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
            int result = 0;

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
            int result = 0;

            return result;
        }


        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <returns>The name of the function.</returns>
        public override System.String PD()
        {
            System.String result = "TRUE";

            return result;
        }

    }

    /// <summary>
    /// Represents the OR function.
    /// </summary>
    internal sealed class OrFunction : WAX
    {
        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            // A one-element buffer reused by every WJO.f call in the loop; each call overwrites
            // the slot before it is read.
            System.Boolean[] flag = new System.Boolean[1];

            System.Boolean any = false;

            System.Int32 index = 0;

            // Every argument is inspected even after a true value is found, so a later error or
            // unconvertible value still decides the result.
            for (; index < arguments.Length; index++)
            {
                if (arguments[index] is WJI)
                {
                    // A WJI argument is flattened and each of its cells is tested on its own.
                    System.Object[] values = ((WJI)arguments[index]).S(true);

                    for (System.Int32 position = 0; position < values.Length; position++)
                    {
                        System.Object value = values[position];

                        if (value is WJR)
                        {
                            // The first error value met inside a range is returned unchanged,
                            // ahead of any true value seen so far.
                            return value;

                        }
                        if (!WJO.f(value, flag, bulk))
                        {
                            // A cell that cannot be converted to a boolean makes OR return WJR.F
                            // instead of skipping the cell.
                            return WJR.F;

                        }
                        // Results are combined with |=, so one true value among all arguments and
                        // cells is enough.
                        any |= flag[0];

                    }
                }
                else if (arguments[index] is WJR)
                {
                    // An error passed directly as an argument is returned as is.
                    return arguments[index];

                }
                else if (!WJO.f(arguments[index], flag, bulk))
                {
                    return WJR.F;

                }
                else
                {
                    any |= flag[0];

                }
            }

            // With no true value found the result is false; for example OR(FALSE, 0) returns false
            // when 0 converts to false.
            System.Object result = (System.Object)any;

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
            // OR accepts between 1 and 255 arguments.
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
            System.String result = "OR";

            return result;
        }
    }

    /// <summary>
    /// Represents the NOT function.
    /// </summary>
    internal sealed class NotFunction : WAX
    {
        /// <summary>
        /// Gets the result of evaluating the function.
        /// </summary>
        /// <param name="arguments">The arguments of the function.</param>
        /// <param name="bulk">true denotes the parameters are evaluated in bulk; false denotes evaluating unit.</param>
        /// <returns>The result of the function.</returns>
        public override System.Object ov(System.Object[] arguments, System.Boolean bulk)
        {
            System.Boolean[] flag = new System.Boolean[1];

            // NOT converts only its single argument; when conversion fails it returns WJR.F rather
            // than a boolean.
            System.Boolean converted = WJO.f(arguments[0], flag, bulk);

            System.Object result;
            if (!converted)
            {
                result = WJR.F;

            }
            else
            {
                // Boxed as a boolean, so NOT(TRUE) returns false.
                result = !flag[0];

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
            System.String result = "NOT";

            return result;
        }
    }
}
