/*
 * A growable array list. Unused slots hold a chosen disabled value, and removal swaps in the last
 * element instead of shifting.
 */
using UnityEngine;
using System;

public class CList <T>
{
	T[] _list;
	T _disableValue;
	int _capacityAdds;
	int _count;

	public CList(T disableValue, int capacityAdds = 256)
	{
		_list = new T[capacityAdds];
		_disableValue = disableValue;
		_capacityAdds = capacityAdds;
		Clear();
	}

	/// <summary>
	/// Returns the whole backing array: slots from Count onward hold the disabled value.
	/// </summary>
	public T[] GetArray() { return _list; }

	public int Count { get { return _count; } }

	public void Clear()
	{
		for (int n = 0; n < _list.Length; n++)
		{
			_list[n] = _disableValue;
		}
		_count = 0;
	}

	public void Add(T value)
	{
		if (_count >= _list.Length)
		{
			// Grows by a fixed step, so 256 becomes 512, and fills the new slots with the disabled
			// value.
			T[] newList = new T[_list.Length + _capacityAdds];
			Array.Copy(_list, newList, _list.Length);
			for (int n = _list.Length; n < newList.Length; n++) { newList[n] = _disableValue; }
			_list = newList;
		}
		_list[_count++] = value;
	}

	public void RemoveFirst(T value)
	{
		for (int n = 0; n < _count; n++)
		{
			if (_list[n].Equals(value))
			{
				_count--;
				// The last element fills the gap, so order is not kept; only the first match is
				// removed.
				_list[n] = _list[_count];
				_list[_count] = _disableValue;
				break;
			}
		}
	}
}
