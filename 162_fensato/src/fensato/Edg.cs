/*
 * Builds an outgoing message whose body is an options map holding CQL_VERSION 3.0.0; yy writes
 * through EIJ.V first, then writes the map.
 */
using System.Runtime.CompilerServices;



namespace fensato

{
    internal class Edg : EJf

    {

        private OJM<string, string> options;



        public Edg(byte version, short streamId) : base(version, streamId, 1)

        {

            options = new OJM<string, string>();

            options.n("CQL_VERSION", "3.0.0");

        }



        public override void yy(EJO output)

        {

            EIJ.V(output, this.h, 0, l, 1);

            EIJ.X(output, options);

        }

    }

}
