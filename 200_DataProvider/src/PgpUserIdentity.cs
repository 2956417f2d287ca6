/*
 * Pairs one CodecType17 packet with a list of signature packets. SetMaterial rebuilds a given
 * packet into the owned material object from its bytes and path. AddSignature keeps signature
 * references, and CollectSignatures appends them to a caller's list in insertion order. Clone
 * produces an instance whose material and signatures are all new packet objects.
 */
namespace DataProvider {
    using DataProvider;
using System;
using System.Runtime.CompilerServices;
    
    internal sealed class PgpUserIdentity : BaseComponent, ICloneable
    {
        private CodecType17 material = new CodecType17();
        private ItemList signatures = new ItemList();
        
        internal void SetMaterial(CodecType17 source)
        {
            // Appends onto the material reset in the constructor rather than replacing it, so the
            // source object is not stored.
            this.material.AppendBytes(source.BuildBytes(), source.GetPath());
        }
        
        public CodecType17 GetMaterial()
        {
            return this.material;
        }
        
        public void AddSignature(SignaturePacket signature)
        {
            this.signatures.Add((object) signature);
        }
        
        public void CollectSignatures(ItemList packets)
        {
            int index = 0;
            while (index < this.signatures.Count)
            {
                PacketBase packet = (PacketBase) this.signatures[index];
                packets.Add((object) packet);
                checked { ++index; }
            }
        }
        
        public override object Clone()
        {
            PgpUserIdentity identity = new PgpUserIdentity();
            identity.SetMaterial(this.material);
            int index = 0;
            while (index < this.signatures.Count)
            {
                SignaturePacket copy = new SignaturePacket();
                SignaturePacket original = (SignaturePacket) this.signatures[index];
                copy.AppendBytes(original.BuildBytes(), ((PacketBase) original).GetPath());
                identity.signatures.Add((object) copy);
                checked { ++index; }
            }
            return (object) identity;
        }

        public PgpUserIdentity()
        {
            this.material.Reset();
        }
    }
}
