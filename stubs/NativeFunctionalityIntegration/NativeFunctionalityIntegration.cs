// Stand-in for the native functionality plug-in's picture gallery: a device's gallery is not here,
// so picking a picture answers on the next frame with a blank picture named after the request.
using System;
using UnityEngine;

public class NativeFunctionalityIntegration
{
    public static NativeFunctionalityIntegration SharedInstance { get; } = new NativeFunctionalityIntegration();

    public void LoadImageFromGallary(Action<Sprite> callBack, string title)
    {
        Debug.Log("gallery: picture asked for " + title);
        Texture2D texture = new Texture2D(256, 256) { name = title };
        StubSupport.Later.Run(() => callBack(Sprite.Create(texture, new Rect(0, 0, 256, 256), new Vector2(0.5f, 0.5f))));
    }
}
