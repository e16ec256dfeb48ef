using System.Collections.Generic;
using UnityEngine;

public static class GameUtils
{
    /// <summary>
    /// The vector moved by x, y and z; the vector itself is unchanged.
    /// </summary>
    public static Vector3 Translate(this Vector3 v, float x, float y, float z = 0)
    {
        return new Vector3(v.x + x, v.y + y, v.z + z);
    }

    /// <summary>
    /// Puts the list in a random order (Fisher-Yates, with UnityEngine.Random).
    /// </summary>
    public static void Shuffle<T>(IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }
}
