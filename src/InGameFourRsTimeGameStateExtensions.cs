/*
 * Gives each InGameFourRsTimeGame.State its successor and the sprite names for the plant
 * background and overlay layers.
 */
using UnityEngine;
using System.Linq;

public static class InGameFourRsTimeGameStateExtensions
{

   /// <summary>
   /// Walks the values in declaration order and returns the one after state, so Baby gives Adult
   /// and Adult gives Done. On Done, First finds nothing and throws InvalidOperationException.
   /// </summary>
   public static InGameFourRsTimeGame.State Next(this InGameFourRsTimeGame.State state)
    {
        return System.Enum
              .GetValues(typeof(InGameFourRsTimeGame.State))
              .Cast<InGameFourRsTimeGame.State>()
              .SkipWhile(e => e != state)
              .Skip(1)
              .First();
    }

	public static string PlantBackgroundSpriteName(this InGameFourRsTimeGame.State state)
	{

		// Done uses the same sprite for both layers, and any value outside the enum gets the Baby
		// background sprite.
		switch(state)
		{
			case InGameFourRsTimeGame.State.Baby: return "4r_right_time_01";
			case InGameFourRsTimeGame.State.Adult: return "4r_right_time_03";
			case InGameFourRsTimeGame.State.Done: return "4r_right_time_05";
			default: return "4r_right_time_01";
		}
		
	}
	
	public static string PlantOverlaySpriteName(this InGameFourRsTimeGame.State state)
	{
			
		switch(state)
		{
			case InGameFourRsTimeGame.State.Baby: return "4r_right_time_02";
			case InGameFourRsTimeGame.State.Adult: return "4r_right_time_04";
			case InGameFourRsTimeGame.State.Done: return "4r_right_time_05";
			default: return "4r_right_time_01";
		}
		
	}

	
}
