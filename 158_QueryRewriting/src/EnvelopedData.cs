/*
 * Reads and writes a SEQUENCE of a version, an optional [0] CertificateBundle, a SET of
 * RecipientInfoChoice entries, the EncryptedContentInfo and optional [1] unprotected attributes.
 * Optional parts are null when absent and are written only when non-null, in the same order they
 * are read.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class EnvelopedData
    {
        public int Version = 0;
        public CertificateBundle CertificateBundle = null;    
        public List<RecipientInfoChoice> RecipientInfos = new List<RecipientInfoChoice>();
        public EncryptedContentInfo EncryptedContent = new EncryptedContentInfo();    
        public AttributeSet3 UnprotectedAttributes = null;    
    
        public void ReadEnvelopedData(AsnParser d)
        {
            d.BeginSequence();
            this.Version = d.DecodeInteger();

            int tag = d.PeekTag();
            // Only tag 160 starts the certificate bundle; it is read under that tag and written
            // back with 160.
            if (tag == 160)
            {
                CertificateBundle = new CertificateBundle();
                CertificateBundle.ReadCertificateBundle(d, tag);
            }
        
            d.BeginSet();
            while (d.HasMoreChildren())
            {
                RecipientInfoChoice ri = new RecipientInfoChoice();
                ri.ReadRecipientInfoChoice(d);
                RecipientInfos.Add(ri);
            }
            d.EndSet();
        
            EncryptedContent.ReadEncryptedContentInfo(d);
        
            if (d.HasMoreChildren())
            {
                tag = d.PeekTag();
                if (tag == 161)
                {
                    UnprotectedAttributes = new AttributeSet3();
                    // Tag is set to 161 before ReadAttributes because the constructor default is
                    // 49 and the read opens the element with Tag.
                    UnprotectedAttributes.Tag = tag;
                    UnprotectedAttributes.ReadAttributes(d);
                }
            }
        
            d.EndSequence();
        }
        
        public void WriteEnvelopedData(AsnBuilder e)
        {
            e.BeginSequence();
            e.WriteInteger(this.Version);
            
            if (CertificateBundle != null)
                CertificateBundle.WriteCertificateBundle(e, 160);
            
            e.BeginSet();
            for (int i = 0; i < RecipientInfos.Count; ++i)
            {
                RecipientInfoChoice ri = RecipientInfos[i];
                ri.WriteRecipientInfoChoice(e);
            }
            e.EndSet();
            
            EncryptedContent.WriteEncryptedContentInfo(e);
            
            if (UnprotectedAttributes != null)
            {
                // Tag is forced back to 161 even if the set was built with the default 49 or
                // copied another tag in.
                UnprotectedAttributes.Tag = 161;
                UnprotectedAttributes.WriteAttributes(e);
            }
            e.EndSequence();
        }        
    }
}
