/*
 * A completion action that records an ending under tujianIndex, plays a sound, publishes a
 * feedback message and reports the win to GameSceneManager. It does all of this only while
 * BagCon's duseDieOrWin flag is false.
 */
using UnityEngine;
using Zenject;
using UniRx;
public class CQWin : NodeCompleteAction {
    [Inject]
    private SQLHandler _sh;
    [Inject]
    GameSceneManager gsm;
    bool isOk = false;
    public int tujianIndex;
    public Sprite sp;
    public override string GetTypeName () {
        return "沙雕系/胜利";
    }

    public override void OnComplete () {
        // isOk stays true only when the flag below blocks the win. Update then re-invokes
        // OnComplete after StartDelay once the flag clears.
        isOk = true;
        if (BagCon.instance.duseDieOrWin == false) {

            BagCon.instance.isCon = false;
            SoundController.instance.PlaySoundEffect (SoundController.instance.acs[7], false);
            // EndPanelManager reads this key to show the ending as reached.
            PlayerPrefs.SetInt ("endislock" + tujianIndex, 1);
            isOk = false;
            print ("胜利");
            MessageBroker.Default.Publish (new FeedbackPanelController.FeedbackMessage ());
            BagCon.instance.WinOrDieHidePanel ();

            gsm.Win (sp);
            FinishActing = true;
        }

        FinishActing = true;
    }
    private void Update () {
        if (isOk == true && BagCon.instance.duseDieOrWin == false) {
            isOk = false;
            Invoke ("OnComplete", StartDelay);
        }
    }
}
