/*
 * A scene's logic as others see it: TcpIPNetwork hands it each received message, and a page
 * scene reactivates the logic it covered.
 */
using Assets.Script.Network.Messages;

namespace Assets.Script.Logic.Models
{
    public interface ILogicModel
    {
        bool HandleMessage(IS2C_Msg msg);

        void ActiveLogic();
    }
}
