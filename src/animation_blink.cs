/*
 * Makes a grid of child images flicker. Each cycle picks a random third of the children, fades
 * them out, swaps their sprites and fades them back in, while half of the remaining children go
 * through the same fade-and-swap one step later. The cycle then restarts itself forever. Shuffle
 * supplies the random picks, and blink drives the timing with DOTween colour tweens and 0.3 s
 * waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class animation_blink : MonoBehaviour
{
	public Sprite[] imagesligth;
	private void Start()
	{
		StartCoroutine(blink());
	}

	/// <summary>
	/// Fisher-Yates shuffle done in place, returning the same list. A byte is redrawn while it is
	/// at or above num*(255/num), so byte % num stays uniform; for example, num 10 accepts only
	/// 0..249.
	/// </summary>
	public List<Transform> Shuffle(List<Transform> list)
	{
		RNGCryptoServiceProvider rNGCryptoServiceProvider = new RNGCryptoServiceProvider();
		int num = list.Count;
		while (num > 1)
		{
			byte[] array = new byte[1];
			do
			{
				rNGCryptoServiceProvider.GetBytes(array);
			}
			while (array[0] >= num * (255 / num));
			int index = array[0] % num;
			num--;
			Transform value = list[index];
			list[index] = list[num];
			list[num] = value;
		}
		return list;
	}

	private IEnumerator blink()
	{
		List<Transform> _array = new List<Transform>();
		int maxvalues;
		foreach (Transform item in base.transform)
		{
			_array.Add(item);
		}
		_array = Shuffle(_array);
		int max_values = Convert.ToInt32(_array.Count / 3);
		// With 10 children, max_values is 3, and the second group later takes 3 of the remaining
		// 7.
		for (int i = 0; i < max_values; i++)
		{
			Color endValue = Color.white;
			endValue.a = 0f;
			_array[i].GetComponent<Image>().DOColor(endValue, 0.3f);
		}
		yield return new WaitForSeconds(0.3f);
		for (int j = 0; j < max_values; j++)
		{
			// Random.Range with int arguments excludes 4, so indices are 0..3 and imagesligth
			// needs at least four sprites.
			_array[j].GetComponent<Image>().sprite = imagesligth[UnityEngine.Random.Range(0, 4)];
		}
		maxvalues = _array.Count - max_values;
		List<Transform> array2 = _array.GetRange(max_values, maxvalues);
		array2 = Shuffle(array2);
		int max_values2 = Convert.ToInt32(array2.Count / 2);
		for (int k = 0; k < max_values2; k++)
		{
			Color endValue2 = Color.white;
			endValue2.a = 0f;
			array2[k].GetComponent<Image>().DOColor(endValue2, 0.3f);
		}
		for (int l = 0; l < max_values; l++)
		{
			Color endValue3 = Color.white;
			endValue3.a = 1f;
			_array[l].GetComponent<Image>().DOColor(endValue3, 0.3f);
		}
		yield return new WaitForSeconds(0.3f);
		for (int m = 0; m < max_values2; m++)
		{
			array2[m].GetComponent<Image>().sprite = imagesligth[UnityEngine.Random.Range(0, 4)];
		}
		for (int n = 0; n < max_values2; n++)
		{
			Color endValue4 = Color.white;
			endValue4.a = 1f;
			array2[n].GetComponent<Image>().DOColor(endValue4, 0.3f);
		}
		yield return new WaitForSeconds(0.3f);
		// Starts a fresh pass with a new shuffle; this coroutine then ends.
		StartCoroutine(blink());
	}

	private void Update()
	{
	}
}
