/*
 * The start-up progress: OnStartupProg counts each start-up step done (the data-table loader calls
 * it after each table).
 */
namespace Assets.Script.Logic.Models
{
    public partial class LogicModel
    {
        public static int StartupProg { get; private set; }

        public static void OnStartupProg()
        {
            ++StartupProg;
        }
    }
}
