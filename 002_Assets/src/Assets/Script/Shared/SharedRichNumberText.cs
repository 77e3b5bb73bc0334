/*
 * Maps a text placeholder key to the number it should display. relife_gold gives the revive price
 * for the current death count, my_gold and my_money give the local player's balances, and any
 * other key gives an empty string.
 */
using Assets.Script.Objects.Characters;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Shared
{
    class SharedRichNumberText
	{
        public static int DeathNumber = 0;

        public static string FindNumber(string t)
        {
            if (t == "relife_gold")
            {
                int[] array = ConstLuaTable.Inst.IntArrayValue(ConstName.RELIFE_COST_GOLD_NUM);
                // The cost table is indexed by death count with clamping. With {10,20,30},
                // DeathNumber 0 or 1 gives "10", 2 gives "20", and 3 or more gives "30".
                if (DeathNumber <= 0)
                {
                    if (array.Length > 0)
                    {
                        return array[0].ToString();
                    }
                    return "0";
                }
                else
                {
                    if (DeathNumber >= array.Length)
                    {
                        return array[array.Length - 1].ToString();
                    }
                    return array[DeathNumber - 1].ToString();
                }
            }
            else if (t == "my_gold")
            {
                return LocalPlayer.Inst.ConsumeInfo.Gold.ToString();
            }
            else
            {
                if (!(t == "my_money"))
                {
                    return string.Empty;
                }
                return LocalPlayer.Inst.ConsumeInfo.Money.ToString();
            }
        }
}
}
