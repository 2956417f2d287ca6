/*
 * Wraps a List<T> behind both the generic and non-generic list interfaces and adds a Clone that
 * copies item by item. Each member forwards to the inner list, the non-generic ones through casts
 * to IList or ICollection, so they keep List<T>'s behaviour, including its range checks and its
 * type checks on object values. Statement classes call Clone to copy their name and column lists:
 * items that implement IValueHolder get their own clone, and any other item, such as a string,
 * goes into the copy as the same reference.
 */
using System;

using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// List of items that can be cloned item by item.
    /// </summary>
    internal class ExpressionList<T> :  IList<T>, IList ,IValueHolder 
{
        /// <summary>
        /// Backing store for every member. It is never replaced after construction, so the wrapper
        /// and the list stay paired.
        /// </summary>
        private List<T> items = new List<T>();

        public ExpressionList()
        {
        }

        public void Add(T item)
        {
            this.items.Add(item);
        }

        public void AddRange(ICollection<T> collection)
        {
            this.items.AddRange(collection);
        }

        public T ItemAt(int index)
        {
            T item = this[index];
            return item;
        }

        public void SetItemAt(int index, T item)
        {
            this[index] = item;
        }

        /// <summary>
        /// The copy is a new list, so adding or removing items in it leaves the source alone. A
        /// null item fails the IValueHolder test and is copied as null.
        /// </summary>
        public object Clone() 
        {
            ExpressionList<T> copy = new ExpressionList<T>();

                foreach (T item in this) 
                {
                    object value=(object) item;
						if (value is IValueHolder) 
                        {
                            // The clone is cast back to T, which assumes the holder's Clone
                            // returns an object of the element type; otherwise the cast throws
                            // InvalidCastException.
                            copy.Add( (T)((IValueHolder)value).Clone());
						} 
                        else {
                            copy.Add( item );
						}
				}

            return (object) copy ;
		}

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            System.Collections.IEnumerator enumerator=GetEnumerator() ;
            return enumerator;
        }

        System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
        {
            System.Collections.Generic.IEnumerator<T> enumerator = GetEnumerator();
            return enumerator;
        }

        /// <summary>
        /// Both interface enumerators route through this method, so a typed or untyped foreach over
        /// the list uses ListEnumerator&lt;T&gt;.
        /// </summary>
        public ListEnumerator<T> GetEnumerator()
        {
            ListEnumerator<T> enumerator = new  ListEnumerator<T>(this) ;
            return enumerator ;
        }

        public T this[int index]
        {
            get
            {
                T item=this.items[index] ;
                return item;
            }
            set
            {
                this.items[index]=value ;
            }
        }

        public int GetCount()
        {
            int count = this.items.Count;
            return count;
        }

        /// <summary>
        /// Builds the array index by index through ItemAt, in list order; an empty list gives an
        /// empty array.
        /// </summary>
        public T[] ToArray(Type type)
        {
             T[] result=new T[GetCount()] ;

             for(int index=0 ;index<GetCount();++index) 
             {
			     result[index]=this.ItemAt(index) ;
		     }

             return result;
        }

        public bool Contains(T item)
        {
             bool found=items.Contains(item) ;
            return found;
        }

        public virtual void Clear()
        {
			 items.Clear() ;
		}

        public  int IndexOf(T item)
        {
             int index=items.IndexOf(item) ;
            return index;
        }

        public int Count
        {
            get{
                                 int count=this.GetCount() ;
         return count;
            }
        }

        public void RemoveAt(int index)
        {
             items.RemoveAt(index) ;
        }

        public void CopyTo(T[] array,int arrayIndex)
        {
             items.CopyTo(array,arrayIndex);
        }

        bool IList.IsReadOnly
        {
            get{
                                 bool readOnly=((IList)this.items).IsReadOnly ;
					  return readOnly;
            }
        }

        bool IList.IsFixedSize
        {
            get
            {
                bool fixedSize = ((IList)this.items).IsFixedSize;
                return fixedSize;
            }
        }

        /// <summary>
        /// Writing a value that is not a T through this untyped indexer throws from List&lt;T&gt;'s
        /// own type check.
        /// </summary>
        Object IList.this[int index]
        {
            get
            {
                object item = ((IList)items)[index];
                return item;
            }
            set
            {
                ((IList)this.items)[index] = value;
            }
        }

        void IList.Remove(Object item)
        {
             ((IList)this.items).Remove(item) ;
        }

       
        void IList.Insert(int index,Object item)
        {
             ((IList)this.items).Insert(index,item) ;
        }

         int IList.IndexOf(Object item) 
         {
             int index=((IList)this.items).IndexOf(item) ;
          return index;
         }

        bool IList.Contains(Object item) 
        {
             bool found=((IList)this.items).Contains(item) ;
            return found;
        }
  
    /// <summary>
    /// Returns the index where the item landed, which equals the count before the add.
    /// </summary>
    int IList.Add(Object item) 
    {
        int index=((IList)this.items).Add(item) ;
        return index;
    }
    
    void ICollection.CopyTo(Array array,int index)
    {
        ((ICollection)this.items).CopyTo(array,index);
		}

        bool ICollection.IsSynchronized
        {
            get 
            {
                bool synchronized=((ICollection)this.items).IsSynchronized;
                return synchronized;
            }
		}

        Object ICollection.SyncRoot
        {
            get
            {
                object root = ((ICollection)items).SyncRoot;
                return root;
            }
		}

        bool ICollection<T>.IsReadOnly
        {
            get 
            {
                bool readOnly=((ICollection<T>)this.items).IsReadOnly;
                return readOnly;
            }
		}

        public  void Insert(int index,T item)
        {
             items.Insert(index,item) ;
		}

        public bool Remove(T item)
        {
                             bool removed=items.Remove(item);
                 return removed;
        }
	}
}
