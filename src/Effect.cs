using UnityEngine;

/// <summary>
/// A pooled one-shot effect (floating text, resource icon). It drifts and fades its widgets over
/// its lifetime, then goes back to the pool of the template it was cloned from.
/// </summary>
public class Effect : Base
{
	public float m_lifeTime = 1.0f;
	public Vector3 m_velocity = new Vector3(0.0f, 1.0f, 0.0f);

	float m_timer = 0.0f;
	bool m_running = false;
	GameObject m_poolTemplate = null;
	UIWidget[] m_widgets = null;

	public void StartEffects()
	{
		m_timer = 0.0f;
		m_running = true;
		m_poolTemplate = null;
		m_widgets = GetComponentsInChildren<UIWidget>();
		SetAlpha(1.0f);
	}

	public void SetReturnToPool(GameObject template)
	{
		m_poolTemplate = template;
	}

	public void Update()
	{
		if (!m_running)
		{
			return;
		}

		m_timer += Time.deltaTime;
		transform.position += m_velocity * Time.deltaTime;
		SetAlpha(1.0f - Mathf.Clamp01(m_timer / m_lifeTime));

		if (m_timer >= m_lifeTime)
		{
			m_running = false;
			if (m_poolTemplate != null && InGameWorld.Instance != null)
			{
				InGameWorld.Instance.ReleasePooledPrefab(gameObject, m_poolTemplate);
			}
		}
	}

	void SetAlpha(float alpha)
	{
		foreach (UIWidget widget in m_widgets)
		{
			widget.alpha = alpha;
		}
	}
}
