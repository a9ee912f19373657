/*
 * Sparse counterpart of Matrix that keeps its values in a SortedDictionary keyed by index. Setting
 * index 1000 stores one entry instead of padding the gap. Keys and Values come back in ascending
 * key order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Pivot.Engine
{
    internal class ContentMatrix<T>
    {
        internal SortedDictionary<int, T> List { get; set; }
        internal ContentMatrix()
        {
            List = new SortedDictionary<int, T>();
        }

        internal T this[int index]
        {
            get
            {
                if (List.ContainsKey(index))
                {
                    return List[index];
                }

                return default(T);
            }

            set
            {
                if (List.ContainsKey(index))
                {
                    List[index] = value;
                    return;
                }

                // A key that is not yet present is added; any int, including a negative one, is
                // accepted.
                List.Add(index, value);
            }
        }
        internal int Count()
        {
            return List.Count;
        }
        internal bool ContainsKey(int index)
        {
            return List.ContainsKey(index);
        }
        /// <summary>
        /// Unlike Matrix.Remove, this deletes the key, so Count drops and ContainsKey becomes
        /// false.
        /// </summary>
        internal void Remove(int index)
        {
            List.Remove(index);
        }
        /// <summary>
        /// Entries whose value is null are skipped here, although ContainsKey and Count still
        /// include them.
        /// </summary>
        internal List<int> Keys()
        {
            return List.Keys.Where(key => List[key] != null).ToList();
        }
        internal List<T> Values()
        {
            return List.Values.Where(value => value != null).ToList();
        }
    }
}
