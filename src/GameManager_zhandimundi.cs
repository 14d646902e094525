/*
 * Runs the client side of a dice-betting table. Local bets pass a balance check in
 * click_place_bet, are sent through Socket_Controller_zhandimundi.Place_bet, and appear as chip
 * objects that fly to a bet area; other players' bets arrive through onplacebet. oNDICE_RESULT
 * animates the dice and lights the matching bet areas. onWinner_Update stores the local win, and
 * ResetData then shows the net result, clears the table and reopens betting. totalbet_amount and
 * winning_amount build up over one round and are cleared by ResetData, so the win must be reported
 * before ResetData runs for the net figure to include it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using tp;
using Newtonsoft.Json;
using DG.Tweening;
using SocketIO_tp;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager_zhandimundi : MonoBehaviour
{
	/// <summary>
	/// Profiles of other seated players, matched to socket user ids with int.Parse on their userid
	/// string. ResetData picks indexes 0 to 4 at random, so it needs at least five entries.
	/// </summary>
	public List<opponenet_player_scripts> players_opppent_profile;
	public int selected_bet_amount;
	public Text PlaceBet_time_txt;
	/// <summary>
	/// One transform per bet type, indexed by type - 1. Bet types and dice values share this
	/// indexing, so a die showing 3 lights index 2. Each area holds chip children, an optional
	/// "active" child and any spawned "win_object".
	/// </summary>
	public Transform[] type_bets_transform;
	public GameObject Coin_prefab;
	/// <summary>
	/// Chip sprites picked by getcoinsprite, so five entries are needed.
	/// </summary>
	public Sprite[] betsimages;
	/// <summary>
	/// users[0] is the local player's spot, where own chips start and result popups appear.
	/// users[1] is where bets from unmatched users start and where collected chips fly.
	/// </summary>
	public Transform[] users;
	public Text online_player_count;
	public Text name;
	public RawImage profile;
	public GameObject history_prefav;
	public Transform history_context;
	public GameObject startbetting, stopbetting, message_pnl;
	public Text coins_user, message_txt;
	public Animator wingo_animation;
	public GameObject win_amount_animation;
	public Sprite loss_txt_sprite;
	public GameObject supportobject, paymentobject;
	public GameObject Canvas;
	public Animator dice_pot;
	public Animator[] dices_animation_object;
	public GameObject exact_7_win_prefab;
	/// <summary>
	/// Set only by onWinner_Update for the local user and read then cleared by ResetData.
	/// </summary>
	public int winning_amount;
	/// <summary>
	/// Sum of this round's local bets, added to in click_place_bet_ and cleared by ResetData.
	/// </summary>
	public int totalbet_amount;
	/// <summary>
	/// Running total per bet type, indexed by type - 1, stored as text and parsed with
	/// Convert.ToInt32 on every bet.
	/// </summary>
	public Text[] TotalTexes;
	public Transform chipparent;
	public static GameManager_zhandimundi instance;
	void Start()
	{
		referesh_usercoins();

		// A random figure from 100 to 499, not taken from any server data.
		online_player_count.text = "Online - " + UnityEngine.Random.Range(100, 500);
		name.text = GlobalGameManager.instance.GetPlayerPersonalDetails().userName;

		// Default chip value until select_bet_amount changes it.
		selected_bet_amount = 10;
	}

	public void select_bet_amount(int amount)
	{
		selected_bet_amount = amount;
	}
	internal void onupdate_wallet_amount(float v)
	{
		coins_user.text = v.ToString();
	}

	public void set_history(List<Socket_Controller_zhandimundi.last_history> data)
	{
	}

	/// <summary>
	/// Shows a banner panel for two seconds. It serves both the start-betting and the stop-betting
	/// banners.
	/// </summary>
	public IEnumerator start_betting_stop_betting_destroy(GameObject pnl)
	{
		pnl.GetComponent<AnimatableObject>().Animate(true);
		pnl.SetActive(true);
		yield return new WaitForSeconds(2);
		pnl.SetActive(false);
	}

	#region exit and message

	public void exit()
	{
		StartCoroutine(exit_couruntine());
	}
	/// <summary>
	/// The socket and data singletons are destroyed first. The half-second wait comes before the
	/// disconnect through Socket_Controller_zhandimundi, and scene 0 is loaded last.
	/// </summary>
	public IEnumerator exit_couruntine()
	{
		Destroy(SocketIOComponent.instance.gameObject);
		Destroy(TestSocketIO.Instance.gameObject);
		Destroy(DataManager.Instance.gameObject);
		yield return new WaitForSeconds(0.5f);
		Socket_Controller_zhandimundi.instance.socketManager.Socket.Disconnect();
		SoundManager.instance.ToggleBgMusic(true);
		SceneManager.LoadScene(0);
	}
	#endregion

	public void oNDICE_RESULT(List<int> dices)
	{
		Debug.LogError("dice Values = " + dices);
		StartCoroutine(startdice_roll(dices));
	}

	/// <summary>
	/// The pot plays its roll state, then after two seconds returns to its idle state. Each die
	/// object then plays a state built from its value, so a 4 plays "4_dice_zhnadi". The list must
	/// not hold more values than dices_animation_object has entries.
	/// </summary>
	public IEnumerator startdice_roll(List<int> dices)
	{
		yield return new WaitForSeconds(0);
		this.GetComponent<AudioSource>().Play();
		List<int> diceresult = dices;
		dice_pot.Play("startroll_zhandimundi");
		SoundManager.instance.playdice_rollsound();
		yield return new WaitForSeconds(2);
		dice_pot.Play("zhandimundi_dice_pot");
		SoundManager.instance.playdice_rollsound();
		for (int i = 0; i < diceresult.Count; i++)
		{
			dices_animation_object[i].gameObject.SetActive(true);
			dices_animation_object[i].Play(diceresult[i].ToString() + "_dice_zhnadi");
		}
		yield return new WaitForSeconds(2.5f);

		// After the dice settle, each value lights bet area value - 1. A repeated value spawns
		// only one win object, because the "active" child is already on by its second pass.
		foreach (var item in diceresult)
		{
			Transform child = type_bets_transform[item - 1].Find("active");
			if (child != null)
				if (!child.gameObject.active)
				{
					child.gameObject.SetActive(true);
					GameObject R = Instantiate(exact_7_win_prefab, type_bets_transform[item - 1]);
					R.name = "win_object";
					R.gameObject.SetActive(true);
					R.GetComponent<AnimatableObject>().Animate(true);
				}
		}
	}

	/// <summary>
	/// Only the local user's result is kept, and it replaces any earlier value instead of adding to
	/// it.
	/// </summary>
	public void onWinner_Update(int userid, int betamount)
	{
		if (userid == GlobalGameManager.USER_ID)
		{
			winning_amount = betamount;
			Debug.LogError("wining amount getting = " + betamount);
		}
	}

	/// <summary>
	/// Ends a round in this order: clear totals and highlights, fade out win objects, hide the
	/// dice, show the local net result, send chips away, then announce the new betting phase.
	/// </summary>
	public void ResetData()
	{
		foreach (var item in TotalTexes)
		{
			item.text = "0";
		}
		foreach (var item in type_bets_transform)
		{
			foreach (Transform item2 in item)
			{
				if (item2.name.Contains("active"))
				{
					item2.gameObject.SetActive(false);
				}
			}
		}

		foreach (var item in type_bets_transform)
		{
			foreach (Transform item2 in item)
			{
				if (item2.name.Contains("win_object"))
				{
					item2.GetComponent<AnimatableObject>().Animate(false);
					Destroy(item2.gameObject, 1);
				}
			}
		}

		for (int i = 0; i < dices_animation_object.Length; i++)
		{
			dices_animation_object[i].gameObject.SetActive(false);
			dices_animation_object[i].Play("imageanimation");
		}
		dice_pot.Play("zhandimundi_dice_pot");




		// Chips are sorted into buckets by the value encoded in their name. For
		// "7updowncoin@50_b", splitting on '@' gives "50_b" and splitting on '_' gives "50".
		// Values other than 10, 50, 100, 1000 and 5000 go into no bucket.
		List<GameObject> chips = new List<GameObject>();
		List<GameObject> chips1 = new List<GameObject>();
		List<GameObject> chips2 = new List<GameObject>();
		List<GameObject> chips3 = new List<GameObject>();
		List<GameObject> chips4 = new List<GameObject>();
		List<GameObject> chips5 = new List<GameObject>();
		foreach (var item in type_bets_transform)
		{
			foreach (Transform item2 in item)
			{
				if (item2.name.Contains("7updowncoin"))
				{
					int amount = Convert.ToInt32(item2.name.Split('@')[1].Split('_')[0]);
					if (amount == 10)
						chips1.Add(item2.gameObject);
					else if (amount == 50)
						chips2.Add(item2.gameObject);
					else if (amount == 100)
						chips3.Add(item2.gameObject);
					else if (amount == 1000)
						chips4.Add(item2.gameObject);
					else if (amount == 5000)
						chips5.Add(item2.gameObject);
				}
			}
		}

		// The round totals are copied and then zeroed, so the next round starts from zero even
		// though the copies are still used below.
		int testwin = winning_amount;
		winning_amount = 0;

		int k = totalbet_amount;
		totalbet_amount = 0;
		// Shows the net result for the round. A bet of 150 with a win of 0 shows "-150" in red
		// with the loss sprite. A bet of 100 with a win of 300 shows "+200" with coin and crown.
		// Equal amounts show no popup.
		if (k > testwin)
		{
			int c = k - testwin;
			GameObject prefab1 = Instantiate(win_amount_animation, users[0]);
			prefab1.GetComponent<Image>().sprite = loss_txt_sprite;
			prefab1.transform.Find("Text").GetComponent<Text>().color = Color.red;
			prefab1.transform.Find("Text").GetComponent<Text>().text = "-" + c;
			prefab1.transform.Find("coin").gameObject.SetActive(false);
			prefab1.transform.Find("crown").gameObject.SetActive(false);
			prefab1.GetComponent<Animator>().Play("win_amount_txt_animation");
			Destroy(prefab1, 3);
		}
		else if (k != testwin)
		{
			int c = testwin - k;
			GameObject prefab1 = Instantiate(win_amount_animation, users[0]);
			prefab1.transform.Find("Text").GetComponent<Text>().text = "+" + c;
			prefab1.transform.Find("coin").gameObject.SetActive(true);
			prefab1.transform.Find("crown").gameObject.SetActive(true);
			prefab1.GetComponent<Animator>().Play("win_amount_txt_animation");
			Destroy(prefab1, 3);
		}



		Debug.LogError("wininng amount reset daTA = " + testwin);

		// Chips worth the win are chosen greedily from the largest value down, and each step is
		// capped by the chips on the table. With a win of 1270, two 1000 chips, one 100 chip, no
		// 50 chips and three 10 chips: one 1000 chip is taken (270 left), the single 100 chip (170
		// left), no 50 chips, then all three 10 chips (140 left).
		if (testwin >= 5000)
		{
			int q = testwin / 5000;
			if (q < chips5.Count)
			{
				testwin -= q * 5000;
				chips.AddRange(chips5.GetRange(0, q));
			}
			else
			{
				testwin -= chips5.Count * 5000;
				chips.AddRange(chips5.GetRange(0, chips5.Count));
			}
		}
		if (testwin >= 1000)
		{
			int q = testwin / 1000;
			if (q < chips4.Count)
			{
				testwin -= q * 1000;
				chips.AddRange(chips4.GetRange(0, q));
			}
			else
			{
				testwin -= chips4.Count * 1000;
				chips.AddRange(chips4.GetRange(0, chips4.Count));
			}
		}
		if (testwin >= 100)
		{
			int q = testwin / 100;
			if (q < chips3.Count)
			{
				testwin -= q * 100;
				chips.AddRange(chips3.GetRange(0, q));
			}
			else
			{
				testwin -= chips3.Count * 100;
				chips.AddRange(chips3.GetRange(0, chips3.Count));
			}
		}
		if (testwin >= 50)
		{
			int q = testwin / 50;
			if (q < chips2.Count)
			{
				testwin -= q * 50;
				chips.AddRange(chips2.GetRange(0, q));

			}
			else
			{
				testwin -= chips2.Count * 50;
				chips.AddRange(chips2.GetRange(0, chips2.Count));
			}
		}
		// Only this step removes the taken chips from their bucket. The remainder check below then
		// picks a 10 chip that was not already chosen.
		if (testwin >= 10)
		{
			int q = testwin / 10;
			if (q < chips1.Count)
			{
				testwin -= q * 10;
				chips.AddRange(chips1.GetRange(0, q));
				chips1.RemoveRange(0, q);
			}
			else
			{
				testwin -= chips1.Count * 10;
				chips.AddRange(chips1.GetRange(0, chips1.Count));
				chips1.RemoveAll(x => true);
			}
		}
		// A remainder of 1 to 9 adds one more 10 chip, if any are left.
		if (testwin < 10 && chips1.Count > 0)
			if (testwin != 0)
			{
				chips.Add(chips1[0]);
			}

		Debug.LogError("WIN gAMEOBJECTS CHIPS COUNT  = " + chips.Count);

		// The chosen chips move under users[1], tween there over one second and are destroyed
		// after 1.2 seconds.
		foreach (var item in chips)
		{
			item.transform.SetParent(users[1]);
			item.transform.DOMove(users[1].transform.position, 1);
			Destroy(item.gameObject, 1.2f);
		}
		Debug.Log("resetdata gamecontroller" + type_bets_transform);
		// Goes through every chip-named child in each area. On a one-in-three roll the chip flies
		// to a random opponent, who gets a popup for a random amount from -5000 to 19999: a
		// positive amount uses the win styling, a negative one the loss styling, and zero shows
		// nothing. Other chips fly to users[1]. All are destroyed after one second.
		foreach (var item in type_bets_transform)
		{
			foreach (Transform item2 in item)
			{
				if (item2.name.Contains("7updowncoin"))
				{
					if (UnityEngine.Random.Range(0, 3) == 1)
					{
						int index = UnityEngine.Random.Range(0, 5);
						int TAKE_chips_From_Winner = UnityEngine.Random.Range(-5000, 20000);
						if (TAKE_chips_From_Winner > 0)
						{
							int TakeChipsFromWinner2 = TAKE_chips_From_Winner;
							GameObject prefab12 = Instantiate(win_amount_animation, players_opppent_profile[index].transform);
							prefab12.transform.Find("Text").GetComponent<Text>().text = "+" + TakeChipsFromWinner2;
							prefab12.transform.Find("coin").gameObject.SetActive(true);
							prefab12.transform.Find("crown").gameObject.SetActive(true);
							prefab12.GetComponent<Animator>().Play("win_amount_txt_animation");
							Destroy(prefab12, 3);
						}
						else if (TAKE_chips_From_Winner != 0)
						{
							int TakeChipsFromWinner2 = TAKE_chips_From_Winner;
							GameObject prefab12 = Instantiate(win_amount_animation, players_opppent_profile[index].transform);
							prefab12.GetComponent<Image>().sprite = loss_txt_sprite;
							prefab12.transform.Find("Text").GetComponent<Text>().color = Color.red;
							prefab12.transform.Find("Text").GetComponent<Text>().text = "-" + TakeChipsFromWinner2;
							prefab12.transform.Find("coin").gameObject.SetActive(false);
							prefab12.transform.Find("crown").gameObject.SetActive(false);
							prefab12.GetComponent<Animator>().Play("win_amount_txt_animation");
							Destroy(prefab12, 3);
						}


						item2.transform.DOMove(players_opppent_profile[index].transform.position, 1);
						Destroy(item2.gameObject, 1f);
					}
					else
					{
						item2.transform.DOMove(users[1].transform.position, 1);
						Destroy(item2.gameObject, 1);
					}
				}
			}
			// A second pass over the same area. The chips from the first pass have not been
			// destroyed yet, so each one again gets a random target and is reparented to it.
			foreach (Transform item2 in item)
			{
				if (item2.name.Contains("7updowncoin"))
				{
					if (UnityEngine.Random.Range(0, 3) == 1)
					{
						int index = UnityEngine.Random.Range(0, 5);
						item2.transform.SetParent(players_opppent_profile[index].transform);
						item2.transform.DOMove(players_opppent_profile[index].transform.position, 1);
						Destroy(item2.gameObject, 1);
					}
					else
					{
						item2.transform.SetParent(users[1]);
						item2.transform.DOMove(users[1].transform.position, 1);
						Destroy(item2.gameObject, 1);
					}
				}
			}
		}
		// Betting reopens after the clear-up, with a sound and the start banner.
		SoundManager.instance.Play_startbetting_TXT_Sound();
		StartCoroutine(start_betting_stop_betting_destroy(startbetting));
	}

	public void referesh_usercoins()
	{
	}

	/// <summary>
	/// The chip value is checked against gamePoints[0], parsed as a float. A bet equal to the
	/// balance is allowed. A lower balance opens the message panel and places no bet.
	/// </summary>
	public void click_place_bet(int type)
	{
		if (System.Convert.ToInt32(selected_bet_amount) <= float.Parse(GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints[0]))
		{
			StartCoroutine(click_place_bet_(type));
		}
		else
		{
			message_pnl.SetActive(true);
			message_txt.text = "insufficient balance.";
		}
	}

	public IEnumerator click_place_bet_(int type)
	{
		// Bets count only while the countdown text is visible. update_place_bet_timmer shows it,
		// and OnEnable and the stop signal hide it, so taps outside the betting window do nothing.
		if (PlaceBet_time_txt.gameObject.active)
		{
			SoundManager.instance.PlaychipSound();
			SoundManager.instance.PlaychipSound();

			totalbet_amount += selected_bet_amount;

			// mainWallet is a string, so it is parsed, reduced on the client and written back
			// before the bet is sent.
			GlobalGameManager.instance.GetPlayerPersonalDetails().mainWallet = (float.Parse(GlobalGameManager.instance.GetPlayerPersonalDetails().mainWallet) - selected_bet_amount).ToString();

			Socket_Controller_zhandimundi.instance.Place_bet(selected_bet_amount.ToString(), type.ToString());

			GameObject gm = Instantiate(Coin_prefab, users[0]);
			// type is 1-based, matching TotalTexes and type_bets_transform.
			TotalTexes[type - 1].text = (Convert.ToInt32(TotalTexes[type - 1].text) + selected_bet_amount).ToString();
			StartCoroutine(animateprofile(users[0].GetComponent<Animator>(), users[0].name));
			// This name format is what ResetData parses to find the chip's value and to collect
			// chips.
			gm.name = "7updowncoin@" + selected_bet_amount + "_b";
			gm.GetComponent<Image>().sprite = getcoinsprite(selected_bet_amount);
			yield return new WaitForSeconds(0.1f);

			// The loop leaves childcount equal to the area's child count, and one child chosen at
			// random is the landing spot. An area with no children would make GetChild fail.
			int childcount = 0;
			for (int i = 0; i < type_bets_transform[type - 1].childCount; i++)
			{
				childcount++;
			}
			int randomchild = UnityEngine.Random.Range(0, childcount);
			gm.transform.DOMove(type_bets_transform[type - 1].GetChild(randomchild).position, 0.7f).SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.7f);
			// The coin is reparented only after the flight, so ResetData finds it in the area only
			// once it has landed.
			gm.transform.parent = type_bets_transform[type - 1];
			gm.transform.DOScaleX(1.2f, 0.4f);
			gm.transform.DOScaleY(1.2f, 0.4f);
		}
	}


	/// <summary>
	/// Plays the state named after the profile object, then after 0.4 seconds switches to
	/// "profile_chip_work".
	/// </summary>
	public IEnumerator animateprofile(Animator user, string name)
	{
		user.Play(name);
		yield return new WaitForSeconds(0.4f);
		user.Play("profile_chip_work");
	}

	/// <summary>
	/// Handles bets broadcast from the server. Types 1 to 12 pass the type &lt; 13 check. The local
	/// user's own bets are skipped because click_place_bet_ has already shown them.
	/// </summary>
	public IEnumerator onplacebet(int userid, int betamount, int type)
	{
		Debug.Log("placebet time = " + type);
		if (type < 13)
		{
			if (userid != GlobalGameManager.USER_ID)
			{
				TotalTexes[type - 1].text = (Convert.ToInt32(TotalTexes[type - 1].text) + betamount).ToString();
				SoundManager.instance.PlaychipSound();
				GameObject gm;
				// A seated opponent's chip starts from their profile. A bettor not in
				// players_opppent_profile is shown from users[1] instead.
				if (players_opppent_profile.Exists(x => int.Parse(x.userid) == userid))
				{
					Debug.LogError("on placebet responce found= ");
					gm = Instantiate(Coin_prefab, players_opppent_profile.Find(x => int.Parse(x.userid) == userid).gameObject.transform);
					gm.name = "7updowncoin@" + betamount + "_b";

					int childcount = 0;
					for (int i = 0; i < type_bets_transform[type - 1].childCount; i++)
					{
						childcount++;
					}

					int randomchild = UnityEngine.Random.Range(0, childcount);
					StartCoroutine(animateprofile(players_opppent_profile.Find(x => int.Parse(x.userid) == userid).gameObject.GetComponent<Animator>(), players_opppent_profile.Find(x => int.Parse(x.userid) == userid).gameObject.name));



					gm.GetComponent<Image>().sprite = getcoinsprite(betamount);
					yield return new WaitForSeconds(0.1f);

					gm.transform.DOMove(type_bets_transform[type - 1].GetChild(randomchild).position, 0.7f).SetEase(Ease.Linear).OnComplete(() => { });
					yield return new WaitForSeconds(0.7f);
					gm.transform.parent = type_bets_transform[type - 1];
					gm.transform.DOScaleX(1.2f, 0.4f);
					gm.transform.DOScaleY(1.2f, 0.4f);

				}
				else
				{
					gm = Instantiate(Coin_prefab, users[1]);
					gm.name = "7updowncoin@" + betamount + "_b";
					StartCoroutine(animateprofile(users[1].gameObject.GetComponent<Animator>(), users[1].gameObject.name));
					gm.GetComponent<Image>().sprite = getcoinsprite(betamount);
					yield return new WaitForSeconds(0.1f);
					int childcount = 0;
					for (int i = 0; i < type_bets_transform[type - 1].childCount; i++)
					{
						childcount++;
					}
					int randomchild = UnityEngine.Random.Range(0, childcount);
					gm.transform.DOMove(type_bets_transform[type - 1].GetChild(randomchild).position, 0.7f).SetEase(Ease.Linear);
					yield return new WaitForSeconds(0.7f);
					gm.transform.parent = type_bets_transform[type - 1];
					gm.transform.DOScaleX(1.2f, 0.4f);
					gm.transform.DOScaleY(1.2f, 0.4f);
				}
			}
		}
	}

	/// <summary>
	/// Picks a chip sprite by value: 10 maps to index 0, 25 to 1, 100 to 2, 500 to 3 and anything
	/// above 1000 to 4.
	/// </summary>
	public Sprite getcoinsprite(int amt)
	{
		if (amt <= 10)
			return betsimages[0];
		else if (amt <= 50)
			return betsimages[1];
		else if (amt <= 100)
			return betsimages[2];
		else if (amt <= 1000)
			return betsimages[3];
		else
			return betsimages[4];
	}

	/// <summary>
	/// Static access point for other components. It holds the most recently awakened instance.
	/// </summary>
	private void Awake()
	{
		instance = this;
	}
	public void OnUserProfileDownloaded(Texture2D userProfileSprite)
	{
	}

	/// <summary>
	/// Downloads an image and passes it to the callback. A null texture gives the callback null;
	/// otherwise the image is copied into a new RGB24 texture without mipmaps and named imageName.
	/// The request is disposed in both cases.
	/// </summary>
	IEnumerator WaitAndDownloadImage(string imageUrl, string imageName, Action<Texture2D> callBackMathod)
	{
		WWW wwwObject = new WWW(imageUrl);
		yield return wwwObject;

		if (wwwObject.texture == null)
		{
			Debug.LogError("Error while downloading opponent profile picture ...");

			if (callBackMathod != null)
			{
				callBackMathod(null);
			}
		}
		else
		{
			Texture2D texture = new Texture2D(wwwObject.texture.width, wwwObject.texture.height, TextureFormat.RGB24, false);
			wwwObject.LoadImageIntoTexture(texture);
			texture.name = imageName;

			if (callBackMathod != null)
			{
				callBackMathod(texture);
			}
		}
		wwwObject.Dispose();
	}

	/// <summary>
	/// Betting stays closed from enable until the first countdown update shows the timer.
	/// </summary>
	private void OnEnable()
	{
		PlaceBet_time_txt.gameObject.SetActive(false);
	}

	/// <summary>
	/// With isshow true this shows the countdown, for example "Place Bet : 12s". With false it
	/// plays the stop sound, shows the stop banner and hides the timer, which closes
	/// click_place_bet_.
	/// </summary>
	public void update_place_bet_timmer(int time, bool isshow)
	{
		if (isshow)
		{
			PlaceBet_time_txt.gameObject.SetActive(true);
			PlaceBet_time_txt.text = "Place Bet : " + time + "s";
		}
		else
		{
			SoundManager.instance.Play_stopbetting_TXT_Sound();
			StartCoroutine(start_betting_stop_betting_destroy(stopbetting));
			PlaceBet_time_txt.gameObject.SetActive(false);

		}

	}
}
