// Stand-in for the VoxelBusters native plug-ins' demo base class and the types the demo scripts name, written for this project.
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
}
