/*
 * Moves the camera toward a target position and rotation while scaling the graph container, over a
 * set travel time. Each frame advances all three by speeds fixed when the move starts. When the
 * time is used up, it snaps the rotation and calls the end callback. Star-tagged objects turn with
 * the camera.
 */
using System;
using Assets.Scripts;
using UnityEngine;

public class CameraController : MonoBehaviour
{
	[SerializeField] private Transform _graphContainer;
	[SerializeField] private GameLevelManager _glm;

	private bool _shouldCameraMove;
	private Vector3 _cameraTarget;
	private float _moveSpeed = 10;
	private float _rotateSpeed = 10;
	private float _scaleSpeed = 10;
	private float _actualTime;
	private float _travelTime=1.5f;
	private float _actualGraphScale = 1;
	private float _actualRotation = 0f;
	private float _tragetRotation=0;
	public Action CameraMovemendEnd;
	private GameObject[] _texts;
	private bool _textsFound;

	void Start()
	{
	}

	void Update()
	{
		if (_glm.State == GameState.PAUSED)
		{
			return;
		}
		if (_shouldCameraMove)
		{
			// Star objects are looked up once, on the first move, and reused afterwards.
			if (!_textsFound)
			{
				_texts = GameObject.FindGameObjectsWithTag("Star");
				_textsFound = true;
			}
			float step = _moveSpeed * Time.deltaTime;
			transform.position = Vector3.MoveTowards(transform.position,_cameraTarget,step);
			_actualRotation += _rotateSpeed * Time.deltaTime;
			SetRotation(_actualRotation);
			_actualGraphScale += _scaleSpeed*Time.deltaTime;
			_graphContainer.localScale= new Vector3(_actualGraphScale,_actualGraphScale,1);
			_actualTime += Time.deltaTime;
			// The last frame can overshoot, so rotation is set to the exact target and kept for
			// the next move; position and scale are not.
			if (_actualTime >= _travelTime)
			{
				_actualRotation = _tragetRotation;
				SetRotation(_actualRotation);
				_shouldCameraMove = false;
				_actualTime = 0;
				if (CameraMovemendEnd != null)
				{
					CameraMovemendEnd();
				}
			}
		}
	}

	private void SetRotation(float actualRotation)
	{
		var rotationZ = Quaternion.Euler(0, 0, actualRotation);
		transform.rotation = rotationZ;
		foreach (var text in _texts)
		{
			text.transform.rotation=rotationZ;
		}
	}

	/// <summary>
	/// Speeds are computed from the current values, so _actualRotation must match the real angle
	/// first (see SetActualRotation); calling again mid-move restarts the timing from zero.
	/// </summary>
	public void MoveCameraTo(Vector3 destination, float targetRotation, float targetScale,float travelTime)
	{
		_travelTime = travelTime;
		_moveSpeed = Utils.GetSpeed(transform.position, destination, _travelTime);
		_rotateSpeed = Utils.GetSpeed(_actualRotation, targetRotation, _travelTime);
		_scaleSpeed = Utils.GetSpeed(_actualGraphScale, targetScale, _travelTime);
		_cameraTarget = destination;
		_actualTime = 0;
		_shouldCameraMove = true;
		_tragetRotation = targetRotation;
	}

	public void SetActualRotation(float rotation)
	{
		_actualRotation = rotation;
	}
}
