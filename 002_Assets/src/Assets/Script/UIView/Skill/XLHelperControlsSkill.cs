/*
 * Drives two parts of the skill screens. PassiveSkillToggle shows one skill slot as locked or
 * unlocked, taking its icon and name from SkillLuaTable, shows an upgrade marker when the local
 * player can pay the next cost, and raises OnSelectSkill when its toggle turns on.
 * SkillDescRichTextView extends SimpleRichText and catches skill tags while parsing, writing
 * names, levels and attribute values read from the skill, hidden-weapon, damage, buffer and prop
 * tables. Its attribute sections parse the skill's Desc again through a nested HtmlParse wired to
 * the same handlers. SetLV stores levels and flags a refresh, which Update turns into cleared
 * caches and a raised 重新解析 flag before base.Update runs.
 */
using System;
using UnityEngine;
using Assets.Script;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIView.Control;
using Assets.Script.Tools;

namespace Assets.Script.UIView.Skill
{
  public class PassiveSkillToggle : MonoBehaviour
  {
    public int 技能格索引;
    public int 技能ID = -1;
    public byte 等级;
    public UISprite 技能图标;
    public UILabel 解锁信息;
    public UILabel 技能名;
    public UILabel 技能等级;
    public GameObject 升级图标;
    public UIToggle 选中按钮;

    /// <summary>
    /// Listeners receive the slot index, skill ID and level held by this slot.
    /// </summary>
    public delegate void EventHandler(int index, int id, byte lv);
    public event EventHandler OnSelectSkill;

    /// <summary>
    /// Returns the table entry even when no icon sprite is assigned, so callers can reuse it; the
    /// result is null when the ID has no entry.
    /// </summary>
    public SkillLuaTable.ValDesc SetImage(int id)
    {
      SkillLuaTable.ValDesc valDesc = SkillLuaTable.Inst[id];
      if ((null != valDesc) && (null != 技能图标))
      {
        技能图标.spriteName = valDesc.Image;
      }
      return valDesc;
    }

    /// <summary>
    /// Locked slots take the name from the caller rather than the table, and hide both the level
    /// label and the upgrade marker.
    /// </summary>
    public void DoLocked(int lockLv, int id, byte lv, string name)
    {
      SetImage(id);
      解锁信息.gameObject.SetActive(true);
      // The unlock text is the level number followed by the two shared strings 级 and 解锁.
      解锁信息.text = lockLv.ToString() + SharedShowStrings.级 + SharedShowStrings.解锁;
      技能ID = id;
      等级 = lv;
      技能名.text = name;
      if (null != 技能等级)
        技能等级.gameObject.SetActive(false);
      if (null != 升级图标)
      {
        升级图标.gameObject.SetActive(false);
      }
    }

    public void DoUnlock(int id, byte lv, byte addLv)
    {
      SkillLuaTable.ValDesc valDesc = SetImage(id);
      // The stored ID comes from the table entry, not from the argument.
      技能ID = valDesc.ID;
      等级 = lv;
      技能名.text = valDesc.Name;

      if ((null != 技能等级) && (lv >= 0))
      {
        技能等级.gameObject.SetActive(true);
        技能等级.text = lv.ToString();
      }

      解锁信息.gameObject.SetActive(false);

      // When LocalPlayer.Inst or its ConsumeInfo is null, the upgrade marker keeps whatever state
      // it already had.
      if (null != 升级图标)
      {
        Assets.Script.Objects.Characters.LocalPlayer lp = Assets.Script.Objects.Characters.LocalPlayer.Inst;
        if (null != lp)
        {
          if (lp.ConsumeInfo != null)
          {
            // The cost is looked up by lv minus addLv; for example, lv 5 with addLv 2 reads the
            // cost entry for 3. First is compared with skill experience and Second with money.
            TwoData<int, int> costData = valDesc[lv - addLv];
            if (null != costData
                && lp.ConsumeInfo.SkillExp >= costData.First
                && lp.ConsumeInfo.Money >= costData.Second
                && lp.ConsumeInfo.PassiveSkillPt > 0)
            {
              // The marker appears only when a cost entry exists, both resources cover it and at
              // least one passive skill point remains.
              升级图标.gameObject.SetActive(true);
            }
            else
            {
              升级图标.gameObject.SetActive(false);
            }
          }
        }
      }
    }

    /// <summary>
    /// If the toggle is already on, the event is raised directly. Otherwise only the toggle's value
    /// is set here, and this method raises no event itself.
    /// </summary>
    public void DoSelected()
    {
      if (选中按钮.value)
      {
        if (null != OnSelectSkill)
        {
          OnSelectSkill(技能格索引, 技能ID, 等级);
        }
      }
      else
      {
        选中按钮.value = true;
      }
    }
    /// <summary>
    /// Reads UIToggle.current and returns on the off transition, so deselecting a slot never raises
    /// OnSelectSkill.
    /// </summary>
    public void OnToggled()
    {
      if (!UIToggle.current.value)
      {
        return;
      }
      if (null != OnSelectSkill)
      {
        OnSelectSkill(技能格索引, 技能ID, 等级);
      }
    }
  }

  public class SkillDescRichTextView : SimpleRichText
  {
    public int 技能ID;
    public bool 更新技能;
    /// <summary>
    /// Loaded lazily on the first tag and cleared by Update after SetLV.
    /// </summary>
    private SkillLuaTable.ValDesc mSkillMetaData;
    /// <summary>
    /// Written by the next-level title tag and read by the next-level attribute tag, so the title
    /// must come first in the text.
    /// </summary>
    private bool mHasNextSkillLv;
    /// <summary>
    /// Decides whether attribute tags read the current level or the level above it.
    /// </summary>
    private bool mIsShowNextLv;
    /// <summary>
    /// One-shot override set by a link tag and used by the next SKILL_ATTR_ID tag.
    /// </summary>
    private SkillLuaTable.ValDesc mLinkedSkillMetaData;
    private byte mLV1;
    private byte mLV2;

    /// <summary>
    /// mLV1 is the total level and mLV2 the bonus part of it. Setting 更新技能 makes the next Update
    /// discard cached metadata.
    /// </summary>
    public void SetLV(byte lv1, byte lv2)
    {
      mLV1 = lv1;
      mLV2 = lv2;
      更新技能 = true;
    }

    /// <summary>
    /// Filled by the ID tags and used and then cleared by the matching PROP tag that follows.
    /// </summary>
    private int[] mNowParseHWIDs;
    private int[] mNowParseDmgIDs;

    protected override bool OnHandleTagBegin(HtmlTagType tag, string value)
    {
      if (null == mSkillMetaData)
      {
        mSkillMetaData = SkillLuaTable.Inst[技能ID];
      }
      if (null != mSkillMetaData)
      {
        switch (tag)
        {
          case HtmlTagType.SKILL_DESC_NAME:
            OnCreateText(mSkillMetaData.Name);
            return true;

          case HtmlTagType.SKILL_DESC_LV1:
            // With mLV1 7 and mLV2 2, this shows "5", and the LV2 tag shows "+2". No bonus text
            // appears when mLV2 is 0.
            OnCreateText((mLV1 - mLV2).ToString());
            return true;

          case HtmlTagType.SKILL_DESC_LV2:
            if (mLV2 > 0)
            {
              OnCreateText("+" + mLV2.ToString());
            }
            return true;

          case HtmlTagType.SKILL_DESC_TITLE:
            // At level 0 the text after the tag is suppressed.
            if (mLV1 <= 0)
            {
              NextTextIsNotShow = true;
            }
            return true;

          case HtmlTagType.SKILL_DESC_ATTR:
            if (mLV1 <= 0)
            {
              NextTextIsNotShow = true;
            }
            else
            {
              mIsShowNextLv = false;
              // Parses Desc again with this view's handlers, so tags inside Desc resolve at the
              // current level.
              HtmlParse parse = new HtmlParse();
              parse.OnReadTagBegin += OnHandleTagBegin;
              parse.OnReadTagEnd += OnHandleTagEnd;
              parse.OnReadText += OnCreateText;
              StrTreeNode root;
              parse.DoParseString(mSkillMetaData.Desc, out root);
            }
            return true;

          case HtmlTagType.SKILL_NEXT_DESC_TITLE:
            // The table lookup uses only the skill ID, while lv is used for the hidden-weapon,
            // damage and buffer checks below.
            int lv = mLV1 + 1;
            SkillLuaTable.ValDesc nextSkillLv = SkillLuaTable.Inst[mSkillMetaData.ID];
            if (null == nextSkillLv)
            {
              NextTextIsNotShow = true;
            }
            else
            {
              // Compares the base level with the limit; for example, mLV1 8, mLV2 3 and LVUPLimit
              // 5 gives 5 >= 5, which hides the next-level section.
              int bLv = (mLV1 - mLV2);
              if (bLv >= nextSkillLv.LVUPLimit)
              {
                NextTextIsNotShow = true;
              }
            }
            if (false == NextTextIsNotShow)
            {
              if (技能类型.主动 == mSkillMetaData.Type)
              {
                if (mSkillMetaData.IsHideWeapon)
                {
                  bool find = false;
                  // The next level counts as existing if any one hidden weapon has an entry at lv.
                  for (int i = 0; i < mSkillMetaData.HideWeaponIDs.Length; ++i)
                  {
                    var hideWeaponVal = HideWeaponLuaTable.Inst[mSkillMetaData.HideWeaponIDs[i], lv];
                    if (null != hideWeaponVal)
                    {
                      find = true;
                    }
                  }
                  if (false == find)
                  {
                    NextTextIsNotShow = true;
                  }
                }
                else
                {
                  var dmgs = SkillDamageLuaTable.Inst[mSkillMetaData.ID, (byte)lv];
                  if (null == dmgs || dmgs.Length <= 0)
                  {
                    NextTextIsNotShow = true;
                  }
                }
              }
              else if (技能类型.被动 == mSkillMetaData.Type)
              {
                var bufferVal = BufferLuaTable.Inst[mSkillMetaData.ID, lv];
                if (null == bufferVal)
                {
                  NextTextIsNotShow = true;
                }
              }
            }

            // Whatever suppressed the title also blocks the next-level attribute section.
            mHasNextSkillLv = !NextTextIsNotShow;
            return true;

          case HtmlTagType.SKILL_NEXT_DESC_ATTR:
            if (false == mHasNextSkillLv)
            {
              NextTextIsNotShow = true;
            }
            else
            {
              mIsShowNextLv = true;
              HtmlParse parse = new HtmlParse();
              parse.OnReadTagBegin += OnHandleTagBegin;
              parse.OnReadTagEnd += OnHandleTagEnd;
              parse.OnReadText += OnCreateText;
              StrTreeNode root;
              parse.DoParseString(mSkillMetaData.Desc, out root);
            }
            return true;

          case HtmlTagType.SKILL_ATTR_LINK:
            int id = 0;
            // A non-numeric value only logs a message and leaves any previous link in place.
            if (false == int.TryParse(value, out id))
            {
              Debug.Log("skill link 格式错误，你不是有效的技能ID");
            }
            else
            {
              mLinkedSkillMetaData = SkillLuaTable.Inst[id];
            }
            return true;
          case HtmlTagType.SKILL_ATTR_ID:
            if (null == mLinkedSkillMetaData)
            {
              mLinkedSkillMetaData = mSkillMetaData;
            }
            // Attribute tags read one level higher inside the next-level section.
            int meshLv = mLV1;
            if (mIsShowNextLv)
            {
              ++meshLv;
            }

            if (技能类型.主动 == mLinkedSkillMetaData.Type)
            {
              // value must be numeric here, because Int32.Parse throws otherwise.
              int propID = Int32.Parse(value);
              if (mLinkedSkillMetaData.IsHideWeapon)
              {
                OnAddHWAttrs(propID, mLinkedSkillMetaData.HideWeaponIDs, meshLv);
              }
              else
              {
                OnAddDmgAttrs(propID, new int[] { mLinkedSkillMetaData.ID }, meshLv);
              }
            }
            else if (技能类型.被动 == mLinkedSkillMetaData.Type)
            {
              int ind = Int32.Parse(value);
              var bufferVal = BufferLuaTable.Inst[mLinkedSkillMetaData.ID, meshLv];
              if (null != bufferVal)
              {
                // For passive skills, value is an index into the buffer entry's attributes.
                var buffAttr = bufferVal[ind];
                this.OnCreateText(buffAttr.StrValue);
              }
            }
            // Cleared so the link applies to a single attribute tag only.
            mLinkedSkillMetaData = null;
            return true;

          case HtmlTagType.SKILL_HW_ID:
            // "3#5#" gives [3,5]. An entry that does not parse becomes 0.
            string[] ids = value.Split("#".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (ids.Length > 0)
            {
              mNowParseHWIDs = new int[ids.Length];
              for (int i = 0; i < ids.Length; ++i)
              {
                int.TryParse(ids[i], out mNowParseHWIDs[i]);
              }
            }
            return true;

          case HtmlTagType.SKILL_DMG_ID:
            string[] dmgids = value.Split("#".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (dmgids.Length > 0)
            {
              mNowParseDmgIDs = new int[dmgids.Length];
              for (int i = 0; i < dmgids.Length; ++i)
              {
                int.TryParse(dmgids[i], out mNowParseDmgIDs[i]);
              }
            }
            return true;

          case HtmlTagType.SKILL_HW_PROP:
            int p = Int32.Parse(value);
            int lv123 = mLV1;
            if (mIsShowNextLv)
            {
              ++lv123;
            }
            OnAddHWAttrs(p, mNowParseHWIDs, lv123);
            mNowParseHWIDs = null;
            return true;

          case HtmlTagType.SKILL_DMG_PROP:
            int ppp = Int32.Parse(value);
            int dmgLv = mLV1;
            if (mIsShowNextLv)
            {
              ++dmgLv;
            }
            OnAddDmgAttrs(ppp, mNowParseDmgIDs, dmgLv);
            mNowParseDmgIDs = null;
            return true;
        }
      }
      return base.OnHandleTagBegin(tag, value);
    }

    /// <summary>
    /// The eight attack-range properties are summed over every hidden weapon that has an entry at
    /// lv. Any other property is read from the first weapon only. A total of zero writes nothing.
    /// </summary>
    private void OnAddHWAttrs(int propID, int[] hwIDs, int lv)
    {
      if (null == hwIDs)
      {
        return;
      }

      double attrVal = 0;
      switch ((属性项类型)propID)
      {
        case 属性项类型.最小水攻:
        case 属性项类型.最大水攻:
        case 属性项类型.最小火攻:
        case 属性项类型.最大火攻:
        case 属性项类型.最小雷攻:
        case 属性项类型.最大雷攻:
        case 属性项类型.最小攻击:
        case 属性项类型.最大攻击:
          {
            for (int i = 0; i < hwIDs.Length; ++i)
            {
              var hwVal = HideWeaponLuaTable.Inst[hwIDs[i], lv];
              if (null != hwVal)
              {
                attrVal += hwVal[(属性项类型)propID];
              }
            }
          }
          break;

        default:
          {
            if (hwIDs.Length > 0)
            {
              var hwVal = HideWeaponLuaTable.Inst[hwIDs[0], lv];
              if (null != hwVal)
              {
                attrVal = hwVal[(属性项类型)propID];
              }
            }
          }
          break;
      }
      if (0 != attrVal)
      {
        var lbl = PropLuaTable.Inst[propID];
        if ((null != lbl) && (lbl.ShowType == 属性值显示类型.百分比))
        {
          // Percent properties are scaled; for example, 0.125 is shown as "12.50%". Other values
          // are cut to an int.
          OnCreateText(string.Format("{0:F2}%", attrVal * 100));
        }
        else
        {
          OnCreateText(((int)attrVal).ToString());
        }
      }
    }

    /// <summary>
    /// Attack-range properties add up every damage row of every ID. For other properties each ID
    /// with rows overwrites the value, so the last such ID wins. Unlike the hidden-weapon version,
    /// a zero result is still written.
    /// </summary>
    private void OnAddDmgAttrs(int propID, int[] dmgIDs, int lv)
    {
      if (null == dmgIDs)
      {
        return;
      }

      double attrVal = 0;
      for (int i = 0; i < dmgIDs.Length; ++i)
      {
        var dmgVals = SkillDamageLuaTable.Inst[dmgIDs[i], (byte)lv];
        if (null != dmgVals && dmgVals.Length > 0)
        {
          switch ((属性项类型)propID)
          {
            case 属性项类型.最小水攻:
            case 属性项类型.最大水攻:
            case 属性项类型.最小火攻:
            case 属性项类型.最大火攻:
            case 属性项类型.最小雷攻:
            case 属性项类型.最大雷攻:
            case 属性项类型.最小攻击:
            case 属性项类型.最大攻击:
              {
                for (int k = 0; k < dmgVals.Length; ++k)
                {
                  attrVal += dmgVals[k][(属性项类型)propID];
                }
              }
              break;

            default:
              {
                if (dmgVals.Length > 0)
                {
                  attrVal = dmgVals[0][(属性项类型)propID];
                }
              }
              break;
          }
        }
      }
      var lbl = PropLuaTable.Inst[propID];
      if ((null != lbl) && (lbl.ShowType == 属性值显示类型.百分比))
      {
        OnCreateText(string.Format("{0:F2}%", attrVal * 100));
      }
      else
      {
        OnCreateText(((int)attrVal).ToString());
      }
    }

    /// <summary>
    /// A pending SetLV clears both cached metadata entries and sets the base class's 重新解析 flag
    /// before base.Update runs.
    /// </summary>
    protected override void Update()
    {
      if (更新技能)
      {
        mSkillMetaData = null;
        mLinkedSkillMetaData = null;
        重新解析 = true;
        更新技能 = false;
      }

      base.Update();
    }
  }
}
