/*
 * Lets the local player craft mead bases and barley wine bases, or recipes made at a mead
 * cauldron, without having or spending the ingredients, as long as the recipe or its materials are
 * known. Awake reads the Enabled setting, looks up two private InventoryGui fields by reflection
 * and applies every Harmony patch in the assembly. The HaveRequirementItems prefix reports the
 * requirements as met so the craft can start. The DoCrafting prefix then sets the shared
 * pularCusto flag, which makes the ConsumeResources prefix skip spending, and the DoCrafting
 * postfix clears it again.
 */
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;

namespace FreePotions
{
    // Bases de hidromel e de vinho de cevada já conhecidas saem sem gastar ingredientes.
    [BepInPlugin("renrivo.FreePotions", "Free Potions", "1.0.2")]
    public class Plugin : BaseUnityPlugin
    {
        public static Plugin Inst;
        /// <summary>
        /// True only between the DoCrafting prefix and postfix for a qualifying craft; NaoGastaBase
        /// reads it to decide whether the game spends resources.
        /// </summary>
        public static bool pularCusto;
        /// <summary>
        /// Either handle is null if the field name is not found, and then the DoCrafting prefix
        /// never marks a craft.
        /// </summary>
        public static FieldInfo CampoReceita;
        public static FieldInfo CampoUpgrade;

        ConfigEntry<bool> Ligado;

        void Awake()
        {
            Inst = this;
            Ligado = Config.Bind("General", "Enabled", true,
                "Known mead bases and barley wine bases craft without using ingredients. Only your own game needs this mod.");

            CampoReceita = typeof(InventoryGui).GetField("m_craftRecipe",
                BindingFlags.Instance | BindingFlags.NonPublic);
            CampoUpgrade = typeof(InventoryGui).GetField("m_craftUpgradeItem",
                BindingFlags.Instance | BindingFlags.NonPublic);

            // PatchAll finds every HarmonyPatch class in this assembly, so the three patch classes
            // below take effect here.
            new Harmony("renrivo.FreePotions").PatchAll(typeof(Plugin).Assembly);
            Logger.LogInfo("Free Potions 1.0.2");
        }

        public static bool Ativo()
        {
            // Before Awake has run, Inst is null and the mod counts as disabled.
            return Inst != null && Inst.Ligado.Value;
        }

        public void Avisar(string nome)
        {
            Logger.LogInfo("Potion base without ingredients: " + nome);
        }

        public static bool BaseConhecida(Player jogador, Recipe receita)
        {
            // Any missing link in the item chain means the recipe does not qualify.
            if (jogador == null || receita == null || receita.m_item == null) { return false; }
            if (receita.m_item.m_itemData == null) { return false; }
            if (receita.m_item.m_itemData.m_shared == null) { return false; }

            string nomeDado = receita.m_item.m_itemData.m_shared.m_name;
            // Uses the prefab's GameObject name when there is one, otherwise the component's own
            // name.
            string nomePrefab = receita.m_item.gameObject != null ?
                receita.m_item.gameObject.name : receita.m_item.name;

            bool base_ = EhBase(nomePrefab) || EhBase(nomeDado);
            // A recipe passes this step either by name or by its station. For example, a recipe
            // with neither name still passes if its station name contains meadcauldron.
            if (!base_ && !NoCaldeirao(receita)) { return false; }

            // A recipe already known by its item name is enough; otherwise the decision rests on
            // the materials.
            if (jogador.IsRecipeKnown(nomeDado)) { return true; }

            return MateriaisConhecidos(jogador, receita);
        }

        // Base pelo nome do prefab ou do item.
        private static bool EhBase(string nome)
        {
            if (string.IsNullOrEmpty(nome)) { return false; }
            return nome.IndexOf("meadbase", System.StringComparison.OrdinalIgnoreCase) >= 0
                || nome.IndexOf("barleywine", System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool NoCaldeirao(Recipe receita)
        {
            if (receita.m_craftingStation == null) { return false; }
            string nome = "";
            if (receita.m_craftingStation.gameObject != null)
            {
                nome = receita.m_craftingStation.gameObject.name;
            }
            if (nome != null
                && nome.IndexOf("meadcauldron", System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }
            string m = receita.m_craftingStation.m_name;
            return m != null && m.IndexOf("meadcauldron", System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool MateriaisConhecidos(Player jogador, Recipe receita)
        {
            // A recipe with no requirements counts as known.
            if (receita.m_resources == null || receita.m_resources.Length == 0) { return true; }

            bool conta = false;
            for (int i = 0; i < receita.m_resources.Length; i++)
            {
                Piece.Requirement r = receita.m_resources[i];
                if (r == null || r.m_resItem == null) { continue; }
                if (r.m_resItem.m_itemData == null) { continue; }
                if (r.m_resItem.m_itemData.m_shared == null) { continue; }
                conta = true;

                bool ok = jogador.IsKnownMaterial(r.m_resItem.m_itemData.m_shared.m_name);
                // With requireOnlyOneIngredient, the first known material is enough. Otherwise the
                // first unknown one fails the whole recipe. For example, with one known and one
                // unknown material, the first mode returns true and the second returns false.
                if (receita.m_requireOnlyOneIngredient)
                {
                    if (ok) { return true; }
                }
                else if (!ok)
                {
                    return false;
                }
            }
            // Entries with missing item data are skipped, so a recipe whose entries are all
            // skipped fails. In the one-ingredient mode, reaching here means no material was
            // known.
            return conta && !receita.m_requireOnlyOneIngredient;
        }
    }

    // "Pode fazer?" — base conhecida conta como tendo os ingredientes.
    [HarmonyPatch(typeof(Player), "HaveRequirementItems")]
    public static class ItensDaBase
    {
        static bool Prefix(Player __instance, Recipe piece, bool discover, int qualityLevel, ref bool __result)
        {
            // Quality upgrades above level 1 and players other than the local one go to the game's
            // own check unchanged.
            if (!Plugin.Ativo() || qualityLevel > 1) { return true; }
            if (__instance != Player.m_localPlayer) { return true; }
            if (!Plugin.BaseConhecida(__instance, piece)) { return true; }

            __result = true;
            // Returning false skips the original method, so the true __result is what the caller
            // sees.
            return false;
        }
    }

    // Marca a criação da base para que os ingredientes não sejam gastos.
    [HarmonyPatch(typeof(InventoryGui), "DoCrafting")]
    public static class CraftDaBase
    {
        static void Prefix(InventoryGui __instance, Player player)
        {
            // Cleared first so that a flag left set by an earlier call cannot make this craft
            // free.
            Plugin.pularCusto = false;
            if (!Plugin.Ativo() || player != Player.m_localPlayer) { return; }

            // Upgrade de item não é afetado
            if (Plugin.CampoUpgrade == null || Plugin.CampoReceita == null) { return; }
            object itemUpgrade = Plugin.CampoUpgrade.GetValue(__instance);
            // A non-null upgrade item means this craft is an upgrade, which keeps its normal cost.
            if (itemUpgrade != null) { return; }

            Recipe receita = Plugin.CampoReceita.GetValue(__instance) as Recipe;
            if (!Plugin.BaseConhecida(player, receita)) { return; }

            Plugin.pularCusto = true;
            // BaseConhecida returned true, so the recipe and its item name are non-null here.
            Plugin.Inst.Avisar(receita.m_item.m_itemData.m_shared.m_name);
        }

        static void Postfix()
        {
            // Clears the flag so that any ConsumeResources call after this craft spends as usual.
            Plugin.pularCusto = false;
        }
    }

    [HarmonyPatch(typeof(Player), "ConsumeResources")]
    public static class NaoGastaBase
    {
        static bool Prefix()
        {
            // While the flag is set, the original ConsumeResources is skipped for every caller.
            return !Plugin.pularCusto;
        }
    }
}
