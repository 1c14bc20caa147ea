/*
 * Select writes this slot's itemid into the shared BagCon.instance.selectItem.
 */
using UnityEngine;

public class BagItem : MonoBehaviour
{
    public int itemid;

    //点击选中道具，UseItem() 使用选中的道具
    public void Select()
    {
        BagCon.instance.selectItem = itemid;
    }
}
