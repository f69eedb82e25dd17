/*
 * Makes the stonecutter build piece cost bronze wherever it costs iron, using Harmony patches on
 * the game's scene and piece setup. After ZNetScene.Awake, Configure looks up the stonecutter and
 * Bronze prefabs, caches the Bronze ItemDrop and rewrites the prefab's requirements. Each later
 * Piece.Awake on a stonecutter object repeats the swap with the cached item. When the scene is
 * destroyed the cache is cleared, so stonecutters that wake before the next Configure keep iron.
 */
using System;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace AltStonecutter
{
    [BepInPlugin(PluginId, "Alt Stonecutter", "0.1.0")]
    public sealed class Plugin : BaseUnityPlugin
    {
        public const string PluginId = "local.altstonecutter";
        /// <summary>
        /// Static so the static patch classes can reach the plugin; each patch does nothing while
        /// it is null.
        /// </summary>
        private static Plugin instance;
        /// <summary>
        /// Set only by Configure and cleared on scene close; ReplaceIron returns early while it is
        /// null.
        /// </summary>
        private ItemDrop bronze;

        private void Awake()
        {
            instance = this;
            new Harmony(PluginId).PatchAll(typeof(Plugin).Assembly);
            Logger.LogInfo("Alt Stonecutter loaded.");
        }

        private void Configure(ZNetScene scene)
        {
            // Cleared first so that a failed lookup leaves no Bronze item cached from an earlier
            // scene.
            bronze = null;

            try
            {
                GameObject pieceObject = scene.GetPrefab("piece_stonecutter");
                Piece piece = pieceObject == null ? null : pieceObject.GetComponent<Piece>();
                GameObject bronzeObject = scene.GetPrefab("Bronze");
                ItemDrop reference = bronzeObject == null ? null : bronzeObject.GetComponent<ItemDrop>();

                if (piece == null || reference == null)
                {
                    throw new InvalidOperationException(
                        "Stonecutter or Bronze prefab was not found.");
                }

                bronze = reference;
                ReplaceIron(piece);
                Logger.LogInfo("Stonecutter recipe configured to use bronze instead of iron.");
            }
            catch (Exception exception)
            {
                Logger.LogError("Stonecutter recipe was not applied: " + exception);
            }
        }

        private void ReplaceIron(Piece piece)
        {
            if (bronze == null || piece.m_resources == null)
            {
                return;
            }

            // Edits a clone and assigns it back only when something changed, so the piece's array
            // is replaced as a whole or left as it was.
            Piece.Requirement[] resources =
                (Piece.Requirement[])piece.m_resources.Clone();
            bool changed = false;

            for (int index = 0; index < resources.Length; index++)
            {
                Piece.Requirement original = resources[index];

                // Matches by the item's object name; null entries, entries with no item and
                // entries for any other item are kept unchanged.
                if (original == null ||
                    original.m_resItem == null ||
                    original.m_resItem.gameObject.name != "Iron")
                {
                    continue;
                }

                // A new Requirement is built rather than editing the original, so the original
                // object still points at Iron.
                Piece.Requirement replacement = new Piece.Requirement();
                // Copies every public instance field, so the amount and other settings carry over
                // and only the item then changes.
                foreach (FieldInfo field in typeof(Piece.Requirement).GetFields(
                    BindingFlags.Instance | BindingFlags.Public))
                {
                    field.SetValue(replacement, field.GetValue(original));
                }

                replacement.m_resItem = bronze;
                resources[index] = replacement;
                changed = true;
            }

            if (changed)
            {
                piece.m_resources = resources;
            }
        }

        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        private static class SceneReady
        {
            /// <summary>
            /// Priority.Last orders this postfix after others on ZNetScene.Awake that have a higher
            /// priority.
            /// </summary>
            [HarmonyPriority(Priority.Last)]
            [HarmonyPostfix]
            private static void Postfix(ZNetScene __instance)
            {
                if (instance != null)
                {
                    instance.Configure(__instance);
                }
            }
        }

        [HarmonyPatch(typeof(Piece), "Awake")]
        private static class PieceReady
        {
            [HarmonyPrefix]
            private static void Prefix(Piece __instance)
            {
                if (instance == null)
                {
                    return;
                }

                string pieceName = __instance.gameObject.name;
                // Unity names instantiated copies with a "(Clone)" suffix, so both the prefab and
                // its spawned copies match.
                if (pieceName == "piece_stonecutter" ||
                    pieceName == "piece_stonecutter(Clone)")
                {
                    instance.ReplaceIron(__instance);
                }
            }
        }

        [HarmonyPatch(typeof(ZNetScene), "OnDestroy")]
        private static class SceneClosed
        {
            [HarmonyPostfix]
            private static void Postfix()
            {
                if (instance != null)
                {
                    // Makes ReplaceIron a no-op until the next scene's Configure finds Bronze
                    // again.
                    instance.bronze = null;
                }
            }
        }
    }
}
