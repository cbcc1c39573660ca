/*
 * Holds a pair of integers, given through the constructor.
 */
using System;
using Object = UnityEngine.Object;


public class Int2
{
    public Int2(int x, int y)
    {
        X = x;
        Y = y;
    }
    public int X = 0;
    public int Y = 0;

}
