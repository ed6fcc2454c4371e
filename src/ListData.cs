using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ListData
/// </summary>
public partial class ListData
{
    /// <summary>
    /// Fixed identifier for this record type; changing it breaks matching against stored data.
    /// </summary>
    public const uint HASH = 0xEBC96788;

}
