namespace lko230y
{
    // builds the arguments handed to the OAuth operations
    internal class OAuthArguments {
        public static JRG Build(BTF context) {
            JRG args = context.Cr();
            aE.BB(context.CY(), args, false);

            Ds connection = (Ds)context.uT("connection");
            iG.X(args, (wJ)connection);
            return args;
        }
    }
}
