/*
 * Pauses or resumes all ParticleSystem and qsFrameLine components found by
 * GetComponentsInChildren; Pause(true) pauses both groups, Pause(false) calls Play on the
 * particles and passes false to each line.
 */
using UnityEngine;

public class ScreenAroundEffect : MonoBehaviour {
	public void PauseSmoke(bool flag)
	{
		ParticleSystem[] lists = this.transform.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem ps in lists)
		{
			if( flag == true ){ ps.Pause(); }
			else{ ps.Play(); }

		}
	}

	public void PauseLine(bool flag)
	{
		qsFrameLine[] lists = this.transform.GetComponentsInChildren<qsFrameLine>();
		foreach(qsFrameLine l in lists)
		{
			l.Pause(flag);
		}
	}

	public void Pause(bool flag)
	{
		PauseSmoke(flag);
		PauseLine(flag);
	}
}
