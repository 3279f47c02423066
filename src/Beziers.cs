using UnityEngine;

/// <summary>
/// Quadratic Bezier class is defined by a start position, an end position, and a control position.
/// The line will pass through the start position, then bend towards the control position, and then
/// end at the end position.  The Interp method takes a parameter that determines where on the line
/// you're at (0=start, 1=end).  The Gizmos interface is derived from this method.
/// </summary>
[System.Serializable]
public class QuadBez
{					
	public Vector3 st;
	public Vector3 en;
	public Vector3 ctrl;

	public QuadBez( Vector3 st, Vector3 en, Vector3 ctrl )
  	{
		this.st = st;
		this.en = en;
		this.ctrl = ctrl;
	}

	public Vector3 Interp( float t )
  	{
        float nt = (1f - t);
		// Bernstein form of the quadratic. At t=0.5 this is 0.25*st + 0.5*ctrl + 0.25*en.
		return nt * nt * st + 2f * nt * t * ctrl + t * t * en;
	}

	public Vector3 Velocity( float t )
  	{
		// This is the derivative of Interp: 2(1-t)(ctrl-st) + 2t(en-ctrl). At t=0 it is
		// 2(ctrl-st).
		return ( 2f * st - 4f * ctrl + 2f * en ) * t + 2f * ctrl - 2f * st;
	}

	public void GizmoDraw( float t )
  	{
		Gizmos.color = Color.red;
		Gizmos.DrawLine( st, ctrl );
		Gizmos.DrawLine( ctrl, en );
		Gizmos.color = Color.white;
		Vector3 prev = st;
		// The curve is drawn as 20 straight segments, so tight bends look faceted.
		for( int i = 1; i <= 20; i++ )
    	{
			float pm = (float)i / 20f;
			Vector3 pt = Interp( pm );
			Gizmos.DrawLine( pt, prev );
			prev = pt;
		}
		Gizmos.color = Color.blue;
		Vector3 pos = Interp( t );
		// The tangent is drawn at its true length, not normalized, so longer lines mean faster
		// motion at t.
		Gizmos.DrawLine( pos, pos + Velocity( t ) );
	}
}

/// <summary>
/// Cubic Bezier class is defined by a start position, an end position, and two control positions.
/// The line will pass through the start position, then bend towards the first control position,
/// then towards the second control position,
/// and then end at the end position.  The Interp method takes a parameter that determines where
/// on the line you're at (0=start, 1=end).  The Gizmos interface is derived from this method.
/// </summary>
[System.Serializable]
public class CubicBez
{					
	public Vector3 st;
	public Vector3 en;
	public Vector3 ctrl1;
	public Vector3 ctrl2;
	
	public CubicBez( Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2 ) 
  	{
		this.st = st;
		this.en = en;
		this.ctrl1 = ctrl1;
		this.ctrl2 = ctrl2;
	}

	public Vector3 Interp( float t )
  	{	
        float nt = (1f - t);
		// At t=0.5 the weights are 1/8, 3/8, 3/8, 1/8 for st, ctrl1, ctrl2, en.
		return nt * nt * nt * st + 3f * nt * nt * t * ctrl1 + 3f * nt * t * t * ctrl2 + t * t * t * en;
	}
	
	public Vector3 Velocity( float t )
  	{
		// This is the derivative of Interp. At t=0 it reduces to 3(ctrl1-st) and at t=1 to
		// 3(en-ctrl2).
		return ( -3f * st + 9f * ctrl1 - 9f * ctrl2 + 3f * en ) * t * t + ( 6f * st - 12f * ctrl1 + 6f * ctrl2 ) * t - 3f * st + 3f * ctrl1;
	}

	public void GizmoDraw( float t )
  	{
		Gizmos.color = Color.red;
		Gizmos.DrawLine( st, ctrl1 );
		Gizmos.DrawLine( ctrl2, en );
		Gizmos.color = Color.white;
		Vector3 prev = st;
		for( int i = 1; i <= 20; i++ )
    	{
			float pm = (float)i / 20f;
			Vector3 pt = Interp( pm );
			Gizmos.DrawLine( pt, prev );
			prev = pt;
		}
		Gizmos.color = Color.blue;
		Vector3 pos = Interp( t );
		Gizmos.DrawLine( pos, pos + Velocity( t ) );
	}
}

/// <summary>
/// Catmull-Rom Spline class is defined by a set of points.  The line will pass through each of
/// the points, in the order they were given.  The Interp method takes a parameter that determines
/// where on the line you're at (0=start, 1=end).  The Gizmos interface is derived from this method.
/// </summary>
[System.Serializable]
public class CRSpline
{		
	public Vector3[] pts;

	public CRSpline( params Vector3[] pts )
  	{
        // The input is copied so that later changes to the caller's array do not reshape the
        // spline.
        this.pts = new Vector3[pts.Length];
        System.Array.Copy( pts, this.pts, pts.Length );
	}

	public Vector3 Interp( float t )
  	{
        // The first and last points only shape the ends and are never passed through. At least 4
        // points are required; with 5 points there are 2 sections. t is meant to lie in 0..1.
        int numSections = pts.Length - 3;
        // The clamp keeps t=1 inside the last section (u=1) instead of indexing past the array.
        // Example: with 2 sections, t=0.75 gives section 1 and u=0.5.
        int currPt = Mathf.Min( Mathf.FloorToInt( t * (float)numSections ), numSections - 1 );
        float u = t * (float)numSections - (float)currPt;
        
        Vector3 a = pts[currPt];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];

        return .5f * (
                (-a + 3f * b - 3f * c + d) * (u * u * u)
            + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	/// <summary>
	/// This is the derivative with respect to u, not t. The velocity in t is this value times
	/// numSections.
	/// </summary>
	public Vector3 Velocity( float t )
  	{
        int numSections = pts.Length - 3;
        int currPt = Mathf.Min( Mathf.FloorToInt( t * (float)numSections ), numSections - 1 );
        float u = t * (float)numSections - (float)currPt;
        
        Vector3 a = pts[currPt];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];
        
        return 1.5f * (-a + 3f * b - 3f * c + d) * (u * u)
                    + (2f * a - 5f * b + 4f * c - d) * u + .5f * c - .5f * a;
	}

	public void GizmoDraw( float t )
  	{
		Gizmos.color = Color.white;
		// Drawing starts at Interp(0), the second point, not at pts[0].
		Vector3 prev = Interp( 0 );
		for( int i = 1; i <= 60; i++ )
    	{
			float pm = (float)i / 60f;
			Vector3 pt = Interp( pm );
			Gizmos.DrawLine( pt, prev );
			prev = pt;
		}
		Gizmos.color = Color.blue;
		Vector3 pos = Interp( t );
		Gizmos.DrawLine( pos, pos + Velocity( t ) );
	}
}
