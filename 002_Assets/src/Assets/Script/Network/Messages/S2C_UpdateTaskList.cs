/*
 * Decodes a task list by handing the stream to the shared task info. That call stores the tasks
 * and returns the changed conditions, each as an int paired with its event parameters.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;
using UnityEngine;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Network.Messages
{
	/// <summary>
	/// S -> C 任务列表
	/// </summary>
	internal class S2C_UpdateTaskList : IS2C_Msg
	{
		/// <summary>
		/// This initial empty list is replaced by whatever ReadTaskList returns.
		/// </summary>
		public List<TwoData<int, List<IEventParam>>> changeConds = new List<TwoData<int, List<IEventParam>>>();

		public override int MessageID { get { return 600; } }

		public static IS2C_Msg Builder(Stream buffer)
		{
			var rtnInfo = new S2C_UpdateTaskList();
			rtnInfo.changeConds = AutoSingleT<SharedTaskInfo>.Inst.ReadTaskList(buffer);
			return rtnInfo;
		}
	}
}
