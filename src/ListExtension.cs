/*
 * Shuffles a list in place from the back, using one random generator shared by all calls.
 */
using UnityEngine;
using System; 
using System.Collections.Generic; 

public static class ListExtension
{
	private static System.Random rng = new System.Random();  

	public static void Shuffle<T>(this List<T> list)  
	{  
		int n = list.Count;  
		while (n > 1) 
		{  
			n--;  
			// k falls in 0..n, so a slot may swap with itself.
			int k = rng.Next(n + 1);  
			T value = list[k];  
			list[k] = list[n];  
			list[n] = value;  
		}  
	}
}
