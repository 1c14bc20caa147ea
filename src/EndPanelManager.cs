/*
 * Builds a gallery of endings, with one item per row of the language's description file. Each item
 * shows its picture once CQWin has saved that ending as reached, plus a third child that stays
 * visible until the ending is first opened. Start loads the rows, creates the items and does the
 * first refresh, and OnEnable refreshes again on each later showing. Clicking an item opens the
 * picture and description for a reached ending, or a hint for one not yet reached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndPanelManager : MonoBehaviour {

    public List<string> miaoshuList = new List<string>();
    public TextAsset cn;
    public TextAsset jp;
    public TextAsset en;
    public int maxcount = 3;
    public Sprite[] sprites;
    public GameObject item;
    public Transform root;
    public Transform showRoot;
    public Transform tipRoot;
    public CQCheckNewItem cni;
	void Start () {
        string[] txt;
        if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional) {
            txt = cn.text.Split ('\n');
        } else if (Application.systemLanguage == SystemLanguage.Japanese) {
            txt = jp.text.Split ('\n');
        } else {
            txt = en.text.Split ('\n');
        }
        // The header line is skipped, so each later line, including a trailing empty one if the
        // file ends with a newline, becomes one ending.
        if (txt.Length > 1) {
            for (int i = 1; i < txt.Length; i++) {
                miaoshuList.Add (txt[i]);
            }
        }
        Init();
        CheckUpdate ();
    }


    /// <summary>
    /// On the first enable this runs before Start has filled miaoshuList, so it does nothing then.
    /// </summary>
    private void OnEnable () {
        CheckUpdate();
    }
    /// <summary>
    /// Items are named by zero-based index so Click can map them back to their row with int.Parse.
    /// </summary>
    private void Init () {
        for (int i = 0; i < miaoshuList.Count; i++) {
            GameObject tempItem = Instantiate (item, root);
            tempItem.name = i.ToString ();
            tempItem.SetActive (true);
        }
    }

    /// <summary>
    /// Keys are one-based and ending i reads root child i, so root must hold one child ahead of the
    /// created items. With 3 rows, it checks endislock1 to endislock3 on children 1 to 3.
    /// </summary>
    void CheckUpdate () {
        for (int i = 1; i <= miaoshuList.Count; i++) {
            if (PlayerPrefs.GetInt ("endislock" + i) == 1) {
                print (PlayerPrefs.GetInt ("endislock" + i));
                root.GetChild (i).GetChild (0).gameObject.SetActive (true);
                root.GetChild (i).GetChild (1).gameObject.SetActive (true);
                root.GetChild (i).GetChild (1).GetComponent<Image>().sprite = sprites[i-1];
                // The third child stays shown until Click saves newendislock for this ending.
                if (PlayerPrefs.GetInt ("newendislock" + i) == 0) {
                    root.GetChild (i).GetChild (2).gameObject.SetActive (true);
                } else {
                    root.GetChild (i).GetChild (2).gameObject.SetActive (false);
                }
            } else {
                print (PlayerPrefs.GetInt ("endislock" + i));
                root.GetChild (i).GetChild (0).gameObject.SetActive (false);
                root.GetChild (i).GetChild (1).gameObject.SetActive (false);
                root.GetChild (i).GetChild (2).gameObject.SetActive (false);
            }
        }
    }

    public void Click (Transform tr) {

        SoundController.instance.PlaySoundEffect (SoundController.instance.acs[0], false);
        // index is zero-based. The ending key and the root child use index + 1, while sprites and
        // rows use index.
        int index = int.Parse (tr.name);
        print (index);
        print (PlayerPrefs.GetInt ("endislock" + (index + 1)));
        // For the item named "2", this checks endislock3, which CQWin sets when its tujianIndex is
        // 3.
        if (PlayerPrefs.GetInt ("endislock" + (index + 1)) == 1) {
            showRoot.GetChild (0).GetChild (0).GetComponent<Image> ().sprite = sprites[index];
            showRoot.GetChild (0).GetChild (1).GetComponent<Text> ().text = miaoshuList[index].Split ('\t')[1];
            showRoot.gameObject.SetActive (true);
            PlayerPrefs.SetInt ("newendislock" + (index + 1), 1);
            root.GetChild (index + 1).GetChild (2).gameObject.SetActive (false);
        } else {
            string title;
            if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional) {
                title = "提示:\n";
            } else if (Application.systemLanguage == SystemLanguage.Japanese) {
                title = "ヒント:\n";
            } else {
                title = "Tip:\n";
            }
            // Column 2 of the row holds the hint for an ending not yet reached, while column 1
            // above holds the description.
            tipRoot.GetChild (1).GetChild (0).GetComponent<Text> ().text = title + miaoshuList[index].Split ('\t')[2];
            tipRoot.gameObject.SetActive (true);
        }
        // Runs in both branches, after newendislock may have changed.
        cni.CheckNew();
    }
}
