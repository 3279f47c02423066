/*
 * Acts as the scene's single location controller and is found lazily through Instance. On Start it
 * centres the camera on the object named "Group01". It then works out the lowest cost of planting
 * a whole group: the cheapest crop cost from the stage asset times the size of the smallest
 * WorldObjectGroup. After that it loads the saved world state and switches to the ambient music.
 */
using System;
using UnityEngine;

public class InGameWorldLocation : Base
{
    private static InGameWorldLocation m_instance = null;

    public UIAtlas m_interfaceOpaqueAtlas = null;
    public InGameInvestmentMarker m_investmentMarker = null;
    public AudioClip m_ambientAudioClip = null;

    public WorldObjectGroup m_tutorialCropGroup01 = null;
    public WorldObjectGroup m_tutorialCropGroup02 = null;

    private int m_costOfCheapestCrop = 0;

    public static InGameWorldLocation Instance
    {
        get
        {
            if(m_instance == null)
            {
                // The first access searches the scene, and later accesses reuse the found object.
                m_instance = UnityEngine.Object.FindObjectOfType(typeof(InGameWorldLocation)) as InGameWorldLocation;
            }

            return m_instance;
        }
    }

    void OnApplicationQuit()
    {
        // Clearing the static reference here and in OnDestroy makes the next access search the
        // scene again.
        m_instance = null;
    }

    public override void Awake()
    {
        base.Awake();
        // The investment marker starts hidden.
        m_investmentMarker.gameObject.SetActive(false);
    }

    public override void Start()
    {
        base.Start();

        GameObject group01GameObject = GameObject.Find("Group01");
        if(group01GameObject != null)
        {
            InGameWorld.Instance.FocusCameraOnObject(group01GameObject, false, true);
        }

        // This large starting value is replaced by the first group's size.
        int minNumberInGroup = 10000;

        WorldObjectGroup[] worldObjectGroups = (WorldObjectGroup[])UnityEngine.Object.FindObjectsOfType(typeof(WorldObjectGroup));
        foreach(WorldObjectGroup group in worldObjectGroups)
        {
            int numberOfObjects = group.GetNumberOfObjectInGroup();
            if(numberOfObjects < minNumberInGroup)
            {
                minNumberInGroup = numberOfObjects;
            }
        }

        int cheapestCrop = 9999999;

        foreach(Crop.CropInfo cropInfo in InGameRoot.Instance.m_stageAsset.m_availableCrops)
        {
            if(cropInfo.m_cost < cheapestCrop)
            {
                cheapestCrop = cropInfo.m_cost;
            }
        }

        // For example, a cheapest crop costing 5 and a smallest group of 4 objects gives 20.
        m_costOfCheapestCrop = cheapestCrop * minNumberInGroup;

        InGameWorld.Instance.LoadState();

        if(m_ambientAudioClip != null)
        {
            AudioManager.Instance.ChangeMusicTrack(m_ambientAudioClip, true, 2.0f, 2.0f);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        m_interfaceOpaqueAtlas = null;
        m_investmentMarker = null;
        m_ambientAudioClip = null;
        m_instance = null;
    }

    public int CostOfCheapestCrop
    {
        get
        {
            return m_costOfCheapestCrop;
        }
    }
}
