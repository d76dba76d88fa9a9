/// <summary>
/// A kind of level connection; Any is its only value.
/// </summary>
public enum LevelConnectionType
{
    Any,
}
