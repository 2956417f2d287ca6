/*
 * Groups a size, flags, a native handle, an algorithm identifier and an untyped parameter pointer
 * with its byte length.
 */
namespace QueryEngine {
	using System;

	internal struct AlgorithmDescriptor {

        internal int Size;
        internal int Flags;
        internal nint Handle;
        internal nsoftware.Sys.Internal.Public.CRYPT_ALGORITHM_IDENTIFIER Algorithm;
		internal unsafe void* Parameters;
		internal int ParameterLength;
        internal int Reserved;
	}

}
