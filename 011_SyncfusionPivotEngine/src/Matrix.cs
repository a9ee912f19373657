/*
 * Stores values in a list addressed by integer position and grows on write, so a position past the
 * end can be set directly. Positions that were never written read back as default(T). Keys and
 * Values report only the positions that hold non-null entries. Remove clears a slot in place, so
 * later positions keep their indexes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace Syncfusion.Pivot.Engine
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Matrix<T>
    {
        public List<T> List { get; set; }
        public Matrix()
        {
            List = new List<T>();
        }

        public T this[int index]
        {
            get
            {
                if (index > -1 && index < List.Count)
                {
                    return List[index];
                }

                // An out-of-range read, including a negative index, returns default(T) instead of
                // throwing.
                return default(T);
            }

            set
            {
                if (index > -1 && index < List.Count)
                {
                    List[index] = value;
                    return;
                }

                // For an index at or past Count, this pads with default(T) up to that index and
                // then appends the value, so it lands exactly there. For example, with Count 2 and
                // index 5 the loop adds three defaults at positions 2, 3 and 4, and the value goes
                // to 5.
                for (int i = index - List.Count, index1 = 0; index1 < i; index1++)
                {
                    if (!(index > -1 && index < List.Count))
                    {
                        List.Add(default(T));
                    }
                }

                List.Add(value);
            }
        }

        public int Count()
        {
            return List.Count;
        }
        public bool ContainsKey(int index)
        {
            return index > -1 && index < List.Count;
        }

        public List<int> Keys()
        {
            List<int> keys = new List<int>();

            for (int i = 0, j = List.Count; i < j; i++)
            {
                // For a non-nullable value type T this test never fails, so every position is
                // listed.
                if (List[i] != null)
                {
                    keys.Add(i);
                }
            }

            return keys;
        }

        public List<T> Values()
        {
            List<T> values = new List<T>();

            for (int i = 0, j = List.Count; i < j; ++i)
            {
                if (List[i] != null)
                {
                    values.Add(List[i]);
                }
            }

            return values;
        }

        internal List<T> GetList()
        {
            return List;
        }

        /// <summary>
        /// Works only on its argument and ignores this instance. Each non-null row gets a new
        /// Matrix whose list comes from PivotUtils.CloneSet, and null rows stay null at the same
        /// position.
        /// </summary>
        public Matrix<Matrix<AxisSet>> Clone(Matrix<Matrix<AxisSet>> original)
        {
            Matrix<Matrix<AxisSet>> newList = new Matrix<Matrix<AxisSet>>();
            List<Matrix<AxisSet>> rowList = original.GetList();
            int rowLength = original.GetList().Count;
            List<List<AxisSet>> list = new List<List<AxisSet>>();
            for (int i = 0; i < rowLength; i++)
            {
                if (original[i] != null)
                {
                    List<AxisSet> columnList = PivotUtils.CloneSet(rowList[i].GetList(), true);
                    list.Add(columnList);
                    newList[i] = new Matrix<AxisSet>();
                    newList[i].List = columnList;
                }
                else
                {
                    newList[i] = new Matrix<AxisSet>();
                    newList[i] = null;
                }
            }
            return newList;
        }

        /// <summary>
        /// Sets the slot to default(T) without shrinking the list, so Count does not change; an
        /// index at or past Count does nothing.
        /// </summary>
        public void Remove(int index)
        {
            if (List.Count > index)
            {
                List[index] = default(T);
            }
        }
    }
}
