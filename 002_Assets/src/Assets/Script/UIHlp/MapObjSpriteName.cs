/*
 * Holds fixed sprite-name strings, one per map object kind: the local player, teammates, monsters,
 * bosses, NPCs, the hw pair, teleport circles, ground and walls.
 */
namespace Assets.Script.UIHlp
{
    public struct MapObjSpriteName
    {
        public const string local = "自己";
        public const string player = "队友";
        public const string monster = "怪物";
        public const string boss = "BOSS";
        public const string npc = "NPC";
        public const string hwFriend = "暗器友";
        public const string hwEnemy = "暗器敌";
        public const string tp = "传送阵";
        public const string ground = "地面";
        public const string wall = "阻挡";
    }
}
