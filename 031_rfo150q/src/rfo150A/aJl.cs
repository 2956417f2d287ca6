/*
 * A holder of two strings and two flags, which the constructor starts as empty and false.
 */
namespace rfo150A
{
    internal sealed class aJl
    {
        public string S;

        public string f;

        public bool U;

        public bool B;

        public aJl()
        {
            this.S = "";
            this.f = "";
            this.U = false;
            this.B = false;
        }
    }
}
