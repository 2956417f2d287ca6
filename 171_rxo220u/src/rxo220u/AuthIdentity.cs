/*
 * Three char pointers, each followed by an int field, and a trailing int. With default sequential
 * layout this is 48 bytes on 64-bit, because of padding after Y and J, and 28 bytes on 32-bit.
 */
namespace rxo220u
{
    internal unsafe struct AuthIdentity
    {
        public unsafe char* G;
        public int Y;
        public unsafe char* K;
        public int J;
        public unsafe char* X;
        public int c;
        public int S;
    }
}
