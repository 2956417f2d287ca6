namespace galdavo
{
    internal class dcE
    {
        /// <summary>
        /// A trailing '[' has no following '{' for X to attach it to, so it is dropped.
        /// </summary>
        public static string c(string shape) {
            if(shape.EndsWith("[")) {
                return dIV.Q(shape,0,shape.Length-1);
            }
            return shape;
        }

        /// <summary>
        /// The loop starts at position -1, which counts as '{', so the first part always becomes a
        /// pair. Each later '{' takes the next part, and a '[' before it makes that pair's kind
        /// "a". Example: parts a, b, c with shape "[{{" give o,a, a,b, o,c. There are two slots per
        /// part, so the shape may hold at most one '{' per part after the first; fewer leave null
        /// slots at the end.
        /// </summary>
        public static string[] X(string path,string shape,string separator) {
            shape=c(shape);
            string[] parts=xF.xp(path,separator);
            int partIndex=0;
            string[] result=new string[parts.Length*2];
            int resultIndex=0;
            bool isArray=false;
            for(int position=-1;position<shape.Length;position++)
            {
                char marker=position==-1?'{':shape[position];
                if(marker=='[') {
                    isArray=true;
                }
                else if(marker=='{') {
                    result[resultIndex]=isArray?"a":"o";
                    resultIndex++;
                    result[resultIndex]=parts[partIndex];
                    resultIndex++;
                    partIndex++;
                    isArray=false;
                }
            }
            return result;
        }

        /// <summary>
        /// Reverses X: the names are joined by separator, and each pair after the first adds '{',
        /// preceded by '[' when its kind is "a". Example: o,a, a,b, o,c with "." give "a.b.c" and
        /// "[{{".
        /// </summary>
        public static string[] Y(string[] segments,string separator) {
            ddI names=new ddI();
            ddI shape=new ddI();
            for(int index=0;index<segments.Length;index+=2)
            {
                string kind=segments[index];
                string name=segments[index+1];
                if(kind.Equals("a")) {
                    shape.sF("[");
                }
                if(index>0) {
                    shape.sF("{");
                    names.sF(separator);
                }
                names.sF(name);
            }
            string[] result=new string[2];
            result[0]=names.ToString();
            result[1]=shape.ToString();
            return result;
        }

        /// <summary>
        /// Takes segments from start up to end, where an end of -1 means the array length, with "o"
        /// optionally placed first. To keep kind/name order, start should be a name position, odd,
        /// when prependObject is set, so that "o" becomes its kind, and a kind position, even, when
        /// it is not.
        /// </summary>
        public static string[] Y(string[] segments,int start,int end,bool prependObject) {
            if(end==-1) {
                end=segments.Length;
            }
            int offset=prependObject?1:0;
            string[] result=new string[end-start+offset];
            if(prependObject) {
                result[0]="o";
            }
            dIm.Q(segments,start,result,offset,end-start);
            return result;
        }

        /// <summary>
        /// Scans the kinds from the end and returns the position of the name just before the last
        /// array step, or -1 if there is none. Example: o,a, a,b, o,c finds the kind "a" at 2 and
        /// returns 1.
        /// </summary>
        public static int u(string[] segments) {
            for(int index=segments.Length-2;index>=0;index-=2)
            {
                if(segments[index].Equals("a")) {
                    return index-1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Each array step gets a numbered alias that the next UNNEST starts from. Example: o,a,
        /// a,b with source s give " UNNEST s.`a` AS `unnest$0` UNNEST `unnest$0`.`b`".
        /// </summary>
        public static string I(string[] segments,string source) {
            int counter=0;
            ddI builder=new ddI();
            builder.sF(" UNNEST ").sF(source);
            for(int index=0;index<segments.Length;index+=2)
            {
                string kind=segments[index];
                string name=segments[index+1];
                if(kind.Equals("a")) {
                    string alias="`unnest$"+counter+"`";
                    counter++;
                    builder.sF(" AS ").sF(alias).sF(" UNNEST ").sF(alias);
                }
                builder.sF(".`").sF(name).sF("`");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Array indexes are taken from indexes[1] onward, one per "a" kind, and indexes[0] is
        /// never read; the last entry is appended once more when appendLastIndex is set. Example:
        /// o,a, a,b with indexes x, 2, 5, prefix p and appendLastIndex give p.`a`[2].`b`[5].
        /// </summary>
        public static string Q(string[] segments,string[] indexes,string prefix,bool appendLastIndex) {
            ddI builder=new ddI();
            builder.sF(prefix);
            int indexPosition=1;
            for(int index=0;index<segments.Length;index+=2)
            {
                string kind=segments[index];
                string name=segments[index+1];
                if(kind.Equals("a")) {
                    builder.sF("[").sF(indexes[indexPosition]).sF("]");
                    indexPosition++;
                }
                builder.sF(".`").sF(name).sF("`");
            }
            if(appendLastIndex) {
                builder.sF("[").sF(indexes[indexes.Length-1]).sF("]");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Starts at the pair after the last array step, or at the beginning if there is none.
        /// Example: o,a, a,b, o,c with prefix p give p.`b`.`c`.
        /// </summary>
        public static string j(string[] segments,string prefix) {
            int start=u(segments)+1;
            ddI builder=new ddI();
            builder.sF(prefix);
            for(int index=start;index<segments.Length;index+=2)
            {
                string name=segments[index+1];
                builder.sF(".`").sF(name).sF("`");
            }
            return builder.ToString();
        }

        /// <summary>
        /// One mark per part after the first: with markArrays, parts for which xF.xh holds get '['
        /// and the rest get '{'. A one-part path gives an empty shape.
        /// </summary>
        public static string L(string path,string separator,bool markArrays) {
            ddI builder=new ddI();
            string[] parts=xF.xp(path,separator);
            bool first=true;
            foreach(string part in parts)
            {
                if(first) {
                    first=false;
                }
                else if(markArrays&&xF.xh(part)) {
                    builder.sF("[");
                }
                else {
                    builder.sF("{");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// position trails the part count by one, so shape[position] describes the part being
        /// written. The loop stops when position reaches the shape length, so parts beyond shape
        /// length plus one are dropped. Example: parts a, 0, b with shape "[{" give dOu.Q(a), then
        /// [0], then . and dOu.Q(b).
        /// </summary>
        public static string S(string path,string shape,string separator) {
            string[] parts=xF.xp(path,separator);
            ddI builder=new ddI();
            if(xF.xu(shape)) {
                shape=L(path,separator,true);
            }
            int position=-1;
            foreach(string part in parts)
            {
                if(builder.Q()==0) {
                    builder.sF(dOu.Q(part));
                }
                else if(shape[position]=='[') {
                    builder.sF("[").sF(part).sF("]");
                }
                else {
                    builder.sF(".").sF(dOu.Q(part));
                }
                position++;
                if(position==shape.Length) {
                    break;
                }
            }
            return builder.ToString();
        }
    }
}
