namespace SapConnector
{
    internal sealed class FieldTypeCodes : IMessagePump
    {
        /// <summary>
        /// Fixes the three codes at 0, 1 and 2 before the type is first used.
        /// </summary>
        static FieldTypeCodes()
        {
            e = 0;
            I = 1;
            U = 2;
        }
    }
}
