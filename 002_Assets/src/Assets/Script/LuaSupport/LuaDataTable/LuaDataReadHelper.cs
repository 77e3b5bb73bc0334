/*
 * Reads one column of a data-table row (a Lua value) into the reader's field: numbers (of any
 * numeric or enum type), strings, arrays of numbers or strings, item and property pairs, vectors,
 * and pixel or millisecond values turned into Unity units and seconds. A column of the wrong Lua
 * type makes the read fail (false, or null for the array reads).
 */
using System;
using System.Collections.Generic;
using Assets.Script.Tools;
using UniLua;
using UnityEngine;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public static class LuaDataReadHelper
    {
        /// <summary>
        /// Pixel reads divide by this, e.g. 250 px becomes 2.5 units.
        /// </summary>
        private const float PixelsPerUnit = 100f;   // 一个Unity单位的像素数

        public static bool ReadNumber<T>(this TValue v, out T val)
        {
            val = default(T);
            // A null or non-number value leaves val at default(T) and returns false.
            if (v == null || !v.TtIsNumber()) { return false; }
            val = FromDouble<T>(v.NValue);
            return true;
        }

        private static T FromDouble<T>(double d)
        {
            var t = typeof(T);
            // Enums go through Int64 because Convert.ChangeType can't produce an enum. Convert
            // rounds a fraction to even (2.5 → 2, 3.5 → 4) and throws OverflowException for a
            // value out of the target's range.
            if (t.IsEnum) { return (T)Enum.ToObject(t, Convert.ToInt64(d)); }
            return (T)Convert.ChangeType(d, t);
        }

        public static bool ReadNumber2Float_MS(this TValue v, out float sec)
        {
            double ms;
            bool ret = v.ReadNumber(out ms);
            // Milliseconds to seconds, e.g. 1500 → 1.5; on failure ms stays 0, so sec is 0 and
            // false is returned.
            sec = (float)(ms / 1000.0);
            return ret;
        }

        public static bool ReadPixel2U3DNumber(this TValue v, out float u)
        {
            double px;
            bool ret = v.ReadNumber(out px);
            // On failure px stays 0, so u is 0.
            u = (float)px / PixelsPerUnit;
            return ret;
        }

        public static string ReadUtf8String(this TValue v)
        {
            if (v == null) { return string.Empty; }
            if (v.TtIsString()) { return v.SValue(); }
            // A number is turned into TValue's own text form; any other type, such as a table or
            // nil, gives an empty string.
            if (v.TtIsNumber()) { return v.ToString(); }
            return string.Empty;
        }

        /// <summary>
        /// Returns the array and also sets arr. If v isn't a table, or if any element isn't a
        /// number, it returns null with arr null, so one bad element discards the whole array.
        /// </summary>
        public static T[] ReadNumberArray<T>(this TValue v, out T[] arr)
        {
            arr = null;
            var t = v == null ? null : v.HValue();
            if (t == null) { return null; }
            var ret = new T[t.Length];
            for (int i = 0; i < ret.Length; ++i)
            {
                // Lua arrays are 1-based, hence i + 1.
                if (!t.GetInt(i + 1).V.ReadNumber(out ret[i])) { return null; }
            }
            arr = ret;
            return arr;
        }

        public static string[] ReadStringArray(this TValue v)
        {
            var t = v == null ? null : v.HValue();
            // Unlike ReadNumberArray, this never returns null: a bare string becomes a one-element
            // array and any other non-table value an empty array.
            if (t == null) { return v != null && v.TtIsString() ? new[] { v.SValue() } : new string[0]; }
            var ret = new string[t.Length];
            // An element that is neither a string nor a number becomes an empty string instead of
            // failing the read.
            for (int i = 0; i < ret.Length; ++i) { ret[i] = t.GetInt(i + 1).V.ReadUtf8String(); }
            return ret;
        }

        public static List<T> ReadEnumList<T>(this TValue v)
        {
            var ret = new List<T>();
            T[] arr;
            // A column that fails to read gives an empty list, the same as an empty one.
            if (v.ReadNumberArray(out arr) != null) { ret.AddRange(arr); }
            return ret;
        }

        // 每个元素是一个{a, b}的二元组
        private static bool ReadPairs<T1, T2>(TValue v, out TwoData<T1, T2>[] arr)
        {
            arr = null;
            var t = v == null ? null : v.HValue();
            if (t == null) { return false; }
            var ret = new TwoData<T1, T2>[t.Length];
            for (int i = 0; i < ret.Length; ++i)
            {
                var e = t.GetInt(i + 1).V.HValue();
                T1 a; T2 b;
                // Each element must be a table whose first two entries are numbers; extra entries
                // are ignored, and one bad element fails the whole read with arr null.
                if (e == null || !e.GetInt(1).V.ReadNumber(out a) || !e.GetInt(2).V.ReadNumber(out b)) { return false; }
                ret[i] = new TwoData<T1, T2>(a, b);
            }
            arr = ret;
            return true;
        }

        /// <summary>{{物品编号, 数量}, ...}</summary>
        public static bool ReadItemConstArray(this TValue v, out TwoData<int, byte>[] arr)
        {
            // Counts are read as byte, so a count above 255 makes Convert throw OverflowException,
            // which is not caught here.
            return ReadPairs(v, out arr);
        }

        /// <summary>{{属性项类型, 值}, ...}</summary>
        public static bool ReadPropDataArray(this TValue v, out TwoData<byte, double>[] arr)
        {
            return ReadPairs(v, out arr);
        }

        public static bool ReadNumber3Array<T1, T2, T3>(this TValue v, out ThreeData<T1, T2, T3>[] arr)
        {
            arr = null;
            var t = v == null ? null : v.HValue();
            if (t == null) { return false; }
            var ret = new ThreeData<T1, T2, T3>[t.Length];
            for (int i = 0; i < ret.Length; ++i)
            {
                var e = t.GetInt(i + 1).V.HValue();
                T1 a; T2 b; T3 c;
                // Same as ReadPairs but with three numbers per element; one bad element fails the
                // whole read.
                if (e == null || !e.GetInt(1).V.ReadNumber(out a) || !e.GetInt(2).V.ReadNumber(out b) || !e.GetInt(3).V.ReadNumber(out c)) { return false; }
                ret[i] = new ThreeData<T1, T2, T3>(a, b, c);
            }
            arr = ret;
            return true;
        }

        /// <summary>{x, y, z}</summary>
        public static bool ReadU3DVector3(this TValue v, out Vector3 vec)
        {
            vec = Vector3.zero;
            float[] xyz;
            // Needs exactly three numbers: {1,2} or {1,2,3,4} return false and leave vec at zero.
            if (v.ReadNumberArray(out xyz) == null || xyz.Length != 3) { return false; }
            vec = new Vector3(xyz[0], xyz[1], xyz[2]);
            return true;
        }

        /// <summary>{x, y, z}, 单位为像素</summary>
        public static bool ReadPixel2U3DVector3(this TValue v, out Vector3 vec)
        {
            if (!v.ReadU3DVector3(out vec)) { return false; }
            // e.g. {100, 200, 0} becomes (1, 2, 0).
            vec /= PixelsPerUnit;
            return true;
        }
    }
}
