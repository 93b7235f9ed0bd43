/*
 * Serializable data for one demo list entry: icon, name and score.
 */
using System;
using UnityEngine;

[Serializable]
public class DemoListItem
{
    public Sprite icon;
    public string name;
    public int score;
}
