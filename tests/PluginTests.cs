using FreePotions;
using Xunit;

// All tests stay in this one class, so that xunit runs them one at a time over the
// shared local player and the plug-in's static state.
public class PluginTests
{
    static PluginTests()
    {
        Program.Load();
    }

    [Fact]
    public void LoadedPluginCraftsKnownBaseWithoutIngredients()
    {
        Player player = new Player();
        Player.m_localPlayer = player;
        Recipe mead = Program.Recipe("$item_meadbase_test", "$item_honey");
        player.m_knownRecipes.Add("$item_meadbase_test");
        InventoryGui gui = new InventoryGui();
        Plugin.CampoReceita.SetValue(gui, mead);

        gui.DoCrafting(player);

        Assert.Equal(1, player.m_inventory["$item_meadbase_test"]);
    }
}
