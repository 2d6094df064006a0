using System.Collections.Generic;

/// <summary>
/// A named category of lock items; RewardedVideoController numbers and prices items by their
/// position in it.
/// </summary>
[System.Serializable]
public class ListOfList
{
    public string name;
    public List<ListItem> listItems = new List<ListItem>();
}
