/*
 * Shows a buff's icon and name from BufferLuaTable. The same image name goes to both the icon and
 * frame sprites, and the name is Name1 when the local player IsMan, otherwise Name2. An id with no
 * table entry leaves the widgets unchanged, though the id is still stored for OnViewBufferInfo.
 */
using Assets.Script.LuaSupport;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
    public class BufferIconItem : MonoBehaviour
    {
        public UISprite 图标;
        public UISprite 边框;
        public UILabel 名字;

        private int mBufferID;

        public void SetParams(int id, float timer)
        {
            mBufferID = id;

            BufferLuaTable.ValDesc val = BufferLuaTable.Inst[id];
            if (null != val)
            {
                图标.spriteName = val.Image;
                边框.spriteName = val.Image;

                if (LocalPlayer.Inst.IsMan)
                {
                    名字.text = val.Name1;
                }
                else
                {
                    名字.text = val.Name2;
                }
            }
        }

        #region NGUI

        private void OnViewBufferInfo()
        {
            BufferLuaTable.ValDesc val = BufferLuaTable.Inst[mBufferID];
            if (null != val)
            {
            }
        }

        #endregion
    }
}
