// file:	Script\Common\Objects\Characters\IActor.cs
// summary:	Declares the IActor interface
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Movables;
using UnityEngine;

namespace Assets.Script.Objects.Characters
{
    /// <summary>
    /// Values start at 1, so 0 names no state, and max is 3. InState at the end of IActor takes one
    /// of these values.
    /// </summary>
    public enum ActorState
    {
        Ring = 1,
        OfflineWorks = 2,
        max,
    }

    /// <summary>
    /// Implementers must also supply every member of ISceneObject and IMovable, including MovbType.
    /// </summary>
    public interface IActor : ISceneObject, IMovable
    {
        BaseCharacterInfo BaseInfo { get; set; }


        string ActorID
        {
            get;
        }

        string ActorName
        {
            get;
        }



        int NowSkillID
        {
            get;
            set;
        }

        bool Alive
        {
            get;
            set;
        }

        bool Flying
        {
            get;
            set;
        }




        void DoChangeEnemy(int emyID);
        void DoMoveAction(ActorMoveDir dir, Vector2 pos2D);           // 移动
        void DoJumpAction(Vector2 pos, bool secondJump);                        // 跳跃 
        void DoAttackAction(int skillID, int skillLv, bool faceRight, bool isNormal);     // 发动技能攻击


        /// <summary>
        /// OnSkillStart takes a skill level, but OnSkillEnded takes only the skill ID.
        /// </summary>
        void OnSkillStart(int skillID,int skillLv);                     // 开始释放技能
        void OnSkillEnded(int skillID);                     // 结束释放技能

        /// <summary>
        /// There are two overloads: the longer one adds a vertical speed and a sendMsg flag, and
        /// both return a Vector3.
        /// </summary>
        Vector3 DoForceFixedPos(Vector3 pos);
        Vector3 DoForceFixedPos(Vector3 pos, double verticalSpeed, bool sendMsg = false);    // 受到强制拉回
        void DoBeAttacked(Vector3 pos, float hSpeed, float vSpeed, float time, float freeTimer, float r, bool isDirect);    // 受到普通攻击

        /// <summary>
        /// The method name is spelled DoBeClobberd, and implementers must match that spelling.
        /// </summary>
        void DoBeClobberd(Vector3 pos, float hSpeed, float vSpeed, float freeTimer);    // 受到击飞攻击

        /// <summary>
        /// There are fourteen parameters, with runs of the same type: three bools, two ints, and
        /// the three ints w, f and t. Swapped arguments still compile, so pass them in exactly the
        /// declared order.
        /// </summary>
        void DoBeAttackChangedHP(bool fatal,bool crit, bool suckBlood,
                                    int changed,int now,
                                    bool isAdd,string attacker,
                                    int w,int f,int t,
                                    int skillID,int hwID,
                                    int buffID, bool isRej);     // 受到攻击扣血
        void DoDodgedAttack();          // 即将受到攻击，但被躲闪
        void DoBufferChanged(int buffID, bool isAdd,float timer,float time);       // buffer变化
        void DoChangedMoveSpeed(float spd);     // 移动速度变化
        void DoChangedHP(int hp, int maxHp);    // 生命的变化
        void DoChangedMP(int mp, int maxMp);    // 气力的变化
        void DoRealDeath(int times, int timer, string killer);                          // 真实死亡
        void DoSwitchFlying(bool isFly);            // 转变为飞行状态或者正常状态
        void DoFlyingMove(Vector3 pos, Vector3 dstPos);            // 飞行移动到
        void DoStopFlyingMove(Vector3 pos);            // 停止飞行移动
        void DoGotoPoint(Vector3 pos);  // 寻路到一个点

        void OnDeath();                 // 隐藏时死亡

        void OnRelife();                // 原地复活

        /// <summary>
        /// Because ActorState starts at 1, passing default(ActorState) asks about a value that
        /// names no state.
        /// </summary>
        bool InState(ActorState st);
    }
}
