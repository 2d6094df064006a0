/// <summary>
/// Two lock kinds, Simple and Shop.
/// </summary>
public enum TypeOfLock {
    Simple,
    Shop,
}
