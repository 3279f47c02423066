/*
 * Serializable data for random events: an event type plus an info record with text, sprite name,
 * effect prefab, damage percentage and an optional single crop.
 */
using UnityEngine;

[System.Serializable]
public class RandomEvent 
{
	[System.Serializable]
	public enum EventType
	{
		None = 0, 
		LandSlide, 
		Fire,
		Flood,
		DustStorm,
		Cyclone,
		Drought,
		CropDisease,
		Hail
	};

	[System.Serializable]
	public class RandomEventInfo
	{
		public EventType m_eventType;

		public string m_title;
		public string m_description;
		public string m_imageDescription;
		public string m_eventAffect;

		public string m_spriteName;

		public GameObject m_effect = null;

		public float m_damagePercentage;

		public bool m_affectsOneCrop;
		public Crop.CropType m_affectedCrop;

		/// <summary>
		/// This field is private and not marked for serialization, so Unity does not save it. It
		/// starts false until HasTriggered sets it.
		/// </summary>
		bool m_hasTriggered = false;

		public bool HasTriggered 
		{
			get 
			{
				return m_hasTriggered;
			}
			set 
			{
				m_hasTriggered = value;
			}
		}
	}

	public EventType m_eventType;
}
