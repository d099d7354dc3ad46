/*
 * Serializable graph node: an ID and a position split into three floats.
 */
using UnityEngine;

[System.Serializable]
public class NodeData {
    public int ID;
    public float PosX;
    public float PosY;
    public float PosZ;
    public int VisitCountRequired;
    public bool NotImportant;
}
