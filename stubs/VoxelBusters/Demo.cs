// Stand-in for the VoxelBusters native plug-ins' demo base class and the types the demo scripts and the game name (URL), written for this project.
using UnityEngine;

namespace VoxelBusters.NativePlugins.Demo
{
    /// <summary>The plug-in shows this demo for a feature that is disabled in its settings; it does nothing here.</summary>
    public class NPDisabledFeatureDemo : MonoBehaviour { }
}

namespace VoxelBusters.NativePlugins.Common
{
    public class AddressBookContact { }
}

namespace VoxelBusters.Utility
{
    public class GUIScrollView { }

    /// <summary>A URL as the plug-in's media calls take it.</summary>
    public struct URL
    {
        public string URLString;
        public static URL URLWithString(string _URLString) => new URL { URLString = _URLString };
    }
}
