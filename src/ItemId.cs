/// <summary>
/// Store ids: a fish uses its Fish type number, an item its ItemManager id.
/// </summary>
public class ItemId {
	
	public const int SpeedFish = Fish.SPEED_FISH;
	public const int SuctionFish = Fish.SUCTION_FISH;
	public const int MitosisFish = Fish.MITOSIS_FISH;
	public const int PiranhaFish = Fish.PIRANHA_FISH;
	public const int RainbowFish = Fish.RAINBOW_FISH;
	public const int PufferFish = Fish.PUFFER_FISH;
	
	public const int Phale = ItemManager.PHALE_WHALE;
	public const int ProtestorBoat = ItemManager.PROTESTERS;
	public const int MysteryFish = ItemManager.FISH_DROP;
	public const int Squid = ItemManager.SQUID;
	public const int Starfish = ItemManager.STARFISH_SHIELD;
	public const int Pearl = ItemManager.PEARL;
}
