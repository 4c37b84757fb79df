using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The background of the catch and dig screens (on a RawImage): the device camera's feed, or the
/// plain background; it starts with the feed.
/// </summary>
public class CamBackGround : MonoBehaviour
{
    private WebCamTexture _camTexture;

    void Start()
    {
        SwitchCamMode();
    }

    public void SwitchCamMode()
    {
        RawImage image = GetComponent<RawImage>();
        if (_camTexture == null)
            _camTexture = new WebCamTexture();
        if (_camTexture.isPlaying)
        {
            _camTexture.Stop();
            image.texture = null;
        }
        else
        {
            _camTexture.Play();
            image.texture = _camTexture;
        }
    }

    void OnDestroy()
    {
        if (_camTexture != null)
            _camTexture.Stop();
    }
}
