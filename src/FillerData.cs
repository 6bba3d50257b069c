using System;
using System.Collections.Generic;

// A fill: the spots (as "col:row") it feeds and the loop of piece set ids it hands out in turn. A
// level's first fill also feeds every spot no fill lists.
[Serializable]
public class FillerData
{
	public List<string> m_Coordinates = new List<string>();
	public List<string> m_FillLoop = new List<string>();
	// When set the loop starts over at every move.
	public bool m_RestartEachMove;
}
