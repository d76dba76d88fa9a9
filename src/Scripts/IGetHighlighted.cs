/// Implemented by objects that show it when an interaction mode points at them.
public interface IGetHighlighted
{
    void HighlightOn();

    void HighlightOff();
}
