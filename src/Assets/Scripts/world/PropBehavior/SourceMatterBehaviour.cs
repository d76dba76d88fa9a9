/// <summary>
/// Binds the behaviour to the SourceMatter prototype and adds no logic.
/// </summary>
public class SourceMatterBehaviour : PropBehaviour {
    public SourceMatterBehaviour() : base(PropPrototypeId.SourceMatter) {
    }
}
