/*
 * Declares LegacySystem.IO.File, a class with no members except a public parameterless
 * constructor.
 */
using System.IO;
using UnityEngine;

namespace LegacySystem.IO
{
	public class File
	{
		public File() { }
	}
}
