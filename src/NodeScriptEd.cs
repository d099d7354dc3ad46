using Assets.Scripts;
using UnityEngine;

public class NodeScriptEd : MonoBehaviour
{
	public int Id;
	public int VisitCountRequired;

	[SerializeField] private TextMesh _idTextMesh;
	[SerializeField] private TextMesh _visitsTextMesh;

	public void Init(int id, int visitCountRequired)
	{
		Id = id;
		VisitCountRequired = visitCountRequired;
		var solutionLayerId = SortingLayer.NameToID("Star");
		SetText(Id.ToString(), _idTextMesh, solutionLayerId);
		SetText(VisitCountRequired.ToString(), _visitsTextMesh, solutionLayerId);
	}

	/// <summary>
	/// Writes to the first TextMesh found in children, which Init fills with the id text.
	/// </summary>
	public void SetVisitRequirement(int value)
	{
		VisitCountRequired = value;
		var visitText = GetComponentInChildren<TextMesh>();
		visitText.text = VisitCountRequired.ToString();
	}

	private void SetText(string text, TextMesh mesh, int sortingLayerId)
	{
		mesh.text = text;
		var r = mesh.GetComponent<Renderer>();
		r.sortingOrder = 10;
		r.sortingLayerID = sortingLayerId;
	}


}
