/*
 * Keeps a store's numeric settings and counters along with two lists: MimePart messages, found by
 * a sequence number that AddMessage assigns, and LinkState links. The constructor calls Reset, so
 * Reset's values replace the field initializers, and Reset also empties both lists. Tick
 * decrements span and secondStamp, increments version, and pushes UpdateStateFlags(1) to every
 * link once span is zero or below. Advance decrements firstStamp and increments counter. CopyFrom
 * copies only the scalar settings.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting {
internal sealed class MessageStore : Asn1Base
{
  private long firstStamp = -1;
  private long secondStamp = -1;
  private long span = -1;
  private long trail = -1;
  private String name = "";
  private long counter = -1;
  private long version = -1;
  private long limit = -1;
  private int width = -1;
  private int height = -1;
  private int flagLevel = -1;
  /// <summary>
  /// Next number NextSequenceNumber hands out; Reset sets it back to 0, so numbering restarts.
  /// </summary>
  private long nextSequence = 0;
  private ObjectList2 messages = new ObjectList2();
  private ObjectList2 links = new ObjectList2();

  public MessageStore()
  {
    Reset();
  }

  public long GetFirstStamp()
  {
    long result = firstStamp;
    return result;
  }

  public String GetName()
  {
    String result = name;
    return result;
  }

  public long GetSecondStamp()
  {
    long result = secondStamp;
    return result;
  }

  public int GetFlagLevel()
  {
    int result = flagLevel;
    return result;
  }

  public long GetCounter()
  {
    long result = counter;
    return result;
  }

  public long GetVersion()
  {
    long result = version;
    return result;
  }

  public long GetLimit()
  {
    long result = limit;
    return result;
  }

  public long GetSpan()
  {
    long result = span;
    return result;
  }

  public int GetWidth()
  {
    int result = width;
    return result;
  }

  public int GetHeight()
  {
    int result = height;
    return result;
  }

  public void SetFirstStamp(long value)
  {
    firstStamp = value;
  }

  public void SetName(String value)
  {
    name = value;
  }

  public void SetSecondStamp(long value)
  {
    secondStamp = value;
  }

  public void SetFlagLevel(int value)
  {
    flagLevel = value;
  }

  public void SetCounter(long value)
  {
    counter = value;
  }

  public void SetLimit(long value)
  {
    limit = value;
  }

  public void SetSpan(long value)
  {
    span = value;
  }

  public void SetTrail(long value)
  {
    trail = value;
  }

  public void SetWidth(int value)
  {
    width = value;
  }

  public void SetHeight(int value)
  {
    height = value;
  }

  /// <summary>
  /// Copies scalar settings only; messages, links and nextSequence stay this store's own.
  /// </summary>
  public void CopyFrom(MessageStore other)
  {
    firstStamp = other.firstStamp;
    secondStamp = other.secondStamp;
    span = other.span;
    trail = other.trail;
    name = other.name;
    counter = other.counter;
    version = other.version;
    limit = other.limit;
    width = other.width;
    height = other.height;
    flagLevel = other.flagLevel;
  }

  public void Reset()
  {
    firstStamp = 2014;
    secondStamp = 2014;
    span = -1;
    trail = -1;
    name = "";
    counter = 0;
    version = 0;
    limit = 262144;
    width = -1;
    height = -1;
    flagLevel = -1;
    nextSequence = 0;
    messages.Clear();
    links.Clear();
  }

  /// <summary>
  /// Reset leaves span at -1, so unless SetSpan ran first, the first Tick makes it -2 and updates
  /// the links at once. With span set to 1, one Tick reaches 0 and updates them, and every later
  /// Tick does so again.
  /// </summary>
  public void Tick()
  {
    span--;
    secondStamp--;
    version++;

    if (span <= 0)
    {
      for (int index = 0; (index < links.Count); index++)
        GetLink(index).UpdateStateFlags(1);
    }
  }

  public void Advance()
  {
    firstStamp--;
    counter++;
  }

  /// <summary>
  /// Returns the current number and then advances it; at long.MaxValue it wraps to 0, so numbers
  /// repeat only after a wrap.
  /// </summary>
  public long NextSequenceNumber()
  {
    long result = nextSequence;

    if (nextSequence >= long.MaxValue)
      nextSequence = 0;
    else
      nextSequence++;

    return result;
  }

  /// <summary>
  /// Replaces any sequence the message already had, so FindMessage and RemoveMessage see the number
  /// given here.
  /// </summary>
  public void AddMessage(MimePart message)
  {
    message.SetSequence(NextSequenceNumber());
    messages.Add(message);
  }

  /// <summary>
  /// An unknown sequence does nothing; only the first message with a matching sequence is removed.
  /// </summary>
  public void RemoveMessage(long sequence)
  {
    MimePart message = FindMessage(sequence);

    if (message == null)
      return;

    messages.Remove(message);
  }

  public MimePart FindMessage(long sequence)
  {
    for (int index = 0; (index < messages.Count); index++)
    {
      MimePart message = (MimePart)messages[index];

      if (message.GetSequence() == sequence)
        return message;
    }

    return null;
  }

  public void AddLink(LinkState link)
  {
    links.Add(link);
  }

  public void RemoveLink(LinkState link)
  {
    links.Remove(link);
  }

  public int GetLinkCount()
  {
    int result = links.Count;
    return result;
  }

  public LinkState GetLink(int index)
  {
    LinkState result = (LinkState)(links[index]);
    return result;
  }

  /// <summary>
  /// Matches on each link's UnsettledLimit() and returns the first match in list order, or null
  /// when none matches.
  /// </summary>
  public LinkState FindLink(long value)
  {
    for (int index = 0; (index < links.Count); index++)
    {
      LinkState link = (LinkState)(links[index]);

      if (link.UnsettledLimit() == value)
        return link;
    }

    return null;
  }
}

}
