/*
 * Loads the Main scene in the background while the splash shows, holding its activation. After two
 * seconds it fades out, then lets Main activate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashController : MonoBehaviour
{

    private AsyncOperation async;

    void Start()
    {
        async = SceneManager.LoadSceneAsync("Main");
        async.allowSceneActivation = false;

        Invoke("FadeOut", 2f);
    }

    private void FadeOut()
    {
        this.GetComponent<SceneFadeController>().FadeOut(FadeOutToMain);
    }

    private void FadeOutToMain()
    {
        async.allowSceneActivation = true;
    }
}
