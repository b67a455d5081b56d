using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The first scene's script: creates the managers that live across scenes, then loads the play
/// scene.
/// </summary>
public class StartSceneManager : MonoBehaviour
{
    void Start()
    {
        GameManager.GetSharedInstance();
        AdmobManager.GetSharedInstance();

        StartCoroutine(LoadPlayScene());
    }

    /// <summary>
    /// Waits one frame, so AdmobManager has run its Start and made the banners that the play scene
    /// uses.
    /// </summary>
    private IEnumerator LoadPlayScene()
    {
        yield return null;
        SceneManager.LoadScene("PlayScene");
    }
}
