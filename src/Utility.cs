/*
 * Maps a percentage from 0 to 100 linearly onto a min-max range.
 */
using UnityEngine;

public class Utility {

    //float
    public static float GetRValue( float percent, float minR, float maxR ){
        
        float range = maxR-minR;
        return range * (percent/100) + minR;
    }

    //int
    public static int GetRValue( float percent, int minR, int maxR ){

        int range = maxR-minR;
        // e.g. percent 25 from 0 to 10 gives 2.5, which rounds to 2.
        return Mathf.RoundToInt(range * (percent/100) + minR);
    }
}
