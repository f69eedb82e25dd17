/*
 * Checks the plugin's visible effects through the stub engine. These are its patches, registered
 * under Plugin.PluginId, the log lines it writes to Console, and the recipe a stonecutter carries
 * after a scene opens, when one is placed, and after a scene closes. All tests share one captured
 * log, so checks that must see only new output first record its length. Several tests open a scene
 * first only to set up the state a later placement depends on.
 */
using System;
using System.IO;
using AltStonecutter;
using HarmonyLib;
using Xunit;
using static Example.Program;

namespace Tests
{
    // Harmony patches are global to the process, so the plugin is loaded once for all tests.
    public sealed class PluginTests
    {
        private static readonly StringWriter log = new StringWriter();
        private static readonly ItemDrop wood = Item("Wood");
        private static readonly ItemDrop iron = Item("Iron");
        private static readonly ItemDrop bronze = Item("Bronze");

        static PluginTests()
        {
            // Console is redirected before LoadPlugin so the load message reaches log, since the
            // stub logger writes to Console.
            Console.SetOut(log);
            LoadPlugin();
        }

        [Fact]
        public void LoadingAppliesPatchesAndLogs()
        {
            Assert.True(Harmony.HasAnyPatches(Plugin.PluginId));
            Assert.Contains("[Info] Alt Stonecutter loaded.", log.ToString());
        }

        [Fact]
        public void SceneLoadReplacesIronInPrefabWithNewEntries()
        {
            Piece.Requirement woodEntry = Requirement(wood, 10);
            Piece.Requirement ironEntry = new Piece.Requirement
            {
                m_resItem = iron, m_amount = 2, m_amountPerLevel = 3, m_recover = true
            };
            // The trailing null must survive as null. ironEntry must still hold iron afterwards,
            // so the bronze entry has to be a new object, not an edit of the old one.
            Piece.Requirement[] original = { woodEntry, ironEntry, null };
            Piece prefab = NewPiece("piece_stonecutter", original);
            // Text logged before this point is skipped below, so the info check only sees what
            // this scene load wrote.
            int logStart = log.ToString().Length;

            OpenScene(wood, iron, bronze, prefab);

            Piece.Requirement replacement = prefab.m_resources[1];
            Assert.Same(woodEntry, prefab.m_resources[0]);
            Assert.Same(bronze, replacement.m_resItem);
            // Every field other than the item is expected to carry over from the replaced iron
            // entry.
            Assert.Equal((2, 3, true),
                (replacement.m_amount, replacement.m_amountPerLevel, replacement.m_recover));
            Assert.Null(prefab.m_resources[2]);
            Assert.Same(ironEntry, original[1]);
            Assert.Same(iron, ironEntry.m_resItem);
            Assert.Contains(
                "[Info] Stonecutter recipe configured", log.ToString().Substring(logStart));
        }

        [Fact]
        public void SceneWithoutBronzeLogsErrorAndChangesNothing()
        {
            // The earlier scene with bronze must not carry over. After the later scene, which
            // lacks bronze, both the prefab and a placed clone keep iron.
            OpenScene(bronze, NewPiece("piece_stonecutter"));
            Piece prefab = NewPiece("piece_stonecutter", Requirement(iron, 2));

            OpenScene(iron, prefab);

            Assert.Contains("[Error] Stonecutter recipe was not applied", log.ToString());
            Assert.Same(iron, prefab.m_resources[0].m_resItem);
            Assert.Same(iron, PlaceWithIron("piece_stonecutter(Clone)"));
        }

        [Fact]
        public void PlacingGivesBronzeToStonecuttersOnly()
        {
            OpenScene(bronze, NewPiece("piece_stonecutter"));

            Assert.Same(bronze, PlaceWithIron("piece_stonecutter"));
            Assert.Same(bronze, PlaceWithIron("piece_stonecutter(Clone)"));
            // The workbench clone also has iron in its recipe yet keeps it, so the change depends
            // on the piece's name.
            Assert.Same(iron, PlaceWithIron("piece_workbench(Clone)"));
        }

        [Fact]
        public void SceneCloseLeavesLaterPlacementsUntouched()
        {
            ZNetScene scene = OpenScene(bronze, NewPiece("piece_stonecutter"));

            scene.gameObject.SendMessage("OnDestroy");

            Assert.Same(iron, PlaceWithIron("piece_stonecutter(Clone)"));
        }

        private static ItemDrop PlaceWithIron(string pieceName)
        {
            // Gives the item of the single requirement after Awake, that is, what placement made
            // of the iron entry.
            return Place(pieceName, Requirement(iron, 2)).m_resources[0].m_resItem;
        }
    }
}
