using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ludo2
{
/// <summary>
/// Hides its own object 0.75 s after each activation. Setting called to false stops a second
/// coroutine starting, and resetting it to true lets the next activation repeat.
/// </summary>
public class self_hide_dot : MonoBehaviour
{
    

    // Start is called before the first frame update
   public bool called = true;
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
       
        if (gameObject.active &&  called)
        {
            called = false;
            StartCoroutine(hide());

        }
        
    }


    IEnumerator hide()
    {
       

            yield return new WaitForSeconds(0.75f);
            this.gameObject.SetActive(false);
            called = true;
        
       
    }
}
}
