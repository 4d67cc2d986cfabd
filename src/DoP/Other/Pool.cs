/*
 * Stores unused objects as a stack that grows on demand and hands back the most recently added one
 * first.
 */
using System;
using System.Collections.Generic;

namespace DoP.Other
{
    public class Pool<T>
    {
        T[]     unused;
        int		unusedCount;
		/// <summary>
		/// The growth step: each time the array fills, it grows by this many slots.
		/// </summary>
		int		initialCap;
        
        public Pool(int capacity)
        {
			unusedCount = 0;
			initialCap = capacity;
            unused = new T[capacity];
        }

		public bool HasElements {
			get { return unusedCount > 0; }
		}

        public void Add(T element)
        {
            // Grows only when the next slot would fall outside the array; a pool of capacity 4
            // becomes 8 on the fifth Add.
            if (unused.Length < unusedCount + 1)
            {
				Array.Resize(ref unused, unused.Length + initialCap);
            }
            unused[unusedCount] = element;
            unusedCount++;
        }

        public T ElementFromPool()
        {
			if( unusedCount == 0 )
			{
				// An empty pool gives default(T), null for reference types, rather than throwing.
				return default(T);
			}

			T newElement = unused[unusedCount - 1];
			unusedCount --;
			// Clears the vacated slot so the pool no longer holds a reference to the returned
			// element.
			unused[unusedCount] = default(T);
            return newElement;
        }

        /// <summary>
        /// Returns a new list copied from the stack, oldest first; changing it does not affect the
        /// pool.
        /// </summary>
        public IList<T> UnusedElements()
        {
            List<T> ret = new List<T>();

            for (int i = 0; i < unusedCount; i++)
            {
                ret.Add(unused[i]);
            }

            return ret;
        }
    }
}
