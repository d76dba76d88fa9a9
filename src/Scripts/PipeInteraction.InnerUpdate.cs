public partial class PipeInteraction
{
    // true if it triggered a mode change
    private bool InnerUpdate()
    {
        return false;
    }
}
