using UnityEngine;

/// <summary>
/// Shows newTip while a gallery entry is unlocked (lockKey + i is 1) but not yet seen (newKey + i is 0), for
/// entries 1 to maxcount.
/// </summary>
public class CQCheckNewItem : MonoBehaviour
{
    public string lockKey = "endislock";
    public string newKey = "newendislock";
    public int maxcount = 3;
    public GameObject newTip;

    private void OnEnable()
    {
        CheckNew();
    }

    public void CheckNew()
    {
        bool isNew = false;
        for (int i = 1; i <= maxcount; i++)
        {
            if (PlayerPrefs.GetInt(lockKey + i) == 1 && PlayerPrefs.GetInt(newKey + i) == 0)
            {
                isNew = true;
            }
        }
        newTip.SetActive(isNew);
    }
}
