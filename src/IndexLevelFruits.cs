/*
 * Pairs an item index and a level with a box object; Serializable lets Unity show it in the
 * inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class IndexLevelFruits
{
    public int index;
    public int level;
    public GameObject boxShow;
}
