/// <summary>
/// Pipe kinds. Each one needs an entry in Constants.pipeTypeRadii.
/// </summary>
public enum PipeType : byte
{
    Standard = 0,
}
