/*
 * Declares an empty billing demo type deriving from the disabled-feature demo base.
 */
namespace VoxelBusters.NativePlugins.Demo
{
	public class BillingDemo : NPDisabledFeatureDemo
	{
		
	}
}
