/*
 * Adds a running accumulation over a PqP to CachedRankFunction. Each input updates the stored mean
 * using a count one past running.i(). It then multiplies the SharedState.X result taken against
 * the old mean by the one taken against the new mean, and folds that product into the accumulator.
 * GetSquareRoot lets the Sqrt subclasses take the root of the resolved value.
 */
using System;

namespace Compression
{
    class CumulativeFunction : CachedRankFunction
    {
        public CumulativeFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        protected override ValueBase SelectInput(ParameterSet inputs, int index, bool skip)
        {
            if (inputs.Count <= index)
            {
                return new PqP();
            }

            ValueBase result = inputs.pM(index);

            return result;
        }

        protected override IEntryKey ApplyCast(ValueBase accumulator, IEntryKey input)
        {
            PqP running = (PqP)accumulator;

            long count = running.i() + 1;

            IEntryKey mean = running.a();

            IEntryKey delta = SharedState.X(input, mean, c());

            // The new mean must be stored with running.j before newDelta is computed, because
            // newDelta is taken against the updated mean.
            mean = SharedState.y(mean, SharedState.X(delta, count), c());

            running.j(mean);

            IEntryKey newDelta = SharedState.X(input, mean, c());

            object first = delta.JE();
            object second = newDelta.JE();

            IEntryKey product;
            // Two decimals multiply exactly. Otherwise both sides go through double, so any value
            // that is not a decimal must be a boxed double, or the unboxing cast throws
            // InvalidCastException.
            if (first is decimal firstDecimal && second is decimal secondDecimal)
            {
                product = new ColumnMapping((object)(firstDecimal * secondDecimal));
            }
            else
            {
                double firstNumber = first is decimal firstValue ?
                    decimal.ToDouble(firstValue) : (double)first;

                double secondNumber = second is decimal secondValue ?
                    decimal.ToDouble(secondValue) : (double)second;

                product = new ColumnMapping((object)(firstNumber * secondNumber));
            }

            // When the accumulator's Jx() is true it takes the product itself; otherwise the
            // product is merged in with SharedState.y.
            accumulator.WS(accumulator.Jx() ? product.JE() : SharedState.y(accumulator, product, c()).JE());

            accumulator.s();

            return accumulator;
        }

        protected override object GetValue(IEntryKey value)
        {
            return value.JE();
        }

        protected object GetSquareRoot(IEntryKey value)
        {
            if (value.Jx())
            {
                return null;
            }

            object raw = value.JE();

            if (raw is decimal number)
            {
                // Decimals go through double for Math.Sqrt; for example, 2.25m gives 1.5m. A
                // negative value yields NaN, and casting NaN to decimal throws OverflowException.
                return (decimal)Math.Sqrt(decimal.ToDouble(number));
            }

            return Math.Sqrt((double)raw);
        }
    }
}
