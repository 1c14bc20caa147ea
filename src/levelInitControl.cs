/*
 * Labels a level button with its number in Chinese, Japanese or English, taking the number from
 * the parent object's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class levelInitControl : MonoBehaviour
{
    void Start()
    {
         Text text= transform.GetChild(0).GetComponent<Text>();
        // Text before the first '(' is kept; for example, parent 12(Clone) gives 12 and the label
        // Level 12.
        string s = transform.parent.name.Split('(')[0];
        if (Application.systemLanguage==SystemLanguage.Chinese||Application.systemLanguage==SystemLanguage.ChineseSimplified||Application.systemLanguage==SystemLanguage.ChineseTraditional)
        {
            text.text = "第 " + s + " 关";
        }
        else if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            text.text = $"レベル {s}";
        }
        else
        {
            text.text = $"Level " + s;
        }
    }
}
