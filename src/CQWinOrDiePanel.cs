/*
 * Offers a rewarded video that unlocks the current level's next hint through CQTipPanelManager's
 * saved keys and shows that hint's text in the tip popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CQWinOrDiePanel : MonoBehaviour {
    public CQTipPanelManager cqpm;
    public GameObject tip;
    [Inject]
    ADManager adm;
    // Use this for initialization
    void Start () {
        tip.SetActive (false);
    }

    public void DieLookAd () {
        // Refreshing cqpm first makes nowIndex, nowtipsCount and nowleveltips describe the current
        // level before the callback reads them.
        cqpm.U ();
        #region adUse
        if (adm.IsRewardVideoReady) {
            adm.ShowRewardVideo (() => {
                for (int i = 0; i < cqpm.nowtipsCount; i++) {
                    // Same key and lowest-locked-first rule as LookAdClick. If every hint is
                    // already unlocked, or no video is ready, the popup stays hidden.
                    if (PlayerPrefs.GetInt (cqpm.savekey + cqpm.nowIndex + "_" + i) == 0) {
                        PlayerPrefs.SetInt (cqpm.savekey + cqpm.nowIndex + "_" + i, 1);
                        tip.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Text> ().text = cqpm.nowleveltips[i];
                        tip.SetActive (true);
                        return;
                    }
                }
            });

        }
        #endregion
        print (2222222222222L);
    }
    
}
