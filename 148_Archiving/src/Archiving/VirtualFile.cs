/*
 * Holds one virtual file header: name, date, time, destination, originator, creator, reason code
 * and text, plus the user data and signature bytes used from protocol version 3. It is filled by
 * parsing a received record, from a SendInfo or through setters, and written back with
 * WriteEnvelope or WriteReasonRecord. From version 2 the date and time are 8 and 10 characters
 * wide; before that they are 6 and 6. In version 3 the writers either resend the stored user data
 * and signature or sign BuildHeaderRecord's output, so the fields must be set before writing.
 */
using System;

namespace Archiving {
internal sealed class VirtualFile {
    //****************************
    // VirtualFile Class
    //
    // This class represents a virtual file header.
    //
    //****************************

    // Class variables
    private String fileName;		// VirtualFileName
    private String fileDate;		// VirtualFileDate
    private String fileTime;		// VirtualFileTime
    private String userData;		// UserData
    private String destination;		// Destination
    private String originator;		// Originator
    private Byte[] userDataBytes;		// UserDataBytes
    private Byte[] signature;		// Signature
    private String creator;		// Creator
    private String reasonText;		// ReasonText
    /// <summary>
    /// 0 means no reason is set. SetReasonCodeIfUnset writes only while it is 0, and
    /// BuildHeaderRecord adds the creator only when it is not 0.
    /// </summary>
    private int reasonCode;		// ReasonCode
    private Boolean includeCreator;		// IncludeCreator

    // Constructors

    // This constructor creates a virtual file header.
    public VirtualFile ()
    {
        // Initialize the class variables
        Reset();
    }

    /// <summary>
    /// Both parse methods call this first, so no value from an earlier record survives;
    /// includeCreator returns to true.
    /// </summary>
    private void Reset ()
    {
        fileName = "";
        fileDate = "";
        fileTime = "";
        userData = "";
        destination = "";
        originator = "";
        userDataBytes = new Byte[0];
        signature = new Byte[0];
        creator = "";
        reasonText = "";
        reasonCode = 0;
        includeCreator = true;
    }

    // Get the virtual file header information
    public String GetFileName ()
    {
        String t = fileName;
        return t;
    }

    public String BuildTimestamp (String value)
    {
        String t = SendInfo.Tz(fileDate, fileTime, value);
        return t;
    }

    public String GetDestination ()
    {
        String t = destination;
        return t;
    }

    public String GetOriginator ()
    {
        String t = originator;
        return t;
    }

    public Byte[] GetUserDataBytes ()
    {
        Byte[] t = userDataBytes;
        return t;
    }

    public String GetUserDataText ()
    {
        String t;
        // An empty array gives an empty string without calling the converter.
        if (userDataBytes.Length == 0) {
            t = "";
        } else {
            t = ByteConverter.y(userDataBytes);
        }
        return t;
    }

    public Byte[] GetSignatureBytes ()
    {
        Byte[] t = signature;
        return t;
    }

    public String GetSignatureText ()
    {
        String t;
        if (signature.Length == 0) {
            t = "";
        } else {
            t = ByteConverter.y(signature);
        }
        return t;
    }

    public String GetCreator ()
    {
        String t = creator;
        return t;
    }

    public String GetReasonText ()
    {
        String t = reasonText;
        return t;
    }

    public int GetReasonCode ()
    {
        int t = reasonCode;
        return t;
    }

    public Boolean GetIncludeCreator ()
    {
        Boolean t = includeCreator;
        return t;
    }

    // Set the virtual file header information

    public void SetFileName (String value)
    {
        fileName = value;
    }

    /// <summary>
    /// From version 2 the text from SendInfo.ul is split after 8 characters, earlier after 6,
    /// matching the date width the writers use for each version.
    /// </summary>
    public void SetDateTime (String value, int version)
    {
        String text = SendInfo.ul(value, version);
        if (version >= 2) {
            fileDate = ByteConverter.Nd(text, 0, 8);
            fileTime = ByteConverter.ap(text, 8);
        } else {
            fileDate = ByteConverter.Nd(text, 0, 6);
            fileTime = ByteConverter.ap(text, 6);
        }
    }

    public void SetDestination (String value)
    {
        destination = value;
    }

    public void SetOriginator (String value)
    {
        originator = value;
    }

    public void SetUserData (String value)
    {
        if ((value == null) || (value.Length == 0)) {
            userDataBytes = new Byte[0];
        }
        userDataBytes = ByteConverter.D(value);
    }

    public void SetSignature (String value)
    {
        if ((value == null) || (value.Length == 0)) {
            signature = new Byte[0];
        }
        signature = ByteConverter.D(value);
    }

    public void SetCreator (String value)
    {
        creator = value;
    }

    public void SetReasonTextIfEmpty (String value)
    {
        // Null and empty both count as unset.
        if ((reasonText == null) || (reasonText.Length == 0)) {
            reasonText = value;
        }
    }

    public void SetReasonText (String value)
    {
        reasonText = value;
    }

    public void SetReasonCodeIfUnset (int value)
    {
        if (reasonCode == 0) {
            reasonCode = value;
        }
    }

    public void SetReasonCode (int value)
    {
        reasonCode = value;
    }

    public void SetIncludeCreator (Boolean value)
    {
        includeCreator = value;
    }

    // Build the virtual file header record that is signed.
    public Byte[] BuildHeaderRecord (int version)
    {
        // Fields go in this order with widths name 26, date, time, destination 25, originator 25,
        // an optional creator 25, then userDataBytes. Both writers sign exactly this output in
        // version 3, so any change here changes the signed content.
        PacketBuilder builder = new PacketBuilder(false);

        builder.w(fileName, 26, "Virtual File Name");
        if (version >= 2) {
            builder.w(fileDate, 8, "Virtual File Date");
            builder.w(fileTime, 10, "Virtual File Time");
        } else {
            builder.w(fileDate, 6, "Virtual File Date");
            builder.w(fileTime, 6, "Virtual File Time");
        }
        builder.w(destination, 25, "Destination");
        builder.w(originator, 25, "Originator");
        // Because the creator needs a nonzero reason code, an envelope with reasonCode 0 signs no
        // creator field.
        if (reasonCode != 0 && includeCreator) {
            builder.w(creator, 25, "Creator");
        }
        builder.q(userDataBytes);
        return builder.M();
    }

    // Read the virtual file header from the specified data block.
    public void ParseHeaderRecord (Byte[] data, int offset, int version)
    {
        // Initialize the class variables
        Reset();

        // Parse the header
        fileName = ByteConverter.Ni(data, offset + 1, 26).Trim();

        // Offsets follow WriteEnvelope's layout: one lead byte and 26 name characters, then 3
        // reserved (version 2 and up) or 9 (earlier). The date therefore starts at 30 or 36, and
        // date plus time end at 48 in both cases: 30 + 8 + 10 and 36 + 6 + 6.
        if (version >= 2) {
            fileDate = ByteConverter.Ni(data, offset + 30, 8);	// Virtual File Date
            fileTime = ByteConverter.Ni(data, offset + 38, 10);	    // Virtual File Time
        } else {
            fileDate = ByteConverter.Ni(data, offset + 36, 6);	// Virtual File Date
            fileTime = ByteConverter.Ni(data, offset + 42, 6);	    // Virtual File Time
        }
        // User data, destination and originator sit at offsets 48, 56 and 81, each trimmed;
        // originator ends at 106.
        userData = ByteConverter.Ni(data, offset + 48, 8).Trim(); // User Data
        destination = ByteConverter.Ni(data, offset + 56, 25).Trim();	// Destination
        originator = ByteConverter.Ni(data, offset + 81, 25).Trim();	// Originator

        // The version 3 tail is read only when the byte at offset + 107 is nonzero. Bytes 106 and
        // 107 go to PacketBuilder.G as the user data length, the signature length follows that
        // data, and CheckRange runs before each read.
        if (version == 3 && data[offset + 107] != 0) {
            Int32 dataLength = PacketBuilder.G(data[offset + 106], data[offset + 107]);
            CheckRange(data, offset + 108, dataLength);
            userDataBytes = ByteConverter.BQ(data, offset + 108, dataLength);
            Int32 position = offset + 108 + dataLength;
            CheckRange(data, position, 2);
            Int32 signatureLength = PacketBuilder.G(data[position], data[position + 1]);
            CheckRange(data, position + 2, signatureLength);
            signature = ByteConverter.BQ(data, position + 2, signatureLength);
        }
    }

    private static void CheckRange (Byte[] data, int offset, int length)
    {
        // Written as offset > data.Length - length so no sum can overflow; with data.Length 120,
        // offset 108 and length 20, 108 > 100 throws error 0.
        if (offset < 0 || length < 0 || offset > data.Length - length) {
            throw new EdiException(0, "Invalid data length in record.");
        }
    }

    // Read the virtual file header with reason from the specified data block.
    public void ParseReasonRecord (Byte[] data, int offset, int version)
    {
        // Initialize the class variables
        Reset();

        // Parse the header
        fileName = ByteConverter.Ni(data, offset + 1, 26).Trim();	// Virtual File Name
        // Offsets match the layout WriteReasonRecord emits from version 2: 1 + 26 + 6 reserved
        // puts the date at 33, and creator, code and text length follow at 101, 126 and 128.
        fileDate = ByteConverter.Ni(data, offset + 33, 8);	    // Virtual File Date
        fileTime = ByteConverter.Ni(data, offset + 41, 10);	    // Virtual File Time
        destination = ByteConverter.Ni(data, offset + 51, 25).Trim();	// Destination
        originator = ByteConverter.Ni(data, offset + 76, 25).Trim();	// Originator
        creator = ByteConverter.Ni(data, offset + 101, 25).Trim(); // Creator
        // int.Parse throws FormatException when the code or length field holds non-digit
        // characters.
        reasonCode = int.Parse(ByteConverter.Ni(data, offset + 126, 2));	// Reason code
        int textLength = int.Parse(ByteConverter.Ni(data, offset + 128, 3)); // Reason text length
        CheckRange(data, offset + 131, textLength);
        reasonText = ByteConverter.Ni(data, offset + 131, textLength);	    // Reason text

        // The tail is parsed only in version 3, when two bytes follow the reason text and the
        // second is nonzero; with text length 5 those bytes sit at offset + 136 and 137.
        if (version == 3 && offset + 131 + textLength + 1 < data.Length && data[offset + 131 + textLength + 1] != 0) {
            Int32 position = offset + 131 + textLength;
            Int32 dataLength = PacketBuilder.G(data[position], data[position + 1]);
            CheckRange(data, position + 2, dataLength);
            userDataBytes = ByteConverter.BQ(data, position + 2, dataLength);
            position += 2 + dataLength;
            CheckRange(data, position, 2);
            Int32 signatureLength = PacketBuilder.G(data[position], data[position + 1]);
            CheckRange(data, position + 2, signatureLength);
            signature = ByteConverter.BQ(data, position + 2, signatureLength);
        }
    }

    // Build the virtual file header from the send information.
    public void LoadFromRecord (SendInfo record)
    {
        // Creator, reason and signature keep their current values.
        fileName = record.dkk();	// Virtual File Name
        fileDate = record.dkR();	// Virtual File Date
        fileTime = record.dkT();	// Virtual File Time
        userData = record.dkl();	// User Data
        destination = record.dkS();	// Destination
        originator = record.dkB();	// Originator
        userDataBytes = record.dkE();	// Data
    }

    // Append the virtual file header to the packet.
    public void WriteEnvelope (PacketBuilder builder, int version, KeyMaterial certificate, Object owner, Boolean useExisting)
    {
        // "E" matches the EERP letter in OdetteHelpers.CommandName. The widths 1 + 26 + 3 + 8 + 10
        // + 8 + 25 + 25, or 1 + 26 + 9 + 6 + 6 + 8 + 25 + 25 before version 2, both give the
        // 106-byte prefix that ParseHeaderRecord reads.
        builder.r("E");
        builder.w(fileName, 26, "Virtual File Name");
        if (version >= 2) {
            builder.w("", 3, "Reserved");
            builder.w(fileDate, 8, "Virtual File Date");
            builder.w(fileTime, 10, "Virtual File Time");
        } else {
            builder.w("", 9, "Reserved");
            builder.w(fileDate, 6, "Virtual File Date");
            builder.w(fileTime, 6, "Virtual File Time");
        }
        builder.w("", 8, "User Data");
        builder.w(destination, 25, "Destination");
        builder.w(originator, 25, "Originator");
        if (version == 3) {
            // The stored user data and signature are resent unchanged, each preceded by a high and
            // a low length byte; for example, a 300-byte signature gives 1 and 44.
            if (useExisting) {
                Byte[] data = userDataBytes;
                Byte[] signatureData = signature;
                builder.M(data.Length >> 8 & 255);
                builder.M(data.Length & 255);
                builder.q(data);
                builder.M(signatureData.Length >> 8 & 255);
                builder.M(signatureData.Length & 255);
                builder.q(signatureData);
            } else if (certificate != null) {
                Byte[] data = userDataBytes;
                CmsEncoder encoder = new CmsEncoder(null, owner);
                encoder.Pr(false);
                encoder.ddB("IncludeHeaders=false");
                encoder.ddB("IncludeInternalHeaders=false");
                encoder.j(certificate);
                encoder.PF(BuildHeaderRecord(version));
                encoder.V(false);
                encoder.dTk();
                Byte[] signatureData = encoder.dSC();
                builder.M(data.Length >> 8 & 255);
                builder.M(data.Length & 255);
                builder.q(data);
                builder.M(signatureData.Length >> 8 & 255);
                builder.M(signatureData.Length & 255);
                builder.q(signatureData);
                signature = signatureData;
            } else {
                // Four zero bytes give a zero user data length and a zero signature length, and
                // both stored arrays are cleared.
                builder.q(new Byte[4]);
                userDataBytes = new Byte[0];
                signature = new Byte[0];
            }
        } else {
            // Before version 3 nothing follows the originator and both arrays are cleared, so a
            // later useExisting write sends empty data.
            userDataBytes = new Byte[0];
            signature = new Byte[0];
        }
    }

    // Append the virtual file header with reason to the packet.
    public void WriteReasonRecord (PacketBuilder builder, int version, KeyMaterial certificate, Object owner, Boolean useExisting)
    {
        // An empty creator defaults to the originator before anything is written or signed, so the
        // signed record includes it whenever reasonCode is nonzero and includeCreator is true.
        if (creator.Length == 0) {
            creator = originator;
        }
        if (reasonText == null) {
            reasonText = "";
        }
        Byte[] reasonBytes = ByteConverter.sg(reasonText);
        // "N" matches the NERP letter in CommandName. With 6 reserved characters from version 2,
        // this is the layout ParseReasonRecord reads, and the text length goes out with width 3.
        builder.r("N");
        builder.w(fileName, 26, "Virtual File Name");
        if (version >= 2) {
            builder.w("", 6, "Reserved");
            builder.w(fileDate, 8, "Virtual File Date");
            builder.w(fileTime, 10, "Virtual File Time");
        } else {
            builder.w("", 9, "Reserved");
            builder.w(fileDate, 6, "Virtual File Date");
            builder.w(fileTime, 6, "Virtual File Time");
        }
        builder.w(destination, 25, "Destination");
        builder.w(originator, 25, "Originator");
        builder.w(creator, 25, "Creator");
        builder.j(reasonCode, 2, "Reason code");
        builder.j(reasonBytes.Length, 3, "Reason text length");
        builder.q(reasonBytes);

        // for protocol version 3 append the signature
        if (version == 3) {
            // The version 3 tail is built the same way as in WriteEnvelope, signing
            // BuildHeaderRecord output when a certificate is given.
            if (useExisting) {
                Byte[] data = userDataBytes;
                Byte[] signatureData = signature;
                builder.M(data.Length >> 8 & 255);
                builder.M(data.Length & 255);
                builder.q(data);
                builder.M(signatureData.Length >> 8 & 255);
                builder.M(signatureData.Length & 255);
                builder.q(signatureData);
            } else if (certificate != null) {
                Byte[] data = userDataBytes;
                CmsEncoder encoder = new CmsEncoder(null, owner);
                encoder.Pr(false);
                encoder.ddB("IncludeHeaders=false");
                encoder.ddB("IncludeInternalHeaders=false");
                encoder.j(certificate);
                encoder.PF(BuildHeaderRecord(version));
                encoder.V(false);
                encoder.dTk();
                Byte[] signatureData = encoder.dSC();
                builder.M(data.Length >> 8 & 255);
                builder.M(data.Length & 255);
                builder.q(data);
                builder.M(signatureData.Length >> 8 & 255);
                builder.M(signatureData.Length & 255);
                builder.q(signatureData);
                signature = signatureData;
            } else {
                builder.q(new Byte[4]);
                userDataBytes = new Byte[0];
                signature = new Byte[0];
            }
        } else {
            userDataBytes = new Byte[0];
            signature = new Byte[0];
        }
    }
}
} // namespace Archiving
