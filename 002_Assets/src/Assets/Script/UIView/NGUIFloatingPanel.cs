/*
 * Spawns short-lived floating numbers and labels above characters in the NGUI layer: damage,
 * heals, life steal, buff changes, skill names, dodges and experience gains. Each Add method
 * starts from a world position, usually the actor's position shifted by a fraction of its
 * MoveBoxSize from the role or enemy table. It converts that to an NGUI world position, adds a
 * child GameObject under this panel and attaches an NGUIFloatingText, then sets its text, look and
 * motion before Unity calls its Start. NGUIFloatingText builds sprites or a label from those
 * settings in Start and moves itself each frame from a start speed, gravity, friction and a fixed
 * drift. The panel keeps every element it creates in mFloatingElements and drops it when the
 * element's OnDestroyed event fires.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Assets.Script.Objects.Characters;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Tools;
using Assets.Script.UIHlp;

using Assets.Script.Text;

namespace Assets.Script.UIView
{
    /// <summary>
    /// Lists the panel in the editor's Add Component menu under the given custom path.
    /// </summary>
    [AddComponentMenu("自定义/NGUI/浮动面板")]
    class NGUIFloatingPanel : SingletonMBT<NGUIFloatingPanel>
    {
        // 浮动UI元素列表
        private List<NGUIFloatingElement> mFloatingElements = new List<NGUIFloatingElement>();

        /// <summary>
        /// Shortcut that forwards an integer, as image digits anchored in the middle, to
        /// AddStaticText.
        /// </summary>
        public void AddStaticNum(int value, GameObject obj, float time)
        {
            AddStaticText(value.ToString(), obj, time, 浮动UI锚定方向.中间, 浮动UI元素类型.图片字);
        }

        /// <summary>
        /// Same as the overload above, but the caller picks the anchor.
        /// </summary>
        public void AddStaticNum(int value, GameObject obj, float time, 浮动UI锚定方向 a)
        {
            AddStaticText(value.ToString(), obj, time, a, 浮动UI元素类型.图片字);
        }

        public void AddStaticText(string t, GameObject obj, float time, 浮动UI锚定方向 a, 浮动UI元素类型 et)
        {
        }

        /// <summary>
        /// Shows a hit or gain number for beAttackObj. isAdd picks the damage or gain branch, and
        /// fatal and crit pick the digit format in both branches. wood, fire and soil tint only
        /// plain damage, and attacker only decides which way the number drifts sideways.
        /// </summary>
        public void AddDamage(int value, bool fatal, bool crit, bool isAdd, float offsetY, 
                              GameObject beAttackObj, Assets.Script.Objects.Characters.IActor attacker,
                              int wood, int fire, int soil)
        {
            // 飘血
            Vector3 beAttackPos = beAttackObj.transform.position;
            // offsetY is applied before conversion, and this shifted position is also used for the
            // left/right test against the attacker; only its x matters there.
            beAttackPos.y += offsetY;
            // From here on, positions and drift speeds are in NGUI world space.
            Vector3 botFlaotPos = NGUIUtil.U3DWorldPos2NGUIWorldPos(beAttackPos);
            // Parenting under this panel puts the text in the panel's UI tree; copying the layer
            // keeps it on the same rendering layer as the panel.
            GameObject textObj = NGUITools.AddChild(gameObject);
            textObj.layer = gameObject.layer;
            NGUIFloatingText floatText = textObj.AddComponent<NGUIFloatingText>();
            // Subscribed before the element is listed, so its later destruction always reaches
            // OnTextObjDestroyed.
            floatText.OnDestroyed += OnTextObjDestroyed;
            floatText.元素类型 = 浮动UI元素类型.图片字;
            // Each character becomes one sprite in Start, so a negative value also passes its
            // minus sign to the image lookup.
            floatText.Text = value.ToString();

            if (!isAdd)
            {
                // Fatal plus crit wins over either flag alone; the gain branch repeats the same
                // precedence.
                if (fatal && crit) floatText.Format = "u_jinglishengji_";
                else if (fatal) floatText.Format = "u_06_0";
                else if (crit) floatText.Format = "u_04_0";
                else
                {
                    // Only plain damage (neither fatal nor crit) gets an element tint; the other
                    // cases keep the default white.
                    floatText.Format = "u_10_";

                    // The largest of the three picks the colour: wood blue, fire red, soil yellow.
                    // A tie for the lead picks one of the two tied colours at random, since
                    // Random.Range(0, 2) returns 0 or 1. Example: wood 3, fire 3, soil 1 gives
                    // blue or red, and 2, 2, 2 also gives blue or red because wood is checked
                    // first.
                    if (wood > 0 || fire > 0 || soil > 0)
                    {
                        if (wood >= fire && wood >= soil)
                        {
                            // Wood strictly largest is always blue; wood tied with soil but above
                            // fire gives blue or yellow.
                            if (wood > fire && wood > soil)
                                floatText.ElementColor = Color.blue;
                            else if (wood == fire)
                                floatText.ElementColor = UnityEngine.Random.Range(0, 2) == 0 ? Color.blue : Color.red;
                            else
                                floatText.ElementColor = UnityEngine.Random.Range(0, 2) == 0 ? Color.blue : Color.yellow;
                        }
                        else if (fire >= wood && fire >= soil)
                        {
                            // Reached only when wood is not the largest; fire strictly largest is
                            // red, and fire tied with soil gives red or yellow.
                            if (fire > wood && fire > soil)
                                floatText.ElementColor = Color.red;
                            else if (fire == wood)
                                floatText.ElementColor = UnityEngine.Random.Range(0, 2) == 0 ? Color.red : Color.blue;
                            else
                                floatText.ElementColor = UnityEngine.Random.Range(0, 2) == 0 ? Color.red : Color.yellow;
                        }
                        else if (soil >= wood && soil >= fire)
                        {
                            // Reached when soil is above both others, giving yellow.
                            if (soil > wood && soil > fire)
                                floatText.ElementColor = Color.yellow;
                            else if (soil == wood)
                                floatText.ElementColor = UnityEngine.Random.Range(0, 2) == 0 ? Color.yellow : Color.blue;
                            else
                                floatText.ElementColor = UnityEngine.Random.Range(0, 2) == 0 ? Color.yellow : Color.red;
                        }
                    }
                    else floatText.ElementColor = UnityEngine.Color.white;
                }

                // MoveDistY reads 重力加速度 when it is set, which here is still the default 5 even if
                // the crit branch below later sets it to 0. The start speed is sqrt(|2 × 0.2 × 5|)
                // ≈ 1.414 upward. With gravity 5 the number rises about 0.2 and then falls; a crit
                // instead keeps rising at 1.414 plus its drift of 0.1.
                floatText.MoveDistY = 0.2f;
            }
            else
            {
                // Gains use the same format choices, except that a plain gain has its own format.
                if (fatal && crit) floatText.Format = "u_jinglishengji_";
                else if (fatal) floatText.Format = "u_06_0";
                else if (crit) floatText.Format = "u_04_0";
                else floatText.Format = "u_07_0";

                // -0.2 gives a start speed of about -1.414; with the default gravity 5 still
                // subtracting each second, the number heads down and keeps speeding up.
                floatText.MoveDistY = -0.2f;
            }

            float floatOffsetX = 0.0f;

            if (crit)  // 暴击不进行水平移动
            {
                // With zero gravity Update never changes the vertical speed, so a crit moves in a
                // straight line.
                floatText.重力加速度 = 0.0f;
                // Replaces the whole drift vector; x 0.05 means a slight rightward drift, because
                // 水平位移方向 defaults to right.
                floatText.位移固定速度 = new Vector2(0.05f, 0.1f);
            }
            else
            {
                // Non-crit numbers drift 0.8 units per second to one side for their whole life;
                // 摩擦力 does not slow this fixed part.
                floatOffsetX = 0.8f;

                // When there is no attacker, or the attacker has no Controller, the side is chosen
                // at random.
                if ((attacker == null) || (null == attacker.Controller))
                {
                    // Integer Random.Range excludes the upper bound, so s is 1 or 2: an even
                    // chance of right or left.
                    int s = UnityEngine.Random.Range(1, 3);
                    floatText.位移固定速度.x = (s == 1 ? floatOffsetX : -floatOffsetX);
                }
                else
                {
                    // 获得攻击者的位置
                    Vector3 attackerPos = attacker.CtrlTrans.position;
                    // 判断相对被攻击者的位置为左边，则水平漂移方向为右；反之为左
                    if (attackerPos.x <= beAttackPos.x)
                        floatText.位移固定速度.x = floatOffsetX;
                    else
                        floatText.位移固定速度.x = -floatOffsetX;
                }
            }

            // Damage numbers use 1, while life steal and skill experience use 0.5.
            floatText.Timer = 1.0f;

            // Set after AddComponent but before Start, so the first Update moves the element from
            // this point.
            floatText.transform.position = botFlaotPos;

            // The list holds every live element; OnTextObjDestroyed takes it out again.
            mFloatingElements.Add(floatText);
        }

        /// <summary>
        /// Shows a life-steal number beside actor. The point is shifted sideways by half the
        /// MoveBoxSize width, toward negative x when FaceDirection is -1 and positive x otherwise,
        /// and up by half its height. Nothing is shown when the actor has no Controller, is not an
        /// ICharacter, or has no table row.
        /// </summary>
        public void AddSuckBlood(IActor actor, int value)
        {
            // 是否具有如下特性
            if (actor == null || null == actor.Controller) return;
            // The monster and player checks below need ICharacter.
            ICharacter _actor = actor as ICharacter;
            if (_actor == null) return;

            // 获得位置
            Vector3 pos = actor.CtrlTrans.position;
            
            // 计算偏移量
            Vector3 offset = Vector3.zero;
            // 怪物处理
            if (_actor.IsMonster)
            {
                Monster monster = actor as Monster;
                // Indexed by EnemyID; a missing row cancels the text instead of using a zero
                // offset.
                EnemyLuaTable.ValDesc enemyDesc = EnemyLuaTable.Inst[monster.EnemyID];
                if (enemyDesc == null)
                    return;
                else
                    offset = enemyDesc.MoveBoxSize;
            }
            // 玩家处理
            else if (_actor.IsPlayer || _actor.IsLocalPlayer)
            {
                Player player = actor as Player;
                // Player rows are keyed by job and level together.
                RoleLuaTable.ValDesc roleDesc = RoleLuaTable.Inst[player.Job, player.Lvl];
                if (roleDesc == null)
                    return;
                else
                    offset = roleDesc.MoveBoxSize;
            }
            
            // 英雄朝向左
            if (actor.FaceDirection == -1)
                offset.x *= -0.5f;
            // 英雄朝向右
            else
                offset.x *= 0.5f;

            // 乘以角色扫描框高度的一半
            offset.y *= 0.5f;

            // 计算位移
            pos.x += offset.x;
            // For a character that is neither monster nor player, offset is still zero here, so
            // the text appears exactly at its position.
            pos.y += offset.y;

            // 转换位置
            Vector3 botFlaotPos = NGUIUtil.U3DWorldPos2NGUIWorldPos(pos);

            // 吸血
            GameObject textObj = NGUITools.AddChild(gameObject);
            textObj.layer = gameObject.layer;
            NGUIFloatingText floatText = textObj.AddComponent<NGUIFloatingText>();
            floatText.OnDestroyed += OnTextObjDestroyed;
            floatText.元素类型 = 浮动UI元素类型.图片字;
            floatText.Text = value.ToString();
            // Same format as a plain gain in AddDamage.
            floatText.Format = "u_07_0";

            // Negative gravity makes Update raise the vertical speed by 5 each second.
            floatText.重力加速度 = -5.0f;

            // Gravity is already -5, so the start speed is sqrt(|2 × -0.1 × -5|) = 1, then
            // negated. The text moves down at 1, stops after 0.2 seconds about 0.1 lower, then
            // rises. Setting this before 重力加速度 would have used the default 5.
            floatText.MoveDistY = -0.1f;
            floatText.Timer = 0.5f;

            // Drifts 0.5 per second opposite to the side of the spawn shift: FaceDirection -1
            // shifted left and drifts right.
            if (actor.FaceDirection == -1)
                floatText.位移固定速度 = new Vector2(0.5f, 0.0f);
            else
                floatText.位移固定速度 = new Vector2(-0.5f, 0.0f);

            floatText.transform.position = botFlaotPos;

            mFloatingElements.Add(floatText);
        }

        // 实体受到buffer伤害，value<0伤害，value>0加血
        public void AddBufferDemage(IActor actor, int value)
        {
            // 是否具有如下特性
            if (actor == null || null == actor.Controller) return;
            // Shows a buff-caused change in hit points; value ≥ 0 counts as a gain and a negative
            // value as damage. The sideways shift is the reverse of AddSuckBlood: FaceDirection -1
            // moves it right by half the width. The full MoveBoxSize height is added.
            ICharacter _actor = actor as ICharacter;
            if (_actor == null) return;

            // 获得位置
            Vector3 pos = actor.CtrlTrans.position;

            // 计算偏移量
            Vector3 offset = Vector3.zero;
            // 怪物处理
            if (_actor.IsMonster)
            {
                Monster monster = actor as Monster;
                EnemyLuaTable.ValDesc enemyDesc = EnemyLuaTable.Inst[monster.EnemyID];
                if (enemyDesc == null)
                    return;
                else
                    offset = enemyDesc.MoveBoxSize;
            }
            // 玩家处理
            else if (_actor.IsPlayer || _actor.IsLocalPlayer)
            {
                Player player = actor as Player;
                RoleLuaTable.ValDesc roleDesc = RoleLuaTable.Inst[player.Job, player.Lvl];
                if (roleDesc == null)
                    return;
                else
                    offset = roleDesc.MoveBoxSize;
            }
            
            // 英雄朝向左
            if (actor.FaceDirection == -1)
                offset.x *= 0.5f;
            // 英雄朝向右
            else
                offset.x *= -0.5f;

            // 计算位移
            pos.x += offset.x;
            // Example: a box of (1, 2) with FaceDirection -1 moves the point by (+0.5, +2).
            pos.y += offset.y;

            // 转换位置
            Vector3 botFlaotPos = NGUIUtil.U3DWorldPos2NGUIWorldPos(pos);

            // 伤害或加血
            GameObject textObj = NGUITools.AddChild(gameObject);
            textObj.layer = gameObject.layer;
            NGUIFloatingText floatText = textObj.AddComponent<NGUIFloatingText>();
            floatText.OnDestroyed += OnTextObjDestroyed;
            floatText.元素类型 = 浮动UI元素类型.图片字;
            floatText.Text = value.ToString();

            // Zero gravity and no MoveDistY leave only the fixed drift, so the text moves in a
            // straight line.
            floatText.重力加速度 = 0.0f;

            // Zero falls into the gain branch.
            if (value >= 0)
            {
                floatText.Format = "u_jinglishengji_";
                // Gains climb and damage sinks, both at 0.05 units per second.
                floatText.位移固定速度.y = 0.05f;
            }
            else
            {
                floatText.Format = "u_hshuju_";
                floatText.位移固定速度.y = -0.05f;
            }

            // Drifts 0.1 per second toward the side the spawn point was shifted to.
            if (actor.FaceDirection == -1)
                floatText.位移固定速度.x = 0.1f;
            else
                floatText.位移固定速度.x = -0.1f;

            floatText.transform.position = botFlaotPos;

            mFloatingElements.Add(floatText);
        }

        /// <summary>
        /// Shows the name of the actor's NowSkillID in green and records the label as the actor's
        /// SkillTextView. Monsters show nothing when the skill is one of the enemy's
        /// NormalAttackIDs; players have no such filter.
        /// </summary>
        public void AddSkillText(IActor actor)
        {
            // 是否具有如下特性
            if (actor == null || null == actor.Controller) return;
            ICharacter _actor = actor as ICharacter;
            if (_actor == null) return;

            // 获得位置
            Vector3 pos = actor.CtrlTrans.position;

            // 计算偏移量
            Vector3 offset = Vector3.zero;
            // Stays empty for a character that is neither monster nor player, so the name check
            // below returns.
            string skillName = string.Empty;
            
            // 怪物处理
            if (_actor.IsMonster)
            {
                Monster monster = actor as Monster;
                EnemyLuaTable.ValDesc enemyDesc = EnemyLuaTable.Inst[monster.EnemyID];
                if (enemyDesc == null)
                    return;

                SkillLuaTable.ValDesc skillDesc = SkillLuaTable.Inst[monster.NowSkillID];
                if (skillDesc == null)
                    return;

                // 排除敌人普通攻击
                for (int i = 0; i < enemyDesc.NormalAttackIDs.Length; i++)
                {
                    // Linear scan of the enemy's normal attack ids; any match suppresses the text.
                    if (monster.NowSkillID == enemyDesc.NormalAttackIDs[i])
                        return;
                }

                offset = enemyDesc.MoveBoxSize;
                skillName = skillDesc.Name;
            }
            // 玩家处理
            else if (_actor.IsPlayer || _actor.IsLocalPlayer)
            {
                Player player = actor as Player;
                RoleLuaTable.ValDesc roleDesc = RoleLuaTable.Inst[player.Job, player.Lvl];
                if (roleDesc == null)
                    return;

                SkillLuaTable.ValDesc skillDesc = SkillLuaTable.Inst[player.NowSkillID];
                if (skillDesc == null)
                    return;

                offset = roleDesc.MoveBoxSize;
                skillName = skillDesc.Name;
            }
             
            // 英雄朝向左
            if (actor.FaceDirection == -1)
                offset.x *= 0.5f;
            // 英雄朝向右
            else
                offset.x *= -0.5f;
             
            // The check runs before any object is created, so a null or empty name leaves nothing
            // behind.
            if (string.IsNullOrEmpty(skillName))
                return;
             
            // 0.7 of the box height; compare 0.5 for life steal and the full height for buff and
            // dodge texts.
            offset.y *= 0.7f;

            // 计算位移
            pos.x += offset.x;
            pos.y += offset.y;

            // 转换位置
            Vector3 botFlaotPos = NGUIUtil.U3DWorldPos2NGUIWorldPos(pos);

            // 技能名
            GameObject textObj = NGUITools.AddChild(gameObject);
            textObj.layer = gameObject.layer;
            NGUIFloatingText floatText = textObj.AddComponent<NGUIFloatingText>();
            floatText.OnDestroyed += OnTextObjDestroyed;
            // Label mode draws one UILabel with the given font, size and colour instead of one
            // sprite per character.
            floatText.元素类型 = 浮动UI元素类型.字体;
            floatText.Anchor = 浮动UI锚定方向.右;
            floatText.FontType = 动态字体类型.SIMHEI;
            floatText.FontSize = 40;
            floatText.ElementColor = Color.green;
            floatText.Text = skillName;
            floatText.Timer = 1.0f;

            floatText.重力加速度 = 0.0f;

            Objects.Characters.CharacterActor ca = actor as Objects.Characters.CharacterActor;
            ca.SkillTextView = floatText;

            floatText.transform.position = botFlaotPos;

            mFloatingElements.Add(floatText);
        }

        /// <summary>
        /// Shows a fixed black dodge label, placed like AddSuckBlood but with the full box height.
        /// With zero gravity, no MoveDistY and no drift, the label stays where it spawned.
        /// </summary>
        public void AddDodgedText(IActor actor)
        {
            // 是否具有如下特性
            if (actor == null || null == actor.Controller) return;
            ICharacter _actor = actor as ICharacter;
            if (_actor == null) return;

            // 获得位置
            Vector3 pos = actor.CtrlTrans.position;
            
            // 计算偏移量
            Vector3 offset = Vector3.zero;
            // 怪物处理
            if (_actor.IsMonster)
            {
                Monster monster = actor as Monster;
                EnemyLuaTable.ValDesc enemyDesc = EnemyLuaTable.Inst[monster.EnemyID];
                if (enemyDesc == null)
                    return;
                else
                    offset = enemyDesc.MoveBoxSize;
            }
            // 玩家处理
            else if (_actor.IsPlayer || _actor.IsLocalPlayer)
            {
                Player player = actor as Player;
                RoleLuaTable.ValDesc roleDesc = RoleLuaTable.Inst[player.Job, player.Lvl];
                if (roleDesc == null)
                    return;
                else
                    offset = roleDesc.MoveBoxSize;
            }
            
            // 英雄朝向左
            if (actor.FaceDirection == -1)
                offset.x *= -0.5f;
            // 英雄朝向右
            else
                offset.x *= 0.5f;
            
            // 计算位移
            pos.x += offset.x;
            pos.y += offset.y;

            // 转换位置
            Vector3 botFlaotPos = NGUIUtil.U3DWorldPos2NGUIWorldPos(pos);
             
            // 躲闪
            GameObject textObj = NGUITools.AddChild(gameObject);
            textObj.layer = gameObject.layer;
            NGUIFloatingText floatText = textObj.AddComponent<NGUIFloatingText>();
            floatText.OnDestroyed += OnTextObjDestroyed;
            floatText.元素类型 = 浮动UI元素类型.字体;
            floatText.Anchor = 浮动UI锚定方向.右;
            floatText.FontType = 动态字体类型.SIMHEI;
            floatText.FontSize = 40;
            floatText.ElementColor = Color.black;
            floatText.Text = "躲闪";
            floatText.Timer = 1.0f;

            floatText.重力加速度 = 0.0f;

            floatText.transform.position = botFlaotPos;

            mFloatingElements.Add(floatText);
        }

        /// <summary>
        /// Shows a buff's name, looked up in BufferLuaTable by buffID. It is placed like
        /// AddDodgedText and also stays still.
        /// </summary>
        public void AddBufferText(IActor actor, int buffID)
        {
            // 是否具有如下特性
            if (actor == null || null == actor.Controller) return;
            ICharacter _actor = actor as ICharacter;
            if (_actor == null) return;

            // 获得位置
            Vector3 pos = actor.CtrlTrans.position;

            // 计算偏移量
            Vector3 offset = Vector3.zero;
            // 怪物处理
            if (_actor.IsMonster)
            {
                Monster monster = actor as Monster;
                EnemyLuaTable.ValDesc enemyDesc = EnemyLuaTable.Inst[monster.EnemyID];
                if (enemyDesc == null)
                    return;
                else
                    offset = enemyDesc.MoveBoxSize;
            }
            // 玩家处理
            else if (_actor.IsPlayer || _actor.IsLocalPlayer)
            {
                Player player = actor as Player;
                RoleLuaTable.ValDesc roleDesc = RoleLuaTable.Inst[player.Job, player.Lvl];
                if (roleDesc == null)
                    return;
                else
                    offset = roleDesc.MoveBoxSize;
            }

            // 英雄朝向左
            if (actor.FaceDirection == -1)
                offset.x *= -0.5f;
            // 英雄朝向右
            else
                offset.x *= 0.5f;

            // 计算位移
            pos.x += offset.x;
            pos.y += offset.y;

            // 转换位置
            Vector3 botFlaotPos = NGUIUtil.U3DWorldPos2NGUIWorldPos(pos);

            // buffer名字
            GameObject textObj = NGUITools.AddChild(gameObject);
            textObj.layer = gameObject.layer;
            NGUIFloatingText floatText = textObj.AddComponent<NGUIFloatingText>();
            floatText.OnDestroyed += OnTextObjDestroyed;
            floatText.元素类型 = 浮动UI元素类型.字体;
            floatText.Anchor = 浮动UI锚定方向.右;
            floatText.FontType = 动态字体类型.SIMHEI;
            floatText.FontSize = 40;
            floatText.Timer = 1.0f;

            floatText.重力加速度 = 0.0f;

            // The lookup comes after the object exists, so a missing row still shows a label: the
            // unknown-state prefix followed by the numeric id.
            BufferLuaTable.ValDesc bufDesc = BufferLuaTable.Inst[buffID];
            if (bufDesc == null)
                floatText.Text = "未知状态：" + buffID.ToString();
            else
                floatText.Text = bufDesc.Name1;

            // Three specific ids get blue, red and yellow; every other id gets black.
            if (buffID == 40001)
                floatText.ElementColor = Color.blue;
            else if (buffID == 40002)
                floatText.ElementColor = Color.red;
            else if (buffID == 40003)
                floatText.ElementColor = Color.yellow;
            else
                floatText.ElementColor = Color.black;

            floatText.transform.position = botFlaotPos;

            mFloatingElements.Add(floatText);
        }

        /// <summary>
        /// Takes a Player directly, so there is no monster path and no sideways shift; only the
        /// height offset is applied.
        /// </summary>
        public void AddExpNumber(Player p, int value)
        {
            // 是否具有如下特性
            if (p == null || null == p.Controller) return;

            // 获得位置
            Vector3 pos = p.CtrlTrans.position;

            // 计算偏移量
            Vector3 offset = Vector3.zero;
            // A missing role row means no text.
            RoleLuaTable.ValDesc roleDesc = RoleLuaTable.Inst[p.Job, p.Lvl];
            if (roleDesc == null)
                return;
            else
                offset = roleDesc.MoveBoxSize;
            
            // 乘以角色扫描框高度的0.8倍
            offset.y *= 0.8f;

            // 计算位移
            pos.y += offset.y;

            // 转换位置
            Vector3 botFlaotPos = NGUIUtil.U3DWorldPos2NGUIWorldPos(pos);

            // 角色经验
            GameObject textObj = NGUITools.AddChild(gameObject);
            textObj.layer = gameObject.layer;
            NGUIFloatingText floatText = textObj.AddComponent<NGUIFloatingText>();
            floatText.OnDestroyed += OnTextObjDestroyed;
            floatText.元素类型 = 浮动UI元素类型.字体;
            floatText.Anchor = 浮动UI锚定方向.左;
            floatText.FontType = 动态字体类型.SIMHEI;
            floatText.FontSize = 30;
            floatText.ElementColor = Color.yellow;
            // Joins the shared caption, a plus sign and the value; for example, 35 gives the
            // caption followed by "+35".
            floatText.Text = SharedShowStrings.角色经验 + "+" + value;

            // Set before MoveDistY: sqrt(|2 × 0.01 × -2|) = 0.2 upward. Negative gravity keeps
            // adding 2 per second, so the text rises ever faster, reaching 2.2 after one second.
            floatText.重力加速度 = -2.0f;
            floatText.摩擦力 = 0.0f;
            floatText.MoveDistY = 0.01f;
            floatText.Timer = 1.0f;

            floatText.transform.position = botFlaotPos;

            mFloatingElements.Add(floatText);
        }

        /// <summary>
        /// Same flow as AddExpNumber, but at half the box height, in magenta, with the life-steal
        /// motion. Gravity -5 is set first, so MoveDistY -0.1 gives a start speed of -1: a dip of
        /// about 0.1, then a rise.
        /// </summary>
        public void AddSkillExpNumber(Player p, int value)
        {
            // 是否具有如下特性
            if (p == null || null == p.Controller) return;

            // 获得位置
            Vector3 pos = p.CtrlTrans.position;

            // 计算偏移量
            Vector3 offset = Vector3.zero;
            RoleLuaTable.ValDesc roleDesc = RoleLuaTable.Inst[p.Job, p.Lvl];
            if (roleDesc == null)
                return;
            else
                offset = roleDesc.MoveBoxSize;
            
            // 乘以角色扫描框高度的一半
            offset.y *= 0.5f;

            // 计算位移
            pos.y += offset.y;

            // 转换位置
            Vector3 botFlaotPos = NGUIUtil.U3DWorldPos2NGUIWorldPos(pos);

            // 技能经验
            GameObject textObj = NGUITools.AddChild(gameObject);
            textObj.layer = gameObject.layer;
            NGUIFloatingText floatText = textObj.AddComponent<NGUIFloatingText>();
            floatText.OnDestroyed += OnTextObjDestroyed;
            floatText.元素类型 = 浮动UI元素类型.字体;
            floatText.FontType = 动态字体类型.SIMHEI;
            floatText.FontSize = 30;
            floatText.ElementColor = Color.magenta;
            floatText.Text = SharedShowStrings.技能经验 + "+" + value;

            floatText.重力加速度 = -5.0f;
            floatText.MoveDistY = -0.1f;
            floatText.Timer = 0.5f;

            floatText.transform.position = botFlaotPos;

            mFloatingElements.Add(floatText);
        }

        // 浮动UI元素销毁时
        private void OnTextObjDestroyed(NGUIFloatingElement elem)
        {
            // Elements that are already gone from the list, or were never added, are ignored.
            if (mFloatingElements.Contains(elem))
                mFloatingElements.Remove(elem);
        }
    }

    // 浮动UI文字
    public class NGUIFloatingText : NGUIFloatingElement
    {
        /// <summary>
        /// Fixed velocity added every frame on top of the decaying start speed. x is scaled by
        /// 水平位移方向, so with the default right direction a positive x drifts right and a negative x
        /// drifts left.
        /// </summary>
        public Vector2 位移固定速度 = Vector2.zero;
        /// <summary>
        /// Only MoveDistX changes this in the code shown; Update scales the whole horizontal speed
        /// by it.
        /// </summary>
        public Vector3 水平位移方向 = Vector3.right;
        /// <summary>
        /// Per-second slowdown of the horizontal start speed, and the deceleration MoveDistX
        /// assumes when it turns a distance into a speed.
        /// </summary>
        public float 摩擦力 = 5.0f;
        /// <summary>
        /// Subtracted from the vertical speed each second: positive pulls down, negative pushes up,
        /// zero keeps the speed constant. MoveDistY reads it when set, so assign this first.
        /// </summary>
        public float 重力加速度 = 5.0f;

        /// <summary>
        /// Passed with each character to NGUIUtil.Number2ImageName to choose a digit sprite; used
        /// only in image-digit mode.
        /// </summary>
        private string mFormat = "u_Gpingfen_";
        public string Format { get { return mFormat; } set { mFormat = value; } }

        private string mText = string.Empty;
        public string Text { get { return mText; } set { mText = value; } }

        private 动态字体类型 mFontType = 动态字体类型.SIMHEI;
        public 动态字体类型 FontType { get { return mFontType; } set { mFontType = value; } }

        /// <summary>
        /// Used only in label mode.
        /// </summary>
        private int mFontSize = 16;
        public int FontSize { get { return mFontSize; } set { mFontSize = value; } }

        /// <summary>
        /// Tints every digit sprite or the label; read once in Start.
        /// </summary>
        private Color mColor = Color.white;
        public Color ElementColor { get { return mColor; } set { mColor = value; } }

        /// <summary>
        /// Write-only: turns a distance d into a start speed v = sqrt(2 × |d| × 摩擦力). For positive
        /// d, friction brings v to zero after exactly d. Example: d 0.5 and 摩擦力 5 give v ≈ 2.236,
        /// which stops after about 0.447 seconds. d of zero clears the horizontal direction.
        /// </summary>
        public float MoveDistX
        {
            set
            {
                if (value > 0.0f)
                    水平位移方向 = Vector3.right;
                else if (value < 0.0f)
                    水平位移方向 = Vector3.left;
                else
                    水平位移方向 = Vector3.zero;

                mStartSpeed.x = mMoveSpeed.x = Mathf.Sqrt(2.0f * Mathf.Abs(value) * 摩擦力);
            }
        }
        /// <summary>
        /// Write-only: turns a height d into a vertical start speed sqrt(|2 × d × 重力加速度|), negated
        /// for negative d. Example: d 0.2 and gravity 5 give 1.414 upward, which stops after about
        /// 0.283 seconds at height 0.2. Gravity 0 gives speed 0.
        /// </summary>
        public float MoveDistY
        {
            set
            {
                // 由于运动方向一开始和重力加速度方向一致，于是直接根据v0^2 = 2aH计算
                mStartSpeed.y = mMoveSpeed.y = Mathf.Sqrt(Mathf.Abs(2.0f * value * 重力加速度));

                if (value < 0.0f)
                    mStartSpeed.y = mMoveSpeed.y = -mStartSpeed.y;
            }
        }

        /// <summary>
        /// The setters write both speeds together; Update changes only mMoveSpeed.
        /// </summary>
        Vector2 mStartSpeed = Vector2.zero;
        Vector2 mMoveSpeed = Vector2.zero;

        /// <summary>
        /// Builds the visuals once, from Text, Format, ElementColor, FontType and FontSize as they
        /// stand; later changes rebuild nothing. Unity runs Start after AddComponent returns and
        /// before the first Update, which is why the panel can configure the element right after
        /// adding it.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // 创建字体
            if (元素类型 == 浮动UI元素类型.图片字)
            {
                // One sprite per character from the shared digit atlas; an empty Text creates no
                // units.
                for (int i = 0; i < mText.Length; i++)
                {
                    string imgName = NGUIUtil.Number2ImageName(mText[i], Format);

                    UISprite tempSprite = SharedUIViewData.AddUISprite(gameObject, UI图包类型.公用数字图包1, imgName);
                    // Every sprite uses a top-left pivot; arranging them is left to UpdateLayout.
                    tempSprite.pivot = UIWidget.Pivot.TopLeft;
                    tempSprite.color = ElementColor;
                    AddUnit(tempSprite);
                }
            }
            else if (元素类型 == 浮动UI元素类型.字体)
            {
                // 创建标签
                UILabel tempLabel = SharedUIViewData.AddUILabel(gameObject, FontType, FontSize, ElementColor);
                tempLabel.overflowMethod = UILabel.Overflow.ResizeFreely;  // 按标签长度自动增长
                tempLabel.effectStyle = UILabel.Effect.Outline;
                tempLabel.text = mText;
                AddUnit(tempLabel);
            }

            // 刷新图层
            UpdateLayout();
        }

        /// <summary>
        /// Each frame, the horizontal start speed decays by 摩擦力 only while it still points along
        /// 水平位移方向. The vertical speed changes by -重力加速度 × Δt, the fixed drift is added, and the sum
        /// times Δt moves the transform. Example: gravity 5, vertical speed 1.414 and Δt 0.02 give
        /// a speed of 1.314 and a move of about 0.026 up that frame.
        /// </summary>
        protected override void Update()
        {
            // 计算当前位置与方向
            Vector3 curPos = transform.position;

            // 根据只能方向判断加速度是加还是减
            if (水平位移方向 == Vector3.right && mMoveSpeed.x > 0.0f)
                mMoveSpeed.x -= 摩擦力 * Time.deltaTime;
            else if (水平位移方向 == Vector3.left && mMoveSpeed.x < 0.0f)
                mMoveSpeed.x += 摩擦力 * Time.deltaTime; 

            // The speed is updated before the move, so this frame's step already uses the new
            // speed.
            mMoveSpeed.y -= 重力加速度 * Time.deltaTime;

            // 当前位移浮动
            Vector3 floatDelta = 水平位移方向 * (mMoveSpeed.x + 位移固定速度.x) + new Vector3(0.0f, mMoveSpeed.y + 位移固定速度.y, 0.0f);
            transform.position = curPos + floatDelta * Time.deltaTime;

            // Runs after the move, so the base class sees this frame's position.
            base.Update();
        }
    }
}
