/*
 * Plain container of camera-shake settings, one property per private field and no logic; every
 * float starts at 0 until set.
 */
using System;

namespace Game
{
public class ShakeData2
{
    /// <summary>
    /// NoShake is the first member, so a new ShakeData2 has Type NoShake until it is set.
    /// </summary>
    public enum ShakeType
    {
        NoShake,
        Normal,
        Horizontal,
        Vertical,
    }

    private float intensity;
    public float Intensity
    {
        get { return intensity; }
        set { intensity = value; }
    }
    private float amplitude;
    public float Amplitude
    {
        get { return amplitude; }
        set { amplitude = value; }
    }
    private float frequency;
    public float Frequency
    {
        get { return frequency; }
        set { frequency = value; }
    }
    private float decay;
    public float Decay
    {
        get { return decay; }
        set { decay = value; }
    }
    private float life;
    public float Life
    {
        get { return life; }
        set { life = value; }
    }
    private float offset;
    public float Offset
    {
        get { return offset; }
        set { offset = value; }
    }
    private float scale;
    public float Scale
    {
        get { return scale; }
        set { scale = value; }
    }
    private float speed;
    public float Speed
    {
        get { return speed; }
        set { speed = value; }
    }
    private float damping;
    public float Damping
    {
        get { return damping; }
        set { damping = value; }
    }
    private float startDelay;
    public float StartDelay
    {
        get { return startDelay; }
        set { startDelay = value; }
    }
    /// <summary>
    /// Nothing in EffectData's Save or OnExit writes shake data, so these values live only in
    /// memory.
    /// </summary>
    private ShakeType type;
    public ShakeType Type
    {
        get { return type; }
        set { type = value; }
    }
}
}
