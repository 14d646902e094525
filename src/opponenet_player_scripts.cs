using UnityEngine;

/// <summary>
/// An opponent's seat at the dice game's table: the user seated there
/// </summary>
public class opponenet_player_scripts : MonoBehaviour
{
    public string userid;
}
