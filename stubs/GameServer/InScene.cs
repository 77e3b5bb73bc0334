// Stands in for the game's server: the answers inside a map scene (moving, fighting, drops, NPCs, tasks, chat, bag, equipment, skills).
namespace GameServer
{
    public partial class Session
    {
        bool HandleInScene(PacketReader p)
        {
            return false;
        }
    }
}
