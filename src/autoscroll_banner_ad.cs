/*
 * Cycles banner images as a slideshow: once the global banner list is fully loaded, it replaces
 * the displayed child about every five seconds with a new prefab showing the next sprite, wrapping
 * at the end. SnapTo separately scrolls a ScrollRect so that a given item sits at the view's
 * origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class autoscroll_banner_ad : MonoBehaviour
{
	public List<Sprite> targets;

	public GameObject images_prefab;

	public static autoscroll_banner_ad instance;

	public ScrollRect scrollRect;

	public RectTransform contentPanel;

	private int currunt_index = 1;
	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		currunt_index = 1;
		StartCoroutine(change_target_start());
	}

	public IEnumerator change_target_start()
	{
		// Waits first for the expected banner count, then until that many images are in the list;
		// targets then refers to the same list object.
		yield return new WaitUntil(() => GlobalGameManager.instance.all_banner > 0);
		Debug.Log("calling from change target" + GlobalGameManager.instance.all_banner + " images count = " + GlobalGameManager.instance.banner_imageList.Count);
		yield return new WaitUntil(() => GlobalGameManager.instance.banner_imageList.Count == GlobalGameManager.instance.all_banner);
		targets = GlobalGameManager.instance.banner_imageList;
		StartCoroutine(change_target());
	}

	public IEnumerator change_target()
	{
		yield return new WaitForSeconds(3f);
		base.gameObject.transform.GetChild(0).GetComponent<AnimatableObject>().Animate(false);
		// The old child is gone long before the 2 s wait ends, so on the next pass GetChild(0) is
		// the image created below.
		UnityEngine.Object.Destroy(base.gameObject.transform.GetChild(0).gameObject, 0.1f);
		if (currunt_index >= targets.Count)
		{
			currunt_index = 0;
		}
		yield return new WaitForSeconds(2f);
		Debug.LogError(currunt_index);
		if (currunt_index >= targets.Count)
		{
			currunt_index = 0;
		}
		GameObject _img = UnityEngine.Object.Instantiate(images_prefab, base.transform);
		_img.GetComponent<Image>().sprite = targets[currunt_index];
		_img.gameObject.GetComponent<AnimatableObject>().Animate(true);
		// currunt_index starts at 1, so the first image shown here is the list's second entry, or
		// its first if the list holds only one.
		currunt_index++;
		StartCoroutine(change_target());
	}

	public void SnapTo(RectTransform target)
	{
		Canvas.ForceUpdateCanvases();
		// Forces a layout update first so positions are current, then offsets the content by the
		// target's position relative to the content in the scroll view's space.
		contentPanel.anchoredPosition = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position) - (Vector2)scrollRect.transform.InverseTransformPoint(target.position);
	}

	private void Update()
	{
	}
}
