/*
 * Runs a level split into parts. Init previews the parts by flying the camera from the highest
 * part id down to part 0, then locks every part's nodes and starts the game. During play, the end
 * of each player move may unlock the current part once enough visits are counted. When the player
 * reaches that part's enter node, the camera moves to the part and the index advances. Part ids
 * serve as indexes, so they run from 0 to count minus one.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Timers;
using UnityEngine;
using UnityEngine.Events;

public class BigLevelScript : MonoBehaviour
{
	private CameraController _camera;
	private GameLevelManager _glm;
	private Dictionary<int, NodeComponent[]> _partsNodeComponents;
	private int _actualPart;
	private Dictionary<int, LevelPartData> _parts;
	private bool _previewingLevel = true;
	private int _actualPartPreview;
	private const float nextPartCameraTravelTime=1.5f;
	private const float previewCameraTravelTime = 4f;
	private const float skipPreviewCameraTravelTime = 0.25f;
	private bool _previewSkipped;
	private LevelMenuManager _levelMenuManager;

	public void Init(GameLevelManager glm, CameraController cameraController)
	{
		_levelMenuManager = FindObjectOfType<LevelMenuManager>();
		_levelMenuManager.DisplaySkipPreviewPanel();
		_camera = cameraController;
		// Assigning replaces any earlier callback; once the preview ends, PreviewLevel returns at
		// once, so later camera moves end quietly.
		_camera.CameraMovemendEnd = OnCameraMovementEnd;
		_glm = glm;
		_glm.ChangeGameState(GameState.LevelPreview);
		_glm.OnPlayerMovedToTarget += OnPlayerMoveEnded;
		_parts = new Dictionary<int, LevelPartData>();
		
		foreach (var part in glm.LvlData.Parts)
		{
			_parts.Add(part.Id,part);
		}
		// Starting from the part count makes the first lookup land on the highest id; with a
		// single part it yields 0, and the preview is skipped.
		_actualPartPreview = _parts.Count;
		_actualPartPreview = GetNextPreviewPartId();
		if (_actualPartPreview > 0)
		{
			SetInitialCameraRotation();
			TimersManager.SetTimer(this, 1, PreviewLevel);
		}
		else
		{
			FinishPreview();
		}
	}

	private void SetInitialCameraRotation()
	{
		var part = _parts[_actualPartPreview];

		_camera.transform.position= part.CameraPosition;
		var targetRotation = Quaternion.Euler(0, 0, part.CameraRotation);
		_camera.transform.rotation = targetRotation;
		var texts = GameObject.FindGameObjectsWithTag("Star");
		foreach (var text in texts)
		{
			text.transform.rotation = targetRotation;
		}
		// Keeps the controller's angle in step so its next rotate speed is computed from this
		// rotation.
		_camera.SetActualRotation(part.CameraRotation);
		// Advancing here makes the first timed PreviewLevel fly to the part after the one just
		// snapped to.
		_actualPartPreview= GetNextPreviewPartId();
	}

	void Update()
	{
	}
	
	private void LockParts()
	{
		foreach (var partData in _parts.Values)
		{
			foreach (var nodeId in partData.NodeIds)
			{
				_glm.Graph.NodeComponents[nodeId].Lock(partData.RequiredStarsVisitToUnlock);
			}
		}
	}

	private bool ShouldMoveToNextLevelPart(int targetNodeId)
	{
		return _parts[_actualPart].EnterNodeId == targetNodeId;
	}

	private void MoveToNextLevelPart()
	{
		// The camera goes to the part being entered, and only then does the index move on.
		var lvlPart = _parts[_actualPart];
		if (lvlPart.ShouldCameraMove)
		{
			_camera.MoveCameraTo(_parts[_actualPart].CameraPosition,_parts[_actualPart].CameraRotation, 1,nextPartCameraTravelTime);
		}
		_glm.OnMovedToNextPart();
		_actualPart++;
	}

	private bool CanUnlockLevelPart()
	{
		return (_glm.VisitCount >= _parts[_actualPart].RequiredStarsVisitToUnlock);
	}

	private void UnlockLevelPart()
	{
		UnlockNextPart();
		_glm.Graph.SelectNode(_glm.ActualNodeId);
	}

	private void UnlockNextPart()
	{
		foreach (var nodeId in _parts[_actualPart].NodeIds)
		{
			_glm.Graph.NodeComponents[nodeId].Unlock();
		}
	}

	public void OnPlayerMoveEnded()
	{
		if (_actualPart >= _parts.Count)
		{
			return;
		}
		// Unlocking is tested before the enter-node check, so a move that meets both unlocks and
		// advances in the same call.
		if (CanUnlockLevelPart())
		{
			UnlockLevelPart();
		}
		if (ShouldMoveToNextLevelPart(_glm.ActualNodeId))
		{
			MoveToNextLevelPart();
		}
	}


	public void PreviewLevel()
	{
		if (!_previewingLevel)
		{
			return;
		}
		if (_actualPartPreview < 0)
		{
			FinishPreview();
			return;
		}

		_camera.MoveCameraTo(_parts[_actualPartPreview].CameraPosition, _parts[_actualPartPreview].CameraRotation, 1, GetPreviewCameraTravelTime());
		_actualPartPreview = GetNextPreviewPartId();
	}

	private void FinishPreview()
	{
		_previewingLevel = false;
		LockParts();
		_glm.StartGame();
		_levelMenuManager.HideSkipPreviewPanel();
	}

	public void OnCameraMovementEnd()
	{
		PreviewLevel();
	}

	private float GetPreviewCameraTravelTime()
	{
		return _previewSkipped ? skipPreviewCameraTravelTime : previewCameraTravelTime;
	}

	/// <summary>
	/// Shortens this and every later preview move; if the move to part 0 is already under way, the
	/// camera is sent there again so its end callback still finishes the preview.
	/// </summary>
	public void SkipPreview()
	{
		_previewSkipped = true;
		if (_actualPartPreview < 0)
		{
			_actualPartPreview = 0;
		}
		
		_camera.MoveCameraTo(_parts[_actualPartPreview].CameraPosition, _parts[_actualPartPreview].CameraRotation, 1, GetPreviewCameraTravelTime());
	}

	public int GetActualPartId()
	{
		return _actualPart;
	}

	private bool ShouldPreviewLevel()
	{
		return false;
	}
	/// <summary>
	/// Example with ids 0 to 3, all moving the camera: Init gives 3, then 2, 1 and 0, and 0 gives
	/// -1, which ends the preview; parts whose camera does not move are passed over, but part 0 is
	/// returned straight from any other id.
	/// </summary>
	private int GetNextPreviewPartId()
	{
		var initialPartId = _actualPartPreview;
		var nextPartId = _actualPartPreview - 1;
		if (nextPartId < 0)
		{
			return nextPartId;
		}
		if (initialPartId != 0 && nextPartId == 0)
		{
			return nextPartId;
		}
		while (nextPartId >= 0 && !_parts[nextPartId].ShouldCameraMove)
		{
			nextPartId--;
		}
		return nextPartId;
	}
}
