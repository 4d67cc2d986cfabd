using System;

namespace Artificial.Structure
{
	/// <summary>
	/// A growable array whose backing store is public, so the filled part (data[0..count-1]) can be
	/// handed straight to GraphicsDevice.DrawUserPrimitives and edited in place.
	/// </summary>
	public class DynamicArray<T>
	{
		/// <summary>
		/// The backing store; only the first count elements are in use.
		/// </summary>
		public T[] data;
		/// <summary>
		/// The number of elements in use.
		/// </summary>
		public int count;

		public DynamicArray(int capacity)
		{
			data = new T[Math.Max(capacity, 1)];
			count = 0;
		}

		public int Count
		{
			get { return count; }
		}

		public T this[int index]
		{
			get { return data[index]; }
			set { data[index] = value; }
		}

		/// <summary>
		/// Appends the item, doubling the backing store when it is full.
		/// </summary>
		public void Add(T item)
		{
			if (count == data.Length)
			{
				Array.Resize(ref data, data.Length * 2);
			}
			data[count++] = item;
		}

		/// <summary>
		/// Empties the array but keeps the backing store for reuse.
		/// </summary>
		public void Clear()
		{
			count = 0;
		}
	}
}
