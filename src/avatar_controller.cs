/*
 * Lets the player set a profile picture, either from the device gallery or from a preset avatar
 * sprite, by uploading it as a PNG to a game server together with the user id. The server's JSON
 * reply decides the outcome. An exact success message updates the profile photo, the global
 * texture and the menu text, then hides this panel; any other message is shown to the player.
 * duplicateTexture makes a readable copy for encoding, and textureFromSprite crops atlas sprites
 * to their own rectangle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class avatar_controller : MonoBehaviour
{
	[Serializable]
	public class profilerespone
	{
		public string data;

		public string msg;
	}

	public Sprite[] avatar_sprites;

	public void OnClickOnProfile()
	{
		string title = "profileImage";
		NativeFunctionalityIntegration.SharedInstance.LoadImageFromGallary(OnImageLoadedFromGallary, title);
	}

	private void OnImageLoadedFromGallary(Sprite image)
	{
		// The gallery path sets the global texture before the upload, so it stays set even if the
		// upload fails.
		GlobalGameManager.playerProfileImage = image.texture;
		StartCoroutine(sendiageprofile(image));
	}

	private IEnumerator sendiageprofile(Sprite profile)
	{
		WWWForm obj = new WWWForm();
		Texture2D copy_s = profile.texture;
		Debug.Log("readable : " + copy_s.isReadable);
		// Blitting through a render texture gives a CPU-readable copy, which EncodeToPNG needs
		// even when the source texture isn't readable.
		Texture2D source = duplicateTexture(copy_s);
		obj.AddBinaryData("file", source.EncodeToPNG());
		obj.AddField("userid", GlobalGameManager.USER_ID);
		UnityWebRequest wwwprofileimage = UnityWebRequest.Post("http://gameserver.example:2001/updateimage", obj);
		yield return wwwprofileimage.SendWebRequest();
		Debug.Log("profile downloadd sended  = " + wwwprofileimage.downloadHandler.text);
		profilerespone _decode_data = JsonConvert.DeserializeObject<profilerespone>(wwwprofileimage.downloadHandler.text);
		// A null result shows the request error, or a generic text when there is none.
		if (_decode_data == null)
		{
			MainMenuController.instance.ShowMessage(string.IsNullOrEmpty(wwwprofileimage.error) ? "Profile image upload failed" : wwwprofileimage.error, null, "OK");
			yield break;
		}
		Debug.Log(_decode_data.msg);
		Debug.Log(_decode_data.data);
		// Success depends on this exact string; any other msg is shown to the player as is.
		if (_decode_data.msg == "file saved successfully")
		{
			PlayerProfileManager.instance.profileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = textureFromSprite(profile);
			GlobalGameManager.playerProfileImage = (Texture2D)PlayerProfileManager.instance.profileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture;
			MainMenuController.instance.UpdateUserProfile();
			MainMenuController.instance.UpdateAllText();
			base.gameObject.SetActive(false);
		}
		else
		{
			MainMenuController.instance.ShowMessage(_decode_data.msg, null, "OK");
		}
	}

	public static Texture2D textureFromSprite(Sprite sprite)
	{
		// Only the width is compared: a sprite narrower than its texture gets its textureRect
		// pixels copied into a new texture, otherwise the sprite's own texture is returned.
		if (sprite.rect.width != (float)sprite.texture.width)
		{
			Texture2D texture2D = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
			Color[] pixels = sprite.texture.GetPixels((int)sprite.textureRect.x, (int)sprite.textureRect.y, (int)sprite.textureRect.width, (int)sprite.textureRect.height);
			texture2D.SetPixels(pixels);
			texture2D.Apply();
			return texture2D;
		}
		return sprite.texture;
	}

	private Texture2D duplicateTexture(Texture2D source)
	{
		// Saves and restores RenderTexture.active around ReadPixels so other rendering keeps its
		// target, and releases the temporary texture afterwards.
		RenderTexture temporary = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
		Graphics.Blit(source, temporary);
		RenderTexture active = RenderTexture.active;
		RenderTexture.active = temporary;
		Texture2D texture2D = new Texture2D(source.width, source.height);
		texture2D.ReadPixels(new Rect(0f, 0f, temporary.width, temporary.height), 0, 0);
		texture2D.Apply();
		RenderTexture.active = active;
		RenderTexture.ReleaseTemporary(temporary);
		return texture2D;
	}

	private void Start()
	{
	}

	public void click_avatar_image(int image)
	{
		// Preset avatars are uploaded directly; the global texture is set only after the server
		// confirms.
		StartCoroutine(sendiageprofile(avatar_sprites[image]));
	}

	private void Update()
	{
	}
}
