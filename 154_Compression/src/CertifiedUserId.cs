/*
 * Holds a user ID packet together with one primary signature and a list of further certifications.
 * Each added certification gets a state byte and an empty note at the same index, so the three
 * lists stay aligned. SetCertification keeps the newer signature as the primary one and files an
 * older incoming packet under certifications instead. The encode and get accessors read from the
 * primary signature and fall back to fixed output or zero when it is empty. VerifyUserId moves the
 * state to 2 after a successful check against a key, or to 4 when there is no signature.
 */
using System;

namespace Compression
{
  /// <summary>
  /// Encapsulates an OpenPGP UID as defined in RFC 4880
  /// </summary>
  internal sealed class CertifiedUserId : AmqpEndpoint, System.ICloneable
  {
    /// <summary>
    /// Set to 1 by the constructor and SetUserId, to 2 or 4 by VerifyUserId, and to the caller's
    /// value by SetCertification.
    /// </summary>
    private  int state;
    private  SpanBlock userId = new SpanBlock();
    private  SignaturePacket signature = new SignaturePacket();
    private  HeaderCollection certifications = new HeaderCollection();
    /// <summary>
    /// One state byte for each entry in certifications, appended at the same time by
    /// AddCertification.
    /// </summary>
    private  TextBuffer certificationStates = new TextBuffer();
    /// <summary>
    /// Receives an empty entry for each added certification, as a third list parallel to
    /// certifications.
    /// </summary>
    private  CertificateInfo certificationNotes = new CertificateInfo();
    private  TextBuffer extraData = new TextBuffer();

    public CertifiedUserId()
    {
      state = 1;
      ((Packet) signature).Reset();
    }

    public void SetUserId(SpanBlock value)
    {
      // Uses the value's GetBody, which first rebuilds the body from the value's fields if that
      // value is in buffering state.
      userId.Append(((Packet) value).GetBody(), value.GetLength());
      state = 1;
    }

    public SpanBlock GetUserId()
    {
      return userId;
    }

    public string GetUserIdText()
    {
      return userId.a();
    }

    public uint GetCreationTime()
    {
      // Zero when there is no primary signature; otherwise the signature's GetKeyExpirationTime
      // result, cast through int to uint.
      return (uint) (!BlockFactory.IsEmpty(signature) ? (int) signature.GetKeyExpirationTime() : 0);
    }

    public void EncodeSignature(TextBuffer output)
    {
      if (!BlockFactory.IsEmpty(signature))
      {
        signature.CopyPreferredSymmetricAlgorithms(output);
      }
      else
      {
        // Without a primary signature, writes a fixed value taken from ERR.
        output.T(ERR.c());
      }
    }

    public void EncodeCreation(TextBuffer output)
    {
      if (!BlockFactory.IsEmpty(signature))
      {
        signature.CopyPreferredHashAlgorithms(output);
      }
      else
      {
        output.T(ERR.a());
      }
    }

    public void EncodeHeader(TextBuffer output)
    {
      if (!BlockFactory.IsEmpty(signature))
      {
        signature.CopyKeyId(output);
      }
      else
      {
        // Without a primary signature, passes KeyAlgorithmData.PublicKeyAlgorithms with a count of
        // 4.
        output.e(KeyAlgorithmData.PublicKeyAlgorithms, 4);
      }
    }

    public int GetKeyExpiration()
    {
      return !BlockFactory.IsEmpty(signature) ? signature.GetKeyFlags() : 0;
    }

    public int GetSignatureExpiration()
    {
      return !BlockFactory.IsEmpty(signature) ? signature.GetFeatures() : 0;
    }

    public bool HasSignature()
    {
      return !BlockFactory.IsEmpty(signature) && signature.HasKeyFlags();
    }

    public void SetCertification(SignaturePacket certification, int newState)
    {
      // A primary that is strictly newer stays in place, the incoming packet becomes an extra
      // certification, and the state field is left unchanged. Example: primary created at 200,
      // incoming at 100, so AddCertification runs.
      if (!BlockFactory.IsEmpty(signature) && IsNewerThan(certification))
      {
        AddCertification(certification, newState);
        return;
      }
      state = newState;
      // Reached when there is no primary or the incoming packet is not older; equal creation times
      // land here too.
      signature.Append(certification.GetBody(), ((Packet) certification).GetLength());
    }

    public void AddCertification(SignaturePacket certification, int newState)
    {
      // Builds a separate packet from the caller's body bytes instead of storing the caller's
      // object.
      SignaturePacket copy = new SignaturePacket();
      copy.Append(certification.GetBody(), ((Packet) certification).GetLength());
      certifications.Add(copy);
      // Only the low 8 bits of newState are kept, so 260 is stored as 4.
      certificationStates.s((byte) (newState & 255));
      certificationNotes.B("");
    }

    public bool IsNewerThanUserId(CertifiedUserId other)
    {
      return IsNewerThan(other.signature);
    }

    public bool IsNewerThan(SignaturePacket other)
    {
      // Without a primary signature this object is never newer, even when other is also empty.
      if (BlockFactory.IsEmpty(signature))
      {
        return false;
      }
      if (BlockFactory.IsEmpty(other))
      {
        return true;
      }
      return signature.GetCreationTime() > other.GetCreationTime();
    }

    public void CollectPackets(HeaderCollection packets)
    {
      if (!BlockFactory.IsEmpty(signature))
      {
        packets.Add(signature);
      }
      for (int index = 0; index < certifications.Count; index++)
      {
        Packet certification = (Packet) certifications[index];
        packets.Add(certification);
      }
    }

    public void VerifyUserId(PublicKeyPacket key)
    {
      // States 2 and 4 are final, so a repeated call does nothing.
      if (state != 2 && state != 4)
      {
        if (BlockFactory.IsEmpty(signature))
        {
          state = 4;
        }
        else
        {
          // A failed check throws and leaves the state as it was.
          if (!signature.VerifyPacket(key, userId))
          {
            throw new PgpException(119, "UserId signature is not valid.");
          }
          state = 2;
        }
      }
    }

    public override object Clone()
    {
      CertifiedUserId copy = new CertifiedUserId();
      copy.SetUserId(userId);
      copy.SetCertification(signature, state);
      for (int index = 0; index < certifications.Count; index++)
      {
        SignaturePacket certification = new SignaturePacket();
        SignaturePacket source = (SignaturePacket) certifications[index];
        certification.Append(source.GetBody(), ((Packet) source).GetLength());
        copy.certifications.Add(certification);
      }
      // State bytes are copied in one call, while notes are copied entry by entry below.
      copy.certificationStates.v(certificationStates.w(), certificationStates.a());
      for (int index = 0; index < certificationNotes.a(); index++)
      {
        copy.certificationNotes.X(certificationNotes.w(index), certificationNotes.r(index));
      }
      copy.extraData.v(extraData.w(), extraData.a());
      return copy;
    }
  }
}
