/*
 * Holds the timing state of a trail effect on an object that has a MeshFilter. time is the current
 * trail duration, desiredTime is its target, and timeTransitionSpeed is the rate for moving
 * between them. The public methods set these three fields to start, fade, stop or directly set the
 * trail.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[AddComponentMenu("PocketRPG/Weapon Trail")]
public class TimedEffect : MonoBehaviour {
    public bool emit;
    public float desiredTime = 2;
    public float timeTransitionSpeed = 1;
    public Color endColor = new Color(1, 1, 1, 0);
    public Color startColor = Color.white;

    public float time = 2;
    public float height = 2;
    public float minDistance = 0.1f;

    public void StopTrail()
    {
        desiredTime = 0;
        time = 0;
    }

    public void FadeOut(float fadeTime)
    {
        desiredTime = 0;
        if (time > 0)
        {
            // The speed is chosen so time reaches 0 within fadeTime. Example: time 2 and fadeTime
            // 0.5 give 4. A fadeTime of 0 gives an infinite float rather than an exception, and
            // with time already 0 the speed is left as it was.
            timeTransitionSpeed = time / fadeTime;
        }
    }
    public void Iterate(float itterateTime)
    {
       
    }

    public void SetTime(float currentTime, float targetTime, float transitionSpeed)
    {
        time = currentTime;
        desiredTime = targetTime;
        timeTransitionSpeed = transitionSpeed;
        if (time <= 0)
        {
            // A non-positive time also replaces targetTime with 0, since StopTrail sets
            // desiredTime to 0.
            StopTrail();
        }
    }

    public void SetColor(Color color)
    {
    }
    public void StartTrail(float targetTime, float fadeInTime)
    {
        desiredTime = targetTime;
        if (time != desiredTime)
        {
            // Example: time 0, target 2 and fadeInTime 0.5 give a speed of 4. The speed is
            // computed from time before the 0.01 bump below, and it is left as it was when time
            // already equals the target.
            timeTransitionSpeed = Mathf.Abs(desiredTime - time) / fadeInTime;
        }
        if (time <= 0)
        {
            time = 0.01f;
        }
    }

    public void UpdateTrail(float currentTime, float deltaTime)
    {
    }
	

}
