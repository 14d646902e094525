/*
 * Plays the ticking clip each time a 2D collision begins on this object.
 */
using UnityEngine;

public class CFortuneWheelArrow : MonoBehaviour
{
	public AudioClip Spining = null;

	private AudioSource m_Audio = null;

	private void Start()
	{
		m_Audio = GetComponent<AudioSource> ();
	}

	void OnCollisionEnter2D ( Collision2D collision )
	{
		m_Audio.PlayOneShot (Spining);
	}
}
