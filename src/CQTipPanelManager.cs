/*
 * Loads per-level hint text for the device language and shows the current level's hints in slots
 * under root. Each hint sits behind a cover child that a rewarded video removes. Start fills tips
 * once from the chosen text asset, while OnEnable, Start and U each reread the level from the
 * injected LevelManager and redraw through UpdateNowLevelTip. Unlock state lives in PlayerPrefs
 * keys built from savekey, the level and the hint position. LookAdClick and CQWinOrDiePanel set
 * these keys to 1 one hint at a time, lowest locked position first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CQTipPanelManager : MonoBehaviour {
    public TextAsset cn;
    public TextAsset jp;
    public TextAsset en;
    //定义一个列表并储存从表格中获取的数据
    public List<string> tips = new List<string> ();

    public string savekey = "tipslevel";
    [Inject]
    LevelManager lm;
    [Inject]
    ADManager adm;
    public List<string> nowleveltips = new List<string> ();
    public Transform root;
    public int nowIndex;
    public int nowtipsCount;
    public Transform noAdsPanel;
    void Awake () {

    }
    /// <summary>
    /// Public entry that redraws as if re-enabled, so callers such as CQWinOrDiePanel get fresh
    /// nowIndex, nowtipsCount and nowleveltips.
    /// </summary>
    public void U () {
        OnEnable ();
    }
    private void OnEnable () {

        nowIndex = lm.nowlevel;
        UpdateNowLevelTip ();
    }
    private void UpdateNowLevelTip () {
        nowtipsCount = 0;
        // Level 0 has no hint row. It returns before the slots are hidden, leaving nowtipsCount at
        // 0 so the ad callbacks unlock nothing.
        if (lm.nowlevel == 0) {
            return;
        }
        nowleveltips = new List<string> ();
        for (int i = 0; i < 4; i++) {
            root.GetChild (i).gameObject.SetActive (false);
        }
        // On the first enable, OnEnable runs before Start has filled tips, so this guard skips
        // drawing until Start redraws. Rows are one-based: level 5 reads tips[4].
        if (nowIndex <= tips.Count) {
            print (tips[nowIndex - 1]);
            string[] columns = tips[nowIndex - 1].Split ('\t');
            print (columns.Length);
            // Column 0 is skipped, so a row with three tab-separated hint columns after it gives
            // nowtipsCount 3 and fills slots 0 to 2.
            nowtipsCount = columns.Length - 1;
            for (int i = 0; i < nowtipsCount; i++) {
                string title;
                if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional) {
                    title = "提示\n";
                } else if (Application.systemLanguage == SystemLanguage.Japanese) {
                    title = "ヒント\n";
                } else {
                    title = "Tip\n";
                }
                nowleveltips.Add (title + columns[i + 1]);
                root.GetChild (i).GetChild (0).GetComponent<Text> ().text = title + columns[i + 1];
                // Example key for level 5, hint 1: "tipslevel5_1". A value of 1 hides the cover.
                // Otherwise the cover stays, and is greyed and unclickable while the previous hint
                // is still locked, so hints open in order.
                if (PlayerPrefs.GetInt (savekey + nowIndex + "_" + i) == 1) {
                    root.GetChild (i).GetChild (1).gameObject.SetActive (false);
                } else {
                    if (i > 0) {
                        if (PlayerPrefs.GetInt (savekey + nowIndex + "_" + (i - 1)) == 0) {
                            root.GetChild (i).GetChild (1).GetComponent<Image> ().color = new Color (0.7f, 0.7f, 0.7f, 1f);
                            root.GetChild (i).GetChild (1).GetComponent<Image> ().raycastTarget = false;
                        } else {
                            root.GetChild (i).GetChild (1).GetComponent<Image> ().color = new Color (1, 1, 1, 1);
                            root.GetChild (i).GetChild (1).GetComponent<Image> ().raycastTarget = true;
                        }
                    }
                    root.GetChild (i).GetChild (1).gameObject.SetActive (true);
                }
                root.GetChild (i).gameObject.SetActive (true);
            }
        }
    }
    void Start () {
        string[] txt;
        if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional) {
            txt = cn.text.Split ('\n');
        } else if (Application.systemLanguage == SystemLanguage.Japanese) {
            txt = jp.text.Split ('\n');
        } else {
            txt = en.text.Split ('\n');
        }
        // The header line is skipped. A trailing newline in the file yields a final empty row.
        if (txt.Length > 1) {
            for (int i = 1; i < txt.Length; i++) {
                tips.Add (txt[i]);
            }
        }
        nowIndex = lm.nowlevel;
        UpdateNowLevelTip ();
    }

    /// <summary>
    /// Without a ready video, noAdsPanel is shown instead. After the video, only the first
    /// still-locked hint is unlocked, and then the panel is redrawn so the next cover becomes
    /// clickable.
    /// </summary>
    public void LookAdClick () {
        if (adm.IsRewardVideoReady) {
            adm.ShowRewardVideo (() => { //播放完视频的回调方法
                    for (int i = 0; i < nowtipsCount; i++) {
                        if (PlayerPrefs.GetInt (savekey + nowIndex + "_" + i) == 0) {
                            PlayerPrefs.SetInt (savekey + nowIndex + "_" + i, 1);
                            root.GetChild (i).GetChild (1).gameObject.SetActive (false);
                            UpdateNowLevelTip();
                            print (233);
                            return;
                        }
                    }
                });
        } else {
            noAdsPanel.gameObject.SetActive(true);
        }
    }


    public bool LookAD(){
        return true;
    }
}
