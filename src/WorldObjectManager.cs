/*
 * Scene-wide holder of a world object stage group, reached through a static instance that is found
 * in the scene or created on a new GameObject on first access. GetNextStage finds a stage by name:
 * the root stage when there is no current stage, and otherwise one of the group's next stages.
 */
using UnityEngine;

public class WorldObjectManager : Base
{
#region Public Fields
	public WorldObject.StageGroup m_objectStagesGroup = null;
#endregion

#region Private Fields
    private static WorldObjectManager m_instance = null;
#endregion

#region Properties
    public static WorldObjectManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = FindObjectOfType(typeof(WorldObjectManager)) as WorldObjectManager;
                // When no manager is in the scene, one is created on a new GameObject, so Instance
                // does not return null; the new manager's stage group is left unset.
                if (m_instance == null)
                {
                    var go = new GameObject("WorldObjectManager");
                    m_instance = go.AddComponent<WorldObjectManager>();
                }
            }
            return m_instance;
        }
    }
#endregion

#region MonoBehaviour Methods
    private void OnApplicationQuit()
    {
        m_instance = null;
    }
#endregion

#region Public Methods
    public override void Awake()
    {
        base.Awake();
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        m_objectStagesGroup = null;
        m_instance = null;
    }
	public WorldObject.Stage GetNextStage(WorldObject.Stage currentStage, string nextStageName)
	{
		// Returns null when no candidate has the name. The current stage matters only through
		// whether it is null; its contents are not read.
		if (currentStage == null)
		{
			if (m_objectStagesGroup.m_rootStage.m_name == nextStageName)
			{
				return m_objectStagesGroup.m_rootStage;
			}
		}
		else
		{
			foreach (WorldObject.Stage stage in m_objectStagesGroup.m_nextStages)
			{
				if (stage.m_name == nextStageName)
				{
					return stage;
				}
			}
		}
		return null;
	}
#endregion
}
