using Spine;
using Spine.Unity;
using Spine.Unity.AttachmentTools;

namespace AK.Spine
{
    /// <summary>
    /// Dress-up: atlas regions put on, or taken off, the skeleton slots of the same name.
    /// </summary>
    public static class SkeletonAttachmentExtensions
    {
        public static void AttachmentRemapped(this Skeleton skeleton, string regionName, SpineAtlasAsset atlasAsset)
        {
            Slot slot = skeleton.FindSlot(regionName);
            AtlasRegion region = atlasAsset.GetAtlas().FindRegion(regionName);
            if (slot == null || region == null)
                return;
            slot.Attachment = region.ToRegionAttachment(regionName);
        }

        public static void ClearAttachment(this Skeleton skeleton, string regionName)
        {
            Slot slot = skeleton.FindSlot(regionName);
            if (slot != null)
                slot.Attachment = null;
        }
    }
}
