/*
 * 地图文件中合包图片的一项: 图片文件名(uint16长度+UTF8)、精灵名(uint16长度+UTF8)、精灵在图中的区域
 * (x, y, 宽, 高)、轴心(x, y)和九宫边框(左, 下, 右, 上), 数值都是float. Read从readIndex读出一项并后移readIndex;
 * 其后的方块列表由地图载入器接着读.
 */
using System;
using UnityEngine;

namespace Assets.Script.Tools.Internal
{
    public class PackerSpriteItem
    {
        public string imgFileName;
        public string name;
        public Rect rect;
        public Vector2 pivot;
        public Vector4 border;

        /// <summary>
        /// Reads one entry in fixed order: the two strings, then ten floats as rect x, y, width,
        /// height, pivot x, y and border. C# evaluates arguments left to right, so the ReadFloat
        /// calls inside each constructor keep the file's order. For example, two empty names
        /// advance readIndex by 2 + 2 + 40 = 44.
        /// </summary>
        public static PackerSpriteItem Read(byte[] buffer, ref int readIndex)
        {
            PackerSpriteItem item = new PackerSpriteItem();
            item.imgFileName = ReadString(buffer, ref readIndex);
            item.name = ReadString(buffer, ref readIndex);
            item.rect = new Rect(ReadFloat(buffer, ref readIndex), ReadFloat(buffer, ref readIndex),
                ReadFloat(buffer, ref readIndex), ReadFloat(buffer, ref readIndex));
            item.pivot = new Vector2(ReadFloat(buffer, ref readIndex), ReadFloat(buffer, ref readIndex));
            item.border = new Vector4(ReadFloat(buffer, ref readIndex), ReadFloat(buffer, ref readIndex),
                ReadFloat(buffer, ref readIndex), ReadFloat(buffer, ref readIndex));
            return item;
        }

        static string ReadString(byte[] buffer, ref int readIndex)
        {
            // BitConverter reads in the machine's byte order, and it throws if fewer than 2 bytes
            // remain at readIndex.
            ushort len = BitConverter.ToUInt16(buffer, readIndex);
            readIndex += 2;
            string s = PlatformTools.BS2String_UTF8(buffer, readIndex, len);
            // len counts UTF-8 bytes, not characters.
            readIndex += len;
            return s;
        }

        static float ReadFloat(byte[] buffer, ref int readIndex)
        {
            float f = BitConverter.ToSingle(buffer, readIndex);
            // Each float takes exactly 4 bytes.
            readIndex += 4;
            return f;
        }
    }
}
