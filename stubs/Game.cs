// Plain stand-in for the game's classes that the plug-in reads and patches.
using System.Collections.Generic;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_quality = 1;

        public class SharedData
        {
            public string m_name;
        }
    }
}

public class CraftingStation : MonoBehaviour
{
    public string m_name;
}

public class Piece
{
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount;
    }
}

public class Recipe
{
    public ItemDrop m_item;
    public CraftingStation m_craftingStation;
    public Piece.Requirement[] m_resources;
    public bool m_requireOnlyOneIngredient;
}

public class Player
{
    public static Player m_localPlayer;
    // An item's m_shared.m_name to its count.
    public Dictionary<string, int> m_inventory = new Dictionary<string, int>();
    public HashSet<string> m_knownRecipes = new HashSet<string>();
    public HashSet<string> m_knownMaterials = new HashSet<string>();

    public bool IsRecipeKnown(string name)
    {
        return m_knownRecipes.Contains(name);
    }

    public bool IsKnownMaterial(string name)
    {
        return m_knownMaterials.Contains(name);
    }

    /// <summary>
    /// discover and qualityLevel are ignored here and in ConsumeResources, so every quality costs
    /// m_amount of each item; the game takes the amount for the given quality level.
    /// </summary>
    public bool HaveRequirementItems(Recipe piece, bool discover, int qualityLevel)
    {
        foreach (Piece.Requirement requirement in piece.m_resources)
        {
            bool enough = Count(requirement.m_resItem) >= requirement.m_amount;
            if (enough == piece.m_requireOnlyOneIngredient) { return enough; }
        }
        return !piece.m_requireOnlyOneIngredient;
    }

    public void ConsumeResources(Piece.Requirement[] requirements, int qualityLevel)
    {
        foreach (Piece.Requirement requirement in requirements)
        {
            string name = requirement.m_resItem.m_itemData.m_shared.m_name;
            int left = Count(requirement.m_resItem) - requirement.m_amount;
            m_inventory.Remove(name);
            if (left > 0) { m_inventory[name] = left; }
        }
    }

    private int Count(ItemDrop item)
    {
        int count;
        m_inventory.TryGetValue(item.m_itemData.m_shared.m_name, out count);
        return count;
    }
}

public class InventoryGui
{
    private Recipe m_craftRecipe;
    private ItemDrop.ItemData m_craftUpgradeItem;

    public void DoCrafting(Player player)
    {
        int quality = m_craftUpgradeItem == null ? 1 : m_craftUpgradeItem.m_quality + 1;
        if (!player.HaveRequirementItems(m_craftRecipe, false, quality)) { return; }
        player.ConsumeResources(m_craftRecipe.m_resources, quality);
        if (m_craftUpgradeItem != null)
        {
            m_craftUpgradeItem.m_quality = quality;
            return;
        }
        string name = m_craftRecipe.m_item.m_itemData.m_shared.m_name;
        player.m_inventory[name] = player.m_inventory.ContainsKey(name) ? player.m_inventory[name] + 1 : 1;
    }
}
