using UnityEngine;

public class FendaVexSparkManager : MonoBehaviour
{
	/// <summary>
	/// The first instance; any later copy destroys itself in Awake.
	/// </summary>
	static FendaVexSparkManager instance;

	void Awake()
	{
		// Keeps one object alive across scene loads and removes duplicates made when a scene is
		// loaded again.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
			Destroy(this.gameObject);
	}
}
