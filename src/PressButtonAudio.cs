/*
 * Plays the PressButton sound from the Game audio group that GameMainScript loads at start.
 */
using UnityEngine;

public class PressButtonAudio : MonoBehaviour
{
	public void PlayPressButtonAudio()
	{
		SingletonA<AudioPlayer>.Instance.Play("Game", "PressButton", false);
	}
}
