using System;

namespace QueryRewriting
{
	// Loop iterator used for searching/iteration
	internal sealed class SchemaCursor : Asn1Base
	{
		private const int KindSegment = 1;
		private const int KindGroup = 2;
		private const int KindLoop = 3;
		private const int DEPTH_ALL = -1;

		// Current parent loop.
		private SchemaNode parent;
	
		// Immediate ancestor iterator.
		private SchemaCursor owner;
		
		// Current position in loop.
		private int lpos;
	
		// Current item index iterated in the child list.
		private int lIndex;

		/// <exclude />
		public SchemaCursor()
		{
			owner = null;
			parent = null;
			lpos = 0;
			lIndex = 0;
		}	
	
		/// <exclude />
		public SchemaCursor(SchemaCursor owner,
			SchemaNode loop, int pos)
		{
			this.owner = owner;
			this.parent = loop;
			this.lpos = pos;
			this.lIndex = 0;
		}
	
		/// <exclude />
		public string GetPath()
		{
			string ownersPath = (owner == null) ?
				"":owner.GetPath();

			// The occurrence shown is lIndex - 1, so a position not yet matched prints "[-1]".
			return ownersPath + "/" + lpos + "[" + (lIndex-1) + "]";
		}
	
		/// <exclude />
		public bool MoveToNextIndex()
		{
			lpos ++;
			lIndex = 0;
			return (lpos < parent.GetChildCount());
		}

		/// <exclude />
		public bool IsGroup()
		{
			return (parent.GetKind() == KindGroup);
		}

		/// <exclude />
		public bool IsLoop()
		{
			return (parent.GetKind() == KindLoop);
		}

		/// <exclude />
		public string GetCurrentTag()
		{
			if (lpos >= 0 && lpos < parent.GetChildCount())
			{
				return parent.GetChild(lpos).GetTag();
			}

			return "";
		}

		/// <exclude />
		public int GetMinOccurs()
		{
			// The names do not match what they return: this method reads the child's max occurs,
			// and GetMaxOccurs reads its sequence, which is used as the nesting level.
			if (lpos >= 0 && lpos < parent.GetChildCount())
			{
				return parent.GetChild(lpos).GetMaxOccurs();
			}

			return 0;
		}

		/// <exclude />
		public int GetMaxOccurs()
		{
			if (lpos >= 0 && lpos < parent.GetChildCount())
			{
				return parent.GetChild(lpos).GetSequence();
			}

			return DEPTH_ALL;
		}
	
		/// <exclude />
		public bool MatchesTag(string s)
		{
			return (GetCurrentTag().Equals(s));
		}
	
		/// <exclude />
		public string GetCurrentValue()
		{
			if (lpos >= 0 && lpos < parent.GetChildCount())
			{
				return parent.GetCompositeAt(lpos).p();
			}

			return "";
		}
	
		/// <exclude />
		public string GetCurrentId()
		{
			if (lpos >= 0 && lpos < parent.GetChildCount())
			{
				return parent.GetElementAt(lpos).p();
			}

			return "";
		}
	
		/// <exclude />
		public bool HasChild()
		{
			if (lpos >= 0 && lpos < parent.GetChildCount())
			{
				return parent.IsLoopAt(lpos);
			}

			return false;
		}
	
		/// <exclude />
		public bool IsOptional()
		{
			if (lpos >= 0 && lpos < parent.GetChildCount())
			{
				return parent.IsSegmentAt(lpos);
			}

			return false;
		}
	
		/// <exclude />
		public SegmentDefinition GetCurrentSegment()
		{
			if (lpos >= 0 && lpos < parent.GetChildCount())
			{
				return parent.GetSegmentAt(lpos);
			}

			return null;
		}
	
		/// <exclude />
		public void IncrementOccurrence()
		{
			lIndex ++;
		}
	
		/// <exclude />
		public int GetOccurrence()
		{
			return lIndex;
		}
	
		/// <exclude />
		public void Emit(IRecordTransformer visitor,
			int loops, string qual,
			int minCount, int maxCount)
		{
			if (lpos >= 0 && lpos < parent.GetChildCount())
			{
				parent.GetChild(lpos).ReportOccurrenceError(visitor, 
					lIndex, loops, qual,
					minCount, maxCount);
			}
		}	
	
		/// <exclude />
		public void EmitWithFilter(IRecordTransformer visitor, int loops,
			SegmentInstance seg)
		{
			if (lpos >= 0 && lpos < parent.GetChildCount())
			{
				SchemaNode pel = parent.GetChild(lpos);

				// For those hierarchical but flat loops,
				// only events for the top loop need attention,
				// the nested loops are redundant.
				if (!pel.IsOptional() && lIndex <= 0)
				{
					pel.ReportMissing(visitor, loops, 
						seg != null ? seg.GetDisplayName():null, 
							seg != null ? seg.GetLineNumber(0) : 0, seg != null ? seg.GetColumnNumber(0) : 0);
				}
			}
		}

		/// <exclude />
		public SchemaCursor EnterChild()
		{
			if (lpos >= 0 && lpos < parent.GetChildCount())
			{
				return new SchemaCursor(this, parent.GetChild(lpos), 0);
			}

			return null;
		}

		/// <exclude />
		public SchemaCursor GetParent()
		{
			return owner;
		}
	
		/// <exclude />
		public bool AdvanceToSibling()
		{
			// A loop that has already matched once cannot move on to a sibling.
			if (lIndex > 0 && parent.GetKind() == KindLoop)
			{
				return false;
			}

			lIndex = 0;
		
			if (lpos < 0 || lpos >= parent.GetChildCount())
			{
				return false;
			}

			SchemaNode pelem = parent.GetChild(lpos);
			int nestedLoopLevel = pelem.GetSequence();
			
			for (int i = lpos + 1; i < parent.GetChildCount(); i++)
			{
				pelem = parent.GetChild(i);		
		
				if (pelem.IsRecursive())
				{
					continue;
				}

				// With the level DEPTH_ALL the next non-recursive child is taken. Otherwise the
				// next child at the same or a shallower level is taken, skipping deeper nested
				// ones.
				if (nestedLoopLevel == DEPTH_ALL)
				{
					lpos = i;
					return true;
				}
				else if (pelem.GetSequence() <= nestedLoopLevel)
				{							
					lpos = i;
					return true;
				}
			}
			
			return false;
		}
	
		/// <exclude />
		public bool TryMatch(SegmentInstance segment)
		{
			if (lpos < 0 || lpos >= parent.GetChildCount())
			{
				return false;
			}

			if (lIndex > 0 && parent.GetKind() == KindLoop)
			{
				return false;
			}
			
			if (!MatchesTag(segment.GetTag()))
			{
				return false;		
			}
			
			// For UNH tag's occurrence limit. we only allow
			// one occurrence per *messageType*, the UNH tag
			// is ok to be repeated in UNG group.
			if ((parent.GetKind() == KindGroup && lpos == 0 || IsOptional()) &&
				(GetMinOccurs() > 0 && GetOccurrence() >= GetMinOccurs()))
			{
				return false;
			}

			int pos = GetMaxOccurs();
			if (pos != DEPTH_ALL)
			{
				int np = FindSegmentPosition(this, pos, segment);
				if (np >= 0)
				{
					lpos = np;
					return true;
				}
				else
				{
					// see if seg exists in an ancestor.
					SchemaCursor loop = this.owner;
					while (loop != null)
					{
						if (FindSegmentPosition(loop, pos, segment) >= 0)
						{
							return false;
						}
						loop = loop.owner;
					}

					// If an ancestor level can take the segment, matching is left to that
					// ancestor. Otherwise the tag match alone is accepted.
					return MatchesTag(segment.GetTag());
				}
			}

			return true;
		}

		/* Looks for the segment at the current position, then
		 * forward and backward on the same level.
		 *
		 * returns -1 if not found anything otherwise returns
		 * the position.
		 */
		private static int FindSegmentPosition(SchemaCursor loop, int ud, SegmentInstance htNode)
		{
			if (loop.lpos < 0 || loop.lpos >= loop.parent.GetChildCount())
			{
				return -1;
			}
			
			if (!loop.MatchesTag(htNode.GetTag()))
			{
				return -1;
			}
			
			// found it in-situ, 
			// quite possible only when referring...
			if (loop.CountMismatches(loop.lpos, htNode) == 0)
			{
				return loop.lpos;
			}
		
			// look for segment in forward direction
			int levelNum = loop.GetMaxOccurs();
		
			for (int i = loop.lpos + 1; i < loop.parent.GetChildCount(); i ++)
			{
				SchemaNode pelem = loop.parent.GetChild(i);

				if (pelem.IsRecursive())
				{
					continue;
				}

				if (pelem.GetSequence() != levelNum)
				{
					break;
				}

				if (pelem.GetTag().Equals(htNode.GetTag()) &&
						loop.CountMismatches(i, htNode) == 0)
				{
					return i;
				}
			}

			// looking backwards
			for (int i = (loop.lpos-1); i >= 0; i--)
			{
				SchemaNode pelem = loop.parent.GetChild(i);

				if (pelem.IsRecursive())
				{
					continue;
				}

				if (pelem.GetSequence() != levelNum)
				{
					break;
				}

				if (pelem.GetTag().Equals(htNode.GetTag()) &&
						loop.CountMismatches(i, htNode) == 0)
				{
					return i;
				}
			}

			return -1;
		}

		// Counts the validation errors of the segment against the
		// segment definition at the given position, 10000 if there
		// is no segment definition there.
		private int CountMismatches(int pos, SegmentInstance htNode)
		{
			SchemaNode pelem = parent.GetChild(pos);
			
			ElementCounter dumb = new ElementCounter();

			SegmentDefinition seg = null;

			// For a group, the segment is validated against its first segment definition.
			if (pelem.GetKind() == KindGroup)
			{
				DefinitionItem tpelem = (DefinitionItem)pelem;
				seg = tpelem.GetSegmentAt(0);
			}
			else if (pelem.GetKind() == KindSegment)
			{
				seg = (SegmentDefinition)pelem;
			}

			if (seg != null)
			{
				htNode.ValidateElements(seg, dumb);
			
				return dumb.GetCount();
			}

			// 10000 marks that there is no definition, so it never equals the zero-error match.
			return 10000;
		}
	}
}
