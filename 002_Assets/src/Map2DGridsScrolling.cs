/*
 * Scene component holding one inspector-set GameObject reference; Start and Update are both empty.
 */
using UnityEngine;
using Assets.Script.Tools;

public class Map2DGridsScrolling : MonoBehaviour
{
    public GameObject 数据文件;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }

}
