// Stand-in for NGUI's BetterList<T>: a growable array with a public size, as the game uses it.
using System.Collections.Generic;

public class BetterList<T>
{
	T[] buffer;
	public int size;

	public delegate int CompareFunc(T left, T right);

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i)
			yield return buffer[i];
	}

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length)
		{
			T[] grown = new T[buffer == null ? 32 : System.Math.Max(buffer.Length << 1, 32)];
			if (buffer != null && size > 0)
				System.Array.Copy(buffer, grown, size);
			buffer = grown;
		}
		buffer[size++] = item;
	}

	public void Clear()
	{
		size = 0;
	}

	public T Pop()
	{
		if (buffer != null && size != 0)
		{
			T val = buffer[--size];
			buffer[size] = default(T);
			return val;
		}
		return default(T);
	}

	public T[] ToArray()
	{
		T[] copy = new T[size];
		if (size > 0)
			System.Array.Copy(buffer, copy, size);
		return copy;
	}

	public void Sort(CompareFunc comparer)
	{
		if (size < 2)
			return;
		// Insertion sort keeps equal items in their order, as NGUI's own sort does.
		for (int i = 1; i < size; ++i)
		{
			T item = buffer[i];
			int j = i - 1;
			while (j >= 0 && comparer(buffer[j], item) > 0)
			{
				buffer[j + 1] = buffer[j];
				--j;
			}
			buffer[j + 1] = item;
		}
	}
}
