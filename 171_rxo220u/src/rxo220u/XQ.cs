/*
 * sZ takes a string and an int, and WL takes an Exception and an int.
 */
namespace rxo220u
{
    using System;

    internal interface XQ
    {
        void sZ(string input1, int input2);
        void WL(Exception input1, int input2);

    }
}
