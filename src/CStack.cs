/*
 * Holds an item with a count and a drop probability, builds arrays of such stacks from flat
 * argument lists, and tests whether one stack is covered by another.
 */
using System;
using UnityEngine;

public class CStack
{
	public CItem	m_item;
	public int		m_nb = 1;
	public float	m_probability = 1;

	public CStack(CItem item, int nb = 1, float probability = 1)
	{
		m_item = item; m_nb = nb; m_probability = probability;
	}

	public static CStack[] CreateList(params System.Object[] items)
	{
		// Entries come in triples of item, count and probability. A length not divisible by 3 is
		// logged and the trailing one or two entries are dropped; for example, 7 entries give 2
		// stacks.
		if(items.Length % 3 != 0)
			UnityEngine.Debug.LogError("Error creating a stack list " + (items.Length > 0 && items[0] is CItem ? "(id=" + (items[0] as CItem).m_id + ")" : string.Empty));

		var stacks = new CStack[items.Length / 3];
		for (int i = 0; i < stacks.Length; i++)
			stacks[i] = new CStack(items[i*3] as CItem, (int) items[i*3 + 1], Convert.ToSingle(items[i*3 + 2]));
		return stacks;
	}

	public bool IsIncludedInStack(CStack containerStack)
	{
		// An empty stack is always included; otherwise the container must hold the same item
		// reference and at least as many of it.
		return m_item == null /* empty stack */
			   || m_nb == 0 /* empty stack */
			   || (containerStack.m_item == m_item /* same item type */
				   	&& containerStack.m_nb >= m_nb) /* enough quantity */ ;
	}
}
