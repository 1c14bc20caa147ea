/*
 * Sets the look and clickability of a row of level buttons each time the object is enabled, using
 * the progress number saved under "nowlockLevel". Child i stands for level start + i, so the
 * object needs at least end - start + 1 children. Each child has a second child that is shown only
 * for cleared levels.
 */
using UnityEngine;
using UnityEngine.UI;

public class CQLevelUnLock : MonoBehaviour {
    public int start;
    public int end;
    public int nowIndex;
    public int endLevel;

    void Start () {

    }

    private void OnEnable() {
        // GetInt returns 0 when the key has never been saved, so with no saved progress the first
        // level is the one treated as next.
        nowIndex = PlayerPrefs.GetInt ("nowlockLevel");
        for (int i = 0; i < end - start + 1; i++) {
            // The endLevel button is changed only when it is exactly the next level. In every
            // other case it keeps whatever look it already had.
            if (start + i == endLevel) {
                if (start + i == nowIndex + 1) {
                    print (start + i);
                    transform.GetChild (i).GetComponent<Image> ().color = new Color (1, 1, 1, 1);
                    transform.GetChild (i).GetComponent<Image> ().raycastTarget = true;
                }
            } else if (start + i > nowIndex + 1) {
                print (start + i);
                transform.GetChild (i).GetComponent<Image> ().color = new Color (0.7f, 0.7f, 0.7f, 1f);
                transform.GetChild (i).GetComponent<Image> ().raycastTarget = false;
                transform.GetChild (i).GetChild (1).gameObject.SetActive (false);
            } else {
                if (start + i == nowIndex + 1) {
                    print (start + i);
                    print ("解锁");
                    transform.GetChild (i).GetComponent<Image> ().color = new Color (1, 1, 1, 1);
                    transform.GetChild (i).GetComponent<Image> ().raycastTarget = true;
                    transform.GetChild (i).GetChild (1).gameObject.SetActive (false);
                } else if (start + i <= nowIndex) {
                    print (start + i);
                    print ("已过关");
                    transform.GetChild (i).GetComponent<Image> ().color = new Color (1, 1, 1, 1);
                    transform.GetChild (i).GetComponent<Image> ().raycastTarget = true;
                    transform.GetChild (i).GetChild (1).gameObject.SetActive (true);
                    transform.GetChild (i).GetChild (1).GetComponent<Image> ().color = new Color (1, 1, 1, 1);
                }
            }
        }
    }
}
