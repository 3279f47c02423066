/*
 * A component with no behaviour; the window uses its game object as the Nutrients page.
 */
using UnityEngine;

public class InGameFourRsNutrients : MonoBehaviour {

    void Start() {

    }
}
