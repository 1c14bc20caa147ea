/*
 * Runs a small inventory bar: up to four item ids in the items list are shown in slots 1 to 4
 * under bagRoot, and one separate combined item kept in hcItem is shown in slot 0. Start gives the
 * bar its own sorted canvas, builds the slot objects from Resources, then Init tints the floor and
 * walls and empties the list. GetItem and UseItem change the list or hcItem and then redraw the
 * slots, and other code can reach the bag through the static instance. The value 999 in hcItem, in
 * selectItem and in UseItem's argument means no item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class BagCon : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component has started.
    /// </summary>
    public static BagCon instance;
    /// <summary>
    /// Overwritten in Start with the GameMoveCon found on the sibling named MoveCon.
    /// </summary>
    public GameMoveCon gmc;
    /// <summary>
    /// After InitNewBag, child 0 is the combined-item slot and children 1 to 4 are the regular
    /// slots, each with an icon child at index 0.
    /// </summary>
    public Transform bagRoot;
    public List<int> items;
    public Transform getRoot;
    /// <summary>
    /// Indexed by item id, so every id given to GetItem or stored in hcItem must be a valid index
    /// here.
    /// </summary>
    public Sprite[] itemImages;
    //道具最大数量
    public int maxcount=4;
    //出口、钥匙合成道具
    public int hcItem=999;
    //选中的使用的道具
    public int selectItem=999;
    //装备合成道具
    public bool selecthc;
    public int [] hecheng1;
    public int [] hecheng2;
    public int [] hecheng3;
    //是否可以被移动
    public bool ismove=true;
    public Image dimian;
    public Image[] qiangbi;
    //当前角色移动死亡或者胜利
    public bool duseDieOrWin=false;
    //当前角色是否潜行
    public bool isCon;
    [Inject] private GameSceneManager gsm;


    public GameObject moveConRoot;
    public GameObject BagRoot;

    private void Start()
    {
        // Overriding sorting draws the bar at order 9 on the Scene layer, and the raycaster lets
        // its buttons receive clicks.
        gameObject.AddComponent<Canvas>();
        
        transform.GetComponent<Canvas>().overrideSorting = true;
        transform.GetComponent<Canvas>().sortingLayerName = "Scene";
        transform.GetComponent<Canvas>().sortingOrder = 9;
        // 设置排序顺序

        gameObject.AddComponent<GraphicRaycaster>();


        // The slots must exist before Init runs, because Init hides bagRoot's first five children
        // and expects them to be the new slots.
        InitNewBag();
        maxcount = 4;
        gmc = transform.parent.Find("MoveCon").GetComponent<GameMoveCon>();
        instance = this;
        Init();
    }

    private void Init()
    {
        // The floor and the walls share one random index, so color2 must have at least as many
        // entries as color1.
        int colorid = Random.Range(0, gsm.color1.Length);
        dimian.color = gsm.color1[colorid];
        for (int i = 0; i < qiangbi.Length; i++)
        {
            qiangbi[i].color = gsm.color2[colorid];
        }

        for (int i = 0; i < 5; i++)
        {
            bagRoot.GetChild(i).gameObject.SetActive(false);
        }

        // Replaces any list set in the inspector with an empty one.
        items = new List<int>();
    }

    //获取道具
    public void GetItem(int item)
    {
        // When the bag is full the item is not stored, but the pickup popup below still shows it
        // and its gallery entry is still unlocked.
        if (items.Count < maxcount)
        {
            items.Add(item);
            UpdateShow(item);
        }

        // Child 1 of getRoot's first child holds the pickup icon, and this method only shows the
        // popup, never hides it.
        getRoot.GetChild(0).GetChild(1).GetComponent<Image>().sprite = itemImages[item];
        getRoot.gameObject.SetActive(true);
        // The item's gallery entry is unlocked by its sprite's name.
        PlayerPrefs.SetInt("itemislock" + ItemPanelManager.instance.itemaddspriteglDic[itemImages[item].name], 1);
    }

    public void UpdateShow(int item)
    {
        // Slots are refilled from the list in order, so after a removal the later items shift left
        // and trailing slots stay hidden; for example items [5,2] puts 5 in slot 1 and 2 in slot
        // 2, and slots 3 and 4 stay hidden.
        for (int i = 0; i < maxcount; i++)
        {
            print(i + 1);
            bagRoot.GetChild(i + 1).gameObject.SetActive(false);
        }

        for (int i = 0; i < items.Count; i++)
        {
            bagRoot.GetChild(i + 1).GetComponent<Image>().enabled=true;
            bagRoot.GetChild(i + 1).GetComponent<BagItem>().itemid = items[i];
            bagRoot.GetChild(i + 1).GetComponent<Image>().sprite = itemImages[items[i]];
            bagRoot.GetChild(i + 1).GetChild(0).GetComponent<Image>().sprite = itemImages[items[i]];
            bagRoot.GetChild(i + 1).GetChild(0).gameObject.SetActive(false);
            bagRoot.GetChild(i + 1).gameObject.SetActive(true);
        }

        // The combined slot is redrawn on its own and shown only while hcItem holds an id.
        bagRoot.GetChild(0).gameObject.SetActive(false);
        if (hcItem != 999)
        {
            bagRoot.GetChild(0).GetComponent<Image>().enabled=true;
            bagRoot.GetChild(0).GetComponent<BagItem>().itemid = hcItem;
            bagRoot.GetChild(0).GetComponent<Image>().sprite = itemImages[hcItem];
            bagRoot.GetChild(0).GetChild(0).GetComponent<Image>().sprite = itemImages[hcItem];
            bagRoot.GetChild(0).GetChild(0).gameObject.SetActive(false);
            bagRoot.GetChild(0).gameObject.SetActive(true);
        }
    }

    public void UseItem(int iid=999)
    {
        //使用道具
        int id=0;
        // With no argument the current selectItem is used. A matching regular item is removed
        // first, and the combined item is cleared only when the id is not in the list; for example
        // items [3,7,3] with UseItem(3) leaves [7,3] in slots 1 and 2.
        if(iid!=999)
        {
            id = iid;
        }
        else
        {
            id = selectItem;
        }

        if (items.Contains(id))
        {
            items.Remove(id);
            // Same slot redraw as UpdateShow, except that the combined slot is left as it is.
            for (int i = 0; i < maxcount; i++)
            {
                bagRoot.GetChild(i + 1).gameObject.SetActive(false);
            }

            for (int i = 0; i < items.Count; i++)
            {
                bagRoot.GetChild(i + 1).GetComponent<Image>().enabled = true;
                bagRoot.GetChild(i + 1).GetComponent<BagItem>().itemid = items[i];
                bagRoot.GetChild(i + 1).GetComponent<Image>().sprite = itemImages[items[i]];
                bagRoot.GetChild(i + 1).GetChild(0).GetComponent<Image>().sprite = itemImages[items[i]];
                bagRoot.GetChild(i + 1).GetChild(0).gameObject.SetActive(false);
                bagRoot.GetChild(i + 1).gameObject.SetActive(true);
            }
        }
        else if (hcItem == id)
        {
            //合成的出口或钥匙
            hcItem = 999;
            bagRoot.GetChild(0).gameObject.SetActive(false);
        }

        // The selection is cleared even when nothing matched.
        selectItem = 999;
    }
    


    //判断道具是否已存在
    public bool IsHaveItem(int id)
    {
        // Only the regular list is checked, not hcItem.
        return items.Contains(id);
    }

    public void WinOrDieHidePanel()
    {
        moveConRoot.SetActive(false);
        BagRoot.SetActive(false);
    }


    //创建新背包
    private void InitNewBag()
    {
        // The bag background becomes fully transparent, and the original item1 to item5 children
        // are hidden so that the prefabs below replace them.
        bagRoot.GetComponent<Image>().color = new Color(1, 1, 1, 0);

        for (int i = 1; i <= 5; i++)
            bagRoot.transform.Find("item" + i).gameObject.SetActive(false);
        // Sibling indexes are set explicitly because UpdateShow and UseItem reach slots by child
        // index: i5 becomes child 0 and i1 to i4 become children 1 to 4.
        var hcBG = Object.Instantiate(
            Resources.Load<GameObject>("NewBag/i5"), bagRoot).transform;
        hcBG.SetSiblingIndex(0);

        var b1 = Object.Instantiate(
            Resources.Load<GameObject>("NewBag/i1"), bagRoot).transform;
        b1.SetSiblingIndex(1);

        var b2 = Object.Instantiate(
            Resources.Load<GameObject>("NewBag/i2"), bagRoot).transform;
        b2.SetSiblingIndex(2);

        var b3 = Object.Instantiate(
            Resources.Load<GameObject>("NewBag/i3"), bagRoot).transform;
        b3.SetSiblingIndex(3);

        var b4 = Object.Instantiate(
            Resources.Load<GameObject>("NewBag/i4"), bagRoot).transform;
        b4.SetSiblingIndex(4);

        // These two are appended after the slots, so they do not shift the slot indexes.
        Object.Instantiate(
            Resources.Load<GameObject>("NewBag/CreatItem"), bagRoot);

        Object.Instantiate(
            Resources.Load<GameObject>("NewBag/ITEM1"), bagRoot);

        var rightBar = Object.Instantiate(
            Resources.Load<GameObject>("NewBag/道具栏右"), bagRoot.parent).transform;
        // The right bar ends up first and the left bar second among the parent's children.
        rightBar.SetSiblingIndex(0);

        var leftBar = Object.Instantiate(
            Resources.Load<GameObject>("NewBag/道具栏左"), bagRoot.parent).transform;
        leftBar.SetSiblingIndex(1);
    }
}
