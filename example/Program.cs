// The host's part: BepInEx and Unity load the plug-in, then the local player crafts.
using System;
using System.Collections.Generic;
using System.Reflection;
using FreePotions;

public static class Program
{
    public static void Main()
    {
        Load();
        Player player = new Player();
        Player.m_localPlayer = player;

        Recipe mead = Recipe("$item_meadbase_healing", "$item_honey", "$item_blueberries");
        player.m_knownRecipes.Add("$item_meadbase_healing");
        // Not a base by its name: it is one because it is made at the cauldron.
        Recipe barley = Recipe("$item_barley_wine_base", "$item_barley", "$item_cloudberries");
        barley.m_craftingStation = new CraftingStation { m_name = "$piece_meadcauldron" };
        player.m_knownMaterials.Add("$item_barley");
        player.m_knownMaterials.Add("$item_cloudberries");
        Recipe club = Recipe("$item_club", "$item_wood");

        InventoryGui gui = new InventoryGui();
        foreach (Recipe recipe in new Recipe[] { mead, barley, club })
        {
            Plugin.CampoReceita.SetValue(gui, recipe);
            gui.DoCrafting(player);
        }
        foreach (KeyValuePair<string, int> item in player.m_inventory)
        {
            Console.WriteLine(item.Key + ": " + item.Value);
        }
    }

    // BepInEx's loader creates the plug-in and Unity calls its Awake.
    public static void Load()
    {
        typeof(Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new Plugin(), null);
    }

    public static ItemDrop Item(string name)
    {
        ItemDrop item = new ItemDrop();
        item.m_itemData.m_shared.m_name = name;
        return item;
    }

    public static Recipe Recipe(string name, params string[] ingredients)
    {
        Recipe recipe = new Recipe { m_item = Item(name), m_resources = new Piece.Requirement[ingredients.Length] };
        for (int i = 0; i < ingredients.Length; i++)
        {
            recipe.m_resources[i] = new Piece.Requirement { m_resItem = Item(ingredients[i]), m_amount = 1 };
        }
        return recipe;
    }
}
