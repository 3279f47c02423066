/*
 * Shows the nutrients left on a NutrientsGrid as per-vertex alpha on a mesh built from the grid's
 * shared arrays. Setup and then BuildLayerMesh must run first, to create the mesh, renderer,
 * material and colour array. Show seeds the alpha from Perlin noise, and each
 * AddNutrientsAtLocation stroke lowers alpha around a point. Update moves through Painting,
 * AutoCleaningOff and Finished. Once the average alpha falls to half its seeded value, a falling
 * cap fades the remainder to zero and the renderer is switched off. While painting, Update also
 * fires resource effects and over-fertilizing tutorials, driven by flags that the strokes set.
 */
using UnityEngine;

public class NutrientsGridLayer : Base
{
    private NutrientsGrid m_nutrientsGrid = null;

    private Mesh m_mesh = null;

    private MeshRenderer m_meshRenderer = null;

    private Material m_material = null;

    /// <summary>
    /// Holds one colour per grid vertex. RGB stays white and only alpha changes; after seeding,
    /// alpha holds that vertex's remaining nutrients from 0 to 254.
    /// </summary>
    private Color32[] m_vertexColor = null;

    private NutrientsGrid.Nutrients m_nutrientsType;

    private int m_numVertices = 0;

    /// <summary>
    /// These fields are public but are overwritten by StartNutrients, and Show reads them when it
    /// seeds the grid.
    /// </summary>
    public Vector2 m_noiseOffset = new Vector2(1.0f, 1.5f);
    public Vector2 m_noiseScale = new Vector2(1.0f, 1.5f);

    public bool m_noiseEditMode = false;

    public float m_paintInnerRadius = 2.0f;
    public float m_paintOuterRadius = 4.0f;

    private Crop.SoilNutrientsPractice m_soilNutrientsPractice;

    private const float MAX_NUTRIENTS = 100.0f;
    /// <summary>
    /// Sum of every vertex alpha, recomputed by SetupGrid and RemoveAlpha. AddNutrientsAtLocation
    /// compares its value before and after a stroke.
    /// </summary>
    private float m_totalNutrients = 0.0f;

    private enum State
    {
        None = -1,

        Painting,
        AutoCleaningOff,
        Finished,

        Num,
    }

    private State m_state = State.None;

    private float m_averageNutrientGridValue = 255.0f;
    private float m_highestNutrientGridValue = 155.0f;
    /// <summary>
    /// Set to half the seeded average; reaching it ends the Painting state.
    /// </summary>
    private float m_averageNutrientGridValueToComplete = 255.0f;
    private float m_averageNutrientGridValueAtStart = 255.0f;

    /// <summary>
    /// Cap applied to every vertex during the fade-out, falling from 255 to 0.
    /// </summary>
    private float m_maxAlpha = 255.0f;

    private float m_nutrientsIntensity = 1.0f;

    /// <summary>
    /// Countdown that lets the effects fire at most once every 0.5 seconds of applying.
    /// </summary>
    private float m_timeSinceLastParticle = 0.0f;
    /// <summary>
    /// One-frame flags that AddNutrientsAtLocation sets and the next Update clears.
    /// </summary>
    private bool m_isApplyingNutrients = false;
    private bool m_isWastingNutrients = false;
    /// <summary>
    /// Seconds of consecutive wasting strokes; any non-wasting stroke resets it to zero.
    /// </summary>
    private float m_timeSpentWastingNutrients = 0.0f;

    private Vector3 m_nourishFromWorldSpacePosition = Vector3.zero;

    public NutrientsGridLayer()
    {

    }

    public override void Awake()
    {
        base.Awake();

        m_noiseEditMode = false;
    }

    public override void Start()
    {

    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if (m_mesh != null)
        {
            MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                meshFilter.mesh = null;
            }
            Destroy(m_mesh);
            m_mesh = null;
        }

        if (m_meshRenderer != null)
        {
            for (int i = 0; i < m_meshRenderer.materials.Length; i++)
            {
                Destroy(m_meshRenderer.materials[i]);
            }

            m_meshRenderer = null;
        }

        m_nutrientsGrid = null;
        m_mesh = null;
        m_meshRenderer = null;
        m_material = null;

        m_vertexColor = null;
    }

    public void Setup(NutrientsGrid nutrientsGrid)
    {
        m_nutrientsGrid = nutrientsGrid;
    }

    /// <summary>
    /// Resets the per-round state but leaves the alpha values alone, since Show reseeds them
    /// through SetupGrid. The layer starts hidden, and an inactive object gets no Update, so the
    /// Painting check only runs after Show has seeded fresh averages.
    /// </summary>
    public void StartNutrients(NutrientsGrid.Nutrients nutrientsType, Crop.SoilNutrientsPractice soilNutrientsPractice, Crop.CropInfo cropInfo, float minNutrients, float maxNutrients, Vector2 noiseOffset, Vector2 noiseScale, float paintOuterRadius, float paintInnerRadius)
    {
        m_nutrientsType = nutrientsType;
        m_soilNutrientsPractice = soilNutrientsPractice;

        m_state = State.Painting;
        m_noiseOffset = noiseOffset;
        m_noiseScale = noiseScale;
        m_paintOuterRadius = paintOuterRadius;
        m_paintInnerRadius = paintInnerRadius;
        m_nutrientsIntensity = 1.0f;
        m_isApplyingNutrients = false;
        m_isWastingNutrients = false;
        m_timeSpentWastingNutrients = 0.0f;
    }

    public void Update()
    {
        // The countdown runs every frame, whether nutrients are being applied or not.
        m_timeSinceLastParticle -= Time.deltaTime;

        // Only frames in which AddNutrientsAtLocation ran while Painting count here. Frames with
        // no stroke leave the wasting time unchanged.
        if (m_isApplyingNutrients == true)
        {
            m_isApplyingNutrients = false;

            if (m_isWastingNutrients == true)
            {
                m_isWastingNutrients = false;
                m_timeSpentWastingNutrients += Time.deltaTime;
            }
            else
            {
                m_timeSpentWastingNutrients = 0.0f;
            }

            // Fires at most once every 0.5 s while applying. It always gives a jobs effect, then
            // one of two things: if wasting has lasted a second, the over-fertilizing tutorial and
            // soil-health effect; otherwise, under the Best practice, a soil-health effect of 1.
            if (m_timeSinceLastParticle <= 0.0f)
            {
                m_timeSinceLastParticle = 0.50f;

                StageAsset stageAsset = InGameRoot.Instance.m_stageAsset;
                InGameRoot.Instance.m_resourceEffectManager.StartEffectFromWorldPosition(m_nourishFromWorldSpacePosition, WorldResources.ResourceType.Economic_Jobs, stageAsset.m_jobsOnApplyNutrients, true);

                if (m_timeSpentWastingNutrients >= 1.0f)
                {
                    InGameTutorialManager.TutorialType tutorialType = InGameTutorialManager.TutorialType.None;

                    // Kinds with no case here, such as NPK, leave tutorialType at None.
                    switch (m_nutrientsType)
                    {
                        case NutrientsGrid.Nutrients.Generic:
                            tutorialType = InGameTutorialManager.TutorialType.Tutorial06_OverFertilizingGeneric;
                            break;

                        case NutrientsGrid.Nutrients.N:
                            tutorialType = InGameTutorialManager.TutorialType.Tutorial10_OverFertilizingN;
                            break;

                        case NutrientsGrid.Nutrients.PK:
                            tutorialType = InGameTutorialManager.TutorialType.Tutorial09_OverFertilizingPK;
                            break;
                    }

                    // The tutorial starts only if it hasn't been seen and no other tutorial is
                    // running.
                    if (StorageManager.Instance.GetTutorialData().GetSeenTutorial(tutorialType.ToString()) == false && (InGameRoot.Instance.m_tutorialManager.IsTutorialActive == false))
                    {
                        InGameRoot.Instance.m_tutorialManager.StartTutorial(tutorialType, gameObject);
                    }

                    InGameRoot.Instance.m_resourceEffectManager.StartEffectFromWorldPosition(m_nourishFromWorldSpacePosition, WorldResources.ResourceType.Environment_SoilHealth, stageAsset.m_soilHealthOverApplyingNutrients, true);
                }
                else if (m_soilNutrientsPractice == Crop.SoilNutrientsPractice.Best)
                {
                    InGameRoot.Instance.m_resourceEffectManager.StartEffectFromWorldPosition(m_nourishFromWorldSpacePosition, WorldResources.ResourceType.Environment_SoilHealth, 1.0f, false);
                }
            }
        }

        switch (m_state)
        {
            case State.Painting:
                {
                    // Example: a seeded average of 120 sets the threshold to 60, so Painting ends
                    // once strokes bring the average to 60 or below.
                    if (m_averageNutrientGridValue <= m_averageNutrientGridValueToComplete)
                    {
                        m_state = State.AutoCleaningOff;
                        m_maxAlpha = 255.0f;
                    }
                }
                break;

            case State.AutoCleaningOff:
                {
                    // The cap falls by 127.5 per second, so it goes from 255 to 0 in about two
                    // seconds, whatever is left on the grid.
                    m_maxAlpha -= (255.0f * Time.deltaTime) * 0.50f;

                    if (m_maxAlpha < 0.0f)
                    {
                        m_maxAlpha = 0.0f;
                    }

                    RefreshGridAlpha(m_maxAlpha);

                    // At the latest when the cap reaches 0, every alpha is 0, the average hits 0
                    // and the layer stops drawing.
                    if (m_averageNutrientGridValue <= 0.0f)
                    {
                        m_state = State.Finished;
                        GetComponent<Renderer>().enabled = false;
                    }
                }
                break;

            case State.Finished:
                break;
        }
    }

    /// <summary>
    /// Each call reseeds every vertex from noise, discarding earlier painting and resetting the
    /// start average and the completion threshold.
    /// </summary>
    public void Show()
    {
        m_meshRenderer.enabled = true;
        gameObject.SetActive(true);

        SetupGrid(m_noiseOffset, m_noiseScale, m_nutrientsIntensity);
    }

    public void Hide()
    {
        m_meshRenderer.enabled = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// textcoordinate and m_vertexColor have the same length, both built from (XRes + 1) * (YRes +
    /// 1).
    /// </summary>
    public void SetupGrid(Vector2 noiseOffset, Vector2 noiseScale, float intensity)
    {
        Vector2[] textcoordinate = m_nutrientsGrid.TextureCoordinate;

        m_totalNutrients = 0.0f;

        m_averageNutrientGridValue = 1.0f;
        m_highestNutrientGridValue = 0.0f;

        for (int i = 0; i < m_vertexColor.Length; i++)
        {
            float noiseValue = Mathf.PerlinNoise(noiseOffset.x + textcoordinate[i].x * noiseScale.x, noiseOffset.y + textcoordinate[i].y * noiseScale.y);

            // Values above 0.5 get 20% more, so 0.6 becomes 0.72, and then the intensity scales
            // them. For example, 0.9 becomes 1.08, clamps to 1 and gives 255, which the check
            // below lowers to 254.
            if (noiseValue > 0.50f)
            {
                noiseValue += (noiseValue * 0.2f);
            }

            noiseValue = noiseValue * intensity;

            noiseValue = Mathf.Clamp01(noiseValue);

            // The cast truncates, so 0.5 gives 127.
            byte value = (byte)(noiseValue * 255.0f);
            m_vertexColor[i].a = value;
            if (m_vertexColor[i].a > 254)
            {
                m_vertexColor[i].a = 254;
            }

            m_totalNutrients += m_vertexColor[i].a;

            if (m_vertexColor[i].a > m_highestNutrientGridValue)
            {
                m_highestNutrientGridValue = m_vertexColor[i].a;
            }
        }

        // The mesh reads the colours when they are assigned, so edits to the array have to be
        // written back like this.
        m_mesh.colors32 = m_vertexColor;

        m_averageNutrientGridValue = m_totalNutrients / (float)m_vertexColor.Length;
        m_averageNutrientGridValueAtStart = m_averageNutrientGridValue;

        m_averageNutrientGridValueToComplete = m_averageNutrientGridValue / 2.0f;
    }

    /// <summary>
    /// Only lowers alpha: each vertex above the cap is clamped to it, and then the average and
    /// highest values are recomputed. The float cap is truncated to a byte, so a cap of 127.9
    /// clamps at 127.
    /// </summary>
    private void RefreshGridAlpha(float maxAlpha)
    {
        float total = 0.0f;

        m_averageNutrientGridValue = 1.0f;

        byte mAlpha = (byte)maxAlpha;

        m_highestNutrientGridValue = 0.0f;

        for (int i = 0; i < m_vertexColor.Length; i++)
        {
            if (m_vertexColor[i].a > mAlpha)
            {
                m_vertexColor[i].a = mAlpha;
            }
            if (m_vertexColor[i].a > m_highestNutrientGridValue)
            {
                m_highestNutrientGridValue = m_vertexColor[i].a;
            }
            total += m_vertexColor[i].a;
        }

        m_mesh.colors32 = m_vertexColor;

        m_averageNutrientGridValue = total / (float)m_vertexColor.Length;
    }

    /// <summary>
    /// Vertices within outerRadius lose alpha at full intensity inside innerRadius, falling
    /// linearly to zero at outerRadius. Example: with inner 3 and outer 6, a vertex 4.5 away gets
    /// strength 0.5, and with dt 0.032 it loses 0.016, about 4 alpha units. Totals and the average
    /// are recomputed over all vertices, touched or not.
    /// </summary>
    public void RemoveAlpha(Vector2 position, float innerRadius, float outerRadius, float intensity, float timeScale)
    {
        // Despite its name, this holds the outer radius squared. It is compared against the
        // squared distance, so vertices outside need no square root.
        float innerSquaredRadius = outerRadius * outerRadius;
        float range = outerRadius - innerRadius;

        float dt = (Time.deltaTime * timeScale);

        Vector3[] vertPosition = m_nutrientsGrid.VertexPosition;

        float dx;
        float dz;
        float dist;

        m_totalNutrients = 0.0f;

        m_averageNutrientGridValue = 1.0f;
        m_highestNutrientGridValue = 0.0f;

        for (int i = 0; i < vertPosition.Length; i++)
        {
            dx = vertPosition[i].x - position.x;
            dz = vertPosition[i].z - position.y;

            dist = (dx * dx) + (dz * dz);

            if (dist < innerSquaredRadius)
            {
                dist = Mathf.Abs(Mathf.Sqrt(dist));

                // This is negative inside innerRadius, and the clamp below gives those vertices
                // the full intensity.
                float centerFactor = dist - innerRadius;
                
                float pixel = m_vertexColor[i].a / 255.0f;
                // range must be positive, which AddNutrientsAtLocation ensures by keeping the
                // outer radius at least 0.1 above the inner one.
                float strengthUsed = (1.0f - Mathf.Clamp01(centerFactor / range)) * (intensity);
                
                // Alpha is worked in the range 0..1 and stopped at zero before it is converted
                // back to a byte.
                pixel -= strengthUsed * dt;
                if (pixel < 0.0f)
                {
                    pixel = 0.0f;
                }

                m_vertexColor[i].a = (byte)(pixel * 255.0f);
            }

            m_totalNutrients += m_vertexColor[i].a;

            if (m_vertexColor[i].a > m_highestNutrientGridValue)
            {
                m_highestNutrientGridValue = m_vertexColor[i].a;
            }
        }

        m_mesh.colors32 = m_vertexColor;

        m_averageNutrientGridValue = m_totalNutrients / (float)m_vertexColor.Length;
    }

    /// <summary>
    /// Called once per stroke. It always removes alpha, even while fading out or finished, but only
    /// flags application while Painting.
    /// </summary>
    public void AddNutrientsAtLocation(Vector3 nourishFromWorldSpacePosition, Vector2 position, float radius)
    {
        float intensity = 1.0f;

        float timeScale = 2.0f;

        // Keeps RemoveAlpha's range at least 0.1, so its falloff never divides by zero.
        if (m_paintOuterRadius < m_paintInnerRadius + 0.1f)
        {
            m_paintOuterRadius = m_paintInnerRadius + 0.1f;
        }

        float lastTotal = m_totalNutrients;

        RemoveAlpha(position, m_paintInnerRadius, m_paintOuterRadius, intensity, timeScale);

        if (m_state == State.Painting)
        {
            m_isApplyingNutrients = true;
            m_nourishFromWorldSpacePosition = nourishFromWorldSpacePosition;

            // Alpha units this stroke removed across all vertices. Under 128, such as ten vertices
            // losing 4 each, counts as wasting, because the stroke found little left to remove.
            float nutrients = lastTotal - m_totalNutrients;
            if(nutrients < 128.0f)
            {
                m_isWastingNutrients = true;
            }
        }
    }

    /// <summary>
    /// Reuses an existing mesh and renderer, so it can be called again. Vertex alpha starts at 0,
    /// which leaves the layer invisible until SetupGrid seeds it.
    /// </summary>
    public void BuildLayerMesh(Texture2D texture)
    {
        if (m_mesh == null)
        {
            m_mesh = new Mesh();

            MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                meshFilter = gameObject.AddComponent<MeshFilter>();
            }
            meshFilter.mesh = m_mesh;
        }

        if (m_meshRenderer == null)
        {
            m_meshRenderer = gameObject.GetComponent<MeshRenderer>();
            if (m_meshRenderer == null)
            {
                m_meshRenderer = gameObject.AddComponent<MeshRenderer>();
            }
        }

        m_numVertices = (m_nutrientsGrid.XRes + 1) * (m_nutrientsGrid.YRes + 1);

        m_vertexColor = new Color32[m_numVertices];

        for (int i = 0; i < m_numVertices; i++)
        {
            m_vertexColor[i] = new Color32(255, 255, 255, 0);
        }

        // The vertices are set before the triangles that index them; all these arrays come from
        // the grid.
        m_mesh.vertices = m_nutrientsGrid.VertexPosition;
        m_mesh.uv = m_nutrientsGrid.TextureCoordinate;
        m_mesh.triangles = m_nutrientsGrid.Indices;
        m_mesh.colors32 = m_vertexColor;
        m_mesh.RecalculateBounds();

        // Existing materials are destroyed before the new heat-map material replaces them.
        for (int i = 0; i < m_meshRenderer.materials.Length; i++)
        {
            Destroy(m_meshRenderer.materials[i]);
        }

        Shader shader = Shader.Find("Custom/NutrientsHeatMap");

        m_material = new Material(shader);

        m_material.color = Color.white;
        m_material.mainTexture = texture;

        m_meshRenderer.material = m_material;
    }


    public NutrientsGrid.Nutrients NutrientsType { get { return m_nutrientsType; } set { m_nutrientsType = value; } }

    /// <summary>
    /// True only in the Finished state, after the fade-out has brought every vertex to zero.
    /// </summary>
    public bool IsComplete { get { return m_state == State.Finished; } }

    public float TimeWastingNutrients { get { return m_timeSpentWastingNutrients; } }

    /// <summary>
    /// Fraction of the seeded average still remaining, from 1 down to 0. For example, a start
    /// average of 120 and a current average of 60 give 0.5.
    /// </summary>
    public float Progress { get { return Mathf.Clamp01( ( m_averageNutrientGridValue / m_averageNutrientGridValueAtStart ) ); } }

    
}
