/*
 * Writes one value into a run of array slots, from a start index up to but not including an end
 * index.
 */
using Microsoft.VisualBasic.CompilerServices;
using System.Management;

namespace dmp200O
{
    internal sealed class ArrayHelper
    {
        public ArrayHelper()
        {
        }

        internal static void Fill<T>(T[] array, int start, int end, T value)
        {
            int index = start;
            // End is exclusive, so start 2 and end 5 fill indices 2, 3 and 4, while start at or
            // past end writes nothing.
            bool inRange = index < end;
            while (inRange)
            {
                array[index] = value;
                index = index + 1;
                inRange = index < end;
            }
        }
    }
}
