/*
 * Builds and refreshes a collection panel of items whose descriptions come from a tab-separated
 * text asset chosen by system language. Start loads the description lines, spawns one item clone
 * per line under root, and then syncs each clone with PlayerPrefs. An item unlocked under
 * itemislock shows its icon, plus a new-badge until newItemislock is set. Clicking an item shows
 * its sprite and description in showRoot, marks it as seen and asks cni to recheck new items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemPanelManager : MonoBehaviour
{
    public TextAsset cn;
    public TextAsset jp;
    public TextAsset en;
    public List<string> miaoshuList = new List<string>();
    public int maxcount = 3;
    public Dictionary<string, int> itemaddspriteglDic = new Dictionary<string, int>();
    public Sprite[] sprites;
    public GameObject item;
    public Transform root;
    public Transform showRoot;
    public static ItemPanelManager instance;
    public CQCheckNewItem cni;
    void Start()
    {
        instance = this;
        string[] temp;
        if (Application.systemLanguage==SystemLanguage.Chinese||Application.systemLanguage==SystemLanguage.ChineseSimplified||Application.systemLanguage==SystemLanguage.ChineseTraditional)
        {
            temp = cn.text.Split('\n');
        }
        else if (Application.systemLanguage==SystemLanguage.Japanese)
        {
            temp = jp.text.Split('\n');
        }
        else
        {
            temp = en.text.Split('\n');
        }
        if (temp.Length>1)//带表头文件
        {
            for (int i = 1; i < temp.Length; i++)
            {
                miaoshuList.Add(temp[i]);
            }
        }
        for (int i = 0; i < sprites.Length; i++)
        {
            // Maps each sprite name to a 1-based index; duplicate sprite names make Add throw.
            itemaddspriteglDic.Add(sprites[i].name,i+1);
        }
        Init();
        CheckUpdate();
    }
    private void OnEnable()
    {
        // Re-enabling the panel resyncs it with PlayerPrefs; Start repeats the call because the
        // first OnEnable comes before Init.
        CheckUpdate();
    }
    void Init()
    {
        for (int i = 0; i < miaoshuList.Count; i++)
        {
            GameObject temp= Instantiate(item, root);
            temp.name = i.ToString();
            temp.SetActive(true);
        }
    }

    void CheckUpdate()
    {
        // Index i is 1-based: it is both the PlayerPrefs key suffix and the root child index, and
        // item i uses sprites[i - 1], so the clone named n is child n + 1.
        for (int i = 1; i <= miaoshuList.Count; i++)
        {
            if (PlayerPrefs.GetInt("itemislock" + i) == 1)
            {
                print(PlayerPrefs.GetInt("itemislock" + i));
                root.GetChild(i).GetComponent<Image>().raycastTarget = true;
                root.GetChild(i).GetChild(0).gameObject.SetActive(true);
                root.GetChild(i).GetChild(1).gameObject.SetActive(true);
                root.GetChild(i).GetChild(1).GetComponent<Image>().sprite = sprites[i - 1];
                // PlayerPrefs returns 0 for a missing key, so a newly unlocked item shows child 2
                // until Click stores 1.
                if (PlayerPrefs.GetInt("newItemislock" + i) == 0)
                {
                    root.GetChild(i).GetChild(2).gameObject.SetActive(true);
                }
                else
                {
                    root.GetChild(i).GetChild(2).gameObject.SetActive(false);
                }
            }
            else
            {
                print(PlayerPrefs.GetInt("itemislock" + i));
                root.GetChild(i).GetComponent<Image>().raycastTarget = false;
                root.GetChild(i).GetChild(0).gameObject.SetActive(false);
                root.GetChild(i).GetChild(1).gameObject.SetActive(false);
                root.GetChild(i).GetChild(2).gameObject.SetActive(false);
            }
        }
    }

    public void Click(Transform tr)
    {
        SoundController.instance.PlaySoundEffect(SoundController.instance.acs[0], false);
        int n = int.Parse(tr.name);
        showRoot.GetChild(0).GetChild(0).GetComponent<Image>().sprite = sprites[n];
        // Column 1 of the tab-separated line is the description.
        showRoot.GetChild(0).GetChild(1).GetComponent<Text>().text = miaoshuList[n].Split('\t')[1];
        PlayerPrefs.SetInt("newItemislock"+(n +1), 1);
        root.GetChild(n + 1).GetChild(2).gameObject.SetActive(false);
        showRoot.gameObject.SetActive(true);
        cni.CheckNew();
    }
}
