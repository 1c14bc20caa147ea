/*
 * An asset that pairs a level number with the prefab object the level is built from.
 */
using UnityEngine;

public class SceneInfo : ScriptableObject
{
    public int Level;
    public GameObject prefab;
}
