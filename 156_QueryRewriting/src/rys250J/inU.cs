/*
 * Holds the thirty-six control-record values for inS, each in its own iAt, with one setter
 * returning O's int and one getter returning e(). P calls s on every field, and inS.ResetState
 * calls it through k.P(). FillControlRecord reads every getter, AppendSegment reads the client and
 * document number, and SendSingle writes the document number from PE_IDOC_NUMBER.
 */
using System;

namespace rys250J
{
    /// <summary>
    /// Holds the field values of an IDoc control record.
    /// </summary>
    internal class inU
    {

        private iAt archiveKey;
        private iAt extensionType;
        private iAt creationDate;
        private iAt creationTime;
        private iAt direction;
        private iAt documentNumber;
        private iAt documentRelease;
        private iAt express;
        private iAt idocType;
        private iAt client;
        private iAt messageCode;
        private iAt messageFunction;
        private iAt messageType;
        private iAt outputMode;
        private iAt receiverLogicalAddress;
        private iAt receiverPartnerNumber;
        private iAt receiverPort;
        private iAt receiverPartnerFunction;
        private iAt receiverPartnerType;
        private iAt receiverSapAddress;
        private iAt referenceGroup;
        private iAt referenceInterchange;
        private iAt referenceMessage;
        private iAt serialization;
        private iAt senderLogicalAddress;
        private iAt senderPartnerNumber;
        private iAt senderPort;
        private iAt senderPartnerFunction;
        private iAt senderPartnerType;
        private iAt senderSapAddress;
        private iAt status;
        private iAt standard;
        private iAt standardMessage;
        private iAt standardVersion;
        private iAt tableName;
        private iAt testFlag;

        /// <summary>
        /// Each field gets its own iAt before P runs, so no two values share a buffer and no getter
        /// can reach a null field.
        /// </summary>
        public inU()
        {
            archiveKey = new iAt();
            extensionType = new iAt();
            creationDate = new iAt();
            creationTime = new iAt();
            direction = new iAt();
            documentNumber = new iAt();
            documentRelease = new iAt();
            express = new iAt();
            idocType = new iAt();
            client = new iAt();
            messageCode = new iAt();
            messageFunction = new iAt();
            messageType = new iAt();
            outputMode = new iAt();
            receiverLogicalAddress = new iAt();
            receiverPartnerNumber = new iAt();
            receiverPort = new iAt();
            receiverPartnerFunction = new iAt();
            receiverPartnerType = new iAt();
            receiverSapAddress = new iAt();
            referenceGroup = new iAt();
            referenceInterchange = new iAt();
            referenceMessage = new iAt();
            serialization = new iAt();
            senderLogicalAddress = new iAt();
            senderPartnerNumber = new iAt();
            senderPort = new iAt();
            senderPartnerFunction = new iAt();
            senderPartnerType = new iAt();
            senderSapAddress = new iAt();
            status = new iAt();
            standard = new iAt();
            standardMessage = new iAt();
            standardVersion = new iAt();
            tableName = new iAt();
            testFlag = new iAt();

            P();
        }

        /// <summary>
        /// Calls s on all thirty-six fields in one pass. Because inS.ResetState calls this, values
        /// set through the setters do not outlive an inS reset.
        /// </summary>
        public void P()
        {
            archiveKey.s();
            extensionType.s();
            creationDate.s();
            creationTime.s();
            direction.s();
            documentNumber.s();
            documentRelease.s();
            express.s();
            idocType.s();
            client.s();
            messageCode.s();
            messageFunction.s();
            messageType.s();
            outputMode.s();
            receiverLogicalAddress.s();
            receiverPartnerNumber.s();
            receiverPort.s();
            receiverPartnerFunction.s();
            receiverPartnerType.s();
            receiverSapAddress.s();
            referenceGroup.s();
            referenceInterchange.s();
            referenceMessage.s();
            serialization.s();
            senderLogicalAddress.s();
            senderPartnerNumber.s();
            senderPort.s();
            senderPartnerFunction.s();
            senderPartnerType.s();
            senderSapAddress.s();
            status.s();
            standard.s();
            standardMessage.s();
            standardVersion.s();
            tableName.s();
            testFlag.s();
        }

        /// <summary>
        /// c sets and X reads the archive key, which FillControlRecord sends as ARCKEY. Every pair
        /// below follows the same shape: the setter returns the int from O unchanged, and the
        /// getter returns e() of the same field.
        /// </summary>
        public int c( String value )
        {
            return archiveKey.O( value );
        }

        public string X()
        {
            return archiveKey.e();
        }

        public int W( String value )
        {
            return extensionType.O( value );
        }

        /// <summary>
        /// Read by FillControlRecord for CIMTYP.
        /// </summary>
        public string F()
        {
            return extensionType.e();
        }

        /// <summary>
        /// A(string) sets and A() reads the creation date sent as CREDAT. The two are overloads of
        /// one name that differ only by the parameter.
        /// </summary>
        public int A( String value )
        {
            return creationDate.O( value );
        }

        public string A()
        {
            return creationDate.e();
        }

        public int j( String value )
        {
            return creationTime.O( value );
        }

        /// <summary>
        /// Read by FillControlRecord for CRETIM.
        /// </summary>
        public string G()
        {
            return creationTime.e();
        }

        public int s( String value )
        {
            return direction.O( value );
        }

        /// <summary>
        /// Read by FillControlRecord for DIRECT.
        /// </summary>
        public string M()
        {
            return direction.e();
        }

        /// <summary>
        /// inS.SendSingle calls this with the returned PE_IDOC_NUMBER value. r() returns it for
        /// DOCNUM in the control record and in every data row.
        /// </summary>
        public int d( String value )
        {
            return documentNumber.O( value );
        }

        public string r()
        {
            return documentNumber.e();
        }

        public int k( String value )
        {
            return documentRelease.O( value );
        }

        /// <summary>
        /// Read by FillControlRecord for DOCREL.
        /// </summary>
        public string q()
        {
            return documentRelease.e();
        }

        /// <summary>
        /// Not the same as P(): this overload sets the express value, which N() returns for EXPRSS.
        /// </summary>
        public int P( String value )
        {
            return express.O( value );
        }

        public string N()
        {
            return express.e();
        }

        public int i( String value )
        {
            return idocType.O( value );
        }

        /// <summary>
        /// Read by FillControlRecord for IDOCTYP.
        /// </summary>
        public string l()
        {
            return idocType.e();
        }

        public int z( String value )
        {
            return client.O( value );
        }

        /// <summary>
        /// Read by FillControlRecord for MANDT and by AppendSegment for MANDT in every data row.
        /// </summary>
        public string IP()
        {
            return client.e();
        }

        /// <summary>
        /// Hc/IX, HW/IF, HA/IA and Hj/IG feed MESCOD, MESFCT, MESTYP and OUTMOD respectively.
        /// </summary>
        public int Hc( String value )
        {
            return messageCode.O( value );
        }

        public string IX()
        {
            return messageCode.e();
        }

        public int HW( String value )
        {
            return messageFunction.O( value );
        }

        public string IF()
        {
            return messageFunction.e();
        }

        public int HA( String value )
        {
            return messageType.O( value );
        }

        public string IA()
        {
            return messageType.e();
        }

        public int Hj( String value )
        {
            return outputMode.O( value );
        }

        public string IG()
        {
            return outputMode.e();
        }

        /// <summary>
        /// The six receiver pairs Hs/IM, Hd/Ir, Hk/Iq, HP/IN, Hi/Il and Hz/JC feed RCVLAD, RCVPRN,
        /// RCVPOR, RCVPFC, RCVPRT and RCVSAD in that order.
        /// </summary>
        public int Hs( String value )
        {
            return receiverLogicalAddress.O( value );
        }

        public string IM()
        {
            return receiverLogicalAddress.e();
        }

        public int Hd( String value )
        {
            return receiverPartnerNumber.O( value );
        }

        public string Ir()
        {
            return receiverPartnerNumber.e();
        }

        public int Hk( String value )
        {
            return receiverPort.O( value );
        }

        public string Iq()
        {
            return receiverPort.e();
        }

        public int HP( String value )
        {
            return receiverPartnerFunction.O( value );
        }

        public string IN()
        {
            return receiverPartnerFunction.e();
        }

        public int Hi( String value )
        {
            return receiverPartnerType.O( value );
        }

        public string Il()
        {
            return receiverPartnerType.e();
        }

        public int Hz( String value )
        {
            return receiverSapAddress.O( value );
        }

        public string JC()
        {
            return receiverSapAddress.e();
        }

        /// <summary>
        /// oc/JI, oW/JJ, oA/JE and oj/JP feed REFGRP, REFINT, REFMES and SERIAL respectively.
        /// </summary>
        public int oc( String value )
        {
            return referenceGroup.O( value );
        }

        public string JI()
        {
            return referenceGroup.e();
        }

        public int oW( String value )
        {
            return referenceInterchange.O( value );
        }

        public string JJ()
        {
            return referenceInterchange.e();
        }

        public int oA( String value )
        {
            return referenceMessage.O( value );
        }

        public string JE()
        {
            return referenceMessage.e();
        }

        public int oj( String value )
        {
            return serialization.O( value );
        }

        public string JP()
        {
            return serialization.e();
        }

        /// <summary>
        /// The six sender pairs os/JX, od/JS, ok/JD, oP/JF, oi/Jt and oz/JH feed SNDLAD, SNDPRN,
        /// SNDPOR, SNDPFC, SNDPRT and SNDSAD in that order.
        /// </summary>
        public int os( String value )
        {
            return senderLogicalAddress.O( value );
        }

        public string JX()
        {
            return senderLogicalAddress.e();
        }

        public int od( String value )
        {
            return senderPartnerNumber.O( value );
        }

        public string JS()
        {
            return senderPartnerNumber.e();
        }

        public int ok( String value )
        {
            return senderPort.O( value );
        }

        public string JD()
        {
            return senderPort.e();
        }

        public int oP( String value )
        {
            return senderPartnerFunction.O( value );
        }

        public string JF()
        {
            return senderPartnerFunction.e();
        }

        public int oi( String value )
        {
            return senderPartnerType.O( value );
        }

        public string Jt()
        {
            return senderPartnerType.e();
        }

        public int oz( String value )
        {
            return senderSapAddress.O( value );
        }

        public string JH()
        {
            return senderSapAddress.e();
        }

        /// <summary>
        /// cn/JA, cH/JG, co/Ju and cc/Jw feed STATUS, STD, STDMES and STDVRS respectively.
        /// </summary>
        public int cn( String value )
        {
            return status.O( value );
        }

        public string JA()
        {
            return status.e();
        }

        public int cH( String value )
        {
            return standard.O( value );
        }

        public string JG()
        {
            return standard.e();
        }

        public int co( String value )
        {
            return standardMessage.O( value );
        }

        public string Ju()
        {
            return standardMessage.e();
        }

        public int cc( String value )
        {
            return standardVersion.O( value );
        }

        public string Jw()
        {
            return standardVersion.e();
        }

        public int cR( String value )
        {
            return tableName.O( value );
        }

        /// <summary>
        /// Read by FillControlRecord for TABNAM.
        /// </summary>
        public string JM()
        {
            return tableName.e();
        }

        public int cg( String value )
        {
            return testFlag.O( value );
        }

        /// <summary>
        /// Read by FillControlRecord for TEST.
        /// </summary>
        public string Jr()
        {
            return testFlag.e();
        }
    }
}
