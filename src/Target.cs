/*
 * Colour and point value for one slot of a target sequence.
 */
using UnityEngine;

public class Target {

	public Color color;
	public int points;

	public Target(Color c, int p)
	{
		color = c;
		points = p;
	}
}
