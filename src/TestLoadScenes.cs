/*
 * Component holding only a debug label, file URL, bundle and scene name.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class TestLoadScenes : MonoBehaviour
{
    public Text DebugText;
    public string FileUrl;
    public string sceneAssetBundle;
    public string sceneName;
}
