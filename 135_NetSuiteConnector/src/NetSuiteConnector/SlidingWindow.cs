/*
 * Buffers a stream in a fixed byte array and moves a cursor through it while keeping history
 * behind the cursor and lookahead in front. Callers Resize to allocate the array, SetInput, then
 * Reset to load the first block. MoveNext advances the cursor; once it passes positionLimit, old
 * bytes are shifted out and the array is refilled. Position and Available are relative to
 * WindowStart, so WindowStart + Position is the array index of the current byte.
 */
using System.IO;

namespace NetSuiteConnector
{
  internal class SlidingWindow
  {
    private Stream stream;
    private uint positionLimit;
    private bool streamEnded;
    private uint lastSafePosition;
    
    public uint WindowStart;
    public uint WindowSize;
    public uint Position;
    private uint keepBefore;
    private uint keepAfter;
    public uint Available;
    
    public byte[] buffer = null;

    public void Shift()
    {
      // Keeps keepBefore bytes, plus one when possible, behind the cursor. Example: WindowStart
      // 1000, Position 3700 and keepBefore 4096 give offset 603. The bytes move to the front and
      // WindowStart drops to 397, so the current byte now sits at index 4097.
      uint offset = WindowStart + Position - keepBefore;
      if(offset != 0)
      {
        offset--;
      }
      uint count = WindowStart + Available - offset;
      for(uint i = 0;i < count;i++)
      {
        buffer[i] = buffer[offset + i];
      }
      WindowStart -= offset;
    }
    
    public virtual void Fill()
    {
      if(streamEnded)
      {
        return;
      }
      
      while(true)
      {
        int size = 0 - (int) WindowStart + (int) WindowSize - (int) Available;
        
        if(size == 0)
        {
          break;
        }
        
        int read = stream.Read(buffer, (int)(WindowStart + Available), size);
        
        if(read == 0)
        {
          // At end of input the cursor may reach the last loaded byte, but never an index beyond
          // lastSafePosition.
          positionLimit = Available;
        
          uint end = WindowStart + positionLimit;

          if(end > lastSafePosition) 
          {
            positionLimit = lastSafePosition - WindowStart;
          }

          streamEnded = true;

          break;
        }
        
        Available += (uint) read;

        // positionLimit moves only once keepAfter bytes of lookahead exist past Position, so
        // MoveNext refills before the lookahead runs short.
        if(Available >= Position + keepAfter)
        {
          positionLimit = Available - keepAfter;
        }
      }
    }

    private void Free() 
    {
      buffer = null;
    }
    
    public void Resize(uint sizeBefore, uint sizeAfter, uint reserve)
    {
      keepBefore = sizeBefore;
      keepAfter = sizeAfter;
      
      // Example: Resize(4096, 273, 512) allocates 4881 bytes and sets lastSafePosition to 4608. If
      // the size is unchanged, the existing array is reused.
      uint size = sizeBefore + sizeAfter + reserve;
      
      if(buffer == null || WindowSize != size) 
      {
        Free();
        WindowSize = size;
        buffer = new byte[WindowSize];
      }

      lastSafePosition = WindowSize - sizeAfter;
    }
    
    public void SetInput(Stream input) 
    {
      stream = input;
    }
    
    public void ReleaseInput()
    {
      stream = null;
    }
    
    public void Reset()
    {
      WindowStart = 0;
      Position = 0;
      Available = 0;
      streamEnded = false;
      Fill();
    }
    
    public void MoveNext() 
    {
      Position++;
      
      if(Position > positionLimit) 
      {
        uint end = WindowStart + Position;
      
        if(end > lastSafePosition) 
        {
          Shift();
        }
        Fill();
      }
    }
    
    public byte GetByte(int index) 
    {
      return buffer[WindowStart + Position + index];
    }
    
    public uint GetMatchLength(int index, uint distance, uint limit)
    {
      if(streamEnded)
      {
        if(Position + index + limit > Available)
        {
          limit = Available - (uint)(Position + index);
        }
      }
      
      // With the increment, a distance of 0 compares each byte with the one just before it, and
      // the count stops at limit or at the first mismatch.
      distance++;
      uint start = WindowStart + Position + (uint) index;
      uint length = 0;
      
      while(length < limit && buffer[start + length] == buffer[start + length - distance])
      {
        length++;
      }
      
      return length;
    }
    
    public uint GetAvailable()
    {
      return Available - Position;
    }
    
    public void Skip(int count)
    {
      // All four values shift by count together, so WindowStart + Position still indexes the same
      // byte.
      WindowStart += (uint)count;
      positionLimit -= (uint)count;
      Position -= (uint)count;
      Available -= (uint)count;
    }
  }
}
