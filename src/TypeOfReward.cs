/// <summary>
/// Two reward kinds, Free and Video.
/// </summary>
public enum TypeOfReward {
    Free,
    Video,
}
