// Stand-in for the NGUI kit: UIWidgetContainer, the base of controls that hold widgets.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour { }
