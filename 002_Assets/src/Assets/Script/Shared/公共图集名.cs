/*
 * Sprites of the item-icon atlas that the game names directly, numbered by their fixed place in
 * SharedAtlasMapper's item-icon key list (the quality frames start at 23).
 */
namespace Assets.Script.Shared
{
    public enum 公共图集名
    {
        物品边框_灰色 = 23,
        物品边框_白色,
        物品边框_绿色,
        物品边框_蓝色,
        物品边框_紫色,
        物品边框_红色,
        物品边框_金色,
    }
}
