/// <summary>
/// Binds the behaviour to the SourceAether prototype and adds no logic.
/// </summary>
public class SourceAetherBehaviour : PropBehaviour {
    public SourceAetherBehaviour() : base(PropPrototypeId.SourceAether) {
    }
}
