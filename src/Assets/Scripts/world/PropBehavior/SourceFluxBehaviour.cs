/// <summary>
/// Binds the behaviour to the SourceFlux prototype and adds no logic.
/// </summary>
public class SourceFluxBehaviour : PropBehaviour {
    public SourceFluxBehaviour() : base(PropPrototypeId.SourceFlux) {
    }
}
