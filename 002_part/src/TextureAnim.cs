/*
 * Plays a sprite-sheet animation by scaling the main texture to one cell of an X by Y grid and
 * stepping the offset one cell per tick. It moves along X, then steps Y by one row after the row
 * ends, wrapping both to 0.
 */
using UnityEngine;

public class TextureAnim : MonoBehaviour
{
    public Texture mainTexture;
    public int nFrameRate;
    public int X = 1;
    public int Y = 1;

    float xSpeed;
    float ySpeed;
    float xOffset;
    float yOffset;

    MeshRenderer render;

    float fLastFrameTime;
    void Start()
    {
        render = GetComponent<MeshRenderer>();
        fLastFrameTime = Time.time;
    }

    void Update()
    {
        // Recomputed every frame, so changes to X or Y take effect at once.
        xSpeed = 1.0f / X;
        ySpeed = 1.0f / Y;

        render.material.SetTexture("_MainTex", mainTexture);
        render.material.SetTextureScale("_MainTex", new Vector2(xSpeed, ySpeed));

        
        if (nFrameRate == 0 || Time.time - fLastFrameTime > 1.0f / nFrameRate)
        {
            fLastFrameTime = Time.time;
            xOffset += xSpeed;
            // With X = 4, the offset goes 0.25, 0.5, 0.75, then 1.0, which resets to 0 and
            // advances one row.
            if (xOffset >= 1.0)
            {
                yOffset += ySpeed;
                xOffset = 0;
                if (yOffset >= 1.0)
                {
                    yOffset = 0;
                }
            }
            render.material.SetTextureOffset("_MainTex", new Vector2(xOffset, yOffset));
        }
    }
}
