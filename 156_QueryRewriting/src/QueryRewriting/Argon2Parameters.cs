/*
 * Holds the three Argon2 cost settings as public fields that S2kSpecifier reads and writes
 * directly. The constructor calls Reset, which sets iterations to 3, parallelism to 4 and memory
 * exponent to 16. ToString passes each label and value to a HeaderWriter and returns its W()
 * result.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
namespace QueryRewriting
{
    internal sealed class Argon2Parameters
    {
        public int Iterations;
        public int Parallelism;
        public int MemoryExponent;
        public Argon2Parameters()
        {
            Reset();
        }
        public void Reset()
        {
            Iterations = 3; // Dummy values
            Parallelism = 4;
            MemoryExponent = 16;
        }

        public override string ToString()
        {
            HeaderWriter builder = new HeaderWriter();
            builder.dCL("" + "Iterations = ");
            builder.dCL((object)Iterations);
            builder.dCL("" + ", Parallelism = ");
            builder.dCL((object)Parallelism);
            builder.dCL("" + ", Memory size exponent = ");
            builder.dCL((object)MemoryExponent);
            string result = builder.W();
            return result;
        }
    }
}
