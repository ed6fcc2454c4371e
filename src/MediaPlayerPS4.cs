/*
 * Holds inspector settings for video playback: a target material and raw image, path, auto-open,
 * auto-start, loop, mute, volume and rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class MediaPlayerPS4 : MonoBehaviour
{
	public Material matMovie;

	public RawImage rawImage;

	public string m_VideoPath;

	public bool m_AutoOpen = true;

	public bool m_AutoStart;

	public bool m_Loop;

	public bool m_Muted;
	
	public float m_Volume = 1f;

	public float m_PlaybackRate = 1f;
}
