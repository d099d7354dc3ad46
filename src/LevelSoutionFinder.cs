/*
 * Searches depth-first with backtracking for walks over the editor graph that use up every node's
 * required visit count. The walk starts at the part's enter node, or at node 0. Each NextStep
 * either moves to the lowest-id neighbour that still needs visits, or at a dead end records a
 * complete walk and steps back. Stepping back remembers the node it left, so the next pick takes a
 * higher id. FindSolutions repeats steps until the walk is empty or the step budget runs out.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;
using System.Linq;

public class LevelSoutionFinder{
	private Dictionary<int,NodeScriptEd> _nodes;
	private Dictionary<int,EdgeScriptEd> _edges;
	private Dictionary<int,List<int>> _neighbours;
	private LevelSolution _levelSolution;
	private int _maxRequiredMoves;
	private bool _returned;
	private int _nodeIdReturnedFrom=-1;
	private PartScriptEd _part;
	private int _startNodeId;

	public LevelSoutionFinder(Dictionary<int,NodeScriptEd> nodes ,Dictionary<int,EdgeScriptEd> edges, PartScriptEd part)
	{
		_levelSolution=new LevelSolution();
		_part = part;
		_nodes = nodes;
		_edges = edges;
		CalculateNeighbours();
		ActualNodeId = 0;
		if (part != null)
		{
			ActualNodeId = part.EnterNodeId;
			_startNodeId = part.EnterNodeId;
		}
		Solution=new List<int>{_startNodeId};
		CalculatNoreRequirements();
		// This is the total of required visits, which is the length of a full walk including the
		// start.
		_maxRequiredMoves= GetMaxRequiredMoves();
	}

	public int ActualNodeId{get;private set;}

	public Dictionary<int,int> RequiredNodeVisits{get;private set;}
	public List<int> Solution{get;private set;}

	private int GetMaxRequiredMoves()
	{
		return _nodes.Values.Sum(node => node.VisitCountRequired);
	}

	private void CalculatNoreRequirements()
	{
		RequiredNodeVisits= new Dictionary<int, int>();
		foreach (var node in _nodes.Values)
		{
			var requiredVisits = node.VisitCountRequired;
			// The start node is already in the walk, so one of its visits is counted up front.
			if (node.Id == _startNodeId)
			{
				requiredVisits--;
			}
			RequiredNodeVisits.Add(node.Id, requiredVisits);
		}
	}

	private void CalculateNeighbours()
	{
		_neighbours= new Dictionary<int, List<int>>();
		foreach (var edge in _edges.Values)
		{
			AddNeighbour(edge.Node1.Id,edge.Node2.Id);
			AddNeighbour(edge.Node2.Id,edge.Node1.Id);
		}
	}

	private void AddNeighbour(int source, int target)
	{
		if (!_neighbours.ContainsKey(source))
		{
			List<int> list= new List<int>( new []{target});
			_neighbours.Add(source,list);
		}
		else
		{
			var list = _neighbours[source];
			list.Add(target);
			_neighbours[source]=list;
		}
	}

	public void GoBack()
	{
		_nodeIdReturnedFrom = ActualNodeId;
		var actSolIndex = Solution.Count-1;

		RequiredNodeVisits[_nodeIdReturnedFrom]++;

		Solution.RemoveAt(actSolIndex);
		// Popping the start empties the walk, and that ends the FindSolutions loop.
		if (actSolIndex==0)
		{
			return;
		}
		ActualNodeId = Solution[actSolIndex-1];
		_returned = true;
	}

	private int GetNextNodeId()
	{
		// 99999 means none found; for example, neighbours 3, 1 and 5 after returning from 1, with
		// 3 and 5 still needing visits, give 3.
		int nextId=99999;

		if (!_neighbours.ContainsKey(ActualNodeId))
		{
			return -1;
		}
		foreach (var neighBour in _neighbours[ActualNodeId])
		{
			if (nextId > neighBour)
			{
				if (_returned && _nodeIdReturnedFrom>=neighBour)
				{
					continue;
				}

				if (RequiredNodeVisits[neighBour] > 0)
				{
					nextId = neighBour;
				}
			}
		}
		if (nextId == 99999)
		{
			return -1;
		}
		return nextId;
	}
	private void NextStep()
	{
		var nextNodeId = GetNextNodeId();
		if (nextNodeId >= 0)
		{
			Solution.Add(nextNodeId);
			RequiredNodeVisits[nextNodeId]--;
			ActualNodeId = nextNodeId;
			_returned = false;
		}
		else
		{
			// Each step adds one node and uses one visit, so a walk this long has no visits left.
			if (_maxRequiredMoves == Solution.Count)
			{
				if (IsSolutionEndingAsRequired())
				{
					_levelSolution.SolutionsCount++;
					var solution = Solution.Select(i => i.ToString()).Aggregate((s1, s2) => s1 + "," + s2);
					// Every complete walk is counted, but only the first ten are kept as text.
					if (_levelSolution.SolutionsCount <= 10)
					{
						_levelSolution.Solutions.Add(solution);
					}
				}
			}
			// This counts whenever a forward step leads nowhere, complete walks included, but not
			// after backing out of an explored node.
			if(!_returned)
			{
				_levelSolution.deadEndsCount++;
			}
			GoBack();
		}

	}

	private bool IsSolutionEndingAsRequired()
	{
		if (_part == null || _part.RequiredEndNodeIds==null || _part.RequiredEndNodeIds.Length == 0)
		{
			return true;
		}
		return _part.RequiredEndNodeIds.Contains(ActualNodeId);
	}

	public LevelSolution FindSolutions(int maxStepCount)
	{
		var actualMovesCount=0;
		while (Solution.Count>0 && actualMovesCount < maxStepCount)
		{
			NextStep();
			actualMovesCount++;
		}
		// This is set whenever the budget is used in full, even if the search ended on the last
		// step; the finder keeps its state, so another call continues from here.
		if (maxStepCount == actualMovesCount)
		{
			_levelSolution.MaxStepCountReached = true;
		}
		_levelSolution.visitCounts = _maxRequiredMoves;
		if (_part != null)
		{
			_levelSolution.PartId = _part.Id;
		}
		return	_levelSolution;
	}
}
