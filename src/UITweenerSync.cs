/*
 * On enable, syncs this object's tweener with another tweener, but only when both exist and the
 * other one is enabled.
 */
using UnityEngine;

public class UITweenerSync : MonoBehaviour {
	public UITweener m_syncWithTweener;

	public void OnEnable() {
		UITweener thisTweener = gameObject.GetComponent<UITweener>();
		if(thisTweener != null && m_syncWithTweener != null && m_syncWithTweener.enabled){
			thisTweener.SyncWith(m_syncWithTweener);
		}
	}

	public void OnDestroy() {
		m_syncWithTweener = null;
	}
}
