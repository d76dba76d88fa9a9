// takes an available substrate from the substrate maker: no data
public struct CollectSubstrateData
{
}
