/*
 * Asset that stores a single integer selection field, choose.
 */
using UnityEngine;


public class GameBase : ScriptableObject
{
    public int choose;
}
