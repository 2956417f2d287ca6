using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Transactions;
using System.Web.Security;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Linq.Expressions;
using Microsoft.VisualBasic;
using System.Management;
using System.Management.Instrumentation;
using System.Runtime.CompilerServices;
namespace dgp220H
{
    internal sealed class lrP
    {

        /// <summary>
        /// Refers to a collection of key(s) composing a schema.
        /// </summary>
        ///
        public object[] t;
        public int V;

        /// <summary>
        /// Organizes key(s) using dot notation format.
        /// </summary> 
        ///         
        /// <returns>return dot notation format</returns>

        public string f()
        {
            aKj builder = new aKj();
            int index = 0;
            while (index < V)
            {
                if (builder.Wt() > 0)
                {
                    builder.ys(".");
                }
                builder.ys(t[index]);
                index++;
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Calculate and  compare the relationship between SqlPath instances
        /// 
        /// either one situation could occur among follows:
        /// ( 0,Int.MaxValue,Int.MinValue,)
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="keys">Array of object.</param>
        /// <param name="keyCount">Refers to the array size.</param>
        /// <param name="mergeSubsets">Boolean check between equivalent relationship.</param>
        ///
        public static void B(Xma<lrP> paths, object[] keys, int keyCount, bool mergeSubsets)
        {
            int supersetCount = 0;
            Xma<lrP> removed = null;
            int index = 0;
            while (index < paths.bc())
            {
                lrP path = paths.Ay(index);
                int relation = Compare(path.t, path.V, keys, keyCount);
                if (relation == int.MinValue)
                {
                    // i.e:{a,t}  => {a,b,c,t}  or  {a,b,c,t} => {a,b,d,x,t}: the paths diverge
                }
                else
                {
                    if (relation == 0)
                    {
                        // the same schema already exists, do no further steps
                        return;
                    }
                    else
                    {
                        if (mergeSubsets && relation == -1)
                        {
                            // case: {a,b,c}  => {a,b,c,t}
                            return;
                        }
                        else
                        {
                            if (mergeSubsets && relation == int.MaxValue)
                            {
                                // case : {a,b,c,t} => {a,b,c}
                                if (supersetCount == 0)
                                {
                                    path.t = keys;
                                    path.V = keyCount;
                                }
                                supersetCount++;
                                if (supersetCount > 1)
                                {
                                    //delete current schema since it's a subset
                                    if (removed == null)
                                    {
                                        removed = new Xma<lrP>();
                                    }
                                    removed.Add(path);
                                }
                            }
                        }
                    }
                }
                index++;
            }
            if (supersetCount > 0)
            {
                //remove duplicate schema
                if (removed != null)
                {
                    aPO<lrP> enumerator = removed.n();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            lrP duplicate = enumerator.get_Current();
                            paths.Remove(duplicate);
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }
            else
            {
                lrP added = new lrP();
                added.t = keys;
                added.V = keyCount;
                paths.Add(added);
            }
        }
        /// <summary>
        /// return one type of  values shown below:
        /// {-1, 0, 2147483647, -2147483648 }
        /// </summary>
        private static int Compare(object[] first, int firstCount, object[] second, int secondCount)
        {
            int i = 0;
            int j = 0;
            int result;
            if (firstCount == 0 || secondCount == 0)
            {
                if (firstCount > secondCount)
                {
                    result = int.MaxValue;
                }
                else
                {
                    if (firstCount < secondCount)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            else
            {
                while (true)
                {
                    //test equivalence of two path 
                    if (i == firstCount || j == secondCount)
                    {
                        break;
                    }

                    string left = first[i] is string?(string)first[i]:first[i].ToString();
                    string right = second[j] is string?(string)second[j]:second[j].ToString();
                    bool different = !yh.oC(left, right);
                    if (different)
                    {
                        break;
                    }

                    i++;
                    j++;
                }
                //examine which object ends first
                if ((i < firstCount && j<secondCount))
                {
                    //for example sample.public.cs1 and sample.public.age
                    result = int.MinValue;
                }
                else
                {
                    if (i == firstCount && j == secondCount)
                    {
                        //case match ,or two object including exactly same keys
                        result = 0;
                    }
                    else
                    {
                        if (i == firstCount)
                        {
                            //second includes more keys than first
                            result = -1;
                        }
                        else
                        {
                            //first contains extra keys compared to second
                            result = int.MaxValue;
                        }
                    }
                }
            }
            return result;
        }
    }
}
