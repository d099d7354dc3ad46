using UnityEngine;

/// <summary>
/// A star of the level: counts the player's visits, tells whether its requirement is filled or
/// exceeded, and shows on its label how many visits it still needs. A locked star shows instead
/// how many more visits the player needs before its part opens.
/// </summary>
public class NodeComponent : MonoBehaviour
{
    [SerializeField] private TextMesh _label;
    [SerializeField] private GameObject _enabledMarker;
    [SerializeField] private GameObject _hintMarker;

    private NodeData _data;
    private int _visitCount;
    private bool _locked;
    private int _requiredStarsVisit;
    private int _totalStarsVisitCount;

    public int Id { get; private set; }

    public void Init(NodeData data)
    {
        _data = data;
        Id = data.ID;
        UpdateLabel();
    }

    public void VisitNode()
    {
        _visitCount++;
        UpdateLabel();
    }

    /// <summary>
    /// A NotImportant star is never exceeded.
    /// </summary>
    public bool IsNodeVisitCountExceded()
    {
        return !_data.NotImportant && _visitCount > _data.VisitCountRequired;
    }

    /// <summary>
    /// A NotImportant star is always filled.
    /// </summary>
    public bool IsAllRequirementsFilled()
    {
        return _data.NotImportant || _visitCount == _data.VisitCountRequired;
    }

    public void Enable()
    {
        _enabledMarker.SetActive(true);
    }

    /// <summary>
    /// Also takes away a hint marked on the star.
    /// </summary>
    public void Disable()
    {
        _enabledMarker.SetActive(false);
        _hintMarker.SetActive(false);
    }

    public void Lock(int requiredStarsVisit)
    {
        _locked = true;
        _requiredStarsVisit = requiredStarsVisit;
        UpdateLabel();
    }

    public void Unlock()
    {
        _locked = false;
        UpdateLabel();
    }

    public bool IsLocked()
    {
        return _locked;
    }

    public void TotalStarsVisitCountChanged(int visitCount)
    {
        _totalStarsVisitCount = visitCount;
        UpdateLabel();
    }

    public void SuggestMove()
    {
        _hintMarker.SetActive(true);
    }

    public void LevelFinished()
    {
        _label.gameObject.SetActive(false);
    }

    private void UpdateLabel()
    {
        int shown = _locked
            ? _requiredStarsVisit - _totalStarsVisitCount
            : _data.VisitCountRequired - _visitCount;
        _label.text = shown.ToString();
    }
}
