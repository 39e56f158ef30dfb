// Stand-ins for the game's own classes: the items, inventory, player and crafting screen the plug-in reads.
using System.Collections.Generic;
using UnityEngine;

public struct Vector2i
{
    public int x, y;
    public Vector2i(int x, int y) { this.x = x; this.y = y; }
}

public class CraftingStation : MonoBehaviour { }

public class InventoryGui
{
    public ItemDrop.ItemData m_craftUpgradeItem;
}

public class ItemDrop
{
    public class ItemData
    {
        public Dictionary<string, string> m_customData = new Dictionary<string, string>();
        public Vector2i m_gridPos;
        public SharedData m_shared = new SharedData();

        public class SharedData
        {
            public string m_name;
        }
    }
}

public class Inventory
{
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public ItemDrop.ItemData GetItemAt(int x, int y) => m_inventory.Find(item => item.m_gridPos.x == x && item.m_gridPos.y == y);
}

public class Humanoid
{
    private readonly Inventory m_inventory = new Inventory();

    public Inventory GetInventory() => m_inventory;
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    public CraftingStation m_currentStation;

    public CraftingStation GetCurrentCraftingStation() => m_currentStation;
}
