/*
 * Card component that carries a stakeholder type set in the scene, defaulting to None. Its
 * lifecycle methods only defer to the base class.
 */
using UnityEngine;

public class LandUseBMPCard : Base
{
    public enum StakeHolderType
    {
        None = -1,
        Natural = 0,
        Urban,
        Agriculture
    }

    public StakeHolderType m_stakeholderType = StakeHolderType.None;

    #region Public Methods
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
        base.Start();
    }
    #endregion
}
