/*
 * Static easing curves that map input in [0, 1] with 0 to 0 and 1 to 1: a cubic ease-out, and an
 * ease-out that overshoots 1 before settling.
 */
using UnityEngine;

public class Transitions : MonoBehaviour {


     
    //transiciton functions. x in [0..1]



    public static float transitionEaseOut(float input) {
        // Example: input 0.5 gives f = -0.5, and -0.125 + 1 = 0.875.
        float f = (input - 1);
        return f * f * f + 1;
    }

    public static float transictionEaseOutBack(float input) {
        float f = (input - 1);
        float s = 1.70158f;
        // At input 0, f = -1, so -(s + 1) + s + 1 = 0.
        return Mathf.Pow(f, 2) * ((s + 1) * f + s) + 1;
    }

}
