/*
 * Keeps a session's counters and settings plus two lists: subscriber messages keyed by a sequence
 * number, and LinkState tracks. Reset restores the defaults and empties both lists. Advance and
 * ConsumeStart step the counters, and once the deadline falls to zero or below, each Advance
 * pushes a state-flag update to every track.
 */
namespace DataProvider
{
internal sealed class SessionState : BaseComponent
{
   // General attributes...

private long startMarker = -1L;
private long cursor = -1L;
private long deadline = -1L;
private long pending = -1L;
private string label = "";
private long retries = -1L;
private long ticks = -1L;
private long capacity = -1L;
private int mode = -1;
private int priority = -1;
private int version = -1;
private long sequence = 0;

// Subscriber index...

private ItemList subscribers = new ItemList();

// Track index...

private ItemList tracks = new ItemList();

	public SessionState()
	{
// Reset overwrites every field initializer above, so the real defaults are the ones set in Reset.
Reset();

	}

        #region Property get

public long GetStartMarker()
{
return startMarker;
}

public string GetLabel()
{
return label;
}

public long GetCursor()
{
return cursor;
}

public int GetVersion()
{
return version;
}

public long GetRetries()
{
return retries;
}

public long GetTicks()
{
return ticks;
}

public long GetCapacity()
{
return capacity;
}

public long GetDeadline()
{
return deadline;
}

public int GetMode()
{
return mode;
}

public int GetPriority()
{
return priority;
}

	#endregion
	#region Property set

public void SetStartMarker(long a)
{
startMarker = a;
}

public void SetLabel(string a)
{
label = a;
}

public void SetCursor(long a)
{
cursor = a;
}

public void SetVersion(int a)
{
version = a;
}

public void SetRetries(long a)
{
retries = a;
}

public void SetCapacity(long a)
{
capacity = a;
}

public void SetDeadline(long a)
{
deadline = a;
}

public void SetPending(long a)
{
pending = a;
}

public void SetMode(int a)
{
mode = a;
}

public void SetPriority(int a)
{
priority = a;
}

/// <summary>
/// Only the scalar attributes are copied; the sequence counter and both lists keep this instance's
/// values.
/// </summary>
public void CopyFrom(SessionState a)
{
  startMarker = a.startMarker;
  cursor = a.cursor;
  deadline = a.deadline;
  pending = a.pending;
  label = a.label;
  retries = a.retries;
  ticks = a.ticks;
  capacity = a.capacity;
  mode = a.mode;
  priority = a.priority;
  version = a.version;
}

	#endregion
public void Reset()
{
// General attributes...

startMarker = 2014;
cursor = 2014;
deadline = -1;
pending = -1;
label = "";
retries = 0;
ticks = 0;
capacity = 262144;
mode = -1;
priority = -1;
version = -1;
sequence = 0;

// Clear subscriber index...

subscribers.Clear();

// Clear track index...

tracks.Clear();

}

/// <summary>
/// With deadline at 1, one call takes it to 0 and updates every track, and each later call repeats
/// the update until SetDeadline or Reset raises the deadline.
/// </summary>
public void Advance()
{
deadline--;
cursor--;
ticks++;

// Update track state flags once the deadline is used up...

if (deadline <= 0)
{
  for (int a = 0; a < tracks.Count; a++)
  {
  GetTrack(a).UpdateStateFlags(1);
  }
}

}

public void ConsumeStart()
{
startMarker--;
retries++;
}

/// <summary>
/// Returns the value before incrementing, so the first call after Reset gives 0; at long.MaxValue
/// the counter wraps to 0.
/// </summary>
public long NextSequence()
{
long a;

a = sequence;
if (sequence < long.MaxValue)
  sequence++;
else
  sequence = 0;

return a;
}

public void Subscribe(Message a)
{
// Assign unique sequence number...

a.SetMessageSize(NextSequence());

// Add subscriber...

subscribers.Add(a);
}

public void Unsubscribe(long a)
{
Message b;

// Find subscriber...

b = FindSubscriber(a);
// An unknown number is ignored.
if (b == null)
  return;

// Remove subscriber...

subscribers.Remove(b);
}

public Message FindSubscriber(long a)
{
// Loop over subscribers searching for the number...

for (int i = 0; i < subscribers.Count; i++)
{
  Message b = (Message) subscribers[i];
  // Subscribe stores the sequence number through SetMessageSize, so the lookup compares
  // MessageSize, and the first match wins.
  if (b.MessageSize() == a)
    return b;
}

return null;
}

public void AddTrack(LinkState a)
{
tracks.Add(a);
}

public void RemoveTrack(LinkState a)
{
tracks.Remove(a);
}

public int GetTrackCount()
{
return tracks.Count;
}

public LinkState GetTrack(int a)
{
return (LinkState) tracks[a];
}

public LinkState FindTrack(long a)
{
// Loop over tracks searching for the delivery id...

for (int i = 0; i < tracks.Count; i++)
{
  LinkState b = (LinkState) tracks[i];
  // The first track whose last delivery id matches is returned.
  if (b.LastDeliveryId() == a)
    return b;
}

return null;
}
}
}
