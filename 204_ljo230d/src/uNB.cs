using IL4374;using System.Runtime.InteropServices;namespace ljo230d{internal sealed class
    uNB{public readonly string P;public readonly int crv;public readonly int K;public readonly int e;public readonly int b;public readonly int q;public readonly bool
    crw;}}
