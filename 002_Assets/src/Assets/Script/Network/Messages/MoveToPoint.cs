/*
 * Holds one path step in server units (pixel coordinates, per-millisecond speeds and milliseconds)
 * and exposes views of it converted for Unity. The fields are internal, so they are filled from
 * elsewhere in the assembly.
 */
using UnityEngine;

using Assets.Script.Tools;
using Assets.Script.Shared;
using Assets.Script.LuaSupport;

namespace Assets.Script.Network.Messages
{
    //路线三段数据
    public class MoveToPoint
    {
        internal int type;
        internal int sx;
        internal int sy;
        internal int ex;
        internal int ey;
        internal double fs;
        internal double dx;
        internal int time;//时间, 毫秒级
        public MoveToPoint()
        {
            
        }

        /// <summary>
        /// 寻路类型
        /// </summary>
        public MovePointType MPType { get { return (MovePointType)type; } }

        /// <summary>
        /// Pixel y is negated and z is fixed at -1, so Start and End always lie on the same plane.
        /// </summary>
        public Vector3 Start
        {
            get { return new Vector3(SharedGlobalParams.PixelUnit2U3D(sx),
                                     SharedGlobalParams.PixelUnit2U3D(-sy),-1);}
        }

        public Vector3 End
        {
            get { return new Vector3(SharedGlobalParams.PixelUnit2U3D(ex),
                                     SharedGlobalParams.PixelUnit2U3D(-ey),-1);}
        }

		/// <summary>
		/// dx and fs are per-millisecond pixel speeds, converted through PixelSpeed2U3D_MS for each
		/// access.
		/// </summary>
		public double HSpeed
		{
			get { return SharedGlobalParams.PixelSpeed2U3D_MS(dx);}
		}
		
		public double VSpeed
		{
			get { return SharedGlobalParams.PixelSpeed2U3D_MS(fs);}
		}
		
		/// <summary>
		/// 转为U3D的秒单位
		/// </summary>
		/// <value>The time.</value>
		public float Time
		{
            // Converts milliseconds to seconds; for example, a time of 1500 gives 1.5f.
            get { return (float)(time*0.001);}
		}

		public override string ToString()
		{			
            return
                string.Format(
                    "{0}, s={1}, e={2}, fs={3}, dx={4}, t={5}",
					type.ToString(), Start.ToString(), End.ToString(),
					fs, dx, time);
		}
        
    }
}
