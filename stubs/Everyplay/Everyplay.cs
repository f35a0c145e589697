// Stand-in for the Everyplay SDK (gameplay video recording and sharing): recording is not
// supported here, so it never records; metadata handed to it is kept for the next recording.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
    private static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

    /// <summary>Always false: this device cannot record.</summary>
    public static bool IsRecording()
    {
        return false;
    }

    /// <summary>Adds or replaces the metadata attached to the recording.</summary>
    public static void SetMetadata(Dictionary<string, object> values)
    {
        if (values == null)
        {
            return;
        }
        foreach (KeyValuePair<string, object> pair in values)
        {
            metadata[pair.Key] = pair.Value;
        }
    }

    /// <summary>Stops a recording; as none is ever running, it only says so.</summary>
    public static void StopRecording()
    {
        Debug.Log("Everyplay: StopRecording ignored, not recording");
    }
}
