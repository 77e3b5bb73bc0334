/*
 * Feeds hand-built server answers into the Shared stores for chat, friends and tasks, then checks
 * what each store keeps. Each test writes fields in the order the store reads them and rewinds the
 * stream to 0 before handing it over. The "Engine" collection keeps these tests from running in
 * parallel with the other engine tests.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Xunit;

namespace Game.Tests
{
    // The Shared classes that take the server's answers; they build with LocalPlayer and the screens.
    [Collection("Engine")]
    public class SharedCycleTests
    {
        [Fact]
        public void EachChatChannelKeepsItsLinesUpToItsLimitWhenChannelsInterleave()
        {
            var chat = new SharedChatMessages();
            // Each of the 41 rounds adds one chat line and one system line, so the two channels
            // are interleaved and both get 41 lines.
            for (int i = 0; i < 41; i++)
            {
                chat.AddChatMessage(new ChatMessage("c" + i));
                chat.AddSystemMessage("s" + i);
            }

            // The 41st chat line takes 当前 one past 40, so c0 to c19 are dropped and c20 to c40
            // remain: 21 lines, starting at c20.
            var current = chat[频道筛选.当前];
            Assert.Equal(21, current.Length);           // 当前 keeps 40: over it, its oldest 20 go
            Assert.Equal("c20", current[0].msg);
            // The system channel is not trimmed at 41 lines, and its lines stay in the order they
            // were added, s0 first.
            var system = chat[频道筛选.系统];
            Assert.Equal(41, system.Length);
            Assert.Equal("s0", system[0].msg);
            Assert.Equal("s40", system[40].msg);
        }

        /// <summary>
        /// Writes one list entry: a type byte and an ID, then the same record the update answer
        /// carries, starting at the name.
        /// </summary>
        static void Friend(Stream s, 好友类型 t, string id, string name, int lv)
        {
            s.Write((byte)t); s.Write(id);
            s.Write(name); s.Write(lv); s.Write((byte)0); s.Write(100); s.Write((byte)1); s.Write((byte)0);
        }

        [Fact]
        public void AFriendListAnswerFillsTheListsAndAnUpdateMovesAFriendToTheBlackList()
        {
            var friends = new SharedFriendInfo();
            var list = new MemoryStream();
            // The list starts with an int count, followed by that many entries.
            list.Write(2);
            Friend(list, 好友类型.好友, "a1", "甲", 10);
            Friend(list, 好友类型.好友, "a2", "乙", 20);
            list.Position = 0;
            friends.ReadFirendList(list);
            // The entry read second comes first in the list, so a2 precedes a1.
            Assert.Equal(new[] { "a2", "a1" }, friends[好友类型.好友].ConvertAll(f => f.ID).ToArray());

            var update = new MemoryStream();
            // The update's type and ID are passed as arguments rather than read from the stream,
            // so its body starts at the name.
            update.Write("乙"); update.Write(20); update.Write((byte)0); update.Write(100); update.Write((byte)1); update.Write((byte)0);
            update.Position = 0;
            // Updating under 黑名单 an ID that is held under 好友 moves the friend, and 好友 no longer
            // finds it.
            friends.UpdateFirendInfo(好友类型.黑名单, "a2", update);

            Assert.Null(friends[好友类型.好友, "a2"]);
            Assert.Equal("乙", friends[好友类型.黑名单, "a2"].Name);
            Assert.Equal("a1", friends.FindFriendID("甲"));
        }

        [Fact]
        public void ATaskListAnswerMarksTheTasksTheServerReportsDone()
        {
            var tasks = new SharedTaskInfo();
            var s = new MemoryStream();
            // Here the count is a byte, unlike the friend list's int count.
            s.Write((byte)2);
            s.Write(1001); s.Write((byte)Assets.Script.Text.任务状态.进行中); s.Write((byte)0);
            s.Write(1002); s.Write((byte)Assets.Script.Text.任务状态.已完成); s.Write((byte)0);
            s.Position = 0;
            tasks.ReadTaskList(s);

            Assert.False(tasks[1001].Compleate);
            Assert.True(tasks[1002].Compleate);
            // Only the task in state 已完成 is listed, and one such task is enough to set
            // HasCanRewardTask.
            Assert.Equal(new[] { 1002 }, tasks.CompleteTaskID.ToArray());
            Assert.True(tasks.HasCanRewardTask);
        }
    }
}
