/*
 * Plain data holders for loop levels and parsed schema entries, with no behaviour beyond field
 * initialisers. LevelNode subclasses share the static level numbers of LoopLevels. GroupBlock and
 * ContainerNode2 link LevelNode and DetailNode objects through reference fields and ArrayList
 * collections, and ParseContext gathers one entry's strings, flags and links.
 */
using System;
using System.Collections;

namespace DataProvider
{
   internal class LoopLevels
	{
      public LoopLevels ()
      {
      }
      
      /// <summary>
      /// These statics are mutable and shared by every subclass, so assigning one changes it for
      /// all instances.
      /// </summary>
      public static int LevelOne = 1;
      public static int LevelTwo = 2;
      public static int LevelThree = 3;

      public static int MinLevel = 1;
      public static int MaxLevel = 2;
	}

   internal class LevelNode: LoopLevels
   {
      public LevelNode () {}

      public int Depth = 0;
      public String Label = null;
   }

   internal sealed class DetailNode: LevelNode
   {
      public DetailNode (): base ()
      { 
      }
      
      public int Index = 0;
      public int Position;
 }

   internal sealed class GroupBlock
   {
      public GroupBlock () {}
      
      public LevelNode Parent = null;
      /// <summary>
      /// Created empty with each instance, so Children is not null unless reassigned.
      /// </summary>
      public System.Collections.ArrayList Children = new System.Collections.ArrayList ();
      public DetailNode Anchor = null;
   }

   internal sealed class ContainerNode2: LevelNode
   {
      public ContainerNode2 (): base ()
      {
      }
      
      public LevelNode Owner = null;
      public System.Collections.ArrayList Items = new System.Collections.ArrayList ();
      public DetailNode Header = null;
      public LevelNode First = null;
      public LevelNode Last = null;
      public LevelNode Previous = null;
      public System.Collections.ArrayList Elements = new System.Collections.ArrayList ();
      
   }

   internal sealed class ParseContext
   {
      public string Code, Name, Text, Kind, Group, Value, Alias, Unit;
      public bool IsRequired, IsRepeatable, IsEmpty, IsMandatory;
      public string Format, Description, Notes, Reference, Source;
      public bool IsNumeric, IsAlpha, IsComposite, IsClosed;
      public GroupBlock Primary;
      public GroupBlock Secondary;
      public ContainerNode2 Container;
      public ContainerNode2 Nesting;
      public LevelNode Link;
      public bool IsNested, IsLoop;
      public System.Collections.ArrayList Rules = new System.Collections.ArrayList ();
      public System.Collections.ArrayList Options = new System.Collections.ArrayList ();
      /// <summary>
      /// Payload starts null, unlike the collections above, which start empty.
      /// </summary>
      public byte[] Payload = null;
   }

} /* namespace DataProvider */
