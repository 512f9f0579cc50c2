using System;

/// <summary>
/// Base of every saved state class. ver is written with the data so a later build can tell which
/// layout a save file was made with; GameState stamps it in OnSave and treats a ver below
/// GetCurrentVersion as stale. A state that was never saved keeps ver 0, which is older than any
/// version.
/// </summary>
[Serializable]
public abstract class SelfCareVersionedData
{
    // Public so JsonUtility writes and reads it together with the derived class's fields.
    public uint ver;

    /// <summary>
    /// The version of the current save layout of the derived class. It must only ever increase.
    /// </summary>
    public abstract uint GetCurrentVersion();
}
