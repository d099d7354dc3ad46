/*
 * Serializable settings for one level part: its nodes, unlock threshold, enter node, camera pose
 * and required end nodes.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelPartData
{
	public int Id;
	public int[] NodeIds;
	public int RequiredStarsVisitToUnlock;
	public int EnterNodeId;
	public Vector3 CameraPosition;
	public bool ShouldCameraMove;
	public int[] RequiredEndNodeIds;
	public float CameraRotation;
}
