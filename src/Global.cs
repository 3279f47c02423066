/*
 * A static collection of shared constants, enums and helpers. It covers server URL selection from
 * the loader's base path, the fixed order in which rotunda locations and stages are offered,
 * lookup tables keyed by time phase, and HTTP status extraction from a WWW response. It also
 * provides hierarchy searches, number and time formatting, texture creation, ray-plane picking, a
 * persisted device id and SMTP sending. The helpers share no state except the static stage
 * sequence and one PlayerPrefs key. GetNextRotundaLocationAndStage reads progress through
 * StorageManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;


public class Global
{
	/////////////////////////
	// Various constants
	/////////////////////////
    public const int SCREEN_WIDTH = 1024;
    public const int SCREEN_HEIGHT = 768;

    public const float SPRITE_TO_WORLD_SCALE = 0.02f;
	
	public const string MAC_APP_IDENTIFIER = "com.pellador.agriumjourney2050";
	
	public const string SERVER_API_KEY = "YOUR_SERVER_API_KEY";
	
	public const string UNIVERSAL_PASS_CODE = "YOUR_UNIVERSAL_PASS_CODE";
	
	public const string TEACHERREMOTE_LOGIN_CODE = "t001";
	
	public const string OFFLINE_LOGIN_CODE = "o001";

	// The version displayed to the user
	public const string DISPLAY_VERSION = "v1.10.0";
	
	public const string WINDOWS_STORE_APP_VERSION = "2020.0501.1.0";
			
	//////////////////////////////////////////////
	// Server types
	//////////////////////////////////////////////
	private const string PRODUCTION_SERVER_ADDRESS = "https://api.example/";
	
	private const string STAGING_SERVER_ADDRESS = "https://staging-api.example/";
	
	/// <summary>
	/// The base path is only tested, never returned. A path containing "staging" anywhere
	/// (case-sensitive) selects the staging server; every other path selects production.
	/// </summary>
	public static string GetServerBaseAPIURL()
	{
		string result = BaseLoader.GetBasePath();
		
		string s = PRODUCTION_SERVER_ADDRESS;
		
		// If the base path includes "staging" then we're running a staging build from a website (not from
		// the local machine...)
		if(result.Contains("staging"))
			s = STAGING_SERVER_ADDRESS;
		
		return s;		
	}
	
	public static string GetLoginURL()
	{
		// The base addresses end with a slash, so the relative API path is appended directly with
		// no separator.
		return GetServerBaseAPIURL() + "api/teacher/";
	}
	
	public static string GetReportURL()
	{
		return GetServerBaseAPIURL() + "api/student_report";
	}
	
	//////////////////////////////////////////////
	// RotundaLocationType
	//////////////////////////////////////////////
	public enum RotundaLocation
	{
		/// <summary>
		/// The real locations are 0 to 2. Num equals their count and None is -1, so a loop from 0
		/// to Num-1 skips both sentinels.
		/// </summary>
		Canada = 0,
		Kenya,
		India,
		
		None = -1,
		Num = 3,
	}
	
	////////////////////////////////////////////////
	// Standalone Videos
	////////////////////////////////////////////////
	public enum StandAloneSequence
	{
		KenyaIntro = 0,
		Stage1,
		Stage2,
		Stage3,
		LandUse,
		WhereInTheWorld,
		WhosWho,
		
		None = -1,
		Num = 7,
	}

	////////////////////////////////////////////////	
	// RotundaSequence
	////////////////////////////////////////////////
	public static KeyValuePair<RotundaLocation, int>[] m_rotundaStageSequence = 
	{
		new KeyValuePair<RotundaLocation, int>(RotundaLocation.Kenya, 0),
		new KeyValuePair<RotundaLocation, int>(RotundaLocation.Kenya, 1),
		
		
		new KeyValuePair<RotundaLocation, int>(RotundaLocation.India, 0),
		new KeyValuePair<RotundaLocation, int>(RotundaLocation.Canada, 0),
		
		new KeyValuePair<RotundaLocation, int>(RotundaLocation.Kenya, 2),
		
		
		new KeyValuePair<RotundaLocation, int>(RotundaLocation.India, 1),
		new KeyValuePair<RotundaLocation, int>(RotundaLocation.Canada, 1),
		
		new KeyValuePair<RotundaLocation, int>(RotundaLocation.Kenya, 3),
		
		
		new KeyValuePair<RotundaLocation, int>(RotundaLocation.India, 2),
		new KeyValuePair<RotundaLocation, int>(RotundaLocation.Canada, 2),
	};
	
	/// <summary>
	/// Walks the fixed sequence and returns the first entry whose stage is above the last completed
	/// stage stored for its location. For example, if Kenya has completed stage 1 and India has no
	/// data, Kenya 0 and 1 count as done and India 0 is returned. When every entry is done the
	/// result stays (None, -1). After the first match, the loop keeps running but no longer reads
	/// storage or changes the result.
	/// </summary>
	public static KeyValuePair<RotundaLocation, int> GetNextRotundaLocationAndStage()
	{
		bool isFirstNonCompletedLocationSet = true;
		KeyValuePair<RotundaLocation, int> result = new KeyValuePair<RotundaLocation, int>(RotundaLocation.None, -1);
		
		foreach(KeyValuePair<RotundaLocation, int> p in m_rotundaStageSequence)
		{
			// -1 stands for nothing completed, so stage 0 is open for a location with no stored
			// data.
			int lastStageAccessedForCurLocation = -1;
			if(isFirstNonCompletedLocationSet)
			{
				StorageManager.LocationData curLocationData = StorageManager.Instance.GetLocationData(p.Key);
				if(curLocationData != null)
				{
					lastStageAccessedForCurLocation = curLocationData.m_lastCompletedStage;
				}
			}
			
			bool hasCurStageBeenAccessed = p.Value <= lastStageAccessedForCurLocation;

			if(!hasCurStageBeenAccessed && isFirstNonCompletedLocationSet)
			{
				isFirstNonCompletedLocationSet = false;				
				result = p;
			}
		}
		
		return result;
	}
	
	////////////////////////////////////////////////	
	// RoomType
	////////////////////////////////////////////////
	public enum RoomType
	{
		Rotunda = 0,
		Classroom,
		Either,
		
		None = -1
	}

	public enum RotundaFeedTheWorldTimePhase
	{
		Tutorial =  0,
		Start,
		Middle,
		End,
		
		None = -1,
		Num = 4
	}
	
	public enum VisibilityState
	{
		Hidden = 0,
		Showing,
		Shown,
		Hiding
	}
	
	/// <summary>
	/// Tutorial and any unlisted value, including None and Num, give the current year. Start gives
	/// the current year plus one, and Middle and End return fixed years.
	/// </summary>
	public static int GetYearForTimePhase(RotundaFeedTheWorldTimePhase timePhase)
	{
		switch(timePhase)
		{
			default:
			case RotundaFeedTheWorldTimePhase.Tutorial:
				return DateTime.Now.Year;
			
			case RotundaFeedTheWorldTimePhase.Start:
				return DateTime.Now.Year + 1;
							
			case RotundaFeedTheWorldTimePhase.Middle:
				return 2030;
				
			case RotundaFeedTheWorldTimePhase.End:
				return 2050;
		}
	}
	
	/// <summary>
	/// The values are long because the larger ones exceed int's maximum of about 2.1 billion.
	/// Unlisted phases fall through to the Tutorial value.
	/// </summary>
	public static long GetPopulationSizeForTimePhase(RotundaFeedTheWorldTimePhase timePhase)
	{
		switch(timePhase)
		{
		default:
		case RotundaFeedTheWorldTimePhase.Tutorial:
			return 7700000000;
			
		case RotundaFeedTheWorldTimePhase.Start:
			return 7700000000;
						
		case RotundaFeedTheWorldTimePhase.Middle:
			return 8500000000;
			
		case RotundaFeedTheWorldTimePhase.End:
			return 10000000000;
		}
	}
	
	/// <summary>
	/// Tutorial and Start share the lowest requirement, which rises for Middle and again for End.
	/// Unlisted phases get the Tutorial value.
	/// </summary>
	public static float GetRequiredFoodProductionForTimePhase(RotundaFeedTheWorldTimePhase timePhase)
	{
		switch(timePhase)
		{
			default:
			case RotundaFeedTheWorldTimePhase.Tutorial:
				return 20000.0f;
				
			case RotundaFeedTheWorldTimePhase.Start:
				return 20000.0f;
							
			case RotundaFeedTheWorldTimePhase.Middle:
				return 45000.0f;
				
			case RotundaFeedTheWorldTimePhase.End:
				return 50000.0f;
		}
	}
	
	//////////////////////////////////////////////	
	// URL re-writing for WebPlayer version
	//////////////////////////////////////////////
	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	public static void PlayVideoInWebIFrame(string url)
	{
	}

	/// <summary>
	/// Tries two sources and falls back to 404. First it reads the STATUS header, split on spaces,
	/// and returns the first token that parses as a number from 100 to 600; for "HTTP/1.1 200 OK"
	/// that is 200, since "HTTP/1.1" does not parse. Without a STATUS header it reads the body as a
	/// flat JSON object and parses its "status" value. A null response, a STATUS line with no valid
	/// code, or a body without status all give 404.
	/// </summary>
	static public int GetHTTPStatusCodeFromWWWResponse(WWW www)
	{
		if(www == null)
		{
			return 404;
		}
		
		if(www.responseHeaders != null && www.responseHeaders.ContainsKey("STATUS"))
		{
			string[] statusArray = www.responseHeaders["STATUS"].Split(' ');
			
			if(statusArray != null && statusArray.Length > 0)
			{
				int codeParse = 404;
				
				for(int i = 0; i < statusArray.Length; i++)
				{
					if(int.TryParse(statusArray[i], out codeParse))
					{
						if(codeParse >= 100 && codeParse <= 600)
							return codeParse;
					}
				}
				
				return 404;
			}
		}
		
		if(www.text != null && www.text.Length > 0)
		{
			// A body that is not a JSON object of string values makes DeserializeObject throw, and
			// the exception passes to the caller.
			Dictionary<string, string> temp = JsonConvert.DeserializeObject<Dictionary<string, string>>(www.text);
			
			if(temp != null && temp.ContainsKey("status"))
			{
				int codeParse = 404;
				
				if(int.TryParse(temp["status"], out codeParse))
				{
					return codeParse;
				}
				
				return 404;
			}			
		}
		
		return 404;
	}
	
	/////////////////////
	// Deep search 
	/////////////////////
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		// Checks the object itself first, then climbs parent by parent until a T is found or the
		// root has been passed. It returns null for null input or when nothing matches.
		if(go == null)
			return default(T);
		
		T t = go.GetComponent<T>();
		
		if(t == null)
		{
			Transform tt = go.transform.parent;
			
			while(tt != null && t == null)
			{
				t = tt.gameObject.GetComponent<T>();
				tt = tt.parent;
			}
		}
		
		return t;   
  	}
		
	public static GameObject FindInChildren(GameObject target, string name)
	{
		// The search is depth-first: the target is checked before its children, and children are
		// taken in index order. When names repeat, the first match in that order wins.
		if(target.name == name)
			return target;
		
		for(int i = 0; i < target.transform.childCount; i++)
		{
			GameObject result = FindInChildren(target.transform.GetChild(i).gameObject, name);
			if(result != null)
			{
				return result;
			}
		}
		
		return null;
	}

	/////////////////////
	// To Money
	/////////////////////
	public static string ToMoneyString(long value)
	{
		// The "#,#" format turns zero into an empty string, so zero is handled here. For example,
		// 1234567 becomes "$1,234,567".
		if(value == 0)
		{
			return "$0";			
		}
		
		return value.ToString("$#,#", CultureInfo.InvariantCulture);
	}

	///////////////////////
	// To Score
	///////////////////////
	public static string ToScoreString(long value)
	{
		// Handles zero for the same reason as ToMoneyString; for example, 98765 becomes "98,765".
		if(value == 0)
		{
			return "0";			
		}
		
		return value.ToString("#,#", CultureInfo.InvariantCulture);
	}
	
	public static string ToTimeString(float value)
	{
		TimeSpan t = TimeSpan.FromSeconds(value);
		// Minutes are total minutes, not capped at 59, and seconds are truncated. For example,
		// 3725.7 gives "62:05".
		return string.Format("{0}:{1:00}", (int)t.TotalMinutes, t.Seconds);
	}

	///////////////////////////////
	// Local Touch to Screen Touch
	///////////////////////////////
	public static Vector3 TouchPositionToScreenSpace(Vector3 pos, Camera uiCamera)
	{		
		// Scales from actual screen pixels to the 1024 by 768 space; for example, x = 1000 on a
		// 2048-pixel-wide screen becomes 500. The z value passes through unchanged.
		pos.x *= 1024.0f / Screen.width;
		pos.y *= 768.0f / Screen.height;
		
		return pos;
	}
	
	///////////////////
	// Textures
	///////////////////
	public static Texture2D MakeTexture(int width, int height, Color col)
    {
        Color[] pix = new Color[width * height];
        for(int i = 0; i < pix.Length; ++i)
        {
            pix[i] = col;
        }
        // The pixels reach the texture only after SetPixels and Apply, which uploads them to the
        // GPU.
        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pix);
        result.Apply();
        return result;
    }

	/////////////////////////
	// Plane Intersection
	/////////////////////////
	public static Vector3 TouchPositionToWorldPosition(Vector3 touchPosition, Vector3 pointOnPlane, Camera camera)
	{
		// Intersects the camera ray through the touch with a horizontal plane through
		// pointOnPlane. When the ray is parallel to the plane or points away from it, pointOnPlane
		// itself is returned.
		Plane dotPlane = new Plane(Vector3.up, pointOnPlane); 
		
		Ray ray = camera.ScreenPointToRay(touchPosition);
		
		float enter = 0.0f;
		if(dotPlane.Raycast(ray, out enter))
		{
			return (ray.origin + (ray.direction * enter));
		}
		
		return pointOnPlane;
	}
	
	///////////////////////////////////////////////
	// Unique device id
	///////////////////////////////////////////////
	public static string UniqueDeviceId
	{
		get
		{
			string key = "_unique_device_id_";
			// The id is built once and stored under this key, so later reads return the same
			// string until the key is removed.
			if(PlayerPrefs.HasKey(key))
			{
				return PlayerPrefs.GetString(key);
			}
			else
			{					
				// The first part is the seconds since a fixed reference time, rounded and written
				// in hex. It is followed by three hex numbers below 1,000,000,000 from a generator
				// seeded with those same seconds, all joined by dashes.
				DateTime epochStart = new DateTime (1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
				double timeStamp = ( DateTime.UtcNow - epochStart ).TotalSeconds;
				
				// crude, but gets the job done
				System.Random random = new System.Random ((int)timeStamp);
				string result = String.Format ("{0:X}", Convert.ToInt32 (timeStamp)) + "-" + String.Format ("{0:X}", random.Next (1000000000)) + "-" + String.Format ("{0:X}", random.Next (1000000000)) + "-" + String.Format ("{0:X}", random.Next (1000000000));
	
				PlayerPrefs.SetString(key, result);
				PlayerPrefs.Save();
				
				return result;
			}
		}
	}
	
	//////////////////////////
	// E-mail
	//////////////////////////
	public static bool SendEmail(string mailServer, string fromEmailAddress, 
			string toEmailAddress, string emailSubject, string emailBody, int port,
			string username, string password, bool useSsl, List<Attachment> attachments)
	{
		// Any exception during setup or sending is logged and becomes false. True only means Send
		// returned without throwing.
		try
		{
			SmtpClient smtpClient = new SmtpClient(mailServer);
			smtpClient.Port = port;
			smtpClient.Credentials = new NetworkCredential(username, password);
			smtpClient.EnableSsl = useSsl;			
			
			// Disposing the MailMessage after Send also disposes the attachments added to it, so
			// callers cannot reuse them afterwards.
			using(MailMessage mail = new MailMessage())
			{
				mail.From = new MailAddress(fromEmailAddress);
				mail.To.Add(toEmailAddress);
				mail.Body = emailBody;
				mail.Subject = emailSubject;			
				if(attachments != null)
				{
					foreach(Attachment attachment in attachments)
					{
						mail.Attachments.Add(attachment);
					}
				}
				
				// Sets a process-wide callback that accepts a certificate only when there are no
				// policy errors. It stays in place for later ServicePointManager connections as
				// well.
				ServicePointManager.ServerCertificateValidationCallback = 
				    (s, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
				
				smtpClient.Send(mail);
			}
			
			return true;			
		}
		catch(Exception e)
		{
			Debug.Log(e.GetBaseException());
			return false;			
		}		
	}
	
	public static bool AreVectorsEqual(Vector3 a, Vector3 b)
	{
		// Comparing squared distance against 1e-6 means the vectors are within 0.001 of each
		// other, without taking a square root.
		return Vector3.SqrMagnitude(a - b) < 0.000001f;
	}
}
