/*
 * Hands out unique draw layer numbers from fixed ranges of a 121-slot table, one range per kind of
 * object. In layers, true marks a free slot. Setup frees every slot except 0 to 2, and nothing
 * else in this class frees a slot again. Fish, sharks and crabs rotate over several ranges so that
 * consecutive spawns land in different bands.
 */
using UnityEngine;

public class LayerManager {
	
	/// <summary>
	/// These public constants overlap the private range bounds: LAYER_FINGER equals
	/// LAYER_FRONT_WAVE, and LAYER_SPECIAL_FISH equals the first fish slot, 33.
	/// </summary>
	public const int LAYER_FINGER			= 1;
	public const int LAYER_PHALE_WHALE		= 2;
	public const int LAYER_SPECIAL_FISH		= 33;
	public const int LAYER_PROTESTER_BOAT	= 3;
	public const int LAYER_SQUID 			= 4;
	public const int LAYER_STARFISH			= 5;
	
	private const int LAYER_COUNT			= 121;
	private const int LAYER_CAMERA			= 0;
	private const int LAYER_FRONT_WAVE 		= 1;
	
	private const int LAYER_BOAT_LOWER		= 3;
	private const int LAYER_BOAT_UPPER		= 12;
	
	private const int LAYER_NET_LOWER		= 13;
	private const int LAYER_NET_UPPER		= 22;
	
	private const int LAYER_BUBBLE_LOWER	= 23;
	private const int LAYER_BUBBLE_UPPER	= 32;
	
	private const int LAYER_FISH_ONE_LOWER	= 33;
	private const int LAYER_FISH_ONE_UPPER	= 47;
	
	private const int LAYER_SHARK_ONE_LOWER	= 48;
	private const int LAYER_SHARK_ONE_UPPER	= 57;
	
	private const int LAYER_CRAB_ONE_LOWER	= 58;
	private const int LAYER_CRAB_ONE_UPPER	= 67;
	
	private const int LAYER_FISH_TWO_LOWER	= 68;
	private const int LAYER_FISH_TWO_UPPER	= 82;
	
	private const int LAYER_SHARK_TWO_LOWER	= 83;
	private const int LAYER_SHARK_TWO_UPPER	= 92;
	
	private const int LAYER_CRAB_TWO_LOWER	= 93;
	private const int LAYER_CRAB_TWO_UPPER	= 102;
	
	private const int LAYER_FISH_THREE_LOWER = 103;
	private const int LAYER_FISH_THREE_UPPER = 117;
	
	private static bool[] layers = new bool[LAYER_COUNT];
	private static int fishCount = 0;
	private static int sharkCount = 0;
	private static int crabCount = 0;
	
	public static void Setup() {
		for (int a = 0; a < LAYER_COUNT; a++) {
			layers[a] = true;
		}
		
		layers[LAYER_CAMERA] = false;
		layers[LAYER_FRONT_WAVE] = false;
		layers[LAYER_PHALE_WHALE] = false;
	}
	
	/// <summary>
	/// Cycles through the three fish ranges, so successive calls take a slot from 33–47, then
	/// 68–82, then 103–117, then 33–47 again. The counter advances even when the chosen range is
	/// full and -1 is returned.
	/// </summary>
	public static int GetFishLayer() {
		int ret =  0;
		if (fishCount == 0) {
			ret = GetNextLayer(LAYER_FISH_ONE_LOWER, LAYER_FISH_ONE_UPPER);
		} else if (fishCount == 1) {
			ret = GetNextLayer(LAYER_FISH_TWO_LOWER, LAYER_FISH_TWO_UPPER);
		} else {
			ret = GetNextLayer(LAYER_FISH_THREE_LOWER, LAYER_FISH_THREE_UPPER);
		}
		
		if (fishCount == 2) {
			fishCount = 0;
		} else {
			fishCount++;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Sharks alternate between two ranges and take two adjacent slots each, returning the lower
	/// one.
	/// </summary>
	public static int GetSharkLayer() {
		int ret = 0;
		if (sharkCount == 0) {
			ret = GetNext2Layers(LAYER_SHARK_ONE_LOWER, LAYER_SHARK_ONE_UPPER);
		} else {
			ret = GetNext2Layers(LAYER_SHARK_TWO_LOWER, LAYER_SHARK_TWO_UPPER);
		}
		
		if (sharkCount == 1) {
			sharkCount = 0;
		} else {
			sharkCount++;
		}
		
		return ret;
	}
	
	public static int GetCrabLayer() {
		int ret = 0;
		if (crabCount == 0) {
			ret = GetNextLayer(LAYER_CRAB_ONE_LOWER, LAYER_CRAB_ONE_UPPER);
		} else {
			ret = GetNextLayer(LAYER_CRAB_TWO_LOWER, LAYER_CRAB_TWO_UPPER);
		}
		
		if (crabCount == 1) {
			crabCount = 0;
		} else {
			crabCount++;
		}
		
		return ret;
	}
	
	public static int GetBoatLayer() {
		return GetNextLayer(LAYER_BOAT_LOWER, LAYER_BOAT_UPPER);
	}
	
	public static int GetBubbleLayer() {
		return GetNextLayer(LAYER_BUBBLE_LOWER, LAYER_BUBBLE_UPPER);
	}
	
	public static int GetNetLayer() {
		return GetNextLayer(LAYER_NET_LOWER, LAYER_NET_UPPER);
	}
	
	
	/// <summary>
	/// Claims the lowest free slot in the inclusive range, or returns -1 when every slot in it is
	/// taken. For example, the first GetBoatLayer after Setup returns 3.
	/// </summary>
	private static int GetNextLayer(int lower, int upper) {
		for (int a = lower; a <= upper; a++) {
			if (layers[a] == true) {
				layers[a] = false;
				
				return a;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Works like GetNextLayer, but also marks the slot above the returned one as taken.
	/// </summary>
	private static int GetNext2Layers(int lower, int upper ) {
		for (int a = lower; a <= upper; a++) {
			if (layers[a] == true) {
				layers[a] = false;
				layers[a+1] = false;
				
				return a;
			}
		}
		
		return -1;
	}
}
