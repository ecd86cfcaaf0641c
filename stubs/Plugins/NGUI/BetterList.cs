// Stand-in for NGUI: BetterList<T>, a growable list over a public buffer with a public size.
using System;

public class BetterList<T>
{
	public T[] buffer = new T[0];
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (size == buffer.Length)
		{
			Array.Resize(ref buffer, Math.Max(8, buffer.Length * 2));
		}
		buffer[size++] = item;
	}
}
