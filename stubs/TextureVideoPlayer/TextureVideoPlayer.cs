// Stand-in for the TextureVideoPlayer plug-in (plays a movie file into a renderer's texture on device, not
// available here): keeps the path, the target renderer and whether it was asked to play; the host's part may
// call Stop when the movie would end.
using UnityEngine;

public class TextureVideoPlayer : MonoBehaviour
{
	public string m_path;
	public Renderer target;

	public bool IsPlaying { get; private set; }

	public void Play() { IsPlaying = true; }
	public void Stop() { IsPlaying = false; }
}
