/*
 * Shows a star-rating popup, with its open count and its finished flag stored through SQLHandler.
 * A FeedbackMessage opens the hidden panel at most three times in total, and never again once a
 * five-star rating has been confirmed. Clicking a star lights that star and every star before it;
 * confirming with at least five lit stars opens Url, and the panel closes either way.
 */
using System;
using System.Linq;
using DG.Tweening;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class FeedbackPanelController : MonoBehaviour {
    [Inject] private SQLHandler _sh;

    private int FeedbackCounter {
        get => _sh.GetSystemData("FeedbackCounter", 0);
        set => _sh.SetSystemData("FeedbackCounter", value);
    }

    private bool FeedbackFinish {
        get => _sh.GetSystemData("FeedbackFinish", false);
        set => _sh.SetSystemData("FeedbackFinish", value);
    }

    public GameObject StarsRoot;
    public Button CloseButton;
    public Button ComfirmButton;
    [Space(10)] public string Url;

    private void Awake() {
        // The panel starts hidden, and the subscriptions made here keep working while it is
        // inactive because they are disposed only with the component.
        gameObject.SetActive(false);

        MessageBroker.Default.Receive<FeedbackMessage>()
            .Where(n => !gameObject.activeSelf)
            .Where(n => FeedbackCounter < 3)
            .Where(n => !FeedbackFinish)
            .Subscribe(n => {
                FeedbackCounter++;
                gameObject.SetActive(true);
                // Confirm stays disabled until a star is clicked during this showing.
                ComfirmButton.interactable = false;
            })
            .AddTo(this);

        StarsRoot.Children().ForEach(n => {
            n.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => {
                // Zero-duration fades set the alpha at once, and an alpha of 1 is what the confirm
                // check counts as a lit star.
                n.GetComponent<Image>().DOFade(1, 0);
                n.AfterSelf().ForEach(f => f.GetComponent<Image>().DOFade(0, 0));
                n.BeforeSelf().ForEach(i => i.GetComponent<Image>().DOFade(1, 0));
                ComfirmButton.interactable = true;
            }).AddTo(this);
        });

        CloseButton.OnClickAsObservable().Subscribe(_ => { gameObject.SetActive(false); }).AddTo(this);
        ComfirmButton.OnClickAsObservable().Subscribe(_ => {
            if (StarsRoot.Children().Where(n => Mathf.Approximately(n.GetComponent<Image>().color.a, 1)).Count() >=
                5) {
                Application.OpenURL(Url);
                FeedbackFinish = true;
            }

            gameObject.SetActive(false);
        }).AddTo(this);
    }

    public class FeedbackMessage { }
}
