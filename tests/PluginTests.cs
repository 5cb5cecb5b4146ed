/*
 * Tests the FreePotions plug-in against the stub game: Program.Load runs once, then each test
 * builds recipes with Program.Recipe and either crafts them through InventoryGui.DoCrafting or
 * calls Plugin.BaseConhecida directly. Crafting a known base recipe as the local player is
 * expected to leave the ingredients untouched. Turning Ligado off, upgrading to a higher quality
 * or crafting as another player costs ingredients as usual. The theories pin down which recipes
 * BaseConhecida accepts.
 */
using BepInEx.Configuration;
using FreePotions;
using HarmonyLib;
using Xunit;

// One class, so that the tests run one at a time over the shared local player and plug-in.
public class PluginTests
{
    Player player = new Player();

    /// <summary>
    /// The static constructor runs once before the first test, so the plug-in is loaded only once
    /// for all of them.
    /// </summary>
    static PluginTests()
    {
        Program.Load();
    }

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a fresh player with empty
    /// inventory and knowledge, set here as the local player.
    /// </summary>
    public PluginTests()
    {
        Player.m_localPlayer = player;
    }

    /// <summary>
    /// DoCrafting reads its recipe and upgrade item from private fields, so Craft sets them by
    /// reflection through CampoReceita and CampoUpgrade on a new gui; a null upgrade gives a
    /// quality 1 craft.
    /// </summary>
    static void Craft(Player who, Recipe recipe, ItemDrop.ItemData upgrade)
    {
        InventoryGui gui = new InventoryGui();
        Plugin.CampoReceita.SetValue(gui, recipe);
        Plugin.CampoUpgrade.SetValue(gui, upgrade);
        gui.DoCrafting(who);
    }

    /// <summary>
    /// The player knows this recipe, and its one ingredient is honey; each test sets its own honey
    /// count.
    /// </summary>
    Recipe KnownMead()
    {
        player.m_knownRecipes.Add("$item_meadbase");
        return Program.Recipe("$item_meadbase", "$item_honey");
    }

    [Fact]
    public void LoadedPluginCraftsKnownBaseWithoutIngredients()
    {
        Craft(player, KnownMead(), null);
        Assert.Equal(1, player.m_inventory["$item_meadbase"]);
    }

    [Fact]
    public void KnownBaseCanBeCraftedWithNoIngredients()
    {
        Assert.True(player.HaveRequirementItems(KnownMead(), false, 1));
    }

    [Fact]
    public void CraftingKnownBaseKeepsIngredients()
    {
        player.m_inventory["$item_honey"] = 1;
        Craft(player, KnownMead(), null);
        Assert.Equal(1, player.m_inventory["$item_honey"]);
        Assert.Equal(1, player.m_inventory["$item_meadbase"]);
    }

    [Fact]
    public void SwitchedOffBaseCostsIngredients()
    {
        // Ligado is private on the plug-in instance, so it is read with AccessTools; the finally
        // block turns it back on because every later test shares the same plug-in.
        ConfigEntry<bool> enabled = (ConfigEntry<bool>)AccessTools.Field(typeof(Plugin), "Ligado").GetValue(Plugin.Inst);
        enabled.Value = false;
        try
        {
            Recipe mead = KnownMead();
            Assert.False(player.HaveRequirementItems(mead, false, 1));
            player.m_inventory["$item_honey"] = 1;
            Craft(player, mead, null);
            // ConsumeResources removes the honey key when the count falls to zero or below, so a
            // paid craft shows as a missing key.
            Assert.False(player.m_inventory.ContainsKey("$item_honey"));
        }
        finally
        {
            enabled.Value = true;
        }
    }

    [Theory]
    [InlineData("MeadBaseSample", "$item_x", null, null, true)]
    [InlineData(null, "$item_BarleyWine", null, null, true)]
    [InlineData(null, "$item_x", "piece_MeadCauldron", "$piece_x", true)]
    [InlineData(null, "$item_x", null, "$piece_meadcauldron", true)]
    [InlineData(null, "$item_x", "forge", "$piece_forge", false)]
    [InlineData(null, "$item_x", null, null, false)]
    public void BasesAreNamedSoOrMadeAtTheCauldron(string prefab, string item, string station, string stationName, bool free)
    {
        // Only rows naming MeadBaseSample, $item_BarleyWine, the piece_MeadCauldron prefab or the
        // $piece_meadcauldron station name expect true; the forge and a bare item expect false.
        Recipe recipe = Program.Recipe(item);
        recipe.m_item.gameObject.name = prefab;
        if (stationName != null)
        {
            recipe.m_craftingStation = new CraftingStation { m_name = stationName };
            recipe.m_craftingStation.gameObject.name = station;
        }
        // The recipe is known in every row, so the rows differ only in naming and station.
        player.m_knownRecipes.Add(item);
        Assert.Equal(free, Plugin.BaseConhecida(player, recipe));
    }

    // The materials "a" and "b" are known; "" is a requirement with no item.
    [Theory]
    [InlineData(false, true)]
    [InlineData(false, true, "a", "b", "")]
    [InlineData(false, false, "a", "x")]
    [InlineData(false, false, "")]
    [InlineData(true, true, "x", "b")]
    [InlineData(true, false, "x", "y")]
    public void UnknownRecipeNeedsKnownMaterials(bool onlyOne, bool known, params string[] ingredients)
    {
        // The player does not know this recipe, so the result follows the materials: with onlyOne
        // off, a and x fail; with it on, x and b pass while x and y fail.
        Recipe recipe = Program.Recipe("$item_meadbase", ingredients);
        recipe.m_requireOnlyOneIngredient = onlyOne;
        foreach (Piece.Requirement requirement in recipe.m_resources)
        {
            // An empty name becomes a requirement with no item; alone it gives false, but beside a
            // and b the result stays true.
            if (requirement.m_resItem.m_itemData.m_shared.m_name == "") { requirement.m_resItem = null; }
        }
        player.m_knownMaterials.Add("a");
        player.m_knownMaterials.Add("b");
        Assert.Equal(known, Plugin.BaseConhecida(player, recipe));
    }

    [Fact]
    public void HigherQualityUpgradesAndOtherPlayersPayAsUsual()
    {
        Recipe mead = KnownMead();
        // With a quality 1 upgrade item DoCrafting asks for quality 2, which is not free: the
        // honey is spent and no new item is added, so the inventory ends empty.
        Assert.False(player.HaveRequirementItems(mead, false, 2));
        player.m_inventory["$item_honey"] = 1;
        Craft(player, mead, new ItemDrop.ItemData());
        Assert.Empty(player.m_inventory);

        // This player knows the recipe but is not Player.m_localPlayer, so it still pays.
        Player other = new Player();
        other.m_knownRecipes.Add("$item_meadbase");
        Assert.False(other.HaveRequirementItems(mead, false, 1));
        other.m_inventory["$item_honey"] = 1;
        Craft(other, mead, null);
        Assert.False(other.m_inventory.ContainsKey("$item_honey"));
    }

    [Fact]
    public void NoFlagOutlivesACraft()
    {
        Recipe mead = KnownMead();
        // After a free craft, a direct ConsumeResources call must spend honey again, so whatever
        // made the craft free must not last beyond it.
        Craft(player, mead, null);
        player.m_inventory["$item_honey"] = 1;
        player.ConsumeResources(mead.m_resources, 1);
        Assert.False(player.m_inventory.ContainsKey("$item_honey"));
    }
}
