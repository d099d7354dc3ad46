/*
 * Editor copy of one level part's data; the array fields are shared with the source object, not
 * copied.
 */
using UnityEngine;

public class PartScriptEd : MonoBehaviour
{
	public int Id;
	public int RequiredStarsVisitToUnlock;
	public int[] NodeIds;
	public int EnterNodeId;
	public Vector3 CameraPosition;
	public float CameraRotation;
	public bool ShouldCameraMove;
	public int[] RequiredEndNodeIds;

	public void Init(LevelPartData levelPartData)
	{
		Id = levelPartData.Id;
		RequiredStarsVisitToUnlock = levelPartData.RequiredStarsVisitToUnlock;
		NodeIds = levelPartData.NodeIds;
		EnterNodeId = levelPartData.EnterNodeId;
		CameraPosition = levelPartData.CameraPosition;
		ShouldCameraMove = levelPartData.ShouldCameraMove;
		RequiredEndNodeIds = levelPartData.RequiredEndNodeIds;
		CameraRotation = levelPartData.CameraRotation;
	}

	public int GetFirstEdgeId()
	{
		// Each part owns a block of 100 edge ids; for example, part 3 gets 301 to 400.
		return Id * 100 + 1;
	}

	public int GetMaxEdgeId()
	{
		return Id * 100 + 100;
	}
}
