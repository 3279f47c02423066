using System;

public class StringUtil {

	/// <summary>
	///  Takes a string and swaps each character with it's counterpart from the end of the string.
	/// </summary>
	/// <param name="s"></param>
	/// <returns></returns>
	public static string Reverse(string s) {
		// Reverses UTF-16 code units, so surrogate pairs and combining marks come out split.
		// Throws on null.
		char[] charArray = s.ToCharArray();
		Array.Reverse( charArray );
		return new string( charArray );
	}
}
