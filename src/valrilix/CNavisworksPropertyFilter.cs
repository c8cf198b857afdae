namespace valrilix
{
    /// <summary>
    /// The property filter held by CNavisworksConfig.PropertyFilter; no member of it is used yet.
    /// </summary>
    class CNavisworksPropertyFilter
    {
    }
}
