using UnityEngine;

public partial class MapMng
{
    #region Mask
    /// <summary>
    /// Creates the mask.
    /// </summary>
    /// <param name="map">Map.</param>
    public void CreateMask(TileMaskObject mask, MapMng map)
    {
    }
    #endregion Mask
}
