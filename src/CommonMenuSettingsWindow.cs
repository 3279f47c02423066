/*
 * Settings popup with on/off toggles for music and sound effects, backed by the volume values in
 * the stored user data. Opening the window picks each toggle's sprites from the current volumes.
 * Each click handler flips one volume between 0 and 1, saves the user data at once, then repaints
 * that button the same way ShowWindow does.
 */
using UnityEngine;

public class CommonMenuSettingsWindow : CommonMenuWindow
{
	public UIImageButton m_soundEffectButton;
	public UIImageButton m_musicButton;

	public CommonMenuSettingsWindow()
	{
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void Start()
	{
	}

	/// <summary>
	/// Any volume at or below zero shows the off sprites and any positive value shows on, so a
	/// stored 0.4 is drawn as on. The idle sprite goes into the normal slot, the hover slot and the
	/// visible target, while the pressed slot gets the matching press sprite.
	/// </summary>
	public override void ShowWindow(bool modal)
	{
		base.ShowWindow(modal);
		StorageManager.UserData userData = StorageManager.Instance.GetUserData();
		string normalSprite = (userData.MusicVolume <= 0f ? "button_toggle_off_idle" : "button_toggle_on_idle");
		string _string = (userData.MusicVolume <= 0f ? "button_toggle_off_press" : "button_toggle_on_press");
		this.m_musicButton.target.spriteName = (this.m_musicButton.normalSprite = (this.m_musicButton.hoverSprite = normalSprite));
		this.m_musicButton.pressedSprite = _string;
		normalSprite = (userData.SoundEffectVolume <= 0f ? "button_toggle_off_idle" : "button_toggle_on_idle");
		_string = (userData.SoundEffectVolume <= 0f ? "button_toggle_off_press" : "button_toggle_on_press");
		this.m_soundEffectButton.target.spriteName = (this.m_soundEffectButton.normalSprite = (this.m_soundEffectButton.hoverSprite = normalSprite));
		this.m_soundEffectButton.pressedSprite = _string;
	}

	/// <summary>
	/// This toggles rather than adjusts: a volume of 0 or below becomes 1, and any positive value,
	/// say 0.4, becomes 0. Serialize writes the change immediately, so closing the window needs no
	/// separate save.
	/// </summary>
	private void MusicButtonClicked(GameObject go)
	{
		StorageManager.UserData userDatum = StorageManager.Instance.GetUserData();
		float musicVolume = userDatum.MusicVolume;
		musicVolume = (musicVolume <= (double)0f ? 1f : 0f);
		userDatum.MusicVolume = musicVolume;
		StorageManager.Instance.Serialize();
		string normalSprite = (userDatum.MusicVolume <= 0f ? "button_toggle_off_idle" : "button_toggle_on_idle");
		string _string = (userDatum.MusicVolume <= 0f ? "button_toggle_off_press" : "button_toggle_on_press");
		this.m_musicButton.target.spriteName = (this.m_musicButton.normalSprite = (this.m_musicButton.hoverSprite = normalSprite));
		this.m_musicButton.pressedSprite = _string;
	}

	/// <summary>
	/// This is the same toggle as the music handler, applied to the sound effect volume and its
	/// button.
	/// </summary>
	private void SoundEffectsButtonClicked(GameObject go)
	{
		StorageManager.UserData userDatum = StorageManager.Instance.GetUserData();
		float soundEffectVolume = userDatum.SoundEffectVolume;
		soundEffectVolume = (soundEffectVolume <= (double)0f ? 1f : 0f);
		userDatum.SoundEffectVolume = soundEffectVolume;
		StorageManager.Instance.Serialize();
		string normalSprite = (userDatum.SoundEffectVolume <= 0f ? "button_toggle_off_idle" : "button_toggle_on_idle");
		string _string = (userDatum.SoundEffectVolume <= 0f ? "button_toggle_off_press" : "button_toggle_on_press");
		this.m_soundEffectButton.target.spriteName = (this.m_soundEffectButton.normalSprite = (this.m_soundEffectButton.hoverSprite = normalSprite));
		this.m_soundEffectButton.pressedSprite = _string;
	}

	private void CloseButtonPressed(GameObject go)
	{
		this.HideWindow();
	}
}
