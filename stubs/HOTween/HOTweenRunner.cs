// Stand-in for HOTween's hidden manager object: advances every live tween each frame.
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public class HOTweenRunner : MonoBehaviour
	{
		void Update()
		{
			HOTween.Step(false);
		}

		void LateUpdate()
		{
			HOTween.Step(true);
		}
	}
}
