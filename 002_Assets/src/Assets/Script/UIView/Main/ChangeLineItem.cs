/*
 * Shows one line-switch entry. The label is the id followed by the 线 string, and exactly one of
 * the three status objects is active to match the 换线类型 value.
 */
using Assets.Script.Text;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
    public class ChangeLineItem : MonoBehaviour
    {
        public UILabel 线;
        public GameObject 流畅;
        public GameObject 一般;
        public GameObject 繁忙;

        public void SetParams(int id, 换线类型 t)
        {
            线.text = id + SharedShowStrings.线.ToString();
            // A value outside these three cases leaves the status objects as they were.
            switch (t)
            {
                case 换线类型.流畅:
                    一般.SetActive(false);
                    繁忙.SetActive(false);
                    流畅.SetActive(true);
                    break;
                case 换线类型.一般:
                    流畅.SetActive(false);
                    繁忙.SetActive(false);
                    一般.SetActive(true);
                    break;
                case 换线类型.繁忙:
                    流畅.SetActive(false);
                    一般.SetActive(false);
                    繁忙.SetActive(true);
                    break;
            }
        }
    }
}
