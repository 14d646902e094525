using System.Collections;
using UnityEngine;

/// <summary>
/// The fruit line game's win celebration: hidden until a big win shows it, then shown for a while
/// (a mega win longer) and hidden again.
/// </summary>
public class win_animation : MonoBehaviour
{
	public static win_animation instance;

	public float showtime = 3f;

	private void Awake()
	{
		instance = this;
		gameObject.SetActive(false);
	}

	public IEnumerator onshowinninganimation()
	{
		yield return new WaitForSeconds(showtime);
		gameObject.SetActive(false);
	}

	public IEnumerator onshowinninganimation_mega()
	{
		yield return new WaitForSeconds(showtime * 2);
		gameObject.SetActive(false);
	}
}
