// int constants: PlacementModeTrigger keeps its state as an int
public static class CostIndicatorState
{
    public const int Locked = 0;
    public const int HasEnough = 1;
    public const int HasNotEnough = 2;
}
