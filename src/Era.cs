/*
 * Plain data asset for an era: name, icon, year range, two skip flags and its dinos.
 */
using System.Collections.Generic;
using UnityEngine;
 
/// <summary>
/// Era data.
/// </summary>
public class Era : ScriptableObject
{
	public string eraName;
	public Sprite uiIcon3D;
	public int beginYear;
	public int endYear;
	public bool timelineSkip;
	public bool yearSkip;
	public List< Dino > dinos;
}
