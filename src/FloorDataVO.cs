/*
 * Collects the taper parameters of one floor and writes them out as a brace-wrapped text object
 * with quoted keys and bracketed lists. The constructor fills one TaperParamsVO per taper
 * position. convertToXMLStr then gathers each field across all tapers into its own parallel array.
 * Each array goes to a helper that writes `"key": [...]`, and the results are joined with commas
 * in a fixed key order. Bool lists hold the 1-based positions of true entries, float lists hold
 * every value, and object lists hold the non-empty ToString text of the non-null entries.
 */
using UnityEngine;

public class FloorDataVO
{
    /// <summary>
    /// One entry per taper position. Its length is the count that every array in convertToXMLStr is
    /// sized by.
    /// </summary>
    public TaperParamsVO[] taperParams;
    public int floorIndex;
    public GameObject gameObject;

    /// <summary>
    /// Every slot gets its own TaperParamsVO carrying its index, so a new floor has no null tapers.
    /// A count of zero gives an empty floor that still serializes with every key and empty lists.
    /// </summary>
    public FloorDataVO(int tapersPerFloor)
    {
        taperParams = new TaperParamsVO[tapersPerFloor];
        for (int i = 0; i < tapersPerFloor; i++) taperParams[i] = new TaperParamsVO(i);
    }

    /// <summary>
    /// Output is a flat object such as {"missingTiles": [2],"height": [0,1.5],...}, with no spaces
    /// except after each colon. The key strings are literal, so anything reading this text must
    /// match them exactly as written.
    /// </summary>
    public string convertToXMLStr()
    {
        string returnStr = "{";

        // Each per-field loop copies references or values out of taperParams in index order, so
        // position i in every array refers to the same taper.
        bool[] taperMissing = new bool[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperMissing[i] = taperParams[i].isMissing;
        float[] taperHeight = new float[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperHeight[i] = taperParams[i].height;
        bool[] taperExit = new bool[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperExit[i] = taperParams[i].isBallExit;
        TaperMoveParamsVO[] taperMoveParams = new TaperMoveParamsVO[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperMoveParams[i] = taperParams[i].moveParams;
        TaperElementParamsVO[] taperElementParams = new TaperElementParamsVO[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperElementParams[i] = taperParams[i].elementParams;
        TaperBallEnteryParamsVO[] taperBallEntryParams = new TaperBallEnteryParamsVO[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperBallEntryParams[i] = taperParams[i].ballEnterParams;
        TaperJumperParamsVO[] taperJumperParams = new TaperJumperParamsVO[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperJumperParams[i] = taperParams[i].jumperParams;
        TaperFastForwardParamsVO[] taperFastForwardParams = new TaperFastForwardParamsVO[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperFastForwardParams[i] = taperParams[i].fastForwardParams;
        TaperItemParamsVO[] taperItemsParams = new TaperItemParamsVO[taperParams.Length];
        for (int i = 0; i < taperItemsParams.Length; i++) taperItemsParams[i] = taperParams[i].itemParams;
        TaperVanishParamsVO[] taperVanishParams = new TaperVanishParamsVO[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperVanishParams[i] = taperParams[i].vanishParams;
        TaperFireSpitterParamsVO[] taperFireSpitterParams = new TaperFireSpitterParamsVO[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperFireSpitterParams[i] = taperParams[i].fireSpitterParams;
        TaperGhostParamsVO[] taperGhostParams = new TaperGhostParamsVO[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperGhostParams[i] = taperParams[i].ghostParams;
        TaperLogParamsVO[] taperLogParams = new TaperLogParamsVO[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperLogParams[i] = taperParams[i].logParams;
        TaperTriggerParamsVO[] taperTriggerParams = new TaperTriggerParamsVO[taperParams.Length];
        for (int i = 0; i < taperParams.Length; i++) taperTriggerParams[i] = taperParams[i].triggerParams;

        // Fourteen key/value pairs in a fixed order, with a comma written before all but the
        // first, so no trailing comma appears even when a list is empty.
        returnStr += addArrayToStringHelperFunction("missingTiles", ref taperMissing);
        returnStr += ",";
        returnStr += addArrayToStringHelperFunction("height", ref taperHeight);
        returnStr += ",";
        returnStr += addArrayToStringHelperFunction("ballExit", ref taperExit);
        returnStr += ",";
        returnStr += addArrayToObjectsHelperFunction("movingTapers", ref taperMoveParams);
        returnStr += ",";
        returnStr += addArrayToObjectsHelperFunction("elements", ref taperElementParams);
        returnStr += ",";
        returnStr += addArrayToObjectsHelperFunction("ballEntry", ref taperBallEntryParams);
        returnStr += ",";
        returnStr += addArrayToObjectsHelperFunction("jumper", ref taperJumperParams);
        returnStr += ",";
        returnStr += addArrayToObjectsHelperFunction("fastFoward", ref taperFastForwardParams);
        returnStr += ",";
        returnStr += addArrayToObjectsHelperFunction("items", ref taperItemsParams);
        returnStr += ",";
        returnStr += addArrayToObjectsHelperFunction("vanishTapers", ref taperVanishParams);
        returnStr += ",";
        returnStr += addArrayToObjectsHelperFunction("fireSpitter", ref taperFireSpitterParams);
        returnStr += ",";
        returnStr += addArrayToObjectsHelperFunction("ghost", ref taperGhostParams);
        returnStr += ",";
        returnStr += addArrayToObjectsHelperFunction("log", ref taperLogParams);
        returnStr += ",";
        returnStr += addArrayToObjectsHelperFunction("trigger", ref taperTriggerParams);

        returnStr += "}";

        return returnStr;
    }

    /// <summary>
    /// Writes only the positions whose value is true, counted from 1. For example {false,true,true}
    /// becomes "missingTiles": [2,3], and an empty or all-false array becomes "missingTiles": [].
    /// </summary>
    string addArrayToStringHelperFunction(string name, ref bool[] arrayValues)
    {
        string resultString = string.Empty;
        resultString += "\"" + name + "\": [";

        bool isPrevVal = false;
        for (int i = 0; i < arrayValues.Length; i++)
        {
            if (arrayValues[i])
            {
                // isPrevVal puts a comma only between written entries. Skipped false values never
                // leave an empty slot.
                if (isPrevVal) resultString += ",";
                resultString += (i + 1);
                isPrevVal = true;
            }
        }

        resultString += "]";

        return resultString;

    }

    /// <summary>
    /// Unlike the bool overload, this writes every value, zeros included, in array order. For
    /// example {0, 2.5} becomes "height": [0,2.5].
    /// </summary>
    string addArrayToStringHelperFunction(string name, ref float[] arrayValues)
    {
        string resultString = string.Empty;
        resultString += "\"" + name + "\": [";

        for (int i = 0; i < arrayValues.Length; i++)
        {
            if (i > 0) resultString += ",";
            // Floats use the invariant culture, so a comma decimal separator never mixes with the
            // list commas.
            resultString += arrayValues[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        resultString += "]";

        return resultString;
    }

    /// <summary>
    /// Relies on each element's own ToString for its text. Null elements and elements whose text is
    /// empty are dropped, and the array position is not written, only the text. For example [A,
    /// null, "", B] gives [A,B].
    /// </summary>
    string addArrayToObjectsHelperFunction<T>(string name, ref T[] arrayValues)
    {
        string resultString = string.Empty;
        resultString += "\"" + name + "\": [";

        bool isPrevVal = false;
        for (int i = 0; i < arrayValues.Length; i++)
        {
            if (arrayValues[i] != null)
            {
                string str = arrayValues[i].ToString();
                // A comma goes in only when an earlier entry was written and this one has text.
                // Resetting isPrevVal here is undone at once by the write below, so the flag still
                // means that something has been written.
                if (isPrevVal && str.Length > 0)
                {
                    resultString += ",";
                    isPrevVal = false;
                }

                if (str.Length > 0)
                {
                    resultString += str;
                    isPrevVal = true;
                }
            }
        }
        resultString += "]";

        return resultString;

    }
}
