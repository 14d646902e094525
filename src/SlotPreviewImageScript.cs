/*
 * Unity component that only carries inspector-set data for a slot preview: caption, pack, scene,
 * size flag and icon.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SlotPreviewImageScript : MonoBehaviour
{
    public string       Caption     = null;
    public string       PackName    = null;
    public string       SceneName   = null;
    public bool         IsBig       = false;
    public Sprite       IconImage   = null;

}
