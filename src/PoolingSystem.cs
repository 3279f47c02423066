/*
 * Hands out inactive clones of one template and takes them back. Free clones are reused from the
 * end of the list, and a new clone is made when none remain. Activation and destruction apply only
 * to a GameObject template or a component's object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clones of one template, handed out and taken back. Free clones are kept inactive.
/// </summary>
public class PoolingSystem<T> where T : Object
{
	T m_template;
	List<T> m_free = new List<T>();
	List<T> m_inUse = new List<T>();

	public PoolingSystem(T template, int initialSize)
	{
		m_template = template;
		for (int i = 0; i < initialSize; ++i)
		{
			m_free.Add(CreateElement());
		}
	}

	public T GetElement()
	{
		T element = null;
		// Clones destroyed behind the pool's back (with their parent, say) are skipped.
		while (element == null && m_free.Count > 0)
		{
			element = m_free[m_free.Count - 1];
			m_free.RemoveAt(m_free.Count - 1);
		}
		if (element == null)
		{
			element = CreateElement();
		}

		SetActive(element, true);
		m_inUse.Add(element);
		return element;
	}

	public void ReleaseElement(T element)
	{
		// Remove fails for elements this pool never handed out or already took back. Such a
		// release changes nothing, so the free list never holds a duplicate.
		if (!m_inUse.Remove(element))
		{
			return;
		}

		SetActive(element, false);
		m_free.Add(element);
	}

	public int GetNumInUse()
	{
		return m_inUse.Count;
	}

	public void Destroy()
	{
		foreach (T element in m_free)
		{
			DestroyElement(element);
		}
		foreach (T element in m_inUse)
		{
			DestroyElement(element);
		}
		m_free.Clear();
		m_inUse.Clear();
	}

	T CreateElement()
	{
		T element = (T)Object.Instantiate(m_template);
		SetActive(element, false);
		return element;
	}

	static GameObject GameObjectOf(T element)
	{
		Component component = element as Component;
		// Any other Object type yields null, so SetActive and DestroyElement leave it alone.
		return component != null ? component.gameObject : element as GameObject;
	}

	static void SetActive(T element, bool value)
	{
		GameObject go = GameObjectOf(element);
		if (go != null)
		{
			go.SetActive(value);
		}
	}

	static void DestroyElement(T element)
	{
		GameObject go = GameObjectOf(element);
		if (go != null)
		{
			Object.Destroy(go);
		}
	}
}
