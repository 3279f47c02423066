/*
 * Declares a Unity component whose only member is an empty constructor.
 */
using UnityEngine; 

#pragma warning disable 1591

public class MemoryProfiler : MonoBehaviour
{
	public MemoryProfiler()
	{
	}


} // class MemoryProfiler 
