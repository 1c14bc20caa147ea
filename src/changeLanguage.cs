/*
 * Shows exactly one of the child objects cn, jp or en by system language: any Chinese variant
 * picks cn, Japanese picks jp, and everything else falls back to en.
 */
using UnityEngine;

public class changeLanguage : MonoBehaviour
{
    void Start()
    {
        // Hiding all three first leaves only the match active.
        transform.Find("cn").gameObject.SetActive(false);
        transform.Find("jp").gameObject.SetActive(false);
        transform.Find("en").gameObject.SetActive(false);
        if (Application.systemLanguage==SystemLanguage.Chinese||Application.systemLanguage==SystemLanguage.ChineseSimplified||Application.systemLanguage==SystemLanguage.ChineseTraditional)
        {
            transform.Find("cn").gameObject.SetActive(true);
        }
        else if (Application.systemLanguage==SystemLanguage.Japanese)
        {
            transform.Find("jp").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("en").gameObject.SetActive(true);
        }
    }
}
