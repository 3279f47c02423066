using UnityEngine;

// Room codes that the teacher shows on the shared display and the students type in. Every device
// checks a code offline by the same rule: the room's letter, three characters, and a check
// character computed from the first four. The universal pass code opens every room.
public static class CodeGenerator
{
	private const string ALPHABET = "abcdefghjkmnpqrstuvwxyz23456789";
	private static string m_lastCode = string.Empty;

	public static string GetNextCode(Global.RoomType roomType)
	{
		string code;
		do
		{
			code = RoomLetter(roomType == Global.RoomType.Classroom ? Global.RoomType.Classroom : Global.RoomType.Rotunda).ToString();
			for (int i = 0; i < 3; i++)
			{
				code += ALPHABET[Random.Range(0, ALPHABET.Length)];
			}
			code += CheckCharacter(code);
		}
		while (code == m_lastCode);

		m_lastCode = code;
		return code.ToUpper();
	}

	public static bool IsValidCode(Global.RoomType roomType, string code)
	{
		if (string.IsNullOrEmpty(code))
		{
			return false;
		}
		if (code == Global.UNIVERSAL_PASS_CODE.ToLower())
		{
			return true;
		}
		if (code.Length != 5 || code[4] != CheckCharacter(code.Substring(0, 4)))
		{
			return false;
		}
		if (roomType == Global.RoomType.Either)
		{
			return code[0] == RoomLetter(Global.RoomType.Rotunda) || code[0] == RoomLetter(Global.RoomType.Classroom);
		}
		return code[0] == RoomLetter(roomType);
	}

	private static char RoomLetter(Global.RoomType roomType)
	{
		return roomType == Global.RoomType.Classroom ? 'c' : 'r';
	}

	private static char CheckCharacter(string code)
	{
		int sum = 0;
		for (int i = 0; i < code.Length; i++)
		{
			int index = ALPHABET.IndexOf(code[i]);
			// No typed code ends in a NUL, so a code with a foreign character never checks out.
			if (index < 0)
			{
				return '\0';
			}
			sum += (i + 1) * index;
		}
		return ALPHABET[sum % ALPHABET.Length];
	}
}
