public unsafe partial struct Node
{
    public ConnectionPointHandle getConnectionPoint(int i)
    {
        SUtil.ReleaseAssert(i >= 0 && i < MAX_CONNECTION_POINT_COUNT);
        // Each handle takes two slots, index then generation, so point 2 reads slots 4 and 5. The
        // index is stored as uint and cast back to int.
        return new ConnectionPointHandle { real = new SlabHandle { v = (int)_connectionPoints[i * 2], generation = _connectionPoints[i * 2 + 1] } };
    }

    public void addConnectionPoint(ConnectionPointHandle h)
    {
        // Full at MAX_CONNECTION_POINT_COUNT. Below that, a point is appended at
        // connectionPointCount, so points keep the order they were added in.
        SUtil.ReleaseAssert(connectionPointCount < MAX_CONNECTION_POINT_COUNT);
        _connectionPoints[connectionPointCount * 2] = (uint)h.real.v;
        _connectionPoints[connectionPointCount * 2 + 1] = h.real.generation;
        connectionPointCount++;
    }
}
