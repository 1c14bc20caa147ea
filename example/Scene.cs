// Does Unity's part for the game: builds the scene that Unity's scene file would hold (blank placeholder art,
// buttons wired with persistent calls), registers the assets with Resources, runs the frames and takes the
// player's taps as typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using static UnityEditor.Events.UnityEventTools;

public static class Scene
{
    /// <summary>
    /// Length in seconds of every frame the host runs; wait turns its seconds into a count of these
    /// frames.
    /// </summary>
    public const float Frame = 0.05f;

    /// <summary>
    /// Splits only at the first '/'. The first name picks a root by exact name and the rest goes to
    /// Transform.Find, so "Canvas/Menu/Levels/30" finds the root Canvas and then Menu/Levels/30
    /// beneath it. An unknown root gives null, and among roots with the same name the first in the
    /// list wins.
    /// </summary>
    public static Transform Find(string path)
    {
        var parts = path.Split('/', 2);
        var root = SceneManager.roots.FirstOrDefault(r => r.name == parts[0]);
        return parts.Length == 1 ? root : root?.Find(parts[1]);
    }

    /// <summary>Runs one command: click PATH, show PATH or wait SECONDS.</summary>
    public static void Run(string command)
    {
        // Splitting at the first space keeps a path with spaces whole in arg. An empty or blank
        // command gives the verb "" and does nothing.
        var parts = command.Trim().Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "click":
                // The frame runs even when the tap is refused, so every click moves time on by one
                // Frame and lets the Starts of anything the tap switched on run.
                Tap(arg);
                SceneManager.Step(Frame);
                break;
            case "show":
                // Show prints from the found object downward, whether or not it is active.
                var t = Find(arg);
                if (t == null)
                    Console.WriteLine("no object " + arg);
                else
                    Show(t, "");
                break;
            case "wait":
                // The frame count is the seconds divided by Frame, then rounded. "wait 0.5" gives
                // 10 frames, "wait 0.07" gives 1.4 and so 1 frame, and anything under half a frame
                // gives none. Text that is not a number makes float.Parse throw, and Run does not
                // catch it.
                for (int i = 0; i < Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / Frame); i++)
                    SceneManager.Step(Frame);
                break;
            case "":
                break;
            default:
                Console.WriteLine("commands: click PATH, show PATH, wait SECONDS");
                break;
        }
    }

    // As a finger would: only an active button that is interactable and whose image takes taps.
    static void Tap(string path)
    {
        var t = Find(path);
        var button = t?.GetComponent<Button>();
        // The checks run left to right and stop at the first failure, so a missing object or
        // Button is reported before its activity is read. The Image is expected to exist, since
        // Btn always adds one.
        if (button == null || !t.gameObject.activeInHierarchy || !button.interactable || !t.GetComponent<Image>().raycastTarget)
            Console.WriteLine("can't tap " + path);
        else
            button.onClick.Invoke();
    }

    /// <summary>
    /// Prints depth first, with each child indented two spaces more than its parent. "(inactive)"
    /// reflects activeSelf only, so a child under an inactive parent shows no mark. Line breaks in
    /// text are written as \n so that each object keeps to one line.
    /// </summary>
    static void Show(Transform t, string indent)
    {
        var image = t.GetComponent<Image>();
        var text = t.GetComponent<Text>();
        Console.WriteLine(indent + t.name + (t.gameObject.activeSelf ? "" : " (inactive)")
            + (image == null ? "" : $" [sprite {image.sprite?.name ?? "none"}, color {image.color.r},{image.color.g},{image.color.b},{image.color.a}{(image.raycastTarget ? "" : ", no taps")}]")
            + (text == null ? "" : " \"" + text.text.Replace("\n", "\\n") + "\""));
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), indent + "  ");
    }

    /// <summary>Replaces whatever is loaded with the game's scene, wakes Managers then Canvas, and runs a frame.</summary>
    public static void Load()
    {
        // Loops over a copy because Destroy removes each root from SceneManager.roots.
        foreach (var root in SceneManager.roots.ToList())
            UnityEngine.Object.Destroy(root.gameObject);
        // Placeholder sprites that carry only a name. endings[n-1] goes to level n, and items is
        // shared by the bag of every level.
        var endings = new[] { Art("ending1"), Art("ending2"), Art("ending3") };
        var items = new[] { Art("key"), Art("gem"), Art("lamp") };

        // Managers is created as an inactive root, so adding these components wakes none of them.
        // Their fields are filled in before Managers is switched on at the end of Load.
        var managers = Make("Managers", typeof(SceneContext), typeof(GameInstaller), typeof(GameSceneManager),
            typeof(ADManager), typeof(SoundController), typeof(AudioSource));
        // The installer is registered with the context while both are still asleep.
        managers.GetComponent<SceneContext>().Installers.Add(managers.GetComponent<GameInstaller>());
        var gsm = managers.GetComponent<GameSceneManager>();
        gsm.color1 = new[] { new Color(0.9f, 0.85f, 0.7f, 1), new Color(0.7f, 0.8f, 0.9f, 1), new Color(0.8f, 0.9f, 0.75f, 1) };
        gsm.color2 = new[] { new Color(0.6f, 0.45f, 0.3f, 1), new Color(0.3f, 0.4f, 0.6f, 1), new Color(0.4f, 0.55f, 0.35f, 1) };
        var sound = managers.GetComponent<SoundController>();
        // The clip order is the index order, which matches SoundController's note that 0 is click
        // and 7 is win.
        sound.acs = new[] { "click", "open", "close", "pick", "use", "fail", "hint", "win" }.Select(n => new AudioClip { name = n }).ToArray();
        sound.source = managers.GetComponent<AudioSource>();

        // Canvas is another inactive root, so everything built beneath it stays asleep until it is
        // switched on at the end.
        Make("Canvas");
        var menu = gsm.menuPanel = Make("Canvas/Menu");
        Make("Canvas/Menu/Title", typeof(changeLanguage));
        Txt("Canvas/Menu/Title/cn", "逃出房间");
        Txt("Canvas/Menu/Title/jp", "部屋から脱出");
        Txt("Canvas/Menu/Title/en", "Out of the Room");
        var unlock = Make("Canvas/Menu/Levels", typeof(CQLevelUnLock)).GetComponent<CQLevelUnLock>();
        unlock.start = 1;
        unlock.end = unlock.endLevel = 30;
        // Builds thirty buttons named 1 to 30. Each button's persistent call hands its own
        // transform to gsm.LoadLevel, and each button gets a hidden Pass image.
        for (int i = 1; i <= 30; i++)
        {
            var level = Btn("Canvas/Menu/Levels/" + i);
            AddObjectPersistentListener(level.onClick, gsm.LoadLevel, level.transform);
            Make($"Canvas/Menu/Levels/{i}/Label", typeof(levelInitControl));
            Txt($"Canvas/Menu/Levels/{i}/Label/Text", "");
            Img($"Canvas/Menu/Levels/{i}/Pass").gameObject.SetActive(false);
        }
        // Button 30 is greyed and stops taking taps, so Tap refuses it even though the Button
        // itself stays interactable.
        var endLevel = Find("Canvas/Menu/Levels/30").GetComponent<Image>();
        endLevel.color = new Color(0.7f, 0.7f, 0.7f, 1);
        endLevel.raycastTarget = false;
        var removeAds = Btn("Canvas/Menu/RemoveAds");
        AddPersistentListener(removeAds.onClick, gsm.BuyRemoveAds);
        gsm.buyBtn = removeAds.gameObject;
        gsm.priceText = Txt("Canvas/Menu/RemoveAds/Price", "");
        var restore = Btn("Canvas/Menu/Restore");
        restore.gameObject.AddComponent<CheckIsIos>();
        AddPersistentListener(restore.onClick, gsm.RestorePurchases);

        // Gallery has to run before the next line, because it creates the OpenEndings button and
        // the EndPanelManager on it that Find reads there.
        Gallery<EndPanelManager>("Endings", "endings", endings, "endislock", "newendislock");
        Find("Canvas/Menu/OpenEndings").GetComponent<EndPanelManager>().tipRoot = Popup("Canvas/Menu/Endings/Tip").transform;
        Img("Canvas/Menu/Endings/Tip/Frame");
        Make("Canvas/Menu/Endings/Tip/Panel");
        Txt("Canvas/Menu/Endings/Tip/Panel/Text", "");
        // The items gallery is built the same way but gets no tip popup.
        Gallery<ItemPanelManager>("Items", "items", items, "itemislock", "newItemislock");

        var game = gsm.gamePanel = Make("Canvas/Game");
        // The game panel starts hidden, so the menu is what shows after Load.
        game.SetActive(false);
        var tpm = game.AddComponent<CQTipPanelManager>();
        // Data reads each text file now, so a missing file stops Load with an exception from
        // File.ReadAllText.
        tpm.cn = Data("hints_cn");
        tpm.jp = Data("hints_jp");
        tpm.en = Data("hints_en");
        gsm.sceneRoot = Make("Canvas/Game/Scene").transform;
        var tips = Popup("Canvas/Game/Tips");
        var hint = Btn("Canvas/Game/Hint");
        // Persistent calls run in the order they were added, so a hint tap first opens the Tips
        // popup and then calls tpm.U.
        AddBoolPersistentListener(hint.onClick, tips.SetActive, true);
        AddPersistentListener(hint.onClick, tpm.U);
        tpm.root = Make("Canvas/Game/Tips/Root").transform;
        // Four tip slots, each with a text and a Lock button wired to tpm.LookAdClick.
        for (int i = 1; i <= 4; i++)
        {
            Make($"Canvas/Game/Tips/Root/Tip{i}");
            Txt($"Canvas/Game/Tips/Root/Tip{i}/Text", "");
            AddPersistentListener(Btn($"Canvas/Game/Tips/Root/Tip{i}/Lock").onClick, tpm.LookAdClick);
        }
        tpm.noAdsPanel = Popup("Canvas/Game/NoAds").transform;
        var win = gsm.winPanel = Make("Canvas/Game/Win");
        win.SetActive(false);
        var cwp = win.AddComponent<CQWinOrDiePanel>();
        // The win panel's component is handed the game panel's tip manager.
        cwp.cqpm = tpm;
        gsm.winImage = Img("Canvas/Game/Win/Ending");
        AddPersistentListener(Btn("Canvas/Game/Win/Hint").onClick, cwp.DieLookAd);
        cwp.tip = Popup("Canvas/Game/Win/Tip");
        Make("Canvas/Game/Win/Tip/Panel");
        Make("Canvas/Game/Win/Tip/Panel/Frame");
        Txt("Canvas/Game/Win/Tip/Panel/Frame/Text", "");
        AddPersistentListener(Btn("Canvas/Game/Win/Next").onClick, gsm.NextLevel);
        var toMenu = Btn("Canvas/Game/Win/Menu");
        // This button hides the game panel and then shows the menu. It never switches the win
        // panel off, so Win keeps activeSelf true under the hidden game panel.
        AddBoolPersistentListener(toMenu.onClick, game.SetActive, false);
        AddBoolPersistentListener(toMenu.onClick, menu.SetActive, true);

        var feedback = Make("Canvas/Feedback");
        Make("Canvas/Feedback/Stars");
        for (int i = 1; i <= 5; i++)
            Btn("Canvas/Feedback/Stars/Star" + i).GetComponent<Image>().color = new Color(1, 1, 1, 0);
        // The controller is added while Canvas is asleep, so all of the fields set below are in
        // place before it wakes.
        var fpc = feedback.AddComponent<FeedbackPanelController>();
        fpc.StarsRoot = Find("Canvas/Feedback/Stars").gameObject;
        fpc.CloseButton = Btn("Canvas/Feedback/Close");
        fpc.ComfirmButton = Btn("Canvas/Feedback/Confirm");
        fpc.Url = "https://store.example/rate-this-game";
        gsm.buyPanel = Img("Canvas/Buy").gameObject;
        gsm.buyPanel.SetActive(false);

        // Prefabs is never switched on, so nothing under it ever wakes. Only copies placed under
        // an active parent come alive.
        Make("Prefabs");
        for (int i = 1; i <= 5; i++)
        {
            var slot = Btn("Prefabs/i" + i);
            // When Instantiate copies a slot, this persistent call's target is remapped to the
            // copy's own BagItem, so Select acts on the copy. itemid is left at 0 here.
            AddPersistentListener(slot.onClick, slot.gameObject.AddComponent<BagItem>().Select);
            Img($"Prefabs/i{i}/Selected");
            // Registered under NewBag/i1 to NewBag/i5 for Resources.Load.
            Resources.assets["NewBag/i" + i] = slot.gameObject;
        }
        foreach (var name in new[] { "CreatItem", "ITEM1", "道具栏右", "道具栏左" })
            Resources.assets["NewBag/" + name] = Img("Prefabs/" + name).gameObject;
        // Builds three level prefabs, Level1 to Level3, each with its own ending sprite.
        for (int n = 1; n <= 3; n++)
            Level(n, endings[n - 1], items);
        // Level numbers cycle over the three prefabs by (i - 1) % 3 + 1, so levels 1, 4 and 30 use
        // Level1, Level1 and Level3.
        for (int i = 1; i <= 30; i++)
            Resources.assets["Data/Levels/" + i] = new SceneInfo { Level = i, prefab = Find("Prefabs/Level" + ((i - 1) % 3 + 1)).gameObject };

        // Managers wakes before Canvas. The Awake and OnEnable of everything under Managers, such
        // as SoundController setting its instance, therefore run before any behaviour under Canvas
        // wakes. The Step below then runs every pending Start.
        managers.SetActive(true);
        Find("Canvas").gameObject.SetActive(true);
        SceneManager.Step(Frame);
    }

    // A level for ending n: the floor and walls that the bag colours, Key and Gem to pick up, Door that uses the
    // selected item, Exit that wins, MoveCon, and the Bag with its slots and pickup popup.
    static void Level(int n, Sprite ending, Sprite[] items)
    {
        string path = "Prefabs/Level" + n;
        Make(path);
        var floor = Img(path + "/Floor");
        var walls = new[] { Img(path + "/WallL"), Img(path + "/WallR") };
        var key = Btn(path + "/Key");
        var gem = Btn(path + "/Gem");
        var door = Btn(path + "/Door");
        var exit = Btn(path + "/Exit");
        // Exit's win component gets the level number n as tujianIndex, the level's ending sprite
        // and a StartDelay of 0.5, and an Exit tap calls its OnComplete.
        var cqWin = exit.gameObject.AddComponent<CQWin>();
        cqWin.tujianIndex = n;
        cqWin.sp = ending;
        cqWin.StartDelay = 0.5f;
        AddPersistentListener(exit.onClick, cqWin.OnComplete);
        // MoveCon is made before Bag so that it can be handed to bag.moveConRoot.
        var moveCon = Make(path + "/MoveCon", typeof(GameMoveCon));
        var bag = Make(path + "/Bag", typeof(BagCon)).GetComponent<BagCon>();
        // The slot strip holds five images, item1 to item5.
        bag.bagRoot = Img(path + "/Bag/Slots").transform;
        for (int i = 1; i <= 5; i++)
            Img(path + "/Bag/Slots/item" + i);
        // The pickup popup shows a "+1" text and an item image, and closes when tapped.
        bag.getRoot = Popup(path + "/Bag/Get").transform;
        Make(path + "/Bag/Get/Panel");
        Txt(path + "/Bag/Get/Panel/Text", "+1");
        Img(path + "/Bag/Get/Panel/Item");
        bag.itemImages = items;
        bag.dimian = floor;
        bag.qiangbi = walls;
        bag.moveConRoot = moveCon;
        bag.BagRoot = bag.gameObject;
        // Key passes 0 and Gem passes 1 to GetItem, which are the places of the key and gem
        // sprites in items. Door passes 999 to UseItem.
        AddIntPersistentListener(key.onClick, bag.GetItem, 0);
        AddIntPersistentListener(gem.onClick, bag.GetItem, 1);
        AddIntPersistentListener(door.onClick, bag.UseItem, 999);
    }

    // A gallery: the popup, whose Root holds the inactive item template (frame, picture, "new" badge) and whose
    // Show panel holds a picture and a text, and the menu button that opens it, with the manager T (the endings'
    // or the items', alike in their fields) and its badge.
    static void Gallery<T>(string name, string table, Sprite[] sprites, string lockKey, string newKey) where T : MonoBehaviour
    {
        string path = "Canvas/Menu/" + name;
        var popup = Popup(path);
        Make(path + "/Root");
        var item = Btn(path + "/Root/Item");
        // The template starts inactive, so Tap refuses it.
        item.gameObject.SetActive(false);
        Img(path + "/Root/Item/Frame");
        Img(path + "/Root/Item/Picture");
        Img(path + "/Root/Item/New");
        Popup(path + "/Show");
        Make(path + "/Show/Panel");
        Img(path + "/Show/Panel/Picture");
        Txt(path + "/Show/Panel/Text", "");
        // The opener sits beside the popup and is named Open plus the gallery name, as in
        // Canvas/Menu/OpenEndings. Its tap shows the popup.
        var opener = Btn("Canvas/Menu/Open" + name);
        AddBoolPersistentListener(opener.onClick, popup.SetActive, true);
        var cni = opener.gameObject.AddComponent<CQCheckNewItem>();
        cni.lockKey = lockKey;
        cni.newKey = newKey;
        cni.newTip = Img("Canvas/Menu/Open" + name + "/New").gameObject;
        // dynamic binds these field names at run time, so a T that lacks any of them throws
        // RuntimeBinderException here rather than failing to compile.
        dynamic manager = opener.gameObject.AddComponent<T>();
        manager.cn = Data(table + "_cn");
        manager.jp = Data(table + "_jp");
        manager.en = Data(table + "_en");
        manager.sprites = sprites;
        manager.item = item.gameObject;
        manager.root = Find(path + "/Root");
        manager.showRoot = Find(path + "/Show");
        manager.cni = cni;
        // Click is found by name and must take one Transform, or CreateDelegate throws
        // ArgumentException. If the template is copied with Instantiate, the argument
        // item.transform lies inside it and is remapped to the copy's transform, while the manager
        // lies outside it and stays the target.
        AddObjectPersistentListener(item.onClick, (UnityAction<Transform>)Delegate.CreateDelegate(typeof(UnityAction<Transform>), manager, "Click"), item.transform);
    }

    // A new object at path under its parent, made first; a root starts inactive so nothing wakes too early.
    static GameObject Make(string path, params Type[] components)
    {
        // The name is the text after the last '/'. "Canvas/Menu/Title" names the object Title and
        // parents it under Canvas/Menu, which must already exist. If Find returns null,
        // SetParent(null) leaves the object as an active root.
        int slash = path.LastIndexOf('/');
        var go = new GameObject(path.Substring(slash + 1));
        if (slash < 0)
            go.SetActive(false);
        else
            go.transform.SetParent(Find(path.Substring(0, slash)));
        // Components are added after parenting, so each component's wake check already sees the
        // inactive root above it and stays asleep.
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    static Image Img(string path) => Make(path, typeof(Image)).GetComponent<Image>();

    /// <summary>
    /// Image goes on first, so every button has the Image that Tap and Show read.
    /// </summary>
    static Button Btn(string path) => Make(path, typeof(Image), typeof(Button)).GetComponent<Button>();

    static Text Txt(string path, string text)
    {
        var t = Make(path, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    // An inactive popup that closes when tapped.
    static GameObject Popup(string path)
    {
        var popup = Btn(path);
        // The persistent call closes the popup on any tap on it.
        AddBoolPersistentListener(popup.onClick, popup.gameObject.SetActive, false);
        popup.gameObject.SetActive(false);
        return popup.gameObject;
    }

    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>
    /// Files come from the Data folder next to the program, so Data("hints_cn") reads
    /// Data/hints_cn.txt.
    /// </summary>
    static TextAsset Data(string name) => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name + ".txt")));
}
