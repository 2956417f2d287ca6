/*
 * Groups child condition nodes under one label and answers most node queries from its children:
 * null-ness, resolvability and source lookups scan them, while grouping and ordering questions go
 * to the parent. Bind pads a per-child weight array before binding each child, and
 * CompareStructure scales the first child difference it finds by those weights. Evaluate and
 * RewriteWithFlag build parentless copies filled with each child's Evaluate or Lookup result.
 */
using System;using System.Collections.Generic;
namespace DataProvider {
 internal class CompositeCondition:RowWriter,ChildNode,INode,IObjectSink,IListItem {
 /// <summary>
 /// nextId is shared by all instances and advances on each construction, so ids follow creation
 /// order and serve as the last tie-break in CompareStructure. This private form gives a copy no
 /// parent, so its IsGrouped and HasOrderBy report false.
 /// </summary>
 static int nextId=0;private CompositeCondition(string label,bool flag,int[] weights):this(label,null,flag,weights) {
 }INode parent;bool flag=false;string label;int[] weights;private int rank=-1;public CompositeCondition(string label,INode parent,bool flag,int[] weights):base(nextId++) {
 // The weights array is kept by reference, so copies made by Evaluate or RewriteWithFlag share it
 // until Bind swaps an undersized one for a new array.
 this.parent=parent;this.flag=flag;this.label=label;this.weights=weights;
 }public CompositeCondition(string label,INode parent):this(label,parent,false,null) {
 }public void Track(object ignored) {
 }public bool IsSourceOf(object source) {bool found=source==null;if(found){return false;
 }using(Cursor<ChildNode> children=GetChildren().GetCursor()) {
 while (children.MoveNext()){INode child=children.Current;found=((IObjectSink)child).IsSourceOf(source);if(found){return true;
 }} }return false;
 }public bool ContainsSource(ItemList<object> sources) {bool found=sources==null;if(found){return false;
 }using(Cursor<object> sourceCursor=sources.GetCursor()) {
 while (sourceCursor.MoveNext()){object source=sourceCursor.Current;found=IsSourceOf(source);if(found){return true;
 }} }return false;
 }public INode GetParent() {INode result=parent;
 return result;
 }public void ReplaceNode(ChildNode oldNode,ChildNode newNode) {bool matches=oldNode==null;if(matches){Add(newNode);
 // A null oldNode means append: newNode goes to the end and the scan is skipped.
 return;
 }int index=0;using(Cursor<IListItem> items=GetCursor()) {
 while (items.MoveNext()){IListItem item=items.Current;matches=((object)item==(object)oldNode);if(matches){Remove(oldNode);
 // index counts the items before the match, so after removal newNode takes oldNode's slot;
 // matching is by reference, and an absent oldNode changes nothing.
 InsertAt(index,(IListItem)newNode);return;
 }index++;} }
 }public bool IsResolvable() {using(Cursor<IListItem> items=GetCursor()) {
 while (items.MoveNext()){IListItem item=items.Current;bool resolvable=((INode)item).IsResolvable();if(!resolvable){return false;
 }} }return true;
 }public bool IsDistinct() {bool result=false;return result;
 }public bool IsOuterJoined() {bool result=false;return result;
 }public bool IsCorrelated() {bool result=false;return result;
 }public bool IsDescending() {bool result=false;return result;
 }public bool IsGrouped() {bool result=GetParent()!=null&&GetParent().IsGrouped();return result;
 }public bool HasOrderBy() {bool result=GetParent()!=null&&GetParent().HasOrderBy();return result;
 }public void Bind(ITreeContext context) {bool sized=weights!=null&&weights.Length>=GetCount();if(!sized){int[] resized=new int[GetCount()];int index=0;sized=weights!=null;if(sized){while (index<weights.Length){resized[index]=weights[index];index++;} }while (index<resized.Length){resized[index]=1;index++;}weights=resized;
 }using(Cursor<IListItem> items=GetCursor()) {
 // Weights now hold at least one entry per child: existing ones are kept and missing ones become
 // 1, so {3} with three children becomes {3,1,1} and null becomes all 1s.
 while (items.MoveNext()){IListItem item=items.Current;((ChildNode)item).Bind(context);} }
 }public IListItem Evaluate(IChildList children) {CompositeCondition copy=new CompositeCondition(label,flag,weights);using(Cursor<IListItem> items=GetCursor()) {
 while (items.MoveNext()){IListItem item=items.Current;copy.AddChild(((ChildNode)item).Evaluate(children));} }return copy;
 }public IListItem Lookup(IChildList children) {IListItem result=this;
 // Returns this node itself, whereas Evaluate and RewriteWithFlag build copies.
 return result;
 }public IListItem RewriteWithFlag(IChildList children,bool flag) {CompositeCondition copy=new CompositeCondition(label,flag,weights);using(Cursor<IListItem> items=GetCursor()) {
 while (items.MoveNext()){IListItem item=items.Current;copy.AddChild(((ChildNode)item).Lookup(children));} }return copy;
 }public void SetRawValue(object value) {
 }public void ClearRawValue(object value) {
 }public bool IsNull() {using(Cursor<IListItem> items=GetCursor()) {while (items.MoveNext()){IListItem item=items.Current;
 // True only when every child is null, so a node with no children counts as null.
 bool isNull=item.IsNull();if(!isNull){return false;
 }} }return true;
 }public int CompareTo(IListItem other) {return(other==null)?int.MaxValue:(GetHashCode()-other.GetHashCode());
 }public int CompareStructure(CompositeCondition other) {bool found=other!=null;if(!found){return int.MaxValue;
 }found=((object)this==(object)other);if(found){return 0;
 }int index=0;int difference=0;using(Cursor<IListItem> items=GetCursor()) {while (items.MoveNext()){IListItem item=items.Current;
 // Children are compared by position and the first nonzero difference is scaled by that position's
 // weight, e.g. -1 at index 0 with weights {3,1} returns -3; weights must reach that index, as
 // Bind ensures. With no difference, a set flag gives 0, else the id difference.
 IListItem otherItem=other.GetAt(index);difference=item.CompareTo(otherItem);found=(difference!=0);if(found){difference*=weights[index];return difference;
 }index++;} }found=(flag);return(found)?0:(GetId()-other.GetId());
 }public int GetTypeCode() {int result=ValueFactory.Types.Composite.GetCode();
 return result;
 }public int GetScale() {int result=-99;
 return result;
 }public ItemList<ChildNode> GetChildren() {ItemList<ChildNode> children=new ItemList<ChildNode>();using(Cursor<IListItem> items=GetCursor()) {
 while (items.MoveNext()){IListItem item=items.Current;
 // A new list is built per call, so changing it leaves this node's items untouched; each item must
 // be a ChildNode or the cast throws.
 children.Add((ChildNode)item);
 } }ItemList<ChildNode> result=children;return result;
 }public string GetQualifier() {string result=null;
 return result;
 }public string GetName() {string result=null;
 return result;
 }public int GetRank() {int result=rank;
 return result;
 }public void SetRank(int value) {rank=value;
 }public void SetIndex(int value) {
 }public int GetIndex() {int result=Int32.MaxValue;
 return result;
 }public ColumnInfo CreateMetadata(int ordinal) {ColumnInfo result=null;
 return result;
 }public string GetFullLabel() {string result=label;
 return result;
 }public INode[] AsArray() {ItemList<INode> nodes=new ItemList<INode>();using(Cursor<ChildNode> children=GetChildren().GetCursor()) {
 while (children.MoveNext()){INode child=children.Current;
 // Concatenates the children's AsArray results in order; this node itself is not added, and no
 // children give an empty array.
 INode[] childNodes=child.AsArray();foreach(INode node in childNodes){nodes.Add(node);
 }
 } }INode[] result=(INode[])nodes.ToArray(typeof(INode));return result;
 }public bool IsEquivalentTo(INode other) {bool sameLabel=NameUtil.SameName(GetFullLabel(),other.GetFullLabel());
 // Labels must match through NameUtil.SameName before NodeEquivalence is consulted; other must not
 // be null.
 if(!sameLabel){return false;
 }return NodeEquivalence.AreEquivalent(this,other);
 }public bool IsPseudoColumn() {bool result=false;
 return result;
 }public bool IsAggregate() {bool result=false;
 return result;
 }public void SetOrdinals(int[] ordinals) {weights=ordinals;
 }} }
