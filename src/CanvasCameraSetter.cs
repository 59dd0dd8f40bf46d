/*
 * Points this GameObject's Canvas at the main camera on start, and also after every scene load if
 * onSceneLoaded is set; it runs in edit mode too.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Canvas))]
[ExecuteInEditMode]
public class CanvasCameraSetter : MonoBehaviour {
    public bool onSceneLoaded;

    void Start()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
        
        if(onSceneLoaded)
        {
            SceneManager.sceneLoaded += SceneLoaded;
        }
    }

    private void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        GetComponent<Canvas>().worldCamera = Camera.main;        
    }

    void OnDestroy()
    {
        // Removing a handler that was never added has no effect, so this is done whether or not
        // onSceneLoaded was set.
        SceneManager.sceneLoaded -= SceneLoaded;
    }
}
