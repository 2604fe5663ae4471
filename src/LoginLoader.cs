/*
 * Waits until GameStart.gamestart is set, then instantiates the login screen prefab once under
 * this object's parent and hides the splash.
 */
using UnityEngine;
using Assets.Scripts.cmd;

public class LoginLoader : MonoBehaviour
{
    private bool inited = false;
    public GameObject Splash;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (inited)
        {
            return;
        }

        if (GameStart.gamestart)
        {
            // Set first so the early return stops a second login screen on later frames.
            inited = true;
            GameObject loginScreen = Instantiate(ResourceManager.inst.LoadLogin("login/login")) as GameObject;

            loginScreen.transform.parent = transform.parent;
            loginScreen.transform.localPosition = Vector3.zero;
            loginScreen.transform.localScale = Vector3.one;

            Splash.SetActive(false);
        }
    }
}
