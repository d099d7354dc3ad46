/*
 * Editor node holding an id and a required visit count, both shown on text meshes drawn on the
 * Star sorting layer at order 10; SetVisitRequirement changes the count and refreshes only its
 * text.
 */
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
		var starLayerId = SortingLayer.NameToID("Star");
		SetText(Id.ToString(), _idTextMesh, starLayerId);
		SetText(VisitCountRequired.ToString(), _visitsTextMesh, starLayerId);
	}

	public void SetVisitRequirement(int value)
	{
		VisitCountRequired = value;
		_visitsTextMesh.text = VisitCountRequired.ToString();
	}

	private void SetText(string text, TextMesh mesh, int sortingLayerId)
	{
		mesh.text = text;
		var r = mesh.GetComponent<Renderer>();
		r.sortingOrder = 10;
		r.sortingLayerID = sortingLayerId;
	}


}
