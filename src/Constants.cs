/*
 * Each flag in Layers is a bit, and MakeLayerMask ORs the given flags into an int. For example,
 * Default and Water give 1|16 = 17.
 */
using UnityEngine;

public static class Constants
{
	[System.FlagsAttribute]
	public enum Layers
	{
		Default = (1<<0),
		TransparentFX = (1<<1),
		IgnoreRacast = (1<<2),
		Reserved1 = (1<<3),
		Water = (1<<4),
		Reserved2 = (1<<5),
		Reserved3 = (1<<6),
		Reserved4 = (1<<7),
		GUI = (1<<8),
		TriggerTouch = (1<<9),
	};
	
	public static int MakeLayerMask(params Layers[] layers)
	{
		int mask = 0;
		foreach(var layer in layers)
		{
			mask |= (int)layer;
		}
		
		return mask;
	}
	
}
