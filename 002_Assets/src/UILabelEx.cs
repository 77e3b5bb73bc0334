/*
 * When 整数格式文本 is on, the label's text setter turns down text that does not parse as a long by
 * restoring the previous text. It shortens integers longer than 截断位数 characters to units of ten
 * thousand and adds 截断后缀.
 */
using Assets.Script.Loader;
using UnityEngine;

/// <summary>
/// UI控件EX版
/// 对于大部分基础功能，表现等同于原版
/// 只增加了一些游戏业务相关的功能
/// </summary>
[RequireComponent(typeof(UILabelEx))]
[ExecuteInEditMode]
public class UILabelEx : UILabel
{
	public bool 整数格式文本 = false;
	/// <summary>
	/// true：文本框允许输入超长整数时自动截断（精确到1W）
	/// </summary>
	public bool 整数截断 = true;
	/// <summary>
	/// 当文本框中的内容超长时开始截断的长度，默认为6位
	/// </summary>
	public byte 截断位数 = 6;
	/// <summary>
	/// 截断后的缩写，默认为空
	/// </summary>
    public string 截断后缀 = string.Empty;
	private long mRealNumber=0;
	public override string text 
	{ 
		get { return base.text; }
		set

		{
			string preValue = text;
			base.text = value;
			if (整数格式文本)
			{
				if (!long.TryParse(text, out mRealNumber))
				{
					base.text = preValue;
				}
					
				else if(整数截断 && text.Length > 截断位数)
				{
					// With 截断位数 6, "1234567" becomes 123 plus the suffix, since 123.4567 is cast
					// to long and the fraction is dropped.
					long after = (long)(mRealNumber / 10000.0);
					string str = after.ToString();
					str += 截断后缀;
					base.text = str;
					
				}			
			}
		}
	}

    public void OnFontLoaded(string n, UIFont f)
    {
        if(null!=f)
        {
            UIFont uf = f as UIFont;
            if (null!= uf)
            {
                ambigiousFont = uf.dynamicFont;
            }
        }
    }

}
