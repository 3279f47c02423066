/*
 * In Awake, applies phone-specific local position and scale, and also stores them as the Base
 * component's defaults when one is present.
 */
using UnityEngine;

public class Platform : MonoBehaviour 
{
	public bool m_phoneOverrideLocalPosition = false;
	public bool m_phoneOverrideLocalScale = false;

	public Vector3 m_phoneLocalPosition = Vector3.zero;
	public Vector3 m_phoneLocalScale = Vector3.one;

	public virtual void Awake()
	{
		bool isPhone = IsPhone;

		if (m_phoneOverrideLocalPosition && isPhone)
		{
			Base baseScript = gameObject.GetComponent<Base>();

			if (baseScript != null)
			{
				baseScript.DefaultLocalPosition = m_phoneLocalPosition;
			}

			transform.localPosition = m_phoneLocalPosition;
		}
		
		if (m_phoneOverrideLocalScale && isPhone)
		{
			Base baseScript = gameObject.GetComponent<Base>();
			
			if (baseScript != null)
			{
				baseScript.DefaultLocalScale = m_phoneLocalScale;
			}
			
			transform.localScale = m_phoneLocalScale;
		}
	}

	/// <summary>
	/// Returns false on every call, so both phone overrides in Awake are skipped.
	/// </summary>
	bool IsPhone
	{
		get
		{
			return false;
		}
	}
}
