/// <summary>
/// Sets a 250-unit detail draw distance and 0.01 detail density on an attached Terrain during
/// Awake.
/// </summary>
public class InGameWorldTerrain : Base
{
    public override void Awake()
    {
        base.Awake();

        UnityEngine.Terrain terrain = gameObject.GetComponent<UnityEngine.Terrain>();
        if(terrain != null)
        {
            terrain.detailObjectDistance = 250.0f;
            terrain.detailObjectDensity = 0.01f;
        }
    }
}
