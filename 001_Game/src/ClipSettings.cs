/*
 * Converts clip timing authored in frames into seconds by multiplying by FrameTime, so 30 frames
 * gives 30 × 0.01667 ≈ 0.5 seconds.
 */
using UnityEngine;

public class ClipSettings : MonoBehaviour
{
    const float FrameTime = 0.01667f;

	public float fadeFrames = 0f;
	public float endFrame = 0f;

	public string clipName = null;
	public float durationFrames = 0f;

	public float EndTime { get { return endFrame * FrameTime; } }
	public float Duration { get { return durationFrames * FrameTime; } }
	public string Name { get { return clipName; } }
	public float FadeTime { get { return fadeFrames * FrameTime; } }
}
