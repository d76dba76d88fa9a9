/// <summary>
/// Kinds of connection point, each stored in one byte.
/// </summary>
public enum ConnectionPointType : byte
{
    Input = 0,
    Output = 1,
    IntermediateConnection = 2,
    BucketInput = 3,
    BucketOutput = 4,
}
