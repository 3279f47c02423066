/*
 * Sets up a flat, centred grid of vertices, UVs and triangles and owns a child NutrientsGridLayer
 * that draws and simulates nutrients on that grid. Awake runs in a fixed order: it builds the
 * geometry once, creates the layer object, passes it this grid, builds the layer's mesh from the
 * shared arrays, and hides it. StartNutrients picks the crop limits, noise settings and paint
 * radii for the chosen nutrient kind, scales the radii by the stage asset, and forwards them to
 * the layer. Paint strokes, showing, hiding and progress all pass straight through to the layer.
 * Update polls the layer after a start and latches completion.
 */
using UnityEngine;
using System;

public class NutrientsGrid : Base
{
    /// <summary>
    /// Width along local X (x) and depth along local Z (y); BuildSharedGemoetry centres the grid on
    /// the origin, so a size of (6, 4) spans -3..3 on X and -2..2 on Z.
    /// </summary>
    public Vector2 m_size;
    public Texture2D m_nutrientsHeatRampTexture;
    /// <summary>
    /// Cell counts per axis. The grid has (m_xRes + 1) * (m_yRes + 1) vertices, so the default 3 by
    /// 3 gives 16. Both must be non-zero because the step sizes divide by them.
    /// </summary>
    public int m_xRes = 3;
    public int m_yRes = 3;

    /// <summary>
    /// Each nutrient kind has its own noise offset/scale pair and paint radii below. StartNutrients
    /// copies the set for the chosen kind to the layer, where the noise pair shapes the Perlin
    /// sample coordinates.
    /// </summary>
    public Vector2 m_genericNoiseOffset = new Vector2(1.0f, 1.5f);
    public Vector2 m_genericNoiseScale = new Vector2(1.0f, 1.5f);

    public Vector2 m_nNoiseOffset = new Vector2(1.0f, 1.5f);
    public Vector2 m_nNoiseScale = new Vector2(1.0f, 1.5f);

    public Vector2 m_pkNoiseOffset = new Vector2(1.0f, 1.5f);
    public Vector2 m_pkNoiseScale = new Vector2(1.0f, 1.5f);

    public Vector2 m_npkNoiseOffset = new Vector2(1.0f, 1.5f);
    public Vector2 m_npkNoiseScale = new Vector2(1.0f, 1.5f);

    /// <summary>
    /// Paint radii are in grid-local units and are multiplied by the stage's radius scale in
    /// StartNutrients before the layer uses them.
    /// </summary>
    public float m_genericPaintInnerRadius = 2.0f;
    public float m_genericPaintOuterRadius = 4.0f;

    public float m_nPaintInnerRadius = 2.0f;
    public float m_nPaintOuterRadius = 4.0f;

    public float m_pkPaintInnerRadius = 2.0f;
    public float m_pkPaintOuterRadius = 4.0f;

    public float m_npkPaintInnerRadius = 2.0f;
    public float m_npkPaintOuterRadius = 4.0f;

    /// <summary>
    /// Built once by BuildSharedGemoetry and assigned directly to the layer's mesh through the
    /// properties below.
    /// </summary>
    private Vector3[] m_vertexPosition = null;
    private Vector2[] m_textureCoordinate = null;
    private int[] m_indices = null;

    private NutrientsGridLayer m_nutrientsLayer = null;
    private WorldObject m_worldObject = null;

    /// <summary>
    /// Stays None until StartNutrients runs, and Update ignores the layer until then.
    /// </summary>
    private Nutrients m_startNutrientsType = Nutrients.None;
    private bool m_isComplete = false;

    /// <summary>
    /// None is -1 so that Generic starts at 0 and Num equals the count of real kinds.
    /// </summary>
    public enum Nutrients
    {
        None = -1,

        Generic,
        N,
        PK, // phosphorus P and potassium K
        NPK,

        Num,
    }

    private const float FOURRS_RIGHT_RATE_LIMIT = 16.0f;
    private const float FOURRS_RIGHT_PLACE_LIMIT = 3.0f;

    public NutrientsGrid()
    {

    }

    public override void Awake()
    {
        base.Awake();

        // Kept only to expose through the WorldObject property.
        m_worldObject = Global.FindInParents<WorldObject>(gameObject);

        // This must run before BuildLayerMesh, which reads VertexPosition, TextureCoordinate and
        // Indices.
        BuildSharedGemoetry();

        // The layer gets its own child object with identity scale and zero offset, so its mesh
        // sits exactly in this grid's local space.
        GameObject layerObject = new GameObject("Nutrients Layer");
        layerObject.transform.parent = transform;
        layerObject.transform.localScale = Vector3.one;
        layerObject.transform.localPosition = Vector3.zero;
        m_nutrientsLayer = layerObject.AddComponent<NutrientsGridLayer>();
        // Setup has to come before BuildLayerMesh, because the layer reads XRes, YRes and the
        // geometry through this reference.
        m_nutrientsLayer.Setup(this);
        m_nutrientsLayer.BuildLayerMesh(m_nutrientsHeatRampTexture);

        // Hiding deactivates the layer object, so its Update doesn't run until ShowNutrientsLayer
        // is called.
        m_nutrientsLayer.Hide();
    }

    public override void Start()
    {

    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        m_nutrientsHeatRampTexture = null;
        m_nutrientsLayer = null;
        m_worldObject = null;
    }

    /// <summary>
    /// Awake must have run first, because it creates the layer. Kinds with no case below, including
    /// None, keep the default values. The radii are scaled by the stage asset: for example, generic
    /// radii of 2 and 4 with a scale of 1.5 become 3 and 6. They are passed outer first because
    /// that is the layer's parameter order.
    /// </summary>
    public void StartNutrients(Nutrients startNutrientsType, Crop.SoilNutrientsPractice soilNutrientsPractice, Crop.CropInfo cropInfo)
    {
        StageAsset stageAsset = InGameRoot.Instance.m_stageAsset;

        m_startNutrientsType = startNutrientsType;

        // Reset so that a new round doesn't report the previous round's completion.
        m_isComplete = false;

        float min = 1.0f;
        float max = 1.0f;
        Vector2 offset = new Vector2(1.0f, 1.5f);
        Vector2 scale = new Vector2(1.0f, 1.5f);
        float paintInnerRadius = 2.0f;
        float paintOuterRadius = 4.0f;

        switch (m_startNutrientsType)
        {
            case Nutrients.Generic:
                min = cropInfo.m_nutrientGenericMin;
                max = cropInfo.m_nutrientGenericMax;
                offset = m_genericNoiseOffset;
                scale = m_genericNoiseScale;
                paintInnerRadius = m_genericPaintInnerRadius;
                paintOuterRadius = m_genericPaintOuterRadius;
                break;

            case Nutrients.N:
                min = cropInfo.m_nutrientNMin; 
                max = cropInfo.m_nutrientNMax;
                offset = m_nNoiseOffset;
                scale = m_nNoiseScale;
                paintInnerRadius = m_nPaintInnerRadius;
                paintOuterRadius = m_nPaintOuterRadius;
                break;

            case Nutrients.PK:
                min = cropInfo.m_nutrientPKMin; 
                max = cropInfo.m_nutrientPKMax;
                offset = m_pkNoiseOffset;
                scale = m_pkNoiseScale;
                paintInnerRadius = m_pkPaintInnerRadius;
                paintOuterRadius = m_pkPaintOuterRadius;
                break;

            case Nutrients.NPK:
                min = cropInfo.m_nutrientNPKMin; 
                max = cropInfo.m_nutrientNPKMax;
                offset = m_npkNoiseOffset;
                scale = m_npkNoiseScale;
                paintInnerRadius = m_npkPaintInnerRadius;
                paintOuterRadius = m_npkPaintOuterRadius;
                break;
        }

        paintInnerRadius = paintInnerRadius * stageAsset.m_nutrientsPaintRadiusScale;
        paintOuterRadius = paintOuterRadius * stageAsset.m_nutrientsPaintRadiusScale;

        m_nutrientsLayer.StartNutrients(startNutrientsType, soilNutrientsPractice, cropInfo, min, max, offset, scale, paintOuterRadius, paintInnerRadius);
    }

    public void Update()
    {
        // Completion is latched: once the layer reaches Finished, m_isComplete stays true until
        // the next StartNutrients.
        if (m_startNutrientsType != Nutrients.None)
        {
            bool isComplete = m_nutrientsLayer.IsComplete;

            if (isComplete == true)
            {
                m_isComplete = true;
            }
        }
    }

    public void ShowNutrientsLayer()
    {
        m_nutrientsLayer.Show();
    }

    public void HideNutrientsLayer()
    {
        m_nutrientsLayer.Hide();
    }

    /// <summary>
    /// position is in grid-local coordinates; its x is compared against vertex X and its y against
    /// vertex Z.
    /// </summary>
    public void AddNutrientsAtLocation(Vector3 nourishFromWorldSpacePosition, Vector2 position, float radius)
    {
        m_nutrientsLayer.AddNutrientsAtLocation(nourishFromWorldSpacePosition, position, radius);
    }


    /// <summary>
    /// Each guard returns if its array already exists, so only the first call builds anything and
    /// the arrays stay shared.
    /// </summary>
    public void BuildSharedGemoetry()
    {
        if (m_vertexPosition != null)
        {
            return;
        }
        if (m_textureCoordinate != null)
        {
            return;
        }
        if (m_indices != null)
        {
            return;
        }

        // With the default resolution of 3 by 3, this gives 4 * 4 = 16 vertices.
        int numVertices = (m_xRes + 1) * (m_yRes + 1);

        m_vertexPosition = new Vector3[numVertices];
        m_textureCoordinate = new Vector2[numVertices];

        int index = 0;

        float posX = -(m_size.x / 2.0f);
        float posZ = -(m_size.y / 2.0f);

        float xStep = m_size.x / m_xRes;
        float yStep = m_size.y / m_yRes;

        float u = 0.0f;
        float v = 0.0f;

        float uStep = 1.0f / m_xRes;
        float vStep = 1.0f / m_yRes;

        // Vertices are laid out row by row, with y walking along Z and x along X, so a vertex sits
        // at index y * (m_xRes + 1) + x. With size (6, 6) and 3 cells per axis, both steps are 2,
        // giving X positions -3, -1, 1 and 3, and UVs run from 0 to 1 in thirds.
        for (int y = 0; y <= m_yRes; y++)
        {
            // X and u restart at the left edge for every row.
            posX = -(m_size.x / 2.0f);

            u = 0.0f;

            for (int x = 0; x <= m_xRes; x++)
            {
                m_vertexPosition[index].x = posX;
                m_vertexPosition[index].y = 0.0f;
                m_vertexPosition[index].z = posZ;

                m_textureCoordinate[index].x = u;
                m_textureCoordinate[index].y = v;

                posX += xStep;

                u += uStep;

                index++;
            }

            posZ += yStep;

            v += vStep;
        }

        int numIndices = numVertices * 6;
        m_indices = new int[numIndices];

        index = 0;

        int offset = 0;

        // Each cell becomes two triangles built from its lower-left vertex offset: (offset,
        // offset+1, offset+row) and (offset+1, offset+row+1, offset+row), where row is m_xRes + 1.
        for (int y = 0; y < m_yRes; y++)
        {
            for (int x = 0; x < m_xRes; x++)
            {
                m_indices[index] = offset;
                m_indices[index + 1] = offset + 1;
                m_indices[index + 2] = offset + (m_xRes + 1);
                index += 3;

                m_indices[index] = offset + 1;
                m_indices[index + 1] = offset + (m_xRes + 1) + 1;
                m_indices[index + 2] = offset + (m_xRes + 1);
                index += 3;

                offset = offset + 1;
            }

            // This skips the last vertex of each row, which has no cell to its right. With m_xRes
            // 3, the first row's cells start at 0, 1 and 2, and the next row starts at 4.
            offset++;
        }
    }

    public Vector3[] VertexPosition { get { return m_vertexPosition; } }
    public Vector2[] TextureCoordinate { get { return m_textureCoordinate; } }
    public int[] Indices { get { return m_indices; } }

    public int XRes { get { return m_xRes; } }
    public int YRes { get { return m_yRes; } }
    public Vector2 Size { get { return m_size; } }
    public WorldObject WorldObject { get { return m_worldObject; } }

    public bool IsComplete { get { return m_isComplete; } }

    /// <summary>
    /// Both values are read straight from the layer, which must already exist.
    /// </summary>
    public float TimeWastingNutrients { get { return m_nutrientsLayer.TimeWastingNutrients; } }
    public float Progress { get { return m_nutrientsLayer.Progress; } }
}
