using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace BigQueryConnector {
/// <summary>Models an immutable array of bytes.</summary>
[DefaultMember("Item")]
internal sealed class ImmutableBytes : IEnumerable<byte>, IEquatable<ImmutableBytes> {

  readonly byte[] data;

  /// <summary>
  /// A single shared instance is returned for every empty value.
  /// </summary>
  static readonly ImmutableBytes EmptyInstance = new ImmutableBytes(new byte[0]);
  /// <summary>
  /// Keeps the caller's array without copying it, so any later change to that array shows through
  /// this instance.
  /// </summary>
  internal static ImmutableBytes Wrap(byte[] value)
  {
    ImmutableBytes result = new ImmutableBytes(value);
    return result;
  }

  private ImmutableBytes(byte[] bytes)
  {
    data = bytes;
  }

  [SpecialName]
  public static ImmutableBytes Empty()
  {
    ImmutableBytes result = ImmutableBytes.EmptyInstance;
    return result;
  }

  /// <summary>Number of <see cref="T:byte" />s</summary>
  [SpecialName]
  public int Length()
  {
    int result = data.Length;
    return result;
  }

  /// <summary>Gets a copy of the data.</summary>
  /// <returns>A copy of the contents of the current instance.</returns>
  public byte[] ToArray()
  {
    // Returns a clone so callers cannot alter the stored bytes.
    byte[] result = (byte[])data.Clone();
    return result; // -- array of byte
  }

  /// <returns>a base 64 encoded string of the <see cref="T:ImmutableBytes" /> contents.</returns>
  /// <summary>
  ///   <para>Converts the <see cref="T:byte" />s to a Base64 encoded <see
  /// cref="T:string" />.</para>
  /// </summary>
  public string ToBase64String()
  {
    string result = Convert.ToBase64String(data);
    return result; // -- string
  }

  /// <param name="base64">Base64 encoded string of data to store in the <see
  /// cref="T:byte[]" />.</param>
  /// <returns>the newly constructed <see cref="T:ImmutableBytes" /></returns>
  /// <summary>
  ///   <para>Creates a new <see cref="T:ImmutableBytes" /> instance from a Base64
  /// encoded <see cref="T:string" />.</para>
  /// </summary>
  public static ImmutableBytes FromBase64(string base64)
  {
    // An empty string returns the shared Empty instance without decoding. Null reaches
    // Convert.FromBase64String, which throws ArgumentNullException.
    ImmutableBytes result = base64 == "" ? ImmutableBytes.Empty() : new ImmutableBytes(Convert.FromBase64String(base64));
    return result;
  }

  /// <summary>
  ///   <para>Creates a new <see cref="T:ImmutableBytes" /> instance from an array of <see
  /// cref="T:byte" />s.</para>
  /// </summary>
  /// <param name="bytes">Array of <see cref="T:byte" />s to store in the <see
  /// cref="T:byte[]" />.</param>
  /// <returns>the newly constructed <see cref="T:ImmutableBytes" />.</returns>
  public static ImmutableBytes FromValues(params byte[] bytes)
  {
    // Clones the input so later changes to the caller's array do not show through.
    ImmutableBytes result = new ImmutableBytes((byte[])bytes.Clone());
    return result;
  }

  /// <summary>
  ///   <para>Creates a new <see cref="T:ImmutableBytes" /> instance from a portion of
  /// an array of <see cref="T:byte" />s.</para>
  /// </summary>
  /// <param name="bytes">Array of <see cref="T:byte" />s to store in the <see cref="T:byte[]" />.</param>
  /// <param name="offset">The start of the portion of the array that should be
  /// stored in the <see cref="T:ImmutableBytes" /> instance.</param>
  /// <param name="count">The number of bytes to be stored in the <see cref="T:ImmutableBytes" /> instance.</param>
  /// <returns>the newly constructed <see cref="T:ImmutableBytes" /></returns>
  public static ImmutableBytes FromSegment(byte[] bytes, int offset, int count)
  {
    // Copies count bytes starting at offset. For example, a 10-byte array with offset 2 and count
    // 3 yields bytes 2, 3 and 4.
    byte[] cb = new byte[count];
    ByteArrayUtil.CopyBytes(bytes, offset, cb, 0, count);
    ImmutableBytes result = new ImmutableBytes(cb);
    return result;
  }

  /// <summary>
  ///   <para>Gets an IEnumerator{byte} for the instance.</para>
  /// </summary>
  public IEnumerator<byte> GetEnumerator()
  {
    // Enumerates the stored array directly, without copying it.
    IEnumerator<byte> result = ((IEnumerable<byte>)data).GetEnumerator();
    return result;
  }

  /// <summary>
  ///   <para>Gets an IEnumerator for the instance.</para>
  /// </summary>
  IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    IEnumerator result = GetEnumerator();
    return result;
  }

  public CodedInput CreateReader()
  {
    // Hands the stored array itself to the reader, not a copy.
    CodedInput result = new CodedInput(data);
    return result; // -- buffer reader
  }

  /// <summary>
  ///   <para>Determines whether two instances of <see cref="T:ImmutableBytes" /> are
  /// equal by performing an element by element comparison of the <see
  /// cref="T:byte" />s.</para>
  /// </summary>
  /// <param name="a">An <see cref="T:ImmutableBytes" /> instance.</param>
  /// <param name="b">An <see cref="T:ImmutableBytes" /> instance.</param>
  /// <returns>
  ///   <para>true, if the first instance contains exactly the same <see
  /// cref="T:byte" />s as the second instance.
  /// Otherwise, returns false.</para>
  /// </returns>
  public static bool operator ==(ImmutableBytes a, ImmutableBytes b)
  {
    // Same reference, including both null, counts as equal; a single null does not. Otherwise it
    // compares lengths, then each byte.
    if (object.ReferenceEquals(a, b)) {
      return true;
    }
    if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null)) {
      return false;
    }
    if (a.data.Length != b.data.Length) {
      return false;
    }
    for (int i = 0; i < a.Length(); i++) {
      if (b.data[i] != a.data[i]) {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  ///   <para>Determines whether two instances of <see cref="T:ImmutableBytes" /> are not
  /// equal by performing an element by element comparison of the <see
  /// cref="T:byte" />s.</para>
  /// </summary>
  /// <param name="a">An <see cref="T:ImmutableBytes" /> instance.</param>
  /// <param name="b">An <see cref="T:ImmutableBytes" /> instance.</param>
  /// <returns>
  ///   <para>true, if the first instance contains any
  /// different <see cref="T:byte" />s than the second
  /// instance. Otherwise, returns false.</para>
  /// </returns>
  public static bool operator !=(ImmutableBytes a, ImmutableBytes b)
  {
    bool result = !(a == b);
    return result;
  }

  /// <summary>
  ///   <para>Determines whether two instances of <see cref="T:object" /> are equal
  /// by performing an element by element comparison of the <see
  /// cref="T:byte" />s. If the value is not an <see cref="T:ImmutableBytes" />, then
  /// equality is false.</para>
  /// </summary>
  /// <param name="value">An instance of <see cref="T:object" />.</param>
  /// <returns>
  ///   <para>true, if the instance contains exactly the same <see
  /// cref="T:byte" />s as the other <see cref="T:ImmutableBytes" />. Otherwise,
  /// returns false.</para>
  /// </returns>
  public override bool Equals(object value)
  {
    // The as cast yields null for any other type, and since this is never null, that comparison is
    // false.
    bool result = this == value as ImmutableBytes;
    return result;
  }

  /// <summary>
  ///   <para>Gets a hashcode for the <see cref="T:byte" />s in the <see cref="T:ImmutableBytes" />
  /// instance.</para>
  /// </summary>
  public override int GetHashCode()
  {
    // Starts at 23 and, for each byte, multiplies by 31 and adds the byte. For {1, 2}: 23*31+1 =
    // 714, then 714*31+2 = 22136. Empty data gives 23. Equal contents always give equal hashes,
    // which matches ==.
    int num = 23;
    foreach (byte element in data) {
      num = num * 31 + element;
    }
    return num;
  }

  public bool Equals(ImmutableBytes val)
  {
    bool result = this == val;
    return result;
  }

  internal void WriteTo(CodedOutput destinationWriter)
  {
    // Always writes the whole array.
    destinationWriter.E(data, 0, data.Length);
  }

}

}
