using System.Threading;

public partial class Server
{
    void networkThreadLoop()
    {
        while (!done)
        {
            Thread.Sleep(10);
        }
    }
}
