/*
 * Keeps its game object active only in iPhone or macOS player builds and deactivates it on every
 * other platform.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CheckIsIos : MonoBehaviour
{
    void Start()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            gameObject.SetActive(true);
        }
        else gameObject.SetActive(false);
    }
}
