/*
 * Provides a byte-per-slot heap in a char array and a unit-based sub-allocator over it, along with
 * typed views into that heap, a multi-source byte reader, a three-key cipher state and a ZIP entry
 * record. SubAllocator owns the HeapMemory and hands out Pointer objects. State, StatePointer and
 * BlockNode reinterpret those same addresses, so every view of an address reads and writes the
 * same slots. Free blocks are threaded through the heap itself: each free block's first four slots
 * hold a stamp and the next four hold the next block's address. StartSubAllocator must run before
 * InitSubAllocator, and both must run before any allocation, because Init reads HeapStart and the
 * size that Start sets.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using Hxw80L;
using Upu5ZJ;
using AWKy5J;

namespace Compression
{
	/// <summary>
	/// Six-slot record view at Address. The symbol is in slot 0, the frequency in slot 1 and a
	/// four-byte successor address in slots 2 to 5. It keeps no copy of these values, so two States
	/// at one address see each other's writes at once.
	/// </summary>
	internal sealed class State
	{
		private HeapMemory memory;

		internal int Address;

		public State(HeapMemory heap, int address)
		{
			memory = heap;
			Address = address;
		}

		public State Copy()
		{
			State copy = new State(memory, Address);
			return copy;
		}

		public short GetSymbol()
		{
			// The cast through char keeps all 16 bits of the stored value, so a negative short
			// written by SetSymbol reads back unchanged.
			short symbol = (short)memory.GetChar(Address);
			return symbol;
		}

		public void SetSymbol(short symbol)
		{
			memory.SetChar(Address, (char)symbol);
		}

		public short GetFreq()
		{
			short freq = (short)memory.GetChar(Address + 1);
			return freq;
		}

		public void SetFreq(short freq)
		{
			memory.SetChar(Address + 1, (char)freq);
		}

		public void IncFreq(short delta)
		{
			SetFreq((short)(GetFreq() + delta));
		}

		public Pointer GetSuccessor()
		{
			// The successor is a little-endian four-byte address, and 0 means none. Heap addresses
			// start at HeapMemory.BaseOffset, which is above zero, so 0 never collides with a real
			// record.
			int address = (int)memory.GetInt(Address + 2);
			Pointer successor;
			bool isSet = !(address == 0);
			if (!isSet)
			{
				successor = null;
			}
			else
			{
				successor = new Pointer(memory, address);
			}
			return successor;
		}

		public void SetSuccessor(Pointer successor)
		{
			// Writing null stores 0, which GetSuccessor turns back into null.
			memory.SetInt(Address + 2, successor == null ? 0 : successor.GetAddress());
		}

		public StatePointer ToStatePointer()
		{
			StatePointer pointer = new StatePointer(memory, Address);
			return pointer;
		}
	}

	/// <summary>
	/// Detached snapshot of a State's three fields in managed memory. Edits do not reach the heap
	/// until StatePointer.SetValues writes them back.
	/// </summary>
	internal sealed class StateRef
	{
		public Pointer Successor;

		public short Symbol;

		public short Freq;

		public StateRef()
		{
		}

		public StateRef(State state)
		{
			Successor = state.GetSuccessor();
			Symbol = state.GetSymbol();
			Freq = state.GetFreq();
		}

		public StateRef Copy()
		{
			StateRef copy = new StateRef();
			copy.Symbol = Symbol;
			copy.Freq = Freq;
			// Successor gets a new Pointer, so moving the copy's successor address leaves the
			// original snapshot's address alone.
			copy.Successor = Successor == null ? null : Successor.Copy();
			return copy;
		}
	}

	/// <summary>
	/// Heap plus address pair, where the address is in heap coordinates rather than a raw array
	/// index. IncAddress is virtual so StatePointer can step in whole records instead of slots.
	/// </summary>
	internal class Pointer
	{
		public HeapMemory Memory;

		public int Address;

		public Pointer(HeapMemory heap, int address)
		{
			Memory = heap;
			Address = address;
		}

		public int GetAddress()
		{
			int address = Address;
			return address;
		}

		public void SetAddress(int address)
		{
			Address = address;
		}

		public virtual void IncAddress(int delta)
		{
			Address += delta;
		}

		public char GetChar()
		{
			char value = Memory.GetChar(Address);
			return value;
		}

		public void SetChar(char value)
		{
			Memory.SetChar(Address, value);
		}

		public Pointer Copy()
		{
			Pointer copy = new Pointer(Memory, Address);
			return copy;
		}

		/// <summary>
		/// These converters only wrap the same heap and address in another view type. No data is
		/// moved.
		/// </summary>
		public static Seu ToBlock(Pointer pointer)
		{
			Seu block = new Seu(pointer.Memory, pointer.Address);
			return block;
		}

		/// <summary>
		/// A null pointer gives a null StatePointer instead of an exception.
		/// </summary>
		public static StatePointer ToStatePointer(Pointer pointer)
		{
			StatePointer result;
			bool isSet = !(pointer == null);
			if (!isSet)
			{
				result = null;
			}
			else
			{
				result = new StatePointer(pointer.Memory, pointer.Address);
			}
			return result;
		}

		public static BlockNode ToBlockNode(Pointer pointer)
		{
			BlockNode node = new BlockNode(pointer.Memory, pointer.Address);
			return node;
		}
	}

	/// <summary>
	/// Points into an array of six-slot State records. The cached state must track Address so that
	/// the field accessors always act on the record currently pointed at.
	/// </summary>
	internal sealed class StatePointer : Pointer
	{
		private State state = null;

		public StatePointer(HeapMemory heap, int address)
			: base(heap, address)
		{
			state = new State(heap, address);
		}

		public State GetState(int index)
		{
			// Record index i lies i * 6 slots away, so index 2 from address A is the record at A +
			// 12.
			State result = new State(Memory, Address + index * 6);
			return result;
		}

		/// <summary>
		/// The target record is written field by field through a fresh view. Value may sit anywhere
		/// in the same heap.
		/// </summary>
		public void SetState(int index, State value)
		{
			State target = new State(Memory, Address + index * 6);
			target.SetFreq(value.GetFreq());
			target.SetSymbol(value.GetSymbol());
			target.SetSuccessor(value.GetSuccessor());
		}

		public short GetSymbol()
		{
			short symbol = state.GetSymbol();
			return symbol;
		}

		public void SetSymbol(short symbol)
		{
			state.SetSymbol(symbol);
		}

		public short GetFreq()
		{
			short freq = state.GetFreq();
			return freq;
		}

		/// <summary>
		/// Returns the written value so a caller can use the assignment in an expression.
		/// </summary>
		public short SetFreq(short freq)
		{
			state.SetFreq(freq);
			return freq;
		}

		public void IncFreq(short delta)
		{
			this.SetFreq((short)(this.GetFreq() + delta));
		}

		public StateRef GetStateRef()
		{
			StateRef result = new StateRef(state);
			return result;
		}

		public void SetValues(StateRef value)
		{
			state.SetFreq(value.Freq);
			state.SetSymbol(value.Symbol);
			state.SetSuccessor(value.Successor);
		}

		public Pointer GetSuccessor()
		{
			Pointer successor = state.GetSuccessor();
			return successor;
		}

		public Pointer SetSuccessor(Pointer successor)
		{
			state.SetSuccessor(successor);
			return successor;
		}

		/// <summary>
		/// Moves this pointer itself and returns it, so a caller that must keep its position should
		/// call Duplicate first.
		/// </summary>
		public StatePointer Next()
		{
			Address += 6;
			state.Address = Address;
			return this;
		}

		/// <summary>
		/// Has the same net effect as Next in reverse, but replaces the cached State instead of
		/// moving it.
		/// </summary>
		public StatePointer Previous()
		{
			Address -= 6;
			state = new State(Memory, Address);
			return this;
		}

		/// <summary>
		/// Count is in records, not slots: a count of 3 advances 18 slots, and a negative count
		/// moves back.
		/// </summary>
		public override void IncAddress(int count)
		{
			Address += count * 6;
			state.Address = Address;
		}

		/// <summary>
		/// Duplicate and Offset both return independent pointers, so stepping them leaves this one
		/// unchanged.
		/// </summary>
		public StatePointer Duplicate()
		{
			StatePointer copy = new StatePointer(Memory, Address);
			return copy;
		}

		public StatePointer Offset(int index)
		{
			StatePointer result = new StatePointer(Memory, Address + index * 6);
			return result;
		}

		public static Pointer ToPointer(StatePointer pointer)
		{
			Pointer result = new Pointer(pointer.Memory, pointer.Address);
			return result;
		}
	}

	internal sealed class SubRange
	{
		public long LowCount;

		public long HighCount;

		public long Scale;

		public SubRange()
		{
		}
	}

	/// <summary>
	/// Hands out 12-byte units from one heap. LoUnit grows upward from UnitsStart and HiUnit
	/// shrinks downward for single-unit contexts. The span between model.czr and UnitsStart can be
	/// cut from its top when both fail. Freed blocks wait in IndexCount size-class lists.
	/// </summary>
	internal sealed class SubAllocator
	{
		public static int N1 = 4;

		public static int N2 = 4;

		public static int N3 = 4;

		/// <summary>
		/// Integer division gives (131 - 4 - 8 - 12) / 4 = 26, so IndexCount is 38. Static
		/// initializers run once in text order, so assigning N1 to N3 later changes neither N4 nor
		/// IndexCount.
		/// </summary>
		public static int N4 = (131 - N1 - 2 * N2 - 3 * N3) / 4;

		public static int UnitSize = 12;

		public static int IndexCount = N1 + N2 + N3 + N4;

		public HeapMemory Heap;

		private Sev model;

		public long GlueCount;

		public Pointer HeapStart;

		public Pointer UnitsStart;

		public Pointer LoUnit;

		public Pointer HiUnit;

		private int subAllocatorSize = 0;

		/// <summary>
		/// An n-unit request looks up class Units2Indx[n - 1]. The block actually handed out or
		/// freed for that class is Indx2Units[class] units long. The 128 entries cover requests of
		/// 1 to 128 units.
		/// </summary>
		public short[] Indx2Units = new short[SubAllocator.IndexCount];

		public short[] Units2Indx = new short[128];

		/// <summary>
		/// Each list head is a field-backed BlockNode whose stamp counts the blocks in its list.
		/// The real blocks live in the heap.
		/// </summary>
		public BlockNode[] FreeList = new BlockNode[SubAllocator.IndexCount];

		public SubAllocator(Sev owner)
		{
			model = owner;
		}

		private void StopSubAllocator()
		{
			// Does nothing when no heap was ever sized. Pointers made earlier keep referring to
			// the old heap object.
			bool stopped = subAllocatorSize <= 0;
			if (!stopped)
			{
				subAllocatorSize = 0;
				bool noHeap = Heap == null;
				if (!noHeap)
				{
					Heap = null;
				}
			}
		}

		private long UnitsToBytes(int units)
		{
			// Twelve bytes per unit, masked to 32 bits: 3 units give 24 + 12 = 36 bytes.
			long bytes = 4294967295L & 8 * units + 4 * units;
			return bytes;
		}

		/// <summary>
		/// Keeps the first Indx2Units[newIndex] units at block and returns the rest to the free
		/// lists. When the rest is not an exact class size, a piece of the next smaller class is
		/// freed first and the leftover is freed after it.
		/// </summary>
		private void SplitBlock(Pointer block, int oldIndex, int newIndex)
		{
			int index;
			int units;
			int unitsDiff = Indx2Units[oldIndex] - Indx2Units[newIndex];
			Pointer pointer = block.Copy();
			// The freed remainder starts right after the kept part, for example 2 kept units put
			// it 24 bytes past block.
			pointer.SetAddress((int)(block.GetAddress() + UnitsToBytes(Indx2Units[newIndex])));
			index = Units2Indx[unitsDiff - 1];
			bool exact = Indx2Units[index] == unitsDiff;
			if (!exact)
			{
				units = Indx2Units[index = index - 1];
				FreeList[index].Insert(pointer, units);
				pointer.IncAddress((int)UnitsToBytes(units));
				unitsDiff -= units;
			}
			FreeList[Units2Indx[unitsDiff - 1]].Insert(pointer, unitsDiff);
		}

		public long GetUsedMemory()
		{
			// Heap size minus the untouched gap between LoUnit and HiUnit, minus the span below
			// UnitsStart, minus every listed free block. With a 1 MiB heap, a 1000-byte gap, a
			// 131128-byte span and no free blocks, this gives 916448.
			long used = subAllocatorSize - (HiUnit.Address - LoUnit.Address) - (UnitsStart.Address - model.czr.Address);
			for (long i = 0L; i < SubAllocator.IndexCount; i++)
			{
				used -= SubAllocator.UnitSize * Indx2Units[(int)i] * FreeList[(int)i].GetStamp();
			}
			return used;
		}

		/// <summary>
		/// Defragments the heap. Every listed free block is merged with the directly following
		/// blocks whose stamp's low 16 bits are all ones, and the results are chained from the
		/// heap's end block. The chain is then cut back into class-sized pieces and put back on the
		/// lists.
		/// </summary>
		private void GlueFreeBlocks()
		{
			int index;
			int units;
			int size;
			Seu head = this.Heap.GetEndBlock();
			Seu block;
			Seu last;
			Seu next;
			Seu tail;
			bool same = LoUnit.GetAddress() == HiUnit.GetAddress();
			if (!same)
			{
				// Zeroing the first slot at LoUnit stops the stamp test below from reading the
				// unused gap's first word as a free block.
				LoUnit.SetChar('\0');
			}
			// The end block lies in the extra slots past the allocator's size, so chaining from it
			// never overwrites allocator memory.
			last = new Seu(head.Memory, head.Address);
			last.SetNext(null);
			for (index = 0; index < SubAllocator.IndexCount; index++)
			{
				while (FreeList[index].IsAvailable())
				{
					block = Pointer.ToBlock(FreeList[index].Remove());
					bool empty = block.F() == 0L;
					if (!empty)
					{
						int start = block.Address;
						while (true)
						{
							// The neighbour's address is found from block.F() in 12-byte units,
							// counted from the block's start.
							next = new Seu(block.Memory, (int)(start + block.F() * 12L));
							bool free = (next.GetStamp() & 65535L) == 65535L;
							if (!free)
							{
								break;
							}
							block.S(block.F() + next.F());
							next.S(0L);
						}
						last.InsertAt(block);
						last = new Seu(block.Memory, block.Address);
					}
				}
			}
			// Second pass: while more than 128 remain, each chained block gives up 128-unit pieces
			// to the largest list. The remainder then goes to the list of its class.
			while (head.IsAvailable())
			{
				block = Pointer.ToBlock(head.Remove());
				size = (int)block.F();
				bool empty = size == 0;
				if (!empty)
				{
					while (size > 128)
					{
						FreeList[SubAllocator.IndexCount - 1].Insert(Seu.J(block), 128);
						size -= 128;
						block = new Seu(block.Memory, block.H(128));
					}
					index = Units2Indx[size - 1];
					bool exact = Indx2Units[index] == size;
					// A remainder that is not an exact class size drops to the next smaller class,
					// and the units past it are freed separately as a tail.
					if (!exact)
					{
						units = size - Indx2Units[index = index - 1];
						tail = new Seu(block.Memory, block.Address);
						tail.H(size - units);
						FreeList[units - 1].Insert(BlockNode.ToPointer(tail), units);
					}
					FreeList[index].Insert(BlockNode.ToPointer(block), Indx2Units[index]);
				}
			}
			// After a glue, AllocUnitsRare only glues again once this counter has been decremented
			// back to zero. Each decrement is one fallback to the span below UnitsStart.
			GlueCount = 8192L;
		}

		/// <summary>
		/// Requires StartSubAllocator first. It replaces every list head, forgetting all earlier
		/// free blocks, and resets the layout. The span below UnitsStart begins at HeapStart, which
		/// becomes model.czr.
		/// </summary>
		public void InitSubAllocator()
		{
			for (int i = 0; i < FreeList.Length; i++)
			{
				FreeList[i] = new BlockNode();
			}
			int diff;
			model.czr = HeapStart.Copy();
			HiUnit = new Pointer(this.Heap, HeapStart.GetAddress() + subAllocatorSize);
			// Reserves about seven eighths of the heap, rounded to whole units, for units. For
			// 1048576 bytes: 1048576 / 8 / 12 = 10922, times 7 is 76454, and times 12 is 917448,
			// leaving 131128 bytes below UnitsStart.
			diff = SubAllocator.UnitSize * (subAllocatorSize / 8 / SubAllocator.UnitSize * 7);
			UnitsStart = new Pointer(this.Heap, HiUnit.GetAddress() - diff);
			LoUnit = UnitsStart.Copy();
			GlueCount = 0L;
		}

		/// <summary>
		/// The size is in MiB, so 16 becomes 16777216 bytes. Values of 2048 or more overflow the
		/// int shift.
		/// </summary>
		public bool StartSubAllocator(int sizeInMegabytes)
		{
			int size = sizeInMegabytes << 20;
			bool result;
			// Asking again for the same size keeps the current heap and its contents. Only
			// InitSubAllocator resets the layout.
			bool changed = !(subAllocatorSize == size);
			if (!changed)
			{
				result = true;
			}
			else
			{
				this.StopSubAllocator();
				this.Heap = new HeapMemory(size);
				HeapStart = new Pointer(this.Heap, HeapMemory.BaseOffset);
				subAllocatorSize = size;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Slow path for class index. It first glues if the glue counter is zero and retries the
		/// exact list. Otherwise it splits the first non-empty larger class. As a last resort it
		/// cuts the request from the top of the span below UnitsStart, and it returns null when
		/// that span is too small.
		/// </summary>
		private Pointer AllocUnitsRare(int index)
		{
			int current = index;
			Pointer block;
			bool glued = !(GlueCount == 0L);
			if (!glued)
			{
				this.GlueFreeBlocks();
				if (FreeList[current].IsAvailable())
				{
					return FreeList[current].Remove();
				}
			}
			do
			{
				bool inRange = !(++current == SubAllocator.IndexCount);
				if (!inRange)
				{
					GlueCount--;
					// From here on, current holds the request's byte size, not a class index.
					current = (int)UnitsToBytes(Indx2Units[index]);
					// The span must be strictly larger than the request. A span exactly equal to
					// it fails.
					bool tooSmall = UnitsStart.GetAddress() - model.czr.GetAddress() <= current;
					if (!tooSmall)
					{
						UnitsStart.IncAddress(-current);
						return UnitsStart.Copy();
					}
					return null;
				}
			}
			while (!FreeList[current].IsAvailable());
			block = FreeList[current].Remove();
			this.SplitBlock(block, current, index);
			return block;
		}

		/// <summary>
		/// Takes a block from the class list when it can. Otherwise it bumps LoUnit up by the class
		/// size, undoes the bump if it would pass HiUnit, and falls back to AllocUnitsRare. Units
		/// must be 1 to 128 for the lookup.
		/// </summary>
		public Pointer AllocUnits(int units)
		{
			int index = Units2Indx[units - 1];
			Pointer block;
			Pointer result;
			bool available = FreeList[index].IsAvailable();
			if (available)
			{
				result = FreeList[index].Remove();
			}
			else
			{
				block = LoUnit.Copy();
				LoUnit.IncAddress((int)UnitsToBytes(Indx2Units[index]));
				bool overflow = LoUnit.GetAddress() > HiUnit.GetAddress();
				if (!overflow)
				{
					result = block;
				}
				else
				{
					LoUnit.IncAddress((int)(-UnitsToBytes(Indx2Units[index])));
					result = AllocUnitsRare(index);
				}
			}
			return result;
		}

		public Pointer AllocContext()
		{
			Pointer result;
			// Single units come off the top by lowering HiUnit until HiUnit meets LoUnit. After
			// that, the one-unit list and then the slow path are used.
			bool exhausted = HiUnit.GetAddress() == LoUnit.GetAddress();
			if (!exhausted)
			{
				HiUnit.IncAddress(-SubAllocator.UnitSize);
				result = HiUnit.Copy();
			}
			else
			{
				bool available = FreeList[0].IsAvailable();
				if (available)
				{
					result = FreeList[0].Remove();
				}
				else
				{
					result = AllocUnitsRare(0);
				}
			}
			return result;
		}

		/// <summary>
		/// Copies 12 bytes per unit as three four-byte words. The do-while needs units of at least
		/// 1, and both pointers must be in the same heap.
		/// </summary>
		private void UnitsCopy(Pointer target, Pointer source, int units)
		{
			HeapMemory heap = source.Memory;
			int targetAddress = target.Address;
			int sourceAddress = source.Address;
			do
			{
				heap.SetInt(targetAddress, heap.GetInt(sourceAddress));
				heap.SetInt(targetAddress + 4, heap.GetInt(sourceAddress + 4));
				heap.SetInt(targetAddress + 8, heap.GetInt(sourceAddress + 8));
				targetAddress += 12;
				sourceAddress += 12;
			}
			while (--units != 0);
		}

		/// <summary>
		/// Growing by one unit inside the same class keeps the block in place. Otherwise the data
		/// moves to a new block and the old one is freed. On a null allocation the old block is
		/// left untouched and null is returned.
		/// </summary>
		public Pointer ExpandUnits(Pointer oldPtr, int oldUnits)
		{
			int oldIndex = Units2Indx[oldUnits - 1];
			int newIndex = Units2Indx[oldUnits - 1 + 1];
			Pointer block;
			Pointer result;
			bool sameIndex = oldIndex == newIndex;
			if (sameIndex)
			{
				result = oldPtr;
			}
			else
			{
				block = AllocUnits(oldUnits + 1);
				bool failed = block == null;
				if (!failed)
				{
					UnitsCopy(block, oldPtr, oldUnits);
					FreeList[oldIndex].Insert(oldPtr, oldUnits);
				}
				result = block;
			}
			return result;
		}

		/// <summary>
		/// Moves the data into a free block of the smaller class when one is listed. Otherwise the
		/// block is split in place, so the address only changes in the first case.
		/// </summary>
		public Pointer ShrinkUnits(Pointer oldPtr, int oldUnits, int newUnits)
		{
			int oldIndex = Units2Indx[oldUnits - 1];
			int newIndex = Units2Indx[newUnits - 1];
			Pointer block;
			Pointer result;
			bool sameIndex = oldIndex == newIndex;
			if (sameIndex)
			{
				result = oldPtr;
			}
			else
			{
				bool available = FreeList[newIndex].IsAvailable();
				if (available)
				{
					block = FreeList[newIndex].Remove();
					UnitsCopy(block, oldPtr, newUnits);
					// The old block is freed with its class's full unit count, not the oldUnits
					// argument.
					FreeList[oldIndex].Insert(oldPtr, Indx2Units[oldIndex]);
					result = block;
				}
				else
				{
					this.SplitBlock(oldPtr, oldIndex, newIndex);
					result = oldPtr;
				}
			}
			return result;
		}

		/// <summary>
		/// Frees with the class's unit count so the listed size matches what AllocUnits handed out
		/// for this request size.
		/// </summary>
		public void FreeUnits(Pointer pointer, int units)
		{
			int index = Units2Indx[units - 1];
			FreeList[index].Insert(pointer, Indx2Units[index]);
		}

		/// <summary>
		/// A unit sitting exactly at UnitsStart is not listed. It is given the all-ones stamp word
		/// that Insert uses and UnitsStart moves up past it, so ExpandTextArea can later reclaim
		/// runs of such units.
		/// </summary>
		public void SpecialFreeUnit(Pointer pointer)
		{
			bool atUnitsStart = pointer.Address == UnitsStart.Address;
			if (!atUnitsStart)
			{
				FreeList[0].Insert(pointer, 1);
			}
			else
			{
				pointer.Memory.SetInt(pointer.Address, 4294967295L);
				UnitsStart.IncAddress(SubAllocator.UnitSize);
			}
		}

		/// <summary>
		/// Moves UnitsStart upward over consecutive blocks whose stamp marks them free, counting
		/// them per class and zeroing their stamps. It then unlinks exactly those zero-stamped
		/// blocks from each list and lowers the list's count for each one removed.
		/// </summary>
		public void ExpandTextArea()
		{
			BlockNode node;
			int[] counts = new int[SubAllocator.IndexCount];
			while (((node = Pointer.ToBlockNode(UnitsStart.Copy())).GetStamp() & 65535L) == 65535L)
			{
				Seu block = Pointer.ToBlock(BlockNode.ToPointer(node));
				Seu next = new Seu(block.Memory, block.Address);
				next.H((int)next.F());
				UnitsStart.SetAddress(next.Address);
				counts[(int)Units2Indx[(int)(block.F() - 1L)]]++;
				block.SetStamp(0L);
			}
			for (int i = 0; i < SubAllocator.IndexCount; i++)
			{
				node = FreeList[i];
				while (counts[i] != 0)
				{
					while (node.GetNext().GetStamp() == 0L)
					{
						node.RemoveNext();
						FreeList[i].SetStamp(FreeList[i].GetStamp() - 1L);
						bool done = --counts[i] == 0;
						if (done)
						{
							break;
						}
					}
					node = node.GetNext();
				}
			}
		}

		/// <summary>
		/// Only moves a block that lies within 16384 bytes above UnitsStart when its class list's
		/// first block is at or above it. The data goes to that higher block. The old place is
		/// freed, or absorbed by advancing UnitsStart when it sat exactly there.
		/// </summary>
		public Pointer MoveUnitsUp(Pointer oldPtr, int units)
		{
			int index = Units2Indx[units - 1];
			Pointer block;
			Pointer result;
			bool movable = oldPtr.Address <= UnitsStart.Address + 16384 && FreeList[index].IsAvailable() && !(oldPtr.Address > FreeList[index].GetNext().Address);
			if (!movable)
			{
				result = oldPtr;
			}
			else
			{
				block = FreeList[index].Remove();
				UnitsCopy(block, oldPtr, units);
				units = Indx2Units[index];
				bool atUnitsStart = oldPtr.Address == UnitsStart.Address;
				if (!atUnitsStart)
				{
					FreeList[index].Insert(oldPtr, units);
				}
				else
				{
					UnitsStart.IncAddress((int)UnitsToBytes(units));
				}
				result = block;
			}
			return result;
		}
	}

	/// <summary>
	/// Singly linked free-list node. With a null Memory it keeps stamp and next in fields and
	/// serves as a list head. With a heap it reads the stamp from the four slots at Address and the
	/// next address from the four after them, where 0 means none.
	/// </summary>
	internal class BlockNode
	{
		internal HeapMemory Memory;

		internal int Address;

		private long stamp;

		private BlockNode next;

		public BlockNode()
		{
			Memory = null;
		}

		public BlockNode(HeapMemory heap, int address)
		{
			Memory = heap;
			Address = address;
		}

		public long GetStamp()
		{
			long result;
			bool onHeap = !(Memory == null);
			if (!onHeap)
			{
				result = stamp;
			}
			else
			{
				result = Memory.GetInt(Address);
			}
			return result;
		}

		public void SetStamp(long value)
		{
			bool onHeap = !(Memory == null);
			if (!onHeap)
			{
				stamp = value;
			}
			else
			{
				Memory.SetInt(Address, value);
			}
		}

		public BlockNode GetNext()
		{
			int address;
			BlockNode result;
			bool onHeap = !(Memory == null);
			if (!onHeap)
			{
				result = this.next;
			}
			else
			{
				address = (int)Memory.GetInt(Address + 4);
				bool isSet = !(address == 0);
				if (!isSet)
				{
					result = null;
				}
				else
				{
					result = new BlockNode(Memory, address);
				}
			}
			return result;
		}

		public void SetNext(BlockNode node)
		{
			bool onHeap = !(Memory == null);
			if (!onHeap)
			{
				this.next = node;
			}
			else
			{
				Memory.SetInt(Address + 4, node == null ? 0 : node.Address);
			}
		}

		public bool IsAvailable()
		{
			bool available = !(GetNext() == null);
			return available;
		}

		public void InsertAt(BlockNode node)
		{
			node.SetNext(GetNext());
			this.SetNext(node);
		}

		public void RemoveNext()
		{
			this.SetNext(GetNext().GetNext());
		}

		/// <summary>
		/// Pops the first block and lowers this head's count. The list must be non-empty, or
		/// RemoveNext throws on the null first node.
		/// </summary>
		public Pointer Remove()
		{
			BlockNode first = GetNext();
			RemoveNext();
			this.SetStamp(GetStamp() - 1L);
			Pointer result = ToPointer(first);
			return result;
		}

		public static Pointer ToPointer(BlockNode node)
		{
			Pointer result = new Pointer(node.Memory, node.Address);
			return result;
		}

		/// <summary>
		/// Pushes the block at the front, stamps it all ones as the free marker, stores its unit
		/// count with S and raises the head's count by one.
		/// </summary>
		public void Insert(Pointer pointer, int units)
		{
			Seu block = Pointer.ToBlock(pointer);
			InsertAt(block);
			block.SetStamp(4294967295L);
			block.S(units);
			this.SetStamp(GetStamp() + 1L);
		}
	}

	/// <summary>
	/// Byte-addressable heap with one byte per char slot. Callers use addresses starting at
	/// BaseOffset, and every access subtracts it to get the array index.
	/// </summary>
	internal sealed class HeapMemory
	{
		private char[] data;

		public static int BaseOffset = 5439552;

		private int size;

		public HeapMemory(int size)
		{
			// The 24 slots past size are not given to the allocator. GetEndBlock and GetEndPointer
			// point into them.
			data = new char[size + 12 + 12];
			this.size = size;
		}

		public Seu GetEndBlock()
		{
			Seu block = new Seu(this, size + HeapMemory.BaseOffset);
			return block;
		}

		public Pointer GetEndPointer()
		{
			Pointer pointer = new Pointer(this, size + HeapMemory.BaseOffset + 12);
			return pointer;
		}

		public char[] ReadChars(int address, int count)
		{
			char[] result = new char[count];
			for (int i = 0; i < count; i++)
			{
				result[i] = data[address + i - HeapMemory.BaseOffset];
			}
			return result;
		}

		public void WriteChars(int address, char[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				data[address + i - HeapMemory.BaseOffset] = values[i];
			}
		}

		public char GetChar(int address)
		{
			char value = data[address - HeapMemory.BaseOffset];
			return value;
		}

		public void SetChar(int address, char value)
		{
			data[address - HeapMemory.BaseOffset] = value;
		}

		public long GetInt(int address)
		{
			char b0 = GetChar(address);
			char b1 = GetChar(address + 1);
			char b2 = GetChar(address + 2);
			char b3 = GetChar(address + 3);
			// Little-endian: slots 0x01, 0x02, 0, 0 give 0x0201 = 513. The addition happens before
			// the 32-bit mask is applied.
			long value = 4294967295L & (b3 << 24) + (b2 << 16) + (b1 << 8) + b0;
			return value;
		}

		public void SetInt(int address, long value)
		{
			// Only the low 8 bits of each byte are written, so words stored here always read back
			// as slots of 0 to 255.
			char b3 = (char)(value >> 24 & 255L);
			char b2 = (char)(value >> 16 & 255L);
			char b1 = (char)(value >> 8 & 255L);
			char b0 = (char)(value & 255L);
			this.SetChar(address, b0);
			this.SetChar(address + 1, b1);
			this.SetChar(address + 2, b2);
			this.SetChar(address + 3, b3);
		}

		public int GetShort(int address)
		{
			char low = GetChar(address);
			char high = GetChar(address + 1);
			// Little-endian 16-bit: low slot 0x34 and high slot 0x12 give 0x1234.
			int value = 65535 & (high << 8) + low;
			return value;
		}

		public void SetShort(int address, int value)
		{
			char high = (char)(value >> 8 & 255);
			char low = (char)(value & 255);
			this.SetChar(address, low);
			this.SetChar(address + 1, high);
		}
	}

	/// <summary>
	/// Reads bytes from exactly one backend. A file source wins over a stream, and a stream wins
	/// over a byte buffer. The stream backend counts consumed bytes itself to give positions and
	/// lengths.
	/// </summary>
	internal sealed class DataInput
	{
		private KC file = null;

		private byte[] buffer = null;

		private int position = 0;

		private nl stream = null;

		private long streamPosition = 0L;

		public DataInput(string path, string mode)
		{
			file = new KC(path, mode);
		}

		public DataInput(SIX source, string mode)
		{
			file = new KC(source, mode);
		}

		public DataInput(byte[] data)
		{
			buffer = SCY.m(data);
		}

		public DataInput(nl source)
		{
			this.stream = source;
		}

		public bool IsFile()
		{
			bool result = !(file == null);
			return result;
		}

		public int Read()
		{
			int value;
			int result;
			bool noFile = file == null;
			if (!noFile)
			{
				result = file.y();
			}
			else
			{
				bool noStream = this.stream == null;
				if (!noStream)
				{
					value = this.stream.LY();
					bool atEnd = value <= -1;
					if (!atEnd)
					{
						streamPosition++;
					}
					result = value;
				}
				else
				{
					// The buffer backend returns -1 at its end, like the stream's end value.
					bool hasMore = position < buffer.Length;
					if (!hasMore)
					{
						result = -1;
					}
					else
					{
						result = buffer[position++] & 255;
					}
				}
			}
			return result;
		}

		public int Read(byte[] target, int offset, int count)
		{
			int read;
			int result;
			bool noFile = file == null;
			if (!noFile)
			{
				result = file.V(target, offset, count);
			}
			else
			{
				bool noStream = this.stream == null;
				if (!noStream)
				{
					read = this.stream.h(target, offset, count);
					bool nothingRead = read <= 0;
					// Only positive counts advance the tracked position, so an end result of 0 or
					// -1 leaves it unchanged.
					if (!nothingRead)
					{
						streamPosition += read;
					}
					result = read;
				}
				else
				{
					bool hasMore = position < buffer.Length;
					if (!hasMore)
					{
						result = -1;
					}
					else
					{
						// Short reads are clamped to the bytes left: with 10 left and a count of
						// 64, 10 bytes are copied and 10 is returned.
						bool fits = count <= buffer.Length - position;
						if (!fits)
						{
							count = buffer.Length - position;
						}
						SII.b(buffer, position, target, offset, count);
						position += count;
						result = count;
					}
				}
			}
			return result;
		}

		public int Read(byte[] target)
		{
			int result = this.Read(target, 0, target.Length);
			return result;
		}

		public long GetPosition()
		{
			long result;
			bool noFile = file == null;
			if (!noFile)
			{
				result = file.W();
			}
			else
			{
				bool noStream = this.stream == null;
				if (!noStream)
				{
					result = streamPosition;
				}
				else
				{
					result = position;
				}
			}
			return result;
		}

		public void Seek(long offset)
		{
			bool noFile = file == null;
			if (!noFile)
			{
				file.D(offset);
			}
			else
			{
				bool noStream = this.stream == null;
				if (!noStream)
				{
					// The stream is first passed the negated tracked position and then the target
					// offset. The tracked position is then set to the target.
					this.stream.La(-streamPosition);
					this.stream.La(offset);
					streamPosition = offset;
				}
				else
				{
					// The buffer accepts 0 up to its length inclusive, where the length means end
					// of input. Anything else throws IOException.
					bool inRange = offset >= 0L && !(offset > buffer.Length);
					if (!inRange)
					{
						throw new IOException("Array index out of bounds.");
					}
					position = (int)offset;
				}
			}
		}

		public long GetLength()
		{
			long result;
			bool noFile = file == null;
			if (!noFile)
			{
				result = file.r();
			}
			else
			{
				bool noStream = this.stream == null;
				if (!noStream)
				{
					// Stream length is the bytes consumed so far plus what Lw reports.
					result = streamPosition + this.stream.Lw();
				}
				else
				{
					result = buffer.Length;
				}
			}
			return result;
		}

		/// <summary>
		/// Only the file backend is closed. Stream and buffer backends are left as they are.
		/// </summary>
		public void Close()
		{
			bool noFile = file == null;
			if (!noFile)
			{
				file.T();
			}
		}

		/// <summary>
		/// Unlike Read, the buffer backend throws IOException at its end instead of returning -1.
		/// </summary>
		public byte ReadByte()
		{
			int value;
			byte result;
			bool noFile = file == null;
			if (!noFile)
			{
				result = file.I();
			}
			else
			{
				bool noStream = this.stream == null;
				if (!noStream)
				{
					value = this.stream.LY();
					bool atEnd = value <= -1;
					if (!atEnd)
					{
						streamPosition++;
					}
					result = (byte)value;
				}
				else
				{
					bool atEnd = position == buffer.Length;
					if (atEnd)
					{
						throw new IOException("End of input reached.");
					}
					result = buffer[position++];
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Three 32-bit keys that evolve with every byte fed in. Init must run, directly or through the
	/// password constructor, before they mean anything.
	/// </summary>
	internal sealed class ZipCryptoKeys
	{
		private uint key0 = 0u;

		private uint key1 = 0u;

		private uint key2 = 0u;

		public ZipCryptoKeys()
		{
		}

		public ZipCryptoKeys(byte[] password)
		{
			this.Init(password);
		}

		public void Init(byte[] password)
		{
			key0 = 305419896u;
			key1 = 591751049u;
			key2 = 878082192u;
			this.UpdateKeys(password);
		}

		public byte DecryptByte()
		{
			// Derives one keystream byte from the low 16 bits of key2 with bit 1 forced on. It
			// does not change the keys, so the caller must feed each byte through UpdateKeys.
			uint temp = key2 & 65535u | 2u;
			byte result = (byte)(temp * (temp ^ 1u) >> 8);
			return result;
		}

		public void UpdateKeys(byte value)
		{
			// Order matters: key1 uses the new key0, and key2 uses the new key1's top byte. The
			// uint arithmetic wraps modulo 2^32 in the default unchecked context.
			key0 = Ke.e(key0, value);
			key1 += key0 & 255u;
			key1 = key1 * 134775813u + 1u;
			key2 = Ke.e(key2, (byte)(key1 >> 24));
		}

		public void UpdateKeys(byte[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				UpdateKeys(values[i]);
			}
		}
	}

	/// <summary>
	/// Metadata for one archive entry. A -1 in crc, sizes, disk number, offset or index means not
	/// yet known. Time is held either as a packed DOS value or as a long, and dosTime wins whenever
	/// it is non-zero.
	/// </summary>
	internal sealed class ZipEntry
	{
		private string name;

		private string passwordEncoding = "";

		private string password = "";

		private int aesStrength = 0;

		private int attributes = 0;

		private int encryptionMethod = 0;

		private int method = 8;

		private int level = 4;

		private int externalAttributes = 0;

		private long crc = -1L;

		private long compressedSize = -1L;

		private long size = -1L;

		private bool isDirectory = false;

		private bool isEncrypted = false;

		private bool isUtf8 = false;

		private bool hasDataDescriptor = false;

		private long time = 0L;

		private int dosTime = 0;

		private int diskNumber = -1;

		private int versionNeeded = 20;

		private bool isZip64 = false;

		private byte[] extra = new byte[0];

		private byte[] encryptionHeader = null;

		private string comment = "";

		public long LocalHeaderOffset = -1L;

		private int entryIndex = -1;

		private int aesVersion = 0;

		private byte[] nameBytes = FQ.e;

		public ZipEntry()
		{
		}

		public ZipEntry(string entryName)
		{
			name = entryName;
		}

		public bool IsZip64()
		{
			bool result = isZip64;
			return result;
		}

		public void SetZip64(bool value)
		{
			isZip64 = value;
		}

		public string GetName()
		{
			string result = name;
			return result;
		}

		public int GetMethod()
		{
			int result = method;
			return result;
		}

		public void SetMethod(int value)
		{
			method = value;
		}

		public int GetLevel()
		{
			int result = this.level;
			return result;
		}

		public void SetLevel(int value)
		{
			this.level = value;
		}

		/// <summary>
		/// AES entries report 99 in place of their real method. The real method stays in method.
		/// </summary>
		public int GetStoredMethod()
		{
			int result;
			bool aes = IsAesEncrypted();
			if (!aes)
			{
				result = method;
			}
			else
			{
				result = 99;
			}
			return result;
		}

		public byte[] GetNameBytes()
		{
			byte[] result = this.nameBytes;
			return result;
		}

		public void SetNameBytes(byte[] value)
		{
			this.nameBytes = value;
		}

		public long GetCrc()
		{
			long result = crc;
			return result;
		}

		public void SetCrc(long value)
		{
			crc = value;
		}

		public bool HasDataDescriptor()
		{
			bool result = hasDataDescriptor;
			return result;
		}

		public void SetDataDescriptor(bool value)
		{
			hasDataDescriptor = value;
		}

		public long GetCompressedSize()
		{
			long result = compressedSize;
			return result;
		}

		public void SetCompressedSize(long value)
		{
			compressedSize = value;
		}

		public long GetSize()
		{
			long result = size;
			return result;
		}

		public void SetSize(long value)
		{
			size = value;
		}

		public bool IsEncrypted()
		{
			bool result = isEncrypted;
			return result;
		}

		public void SetEncrypted(bool value)
		{
			isEncrypted = value;
		}

		/// <summary>
		/// encryptionMethod holds 0 for none or standard, 1 for the strong scheme read from extra
		/// data, and 2 for AES. Standard encryption also needs isEncrypted.
		/// </summary>
		public bool IsAesEncrypted()
		{
			bool result = encryptionMethod == 2;
			return result;
		}

		public bool IsAe2()
		{
			bool result = encryptionMethod == 2 && this.aesVersion == 2;
			return result;
		}

		public bool IsStandardEncrypted()
		{
			bool result = isEncrypted && encryptionMethod == 0;
			return result;
		}

		public void SetAesEncrypted(bool value)
		{
			encryptionMethod = value ? 2 : 0;
		}

		public bool IsStrongOrAesEncrypted()
		{
			bool result = IsAesEncrypted() || IsStrongEncrypted();
			return result;
		}

		public bool IsStrongEncrypted()
		{
			bool result = encryptionMethod == 1 && (this.aesStrength == 1 || this.aesStrength == 2 || this.aesStrength == 3);
			return result;
		}

		/// <summary>
		/// Always switches the entry to AES. Only strengths 1 to 3 are stored, and any other value
		/// keeps the previous strength.
		/// </summary>
		public void SetAesStrength(int strength)
		{
			encryptionMethod = 2;
			bool other = !(strength == 1);
			if (!other)
			{
				this.aesStrength = 1;
			}
			else
			{
				other = !(strength == 2);
				if (!other)
				{
					this.aesStrength = 2;
				}
				else
				{
					other = !(strength == 3);
					if (!other)
					{
						this.aesStrength = 3;
					}
				}
			}
		}

		public int GetAesStrength()
		{
			int result = this.aesStrength;
			return result;
		}

		public bool IsDirectory()
		{
			bool result = isDirectory;
			return result;
		}

		public void SetDirectory(bool value)
		{
			isDirectory = value;
		}

		public byte[] GetEncryptionHeader()
		{
			byte[] result = encryptionHeader;
			return result;
		}

		public void SetEncryptionHeader(byte[] value)
		{
			encryptionHeader = value;
		}

		public void SetPasswordEncoding(string value)
		{
			passwordEncoding = value;
		}

		public void SetPassword(string value)
		{
			password = value;
		}

		/// <summary>
		/// An empty password gives an empty array. Otherwise it is converted with passwordEncoding
		/// when one is set.
		/// </summary>
		public byte[] GetPasswordBytes()
		{
			byte[] result;
			bool hasPassword = !password.Equals("");
			if (!hasPassword)
			{
				result = new byte[0];
			}
			else
			{
				bool hasEncoding = !passwordEncoding.Equals("");
				if (!hasEncoding)
				{
					result = SCY.oD(password);
				}
				else
				{
					result = SCY.TN(password, passwordEncoding);
				}
			}
			return result;
		}

		public void SetDiskNumber(int value)
		{
			diskNumber = value;
		}

		public int GetDiskNumber()
		{
			int result = diskNumber;
			return result;
		}

		public byte[] GetExtra()
		{
			byte[] result = extra;
			return result;
		}

		public void SetExtra(byte[] value)
		{
			extra = value;
		}

		public void SetEntryIndex(int value)
		{
			entryIndex = value;
		}

		public long GetLocalHeaderOffset()
		{
			long result = LocalHeaderOffset;
			return result;
		}

		public void SetLocalHeaderOffset(long value)
		{
			LocalHeaderOffset = value;
			// Offsets above 4294967294 switch the entry to Zip64. Smaller offsets never switch it
			// back.
			bool fits = LocalHeaderOffset <= 4294967294L;
			if (!fits)
			{
				SetZip64(true);
			}
		}

		public int GetAttributes()
		{
			int result = attributes;
			return result;
		}

		public void SetAttributes(int value)
		{
			attributes = value;
		}

		public bool IsUtf8()
		{
			bool result = isUtf8;
			return result;
		}

		public void SetUtf8(bool value)
		{
			isUtf8 = value;
		}

		public string GetComment()
		{
			string result = comment;
			return result;
		}

		public void SetComment(string value)
		{
			comment = value;
		}

		/// <summary>
		/// Zip64 entries always report 45, whatever SetVersionNeeded stored.
		/// </summary>
		public int GetVersionNeeded()
		{
			int result;
			bool notZip64 = !isZip64;
			if (!notZip64)
			{
				result = 45;
			}
			else
			{
				result = versionNeeded;
			}
			return result;
		}

		public void SetVersionNeeded(int value)
		{
			versionNeeded = value;
		}

		public void SetExternalAttributes(int value)
		{
			externalAttributes = value;
		}

		/// <summary>
		/// Expects exactly 7 bytes: the version is read at offset 0 and must be 1 or 2, the
		/// strength byte is at 4, and the real method is read from offset 5.
		/// </summary>
		public void ReadAesExtraData(byte[] data)
		{
			bool validLength = data.Length == 7;
			if (!validLength)
			{
				throw new IOException("AES: Unrecognized format for extra data.");
			}
			this.aesVersion = SCS.y(data, 0);
			bool knownVersion = this.aesVersion == 1 || this.aesVersion == 2;
			if (!knownVersion)
			{
				throw new IOException("AES: Unknown specification. [" + this.aesVersion + "]");
			}
			this.aesStrength = data[4];
			SetMethod(SCS.y(data, 5));
		}

		public void ReadStrongEncryptionExtraData(byte[] data)
		{
			int format = SCS.y(data, 0);
			int algorithm = SCS.y(data, 2);
			int bitLength = SCS.y(data, 4);
			int flags = SCS.y(data, 6);
			// Only format 2 changes anything. Unknown algorithm values still set method 1 but keep
			// the old strength, so IsStrongEncrypted may then be false.
			bool otherFormat = !(format == 2);
			if (!otherFormat)
			{
				encryptionMethod = 1;
				bool other = !(algorithm == 26126);
				if (!other)
				{
					this.aesStrength = 1;
				}
				else
				{
					other = !(algorithm == 26127);
					if (!other)
					{
						this.aesStrength = 2;
					}
					else
					{
						other = !(algorithm == 26128);
						if (!other)
						{
							this.aesStrength = 3;
						}
					}
				}
			}
		}

		/// <summary>
		/// Appends an 11-byte field to the existing extra data. A fixed 8-byte prefix is followed
		/// by the strength and the method, low byte first.
		/// </summary>
		public void AddAesExtraData()
		{
			byte[] field = new byte[11];
			field[0] = 1;
			field[1] = 153;
			field[2] = 7;
			field[3] = 0;
			field[4] = 2;
			field[5] = 0;
			field[6] = 65;
			field[7] = 69;
			field[8] = (byte)this.aesStrength;
			field[9] = (byte)(method & 255);
			field[10] = (byte)((method >> 8) & 255);
			byte[] combined = new byte[extra.Length + 11];
			SII.b(extra, 0, combined, 0, extra.Length);
			SII.b(field, 0, combined, extra.Length, 11);
			extra = combined;
		}

		/// <summary>
		/// A non-zero stored DOS value is returned as is. Otherwise it is packed from time, and
		/// dates before 1980 give 0.
		/// </summary>
		public int GetDosTime()
		{
			DateTime date;
			int result;
			bool unset = dosTime == 0;
			if (!unset)
			{
				result = dosTime;
			}
			else
			{
				date = new DateTime(SIP.r(time));
				bool representable = date.Year >= 1980;
				if (!representable)
				{
					result = 0;
				}
				else
				{
					// Packs year since 1980 in bits 25 to 31, month in 21 to 24, day in 16 to 20,
					// hour in 11 to 15, minute in 5 to 10 and seconds / 2 in 0 to 4. A second of
					// 45 is stored as 22 and reads back as 44.
					result = ((date.Year - 1980) & 0x7F) << 25 | date.Month << 21 | date.Day << 16 | date.Hour << 11 | date.Minute << 5 | date.Second >> 1;
				}
			}
			return result;
		}

		public void SetTimeToNow()
		{
			// Clearing dosTime makes GetTime and GetDosTime use the new time value.
			dosTime = 0;
			time = SIP.F(DateTime.Now.Ticks);
		}

		public void SetTime(long value)
		{
			dosTime = 0;
			time = value;
		}

		public void SetDosTime(int value)
		{
			dosTime = value;
		}

		public long GetTime()
		{
			long result;
			bool unset = dosTime == 0;
			if (!unset)
			{
				result = DosToTime(dosTime);
			}
			else
			{
				result = time;
			}
			return result;
		}

		/// <summary>
		/// Unpacks the fields with the same layout GetDosTime packs.
		/// </summary>
		public long DosToTime(int value)
		{
			int seconds = (2 * (value & 31));
			int minutes = ((value >> 5) & 63);
			int hours = ((value >> 11) & 31);
			int day = ((value >> 16) & 31);
			int month = ((value >> 21) & 15);
			int year = (((value >> 25) & 127) + 1980);
			try
			{
				// Five seconds bits can give up to 62, which is taken modulo 60, so 62 becomes 2.
				seconds %= 60;
				DateTime date = new DateTime(year, month, day, hours, minutes, seconds);
				return SIP.F(date.Ticks);
			}
			catch
			{
				// A field that cannot form a date, such as month 0, makes the constructor throw,
				// and the stored time is returned instead.
				return time;
			}
		}
	}
}
