using UnityEngine;
using System.Xml.Serialization;

public class WhereInTheWorldQuestionLandUse : WhereInTheWorldQuestion
{
	public enum PieChartType
	{
		LandIceWater,
		NaturalUrbanAgriculture,
	};
	public PieChartType m_pieChartType;
	/// <summary>
	/// Three default values summing to 100, one per slice of the chosen chart type.
	/// </summary>
	public float[] m_actualPieChartValues = new float[]{ 25f, 4f, 71f };
	
	// this holds title for this land use as well as the title above the pie chart when rotating
	public string m_actualOrProjectedTitle = "Actual";
	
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
}
