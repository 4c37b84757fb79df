// Stand-in for Unity's WebCamTexture: the phone's camera feed (no picture; only its playing state).
namespace UnityEngine
{
    public class WebCamTexture : Texture
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
