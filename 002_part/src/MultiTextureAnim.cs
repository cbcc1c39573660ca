/*
 * Swaps a MeshRenderer's main texture through a list of textures, moving to the next entry once at
 * least 1/nFrameRate seconds have passed and wrapping back to the first entry.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class MultiTextureAnim : MonoBehaviour
{
    public int nFrameRate;
    int nRenderNum;
    public List<Texture> mainTexture = new List<Texture>();
    MeshRenderer render;

    float fLastFrameTime;
    void Start()
    {
        render = GetComponent<MeshRenderer>();
        fLastFrameTime = Time.time;
        nRenderNum = 0;
    }

    void Update()
    {
        // A zero nFrameRate skips the timer, so the texture advances on every frame.
        if (nFrameRate == 0 || Time.time - fLastFrameTime > 1.0f / nFrameRate)
        {
            fLastFrameTime = Time.time;
            render.material.mainTexture = mainTexture[nRenderNum];
            nRenderNum++;
            if (nRenderNum >= mainTexture.Count)
            {
                nRenderNum = 0;
            }
        }
    }
}
