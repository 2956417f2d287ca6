/*
 * Reads a feed through a reader chosen by the constructors, collects its entries, and can compare
 * them with a cached copy on disk. ReadFeed pushes output, meta, item and callback state and runs
 * the reader with this object pushed as callback. AddItem stores a copy of each item passed to it.
 * Depending on ReadMode, ReadFeed then loads the cache, keeps only new entries, and rewrites the
 * cache file through CacheFeed. The first list element is the feed header and entries follow from
 * index 1.
 */
using System;
using System.IO;

namespace ConnectionProperties {
internal sealed class FeedReader : IQueueHost {
	public static void CacheFeed(RequestContext context,ItemList items,string fileName) {
		// An empty or missing list writes nothing. Otherwise the first item is the header, stamped
		// with the current time in the "r" pattern, and items from index 1 are written after it.
		if (items == null || items.y() == 0) {
			return;
		}
		if (fileName == null) {
			throw new QueueException("rsb:cache","A file name should be specified to use feed caching.");
		}
		AttributeItem header=(AttributeItem) items.F(0);
		string date=DateTime.Now.ToString("r");
		Ofl fileService=(Ofl) context.GetService("file.service");
		StreamValue stream=null;
		OgO writer=null;
		try {
			header.SetAttr("rsb:cached_date",date == null ? "" : date);
			stream=(StreamValue) fileService.Wk(fileName,"wf",true);
			writer=new OgO();
			writer.dyc=header;
			writer.A=stream;
			for (int index=1;index < items.y();index++) {
				writer.Wz(null,(AttributeItem) items.F(index));
			}
		} catch (IOException ex) {
			throw new QueueException("rsb:cache","Failed to cache the feed due to the following error. " + MelmeTroException.GetMessage(ex));
		} catch (QueueException ex) {
			if (writer != null) {
				writer.tS(null,ex);
			}
		} finally {
			if (writer != null) {
				writer.rB(null);
			}
			if (stream != null) {
				try {
					stream.om();
				} catch (Exception) {
					//DO NOTHING.
				}
			}
		}
	}
	public string LastModified=null;
	public string FileName=null;
	/// <summary>
	/// Compared only with ModeNone and ModeCache, whose values overlap with the read modes.
	/// </summary>
	public int CacheMode=ModeNone;
	public bool MatchByLink=false;
	private ItemList items=new ItemList();
	public int ReadMode=ModeDefault;
	public AttributeItem FeedAttributes=null;
	private ItemList previousItems=new ItemList();
	private OaH reader=null;
	public int Position=0;
	private string source="";
	public bool IncludeQuery=false;
	public FeedReader(string kind,string url) {
		source=url;
		reader=AttributeNames.H(kind,url);
	}
	public FeedReader(RequestContext context,string kind,string url) {
		source=url;
		reader=AttributeNames.s(context,kind,url);
	}
	public FeedReader(RequestContext context,string kind,CallDefinition call) {
		reader=new OCl(call);
	}
	private bool IsSameItem(AttributeItem first,AttributeItem second,bool compareLinks) {
		string firstGuid=first.TryGetAttr("rss:guid",false);
		string secondGuid=second.TryGetAttr("rss:guid",false);
		string firstLink=first.TryGetAttr("rss:link",false);
		string secondLink=second.TryGetAttr("rss:link",false);
		bool same;
		// A guid on both sides decides the match. Links are compared only when a guid is missing
		// and compareLinks is set; otherwise the items count as different. Example: equal links
		// with one guid missing match only when MatchByLink is on.
		if (firstGuid != null && secondGuid != null) {
			same=firstGuid.Equals(secondGuid);
		} else if (firstLink != null && secondLink != null && compareLinks) {
			same=firstLink.Equals(secondLink);
		} else {
			same=false;
		}
		return same;
	}
	public void AddItem(RequestContext context,AttributeItem item) {
		AttributeItem copy=AttributeItem.Duplicate(item,false);
		items.R(copy);
	}
	public ItemList GetItems() {
		ItemList result=items;
		return result;
	}
	public void Read(RequestContext context) {
		ReadFeed(context,new AttributeItem());
	}
	public void ReadFeed(RequestContext context,AttributeItem feed) {
		// Unless IncludeQuery is set, an empty item is pushed as the current item during the read.
		// In Append mode an empty read falls back to the cached feed.
		if (ReadMode == ModeTreatAs || ReadMode == ModeDefault || ReadMode == ModeAppend) {
			AttributeItem output=new AttributeItem();
			context.PushOutput(output);
			context.PushMeta(feed);
			try {
				if (!IncludeQuery) {
					context.PushItem(new AttributeItem());
				}
				context.PushCallback(this);
				reader.ReadFile(context,false);
				if (ReadMode == ModeAppend && items.y() <= 0) {
					LoadCachedFeed(context);
				} else {
					items.g(feed,0);
				}
			} finally {
				context.PopCallback();
				context.PopOutput();
				context.PopMeta();
				if (!IncludeQuery) {
					context.PopItem();
				}
			}
		} else if (ReadMode == ModeMerge) {
			LoadCachedFeed(context);
		}
		ItemList cachedItems=null;
		// TreatAs keeps only entries not found in the cache. The fresh list moves to
		// previousItems, the cache is loaded, and its header is replaced by an rss:treatas marker.
		// Each fresh entry is then searched in the cache from its own index forward, then backward
		// down to index 1. Example: with cache A, B and feed B, C, B is found at cache index 2 but
		// C is not. Items ends as header plus C, and a key for C is appended to the cache list.
		if (ReadMode == ModeTreatAs) {
			previousItems=items;
			items=new ItemList();
			LoadCachedFeed(context);
			cachedItems=items;
			items=new ItemList();
			items.g(previousItems.F(0),0);
			AttributeItem marker=new AttributeItem();
			marker.SetAttr("rss:treatas","");
			if (cachedItems.y() > 0) {
				cachedItems.Remove(0);
			}
			cachedItems.g(marker,0);
			for (int index=1;index < previousItems.y();index++) {
				AttributeItem item=(AttributeItem) previousItems.F(index);
				bool found=false;
				for (int cachedIndex=index;cachedIndex < cachedItems.y();cachedIndex++) {
					if (IsSameItem(item,(AttributeItem) cachedItems.F(cachedIndex),MatchByLink)) {
						found=true;
						break;
					}
				}
				if (!found) {
					for (int cachedIndex=Math.Min(index - 1,cachedItems.y() - 1);cachedIndex >= 1;cachedIndex--) {
						if (IsSameItem(item,(AttributeItem) cachedItems.F(cachedIndex),MatchByLink)) {
							found=true;
							break;
						}
					}
				}
				// A new entry is kept, and a key item with its guid, plus its link when
				// MatchByLink is set, is added to the cache list so the next read finds it. An
				// entry with neither is not recorded.
				if (!found) {
					items.Add(item);
					AttributeItem key=new AttributeItem();
					bool hasKey=false;
					if (item.GetAttr("rss:guid") != null) {
						key.SetAttribute("rss:guid",item.GetAttr("rss:guid"));
						hasKey=true;
					}
					if (item.GetAttr("rss:link") != null && MatchByLink) {
						key.SetAttribute("rss:link",item.GetAttr("rss:link"));
						hasKey=true;
					}
					if (hasKey) {
						cachedItems.Add(key);
					}
				}
			}
		}
		// Default and Append write the read items and TreatAs writes the updated cache list; Merge
		// writes nothing.
		if (FileName != null) {
			if (ReadMode == ModeDefault || ReadMode == ModeAppend) {
				CacheFeed(context,items,FileName);
			} else if (ReadMode == ModeTreatAs) {
				CacheFeed(context,cachedItems,FileName);
			}
		}
	}
	private string AppendQuery(string url,AttributeItem item) {
		string result=url;
		string query=AttributeNames.w(item);
		if (!query.Equals("")) {
			result=result + "?" + query;
		}
		return result;
	}
	/// <summary>
	/// Any failure, such as an index out of range, gives null.
	/// </summary>
	public AttributeItem GetItem(int index) {
		try {
			return (AttributeItem) items.F(index);
		} catch (Exception) {
			//IGNORE
			return null;
		}
	}
	public int GetItemCount() {
		int count=items.y();
		return count;
	}
	/// <summary>
	/// Cache loading happens only in ModeCache and needs FileName; when cacheFile.F() is false the
	/// list is left unchanged.
	/// </summary>
	private void LoadCachedFeed(RequestContext context) {
		if (IncludeQuery) {
			AttributeNames.xY(AppendQuery(source,context.PeekItem()));
		} else {
			AttributeNames.xY(source);
		}
		if (this.CacheMode == ModeCache) {
			if (FileName == null) {
				throw new QueueException("rsb:cache","A file name should be specified to use feed caching.");
			}
			Ogd cacheFile=new Ogd(FileName);
			if (cacheFile.F()) {
				LastModified=new DateTime(cacheFile.v()).ToString("r");
				try {
					AttributeItem output=context.NewItem();
					AttributeItem meta=new AttributeItem();
					context.PushMeta(meta);
					context.PushOutput(output);
					context.PushCallback(this);
					string url=FileName;
					if (url.IndexOf("://") == -1) {
						url="file://" + url;
					}
					FileFeedReader fileReader=new FileFeedReader(url,true);
					fileReader.ReadFile(context,false);
					items.D(0,meta);
				} finally {
					context.PopMeta();
					context.PopOutput();
					context.PopCallback();
				}
			}
		}
	}
	/// <summary>
	/// ReadMode uses TreatAs 0, Default 1, Merge 2 and Append 3; CacheMode uses None 0 and Cache 1.
	/// </summary>
	public static int ModeCache=1;
	public static int ModeDefault=1;
	public static int ModeMerge=2;
	public static int ModeAppend=3;
	public static int ModeTreatAs=0;
	public static int ModeNone=0;
}

}
