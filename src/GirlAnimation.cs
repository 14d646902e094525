using UnityEngine;

/// <summary>
/// Both fields are set in the Inspector. The callbacks below are empty.
/// </summary>
public class GirlAnimation : MonoBehaviour
{
    public int state;
    public Animator girlAnimation;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void girlTriggersHerself()
    {

    }
}
