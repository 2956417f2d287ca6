/*
 * ks is overloaded for an Exception or a string, and yX takes two strings.
 */
namespace rxo220u
{
    using System;

    internal interface cIS
    {
        void ks(Exception input);
        void ks(string input);
        void yX(string input1, string input2);

    }
}
