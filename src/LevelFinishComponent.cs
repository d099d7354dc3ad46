/*
 * Shows the finished level's graph by drawing one line for each edge of the level's final graph,
 * between the two nodes' world positions at the time of activation.
 */
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;

public class LevelFinishComponent : MonoBehaviour
{
	[SerializeField] private GameObject _edgePrefab;
	[SerializeField] private Vector2[] _edgeCoordinates;
	[SerializeField] private GameObject _nodeContainer;
	private Dictionary<int, NodeComponent> _nodeMap;
	[SerializeField] private GraphComponent _graphComponent;
	private LevelData _levelData;

	public void Init(LevelData levelData)
	{
		_levelData = levelData;
	}

	/// <summary>
	/// Init must run before this; each call adds a new set of lines.
	/// </summary>
	public void Activate()
	{
		gameObject.SetActive(true);
		foreach (var edgeData in _levelData.FinalGraph.Edges)
		{
			var edgeGo = Instantiate(_edgePrefab, Vector3.zero, Quaternion.identity,transform);

			var line = edgeGo.GetComponent<LineRenderer>();
			var nc1 = _graphComponent.NodeComponents[edgeData.Node1];
			var nc2 = _graphComponent.NodeComponents[edgeData.Node2];
			line.SetPosition(0,nc1.transform.position);
			line.SetPosition(1,nc2.transform.position);
		}
	}
}
