using System;

/// <summary>
/// 배열 기반 리스트. buffer holds the items, size is how many of them are in use.
/// </summary>
public class BetterList<T>
{
	public T[] buffer;
	public int size = 0;

	public T this[int i]
	{
		get
		{
			if (i < 0 || i >= size)
			{
				throw new IndexOutOfRangeException("BetterList index " + i + ", size " + size);
			}
			return buffer[i];
		}
		set
		{
			if (i < 0 || i >= size)
			{
				throw new IndexOutOfRangeException("BetterList index " + i + ", size " + size);
			}
			buffer[i] = value;
		}
	}

	void AllocateMore()
	{
		T[] newList = (buffer != null) ? new T[Math.Max(buffer.Length << 1, 32)] : new T[32];
		if (buffer != null && size > 0)
		{
			Array.Copy(buffer, newList, size);
		}
		buffer = newList;
	}

	/// <summary>
	/// Inserts at nIndex (0 to size); the items from nIndex on move up by one.
	/// </summary>
	public void Insert(int nIndex, T item)
	{
		if (nIndex < 0 || nIndex > size)
		{
			throw new ArgumentOutOfRangeException("nIndex");
		}
		if (buffer == null || size == buffer.Length)
		{
			AllocateMore();
		}
		for (int i = size; i > nIndex; i--)
		{
			buffer[i] = buffer[i - 1];
		}
		buffer[nIndex] = item;
		size++;
	}

	public void Clear()
	{
		if (buffer != null)
		{
			Array.Clear(buffer, 0, buffer.Length);
		}
		size = 0;
	}
}
