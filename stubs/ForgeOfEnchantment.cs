// Stand-in for the Forge of Enchantment mod's ForgeStation: the Forge is a crafting station that carries a
// ForgeStationMarker component.
namespace ForgeOfEnchantment.Integration
{
    public class ForgeStationMarker : UnityEngine.MonoBehaviour { }

    public static class ForgeStation
    {
        public static bool IsForge(CraftingStation station) => station.GetComponents<ForgeStationMarker>().Length > 0;
    }
}
