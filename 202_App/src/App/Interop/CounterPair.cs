/*
 * Holds two public, mutable integer counts with no methods or validation.
 */
namespace App.Interop
{
    sealed class CounterPair
    {
        public int FirstCount;
    
        public int SecondCount;
    }
}
