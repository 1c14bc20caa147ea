using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Shows the menu or the game with the current level, the win panel and the waiting panel of the store, and
/// is what the scene's buttons call for a level, the next level, remove-ads and restore.
/// </summary>
public class GameSceneManager : MonoBehaviour
{
    public static GameSceneManager instance;
    //地面和墙壁的配色，同一序号配对
    public Color[] color1;
    public Color[] color2;
    public Transform sceneRoot;
    public GameObject menuPanel;
    public GameObject gamePanel;
    public GameObject winPanel;
    public Image winImage;
    public GameObject buyPanel;
    public GameObject buyBtn;
    public Text priceText;
    [Inject] private DiContainer container;
    [Inject] private LevelManager lm;
    private GameObject nowScene;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        InAppPurchseController.GetAndInit();
        MessageBroker.Default.Receive<InAppPurchseController.PurchaseResult>()
            .Subscribe(n => buyPanel.SetActive(false))
            .AddTo(this);
        if (PlayerPrefs.GetInt("desAd") == 1)
        {
            HideBuyBtn();
        }
        priceText.text = InAppPurchseController.instance.GetPrice(InAppPurchseController.instance.RemoveAds);
    }

    public void ShowScene(SceneInfo info)
    {
        if (nowScene != null)
        {
            Destroy(nowScene);
        }
        nowScene = container.InstantiatePrefab(info.prefab, sceneRoot);
    }

    public void ShowGamePanel()
    {
        menuPanel.SetActive(false);
        winPanel.SetActive(false);
        gamePanel.SetActive(true);
    }

    /// <summary>
    /// "nowlockLevel" keeps the highest cleared level, which CQLevelUnLock reads.
    /// </summary>
    public void Win(Sprite sp)
    {
        if (lm.nowlevel > PlayerPrefs.GetInt("nowlockLevel"))
        {
            PlayerPrefs.SetInt("nowlockLevel", lm.nowlevel);
        }
        winImage.sprite = sp;
        winPanel.SetActive(true);
    }

    public void ShowBuyPanel()
    {
        buyPanel.SetActive(true);
    }

    public void HideBuyBtn()
    {
        buyBtn.SetActive(false);
    }

    // The level is the number in the button's name, "(Clone)" stripped as levelInitControl does.
    public void LoadLevel(Transform levelBtn)
    {
        lm.LoadLevel(int.Parse(levelBtn.name.Split('(')[0]));
    }

    public void NextLevel()
    {
        lm.NextLevel();
    }

    public void BuyRemoveAds()
    {
        InAppPurchseController.instance.BuyRemoveAds();
    }

    public void RestorePurchases()
    {
        InAppPurchseController.instance.RestorePurchases();
    }
}
