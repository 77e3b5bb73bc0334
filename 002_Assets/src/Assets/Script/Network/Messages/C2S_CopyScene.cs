/*
 * Defines the copy-scene request and reply messages. Each C2S class stores the arguments passed to
 * its Builder and writes them to the stream in field order in WriteFields. Each S2C class has a
 * static Builder that turns an incoming buffer into a message object. Most S2C builders pass the
 * buffer to the shared AutoSingleT<SharedCopyScenesInfo> instance and return an otherwise empty
 * message, so the decoded data lives in that singleton rather than in the reply. Request and reply
 * ids match by number, e.g. 1003 for the room list and 1004 for the room-entry reply.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Script.Tools;
using Assets.Script.Shared;

namespace Assets.Script.Network.Messages {
    /// <summary>
    /// The reply holds its data in two public lists that start empty. Builder passes both to
    /// ReadSceneChaps, so whatever that reader adds is what readers of the message see.
    /// </summary>
    class S2C_CopySceneChapsInfo : IS2C_Msg {
        public List<int> addEliteList = new List<int>();
        public List<int> addTrainList = new List<int>();

        override public int MessageID {
            get { return 1000; }
        }

        public static IS2C_Msg Builder(Stream buffer) {
            var ret = new S2C_CopySceneChapsInfo();
            AutoSingleT<SharedCopyScenesInfo>.Inst.ReadSceneChaps(buffer, ret.addEliteList, ret.addTrainList);
            return ret;
        }
    }

    class C2S_CreateCopyScene : C2S_Msg_LockScreen<C2S_CreateCopyScene> {
        override public int MessageID{get { return 1001; }}
        /// <summary>
        /// UnLockedID is 300 here, not the request's own id 1001, unlike the room-list request
        /// where both are 1003.
        /// </summary>
        override public int UnLockedID { get{ return 300; }}

        private int insId;
        protected override void WriteFields(Stream stream) {
            stream.Write(insId);
        }

        /// <summary>
        /// ps[0] must be a boxed int. The (int) cast unboxes it and throws for any other type, and
        /// an empty ps throws on the index.
        /// </summary>
        protected override void Builder(params object[] ps) {
            this.insId = (int)ps[0];
        }
    }

    class C2S_LeaveCopyScene : C2S_Msg_NoLock<C2S_LeaveCopyScene> {
        override public int MessageID{get { return 1002; }}
    }

    class C2S_ViewCopySceneListInRoom : C2S_Msg_LockScreen<C2S_ViewCopySceneListInRoom> {
        override public int MessageID { get { return 1003; } }
        override public int UnLockedID { get { return 1003; } }
        private int insId;
        protected override void WriteFields(Stream stream) {
            stream.Write(insId);
        }

        protected override void Builder(params object[] ps) {
            this.insId = (int)ps[0];
        }
    }

    class S2C_ViewCopySceneListInRoom : IS2C_Msg {
        override public int MessageID{get { return 1003; } }
        public static IS2C_Msg Builder(Stream buffer) {
            var ret = new S2C_ViewCopySceneListInRoom();
            // Only the singleton is filled from the buffer; the returned message carries no room
            // data of its own.
            AutoSingleT<SharedCopyScenesInfo>.Inst.ReadSceneRooms(buffer);
            return ret;
        }
    }

    class C2S_CreateCopySceneRoom : C2S_Msg_LockScreen<C2S_CreateCopySceneRoom> {
        override public int MessageID { get { return 1004; } }
        /// <summary>
        /// 1004 is also the id of S2C_EnterCopySceneRoom and the UnLockedID of
        /// C2S_EnterCopySceneRoom.
        /// </summary>
        override public int UnLockedID { get { return 1004; } }
        private int instanceId;
        private string psd;
        protected override void WriteFields(Stream stream) {
	        stream.Write(instanceId);
            stream.Write(psd);
        }

        /// <summary>
        /// ps[1] goes through as, so a non-string or null argument leaves psd null instead of
        /// throwing. ps[0] must still unbox as an int.
        /// </summary>
        protected override void Builder(params object[] ps) {
            instanceId = (int)ps[0];
            psd = ps[1] as string;
        }
    }

    class S2C_EnterCopySceneRoom : IS2C_Msg {
        override public int MessageID{get { return 1004; } }
        public static IS2C_Msg Builder(Stream buffer) {
            var ret = new S2C_EnterCopySceneRoom();
            AutoSingleT<SharedCopyScenesInfo>.Inst.ReadCopySceneRoom(buffer);
            return ret;
        }
    }

    class C2S_ChangeRoomParam : C2S_Msg_NoLock<C2S_ChangeRoomParam> {
        override public int MessageID{get {return 1005;}}
        private int type;
        private int param;
        override protected void WriteFields(Stream stream) {
            stream.Write(type);
            stream.Write(param);
        }

        /// <summary>
        /// Only 开始倒计时 and 队长踢出 read a second argument into param. For any other type, ps may hold
        /// just one element and param is not assigned here, so on a fresh instance it stays 0.
        /// Example: with 队长踢出 and 5, WriteFields sends the type's int value and then 5.
        /// </summary>
        override protected void Builder(params object[] ps) {
            var type = (房间参数类型)(int)ps[0];
            this.type = (int)type;
            if (type == 房间参数类型.开始倒计时) {
                this.param = (int)ps[1];
            } else if (type == 房间参数类型.队长踢出) {
            	this.param = (int)ps[1];
            }
        }
    }

    class C2S_EnterCopySceneRoom : C2S_Msg_LockScreen<C2S_EnterCopySceneRoom> {
        override public int MessageID { get { return 1006; } }
        /// <summary>
        /// MessageID 1006 is this request's id, while UnLockedID 1004 is the id that
        /// S2C_EnterCopySceneRoom uses.
        /// </summary>
        override public int UnLockedID { get { return 1004; } }
        private int insID;
        private string roomID;
        private string psd;

        /// <summary>
        /// Writes insID, roomID and psd in that order. roomID and psd come from as casts and may be
        /// null.
        /// </summary>
        protected override void WriteFields(Stream stream) {
            stream.Write(insID);
            stream.Write(roomID);
            stream.Write(psd);
        }

        protected override void Builder(params object[] ps) {
            insID = (int)ps[0];
            roomID = ps[1] as string;
            psd = ps[2] as string;
        }
    }

    /// <summary>
    /// Declares no fields and no WriteFields override, so the message adds no payload of its own.
    /// </summary>
    class C2S_LeaveCopySceneRoom : C2S_Msg_LockScreen<C2S_LeaveCopySceneRoom> {
        override public int MessageID{get { return 1007; }}
        override public int UnLockedID { get { return 1007; } }
    }

    class S2C_LeaveCopySceneRoom : IS2C_Msg {
        override public int MessageID{get { return 1007; }}
        /// <summary>
        /// Reads nothing from buffer; the arrival of id 1007 is the reply's only content.
        /// </summary>
        public static IS2C_Msg Builder(Stream buffer) {
            var ret = new S2C_LeaveCopySceneRoom();
			return ret;
        }
    }
}
