// Stands in for the game's server: the answers for society and activities (friends, mail, ranking, copy scenes and rooms, PVP, arena, activities, gifts, VIP, offline experience, guide, change line, trans points).
namespace GameServer
{
    public partial class Session
    {
        bool HandleSociety(PacketReader p)
        {
            return false;
        }
    }
}
