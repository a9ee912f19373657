/*
 * Maps string keys to DataInfo entries, each holding a type name and a value. Lookups on a missing
 * key return null instead of throwing. The indexer setter adds a new key or replaces an existing
 * one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Syncfusion.Pivot.Engine
{
    internal class DataSet
    {
        internal Dictionary<string, DataInfo> List { get; set; }
        internal DataSet()
        {
            List = new Dictionary<string, DataInfo>();
        }

        internal DataInfo this[string index]
        {
            get
            {
                if (List.ContainsKey(index))
                {
                    return List[index];
                }

                return null;
            }

            // Setting an existing key replaces its entry. A null key makes the dictionary throw
            // ArgumentNullException.
            set
            {
                if (List.ContainsKey(index))
                {
                    List[index] = value;
                    return;
                }

                List.Add(index, value);
            }
        }
        /// <summary>
        /// Returns null both when the key is missing and when its entry holds a null Value, so the
        /// result alone does not tell those two cases apart.
        /// </summary>
        internal object GetValue(string key)
        {
            if (List.ContainsKey(key))
            {
                if (List[key].Value != null)
                {
                    return List[key].Value;
                }
         
                return null;
            }

            return null;
        }

        internal string GetType(string key)
        {
            if (List.ContainsKey(key))
            {
                return List[key].Type;
            }

            return null;
        }
        internal int Count()
        {
            return List.Count;
        }
        internal bool ContainsKey(string key)
        {
            return List.ContainsKey(key);
        }
        internal void Remove(string key)
        {
            List.Remove(key);
        }
        /// <summary>
        /// Returns a new list, so later changes to the set do not change a list already handed out.
        /// </summary>
        internal List<string> Keys()
        {
            return List.Keys.ToList();
        }
    }

}
