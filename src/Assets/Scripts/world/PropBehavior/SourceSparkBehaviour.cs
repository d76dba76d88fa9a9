/// <summary>
/// Binds the behaviour to the SourceSpark prototype and adds no logic.
/// </summary>
public class SourceSparkBehaviour : PropBehaviour {
    public SourceSparkBehaviour() : base(PropPrototypeId.SourceSpark) {
    }
}
