/*
 * Writes and reads three FlagParser stages as one BER element tagged with outputOffset, which the
 * constructor sets to 48. WriteTo emits the stages in field order. DecodeTail reads them back in
 * that order, returning early at the first stage that is not complete and calling DecodeGroup only
 * after all three finish. ResolveType is a key-guarded GetType call, and RouteTarget pairs a
 * BitReader with an IRemoteCatalog.
 */
using System;

namespace Codec
{
    internal sealed class StageChain : Base64Decoder
    {
        internal FlagParser FirstStage = new FlagParser();
        internal FlagParser SecondStage = new FlagParser();
        internal FlagParser ThirdStage = new FlagParser();
        public StageChain()
        {
            outputOffset = 48;
        }

        public override void WriteTo(BerCodec target)
        {
            BerCodec content = new BerCodec();
            FirstStage.WriteTo(content);
            SecondStage.WriteTo(content);
            ThirdStage.WriteTo(content);
            content.WriteTag(outputOffset);
            target.Write(content.ReadHeader());
        }

        /// <summary>
        /// The offset threads through the stages in turn. A partial input returns the position
        /// reached inside the incomplete stage instead of failing.
        /// </summary>
        protected internal override int DecodeTail(byte[] data, int offset)
        {
            offset = FirstStage.DecodeBytes(data, offset);
            if (!FirstStage.isComplete)
            {
                return offset;
            }

            offset = SecondStage.DecodeBytes(data, offset);
            if (!SecondStage.isComplete)
            {
                return offset;
            }

            offset = ThirdStage.DecodeBytes(data, offset);
            if (!ThirdStage.isComplete)
            {
                return offset;
            }

            return DecodeGroup(data, offset);
        }

        static StageChain()
        {
            PacketCodec.RegisterResourceResolver();
        }

        /// <summary>
        /// When the check passes and value is null, GetType throws NullReferenceException. A failed
        /// check returns typeof(CipherWrapper) whatever value holds.
        /// </summary>
        internal static Type ResolveType<T0>(T0 value, short key1, short key2)
        {
            if ((key2 ^ key1) == 116)
            {
                return value.GetType();
            }

            return typeof(CipherWrapper);
        }

        internal sealed class RouteTarget
        {
            internal BitReader Owner;
            internal IRemoteCatalog Target;
            internal RouteTarget()
            {
            }
        }
    }
}
