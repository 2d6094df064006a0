/// <summary>
/// One lock item of a category. RewardedVideoController fills multiplier, useMultiplier and price.
/// </summary>
[System.Serializable]
public class ListItem
{
    public LockItem lockItem;
    public bool useMultiplier;
    public float multiplier = 1;
    public int price;
}
