/*
 * Holds a list of 64-bit ids, created empty with the object.
 */
using System.Collections.Generic;

public class ListULongStruct
{
	public List<ulong> Data = new List<ulong>();
}
